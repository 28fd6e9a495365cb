using System;

namespace Sollavo.Util.Progress
{
    /// <summary>
    /// Defines a common interface to signify ownership of progress But prevents the need to onvolve the winforms form class.
    /// This means the owner doesnt need to know eactly what type of progress is owned/initiated - just if the progress has finished
    /// </summary>
    public interface IProgressOwner
    {
        /// <summary>
        /// Called once the owned progress ends, whatever kind it was; no outcome is passed.
        /// </summary>
        void progressFinished();
    }        
}

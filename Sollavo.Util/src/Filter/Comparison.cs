using System;

namespace Sollavo.Util.Filter
{
    /// <summary>
    /// Indicates the comparison to be applied between 2 operands
    /// </summary>
    public enum Comparison
    {
        LessThan,
        LessThanOrEquals,
        Equals,
        GreaterThan,
        GreaterThanOrEquals,
        /// <summary>
        /// Like is neither an ordering nor an equality test; what counts as a match is up to the
        /// comparator.
        /// </summary>
        Like
    }
}

using System;
using System.Collections.Generic;

namespace Sollavo.TalvelixApiCommon.DataModel
{
    /// <summary>
    /// A collection of rank maximums defining a rank maximum set.
    /// </summary>
    public class RankMaximumSet : Dictionary<String, RankMaximum>
    {
        public RankMaximumSet(Int32 capacity) : base(capacity) { }
        public RankMaximumSet() : base() { }

        /// <summary>
        /// Finds a rank maximum by its type name/alias. If no rank maximum is found, then null is returned.
        /// </summary>
        /// <param name="rankTypeName">The type name of rank maximum.</param>
        /// <returns>A RankMaximum object, or null if no rank maximum was found.</returns>
        public RankMaximum findRankMaximum(String rankTypeName)
        {
            // Scans the values by RankType, ignoring case, rather than using the dictionary key.
            // An entry with a null RankType throws.
            RankMaximum rankMaximum = null;
            foreach (RankMaximum rmaximum in this.Values)
            {
                if (rmaximum.RankType.Equals(rankTypeName, StringComparison.InvariantCultureIgnoreCase))
                {
                    rankMaximum = rmaximum;
                    break;
                }
            }
            return rankMaximum;
        }
    }
}

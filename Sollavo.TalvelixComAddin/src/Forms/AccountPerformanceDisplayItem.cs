/*
 * Wraps a RankMaximum so it can be shown as an item whose text comes from ToString. That text is
 * the helper-supplied display name with a leading "Top By " or "Bottom By " removed, or
 * "<Default>" when the name is "None".
 */
using System;
using Sollavo.TalvelixApiCommon.DataModel;

namespace Sollavo.TalvelixComAddin.Forms
{
    public class AccountPerformanceDisplayItem
    {
        private RankMaximum m_rankMaximum;

        const string TOP_BY = "Top By";
        const string BOTTOM_BY = "Bottom By";

        public  AccountPerformanceDisplayItem(RankMaximum rank)
        {
            this.m_rankMaximum = rank;
        }

        public RankMaximum RankMaximum
        {
            get { return m_rankMaximum; }
            set { m_rankMaximum = value; }
        }

        public override string ToString()
        {
            if (m_rankMaximum != null)
            {
                string rankMax = AddinHelper.GetRankMaximumDisplayName(m_rankMaximum);

                if (rankMax.Equals("None", StringComparison.InvariantCultureIgnoreCase))
                    return "<Default>";

                int startLength = 0;
                // Prefix matching ignores case, and the +1 also skips the separator after the
                // prefix: "Top By Revenue" gives startLength 6 + 1 = 7, and Substring yields
                // "Revenue". A name with neither prefix is returned unchanged.
                if (rankMax.StartsWith(AccountPerformanceDisplayItem.TOP_BY, StringComparison.InvariantCultureIgnoreCase))
                    startLength = AccountPerformanceDisplayItem.TOP_BY.Length + 1;
                else if (rankMax.StartsWith(AccountPerformanceDisplayItem.BOTTOM_BY, StringComparison.InvariantCultureIgnoreCase))
                    startLength = AccountPerformanceDisplayItem.BOTTOM_BY.Length + 1;

                if (startLength > 0)
                    rankMax = rankMax.Substring(startLength, rankMax.Length - startLength);

                return rankMax;
            }

            // With no RankMaximum set, the text falls back to Object.ToString, which is the type's
            // full name.
            return base.ToString();
        }
    }
}

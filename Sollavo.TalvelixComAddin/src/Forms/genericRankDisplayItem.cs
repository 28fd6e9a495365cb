/*
 * Wraps a RankMaximum so that a list control shows readable text through ToString. That text is
 * the rank type's display name with a leading "Top By " or "Bottom By " removed. A name equal to
 * "None" (any case) becomes the DEFAULT text "<Default>". With no RankMaximum set, the text is the
 * object's default type name.
 */
using System;
using Sollavo.TalvelixApiCommon.DataModel;

namespace Sollavo.TalvelixComAddin.Forms
{
    public class GenericRankDisplayItem
    {
        private const string TOP_BY = "Top By";
        private const string BOTTOM_BY = "Bottom By";
        public const string DEFAULT = "<Default>";

        private RankMaximum m_rankMaximum;
        
        public GenericRankDisplayItem(RankMaximum rank)
        {
            m_rankMaximum = rank;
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
                string rt = AddinHelper.GetRankMaximumDisplayName(m_rankMaximum);

                if (rt.Equals("None", StringComparison.InvariantCultureIgnoreCase))
                    return DEFAULT;

                int trimLen = 0;
                // The trim length counts the prefix plus one character for the following space.
                // For example, "Top By Margin" gives a trim length of 6 + 1 = 7, which leaves
                // "Margin".
                if (rt.StartsWith(TOP_BY, StringComparison.InvariantCultureIgnoreCase))
                    trimLen = TOP_BY.Length + 1;
                else if (rt.StartsWith(BOTTOM_BY, StringComparison.InvariantCultureIgnoreCase))
                    trimLen = BOTTOM_BY.Length + 1;

                if (trimLen > 0)
                    rt = rt.Substring(trimLen, rt.Length - trimLen);
                return rt;
            }
            else
            {
                return base.ToString();
            }
        }
    }
}

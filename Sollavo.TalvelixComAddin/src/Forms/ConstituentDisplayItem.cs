using System;
using Sollavo.TalvelixApiCommon.DataModel;

namespace Sollavo.TalvelixComAddin.Forms
{
    /// <summary>
    /// Wraps a RankMaximum for the rank type combo. ToString supplies the text the combo displays.
    /// </summary>
    public class ConstituentDisplayItem
    {
        /// <summary>
        /// Display names use the spaced prefixes, unlike the unspaced rank type names matched in
        /// the form.
        /// </summary>
        private const string TOP_BY = "Top By";
        private const string BOTTOM_BY = "Bottom By";
        private RankMaximum m_rankMaximum;

        public ConstituentDisplayItem(RankMaximum rank)
        {
            this.m_rankMaximum = rank;
        }

        /// <summary>
        /// The rank maximum value represented by this item.
        /// </summary>
        public RankMaximum RankMaximum
        {
            get
            {
                return m_rankMaximum;
            }
            set
            {
                m_rankMaximum = value;
            }
        }

        /// <summary>
        /// Gets string which represents this item for display purpose.  Strips out the Top or Bottom By prefix
        /// </summary>
        /// <returns>A string representing the item</returns>
        public override string ToString()
        {
            if (m_rankMaximum != null)
            {
                string displayName = AddinHelper.GetRankMaximumDisplayName(m_rankMaximum);
                // Rename none to <Default>
                if (displayName.Equals("None", StringComparison.InvariantCultureIgnoreCase))
                {
                    displayName = "<Default>";
                }
                else
                {
                    // Remove the prefix
                    int startChar = 0;
                    if (displayName.StartsWith(TOP_BY, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The extra 1 skips the space after the prefix, so "Top By Volume" starts
                        // at index 7 and shows "Volume".
                        startChar = TOP_BY.Length + 1;
                    }
                    else if (displayName.StartsWith(BOTTOM_BY, StringComparison.InvariantCultureIgnoreCase))
                    {
                        startChar = BOTTOM_BY.Length + 1;
                    }

                    if (startChar > 0)
                    {
                        displayName = displayName.Substring(startChar, displayName.Length - startChar);
                    }
                }
                return displayName;
            }
            // Without a rank maximum, the default object text is shown.
            return base.ToString();
        }
    }
}

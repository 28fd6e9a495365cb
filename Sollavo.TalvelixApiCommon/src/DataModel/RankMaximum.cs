/*
 * Holds a rank type and its direction, along with a display name, a maximum ranking and a list of
 * external names. The direction is stored as an enum but read from and written to XML as a string
 * attribute.
 */
using System;
using Sollavo.Util.Properties;
using System.Xml.Serialization;

namespace Sollavo.TalvelixApiCommon.DataModel
{
    /// <summary>
    /// A rank maximum defines a maximum ranking and its direction.
    /// </summary>
    public class RankMaximum : BaseElement
    {
        public enum RankDirection { Ascending, Descending };

        #region Attributes and constructors

        private string m_rankType;
        private string m_displayName;
        /// <summary>
        /// Defaults to Ascending, the first enum value, until a parsable Direction is set.
        /// </summary>
        private RankDirection m_direction;
        /// <summary>
        /// Stays -1 when no MaximumRanking value is assigned.
        /// </summary>
        private int m_maximumRanking = -1;
        /// <summary>
        /// Starts as an empty list, but the setter accepts null.
        /// </summary>
        private ExternalNameList m_externalNames = new ExternalNameList();

        public RankMaximum() { }

        [XmlAttribute("RankType")]
        public string RankType
        {
            get { return m_rankType; }
            set { m_rankType = value; }
        }
        [XmlAttribute("Direction")]
        public string Direction
        {
            get { return this.m_direction.ToString(); }
            set 
            { 
                RankDirection dir = RankDirection.Ascending;
                // Parsing ignores case and also accepts numeric strings: "descending" or "1" set
                // Descending. An unrecognised or null value keeps the previous direction.
                if (Enum.TryParse<RankDirection>(value, true, out dir))
                {
                    this.m_direction = dir;
                }
            }
        }
        [XmlAttribute("DisplayName")]
        public string DisplayName
        {
            // Falls back to the rank type; if both are unset, calling ToString on the null rank
            // type throws NullReferenceException.
            get { return String.IsNullOrEmpty(m_displayName) ? m_rankType.ToString() : m_displayName; }
            set { m_displayName = value; }
        }
        [XmlAttribute("MaximumRanking")]
        public int MaximumRanking
        {
            get { return m_maximumRanking; }
            set { m_maximumRanking = value; }
        }
        public ExternalNameList ExternalNames
        {
            get { return m_externalNames; }
            set { m_externalNames = value; }
        }

        #endregion
    }
}

using System.Xml.Serialization;

namespace Sollavo.TalvelixApiCommon
{
    /// <summary>
    /// Class holding meta information one modifier supported by a Property
    /// </summary>
    public class ApplicablePropertyModifier
    {
        /// <summary>
        /// Explicit public default. This is needed for serializing the entire Property dictionary. 
        /// Don't remove it!
        /// </summary>
        public ApplicablePropertyModifier()
        {
        }

        /// <summary>
        /// The name of the modifer
        /// </summary>
        [XmlText]
        public string Name { get { return m_name; } set { m_name = value; } }

        /*
        @Method: RangeMax
        @Summary: The maximum value when the modifier represents a timeindex
        @Params:
            none

        @Returns:
            none
        	
        */
        [XmlAttribute("RangeMax")]
        public int RangeMax
        {
            get { return m_rangeMax; }
            set { m_rangeMax = value; }
        }

        /*
        @Method: RangeMin
        @Summary: The minimum value when the modifier represents a timeindex
        @Params:
            none

        @Returns:
            none
        	
        */
        [XmlAttribute("RangeMin")]
        public int RangeMin
        {
            get { return m_rangeMin; }
            set { m_rangeMin = value; }
        }

        [XmlAttribute("IsMetricDate")]
        public bool IsMetricDate
        {
            get;
            set;
        }

        /*
        @Method: IsRanged
        @Summary: True when the modifer represents a timeindex
        @Params:
            none

        @Returns:
            none
        	
        */
        [XmlIgnore]
        public bool IsRanged
        {
            // Both bounds default to -1, so a modifier counts as ranged only when both are set and
            // the maximum is strictly greater than the minimum; for example, a minimum of 0 and a
            // maximum of 0 is not ranged.
            get { return (m_rangeMin > -1 && m_rangeMax > -1 && m_rangeMax > m_rangeMin); }
        }

        string m_name;
        int m_rangeMin = -1;
        int m_rangeMax = -1;
    }
}

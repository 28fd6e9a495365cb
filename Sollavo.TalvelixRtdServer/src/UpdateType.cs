using Sollavo.TalvelixApiCommon;
using System.Xml.Serialization;
namespace Sollavo.TalvelixRtdServer
{
    public class UpdateType
    {
        /// <summary>
        /// Create a new empty UpdateType
        /// </summary>
        public UpdateType()
        {
        }

        /// <summary>
        /// The type of data coming from an RTD function
        /// </summary>
        [XmlAttribute("DataType")]
        public DataType DataType
        {
            get
            {
                return m_dataType;
            }
            set
            {
                m_dataType = value;
                // DataType's setter fills UpdateDataType only while it is still null or empty. An
                // explicit UpdateDataType is kept whichever attribute the XML reader sets first.
                if(string.IsNullOrEmpty(m_updateDataType))
                {
                    m_updateDataType = m_dataType.ToString();
                }
            }
        }

        /// <summary>
        /// The "Datatype" of the update
        /// </summary>
        [XmlAttribute("UpdateDataType")]
        public string UpdateDataType
        {
            get
            {
                return m_updateDataType;
            }
            set
            {
                m_updateDataType = value;
            }
        }

        /// <summary>
        /// The frequency to check for result updates
        /// </summary>
        [XmlAttribute("RefreshFrequencyInMilliseconds")]
        public int RefreshFrequencyInMilliseconds
        {
            get;
            set;
        }

        /// <summary>
        /// True if items should be queried when this method is invoked
        /// </summary>
        [XmlAttribute("IncludeItems")]
        public bool IncludeItems
        {
            // Read from the IncludeItems XML attribute; false when the attribute is absent.
            get
            {
                return m_includeItems;
            }
            set
            {
                m_includeItems = value;
            }
        }

        private DataType m_dataType;
        private string m_updateDataType;
        private bool m_includeItems;
    }
}

using System;
using System.Linq;
using System.Xml.Serialization;
using Sollavo.TalvelixApiCommon;

namespace Sollavo.TalvelixRtdServer
{
    /// <summary>
    /// A class representing One topic received from excel
    /// </summary>
    public class Topic
    {
        /// <summary>
        /// Creates a new empty Topic
        /// </summary>
        public Topic()
        {
        }

        /// <summary>
        /// Creates a new Topic with the specified id and values
        /// </summary>
        /// <param name="id"></param>
        /// <param name="values"></param>
        public Topic(int id, System.Array values)
        {
            // Values is kept as given; its layout is described by TopicValueIndices, with method
            // name, date, field name, modifier and filter first, then identifier pairs.
            m_id = id;
            m_values = values;
        }

        /// <summary>
        /// The Unique id used by excel
        /// </summary>
        public int ID
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;
            }
        }

        /// <summary>
        /// The value array that identifies this topic
        /// </summary>
        public System.Array Values
        {
            get
            {
                return m_values;
            }
            set
            {
                m_values = value;
            }
        }


        /// <summary>
        /// The result for this value
        /// </summary>
        public object Result
        {
            get
            {
                return m_result;
            }
            set
            {
                m_result = value;
            }
        }

        /// <summary>
        /// True if this topic has errors
        /// </summary>
        public bool HasErrors
        {
            get
            {
                // Always false; no path in this class marks a topic as failed.
                return false;
            }
        }

        private int m_id;
        private System.Array m_values;
        private object m_result;
    }

}

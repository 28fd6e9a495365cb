/*
 * Describes when something runs: an on/off flag, start and end dates, and a Recurrence, each
 * tagged with a RichConfigProperty label. ToXml and FromXml round-trip the whole object through
 * XmlSerializer, including the recurrence's pattern subclass.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using Sollavo.Util.Properties;

namespace Sollavo.Util.Scheduling
{
	public class Schedule
	{
		bool m_isScheduled;
		System.DateTime m_startDate = DateTime.MinValue;
		System.DateTime m_endDate = DateTime.MinValue;
        Recurrence m_recurrence  = new Recurrence();

		public Schedule()
		{
		}

        public string ToXml()
        {
            // The serializer is built from the runtime type, so a subclass is written with its own
            // members; FromXml always reads a Schedule.
            XmlSerializer ser = new XmlSerializer(this.GetType());
            StringBuilder builder = new StringBuilder();
            System.IO.StringWriter writer = new System.IO.StringWriter(builder);
            ser.Serialize(writer, this);
            return builder.ToString();
        }

        public static Schedule FromXml(string xml)
        {
            XmlSerializer ser = new XmlSerializer(typeof(Schedule));
            System.IO.StringReader reader = new System.IO.StringReader(xml);
            // Deserialization runs the parameterless constructor and then the public setters, so
            // values absent from the XML keep their defaults.
            return (Schedule)ser.Deserialize(reader);
        }
        
		[RichConfigProperty("Use automatic scheduling")]
		public bool IsScheduled
		{
			get
			{
				return m_isScheduled;
			}
			set
			{
				m_isScheduled=value;
			}
		}

		/// <summary>
		/// The date from which this schedule should begin to execute.
		/// </summary>
		[RichConfigProperty("Start Date")]
		public System.DateTime StartDate
		{
			get
			{
				return m_startDate;
			}
			set
			{
				m_startDate=value;
			}
		}

		/// <summary>
		/// The date past which the object should stop executing.
		/// </summary>
		[RichConfigProperty("End Date")]
		public System.DateTime EndDate
		{
			get
			{
				return m_endDate;
			}
			set
			{
				m_endDate=value;
			}
		}

        [RichConfigProperty("Recurrence")]
        public Recurrence Recurrence
        {
            get
            {
                return m_recurrence;
            }
            set
            {
                m_recurrence = value;
            }
        }
	}
}

/*
 * Named list of strings for XML serialization: Name maps to a Name attribute and each array entry
 * to a repeated Member element.
 */
using System.Xml.Serialization;

namespace Sollavo.Util.BaseTypes {
	public class StringGroup {
		private string m_name;
		private string[] m_members;

		public StringGroup() {
		}

		[XmlAttribute("Name")]
		public string Name {
			get {
				return this.m_name;
			}
			set {
				this.m_name = value;
			}
		}

		[XmlElement(ElementName = "Member")]
		public string[] Members {
			get {
				return this.m_members;
			}
			set {
				this.m_members = value;
			}
		}
	}
}

/*
 * Carries a permission name as the element's text content and a short name in its shortname
 * attribute.
 */
using System.Xml.Serialization;

namespace Sollavo.TalvelixApiCommon.DataModel
{
	public class PermissionCategory
	{
		private string m_name;
		private string m_shortName;

		[XmlText]
		public string PermissionName
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public PermissionCategory() {}
		
		[XmlAttribute("shortname")]
		public string ShortName
		{
			get { return m_shortName; }
			set { m_shortName = value; }
		}
	}
}

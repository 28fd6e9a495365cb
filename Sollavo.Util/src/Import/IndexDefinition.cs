/*
 * Holds an index's name, id and asset class for XmlSerializer; note the XML attribute names differ
 * in case, "name" and "id" against "AssetClass", and must match exactly.
 */
using System.Xml.Serialization;

namespace Sollavo.Util.Import
{
	public class IndexDefinition : IIndexDefinition
	{
		public IndexDefinition(){}
		
		private string m_name;
		[XmlAttribute("name")]
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		private string m_id;
		[XmlAttribute("id")]
		public string Id
		{
			get { return m_id; }
			set { m_id = value; }
		}
		
		private string m_assetClass;
		[XmlAttribute("AssetClass")]
		public string AssetClass
		{
			get { return m_assetClass; }
			set {m_assetClass = value; }
		}
	}
}

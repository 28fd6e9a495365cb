/*
 * Holds one named value with an optional display name and description, and copies itself field by
 * field, including the state inherited from BaseElement. The name is written to XML as a Name
 * attribute.
 */
using Sollavo.Util.Properties;
using System.Xml.Serialization;

namespace Sollavo.TalvelixApiCommon.DataModel
{
	public class ApiAvailableValue : BaseElement
	{
		#region Attributes and constructors

		private string m_name;
		private string m_displayName;
        private string m_description;

		public ApiAvailableValue() {}

		[XmlAttribute("Name")]
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}
		public string DisplayName
		{
			// Falls back to Name when no display name is stored, so an empty string also yields
			// the name.
			get { return string.IsNullOrEmpty(m_displayName) ? m_name : m_displayName; }
			set { m_displayName = value; }
		}
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

		#endregion

		public ApiAvailableValue Clone()
		{
			ApiAvailableValue clone = new ApiAvailableValue();
			clone.Name = m_name;
			// Copies the stored field rather than the property, so a clone of a value without its
			// own display name keeps falling back to its Name.
			clone.DisplayName = m_displayName;
            clone.Description = m_description;
			clone.VersionAltered = m_versionAltered;
			clone.VersionIntroduced = m_versionIntroduced;
			clone.Product = m_product;
			clone.Parent = m_parent;
			clone.Hidden = m_hidden;
			clone.SingleDateOnly = m_singleDateOnly;
			clone.ClientType = m_clientType;
			return clone;
		}

        public override string ToString()
        {
            // Returns the stored display name without the Name fallback, so it is null when none
            // was set.
            return m_displayName;
        }
	}
}

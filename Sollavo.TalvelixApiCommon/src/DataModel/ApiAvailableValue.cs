using Sollavo.Util.Properties;
using System.Xml.Serialization;

namespace Sollavo.TalvelixApiCommon.DataModel
{
	/// <summary>
	/// A named value an identifier may take. DisplayName falls back to Name when no display name is
	/// set.
	/// </summary>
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
			get { return string.IsNullOrEmpty(m_displayName) ? m_name : m_displayName; }
			set { m_displayName = value; }
		}
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

		#endregion

		/// <summary>
		/// Copies the raw display name, so the clone keeps falling back to Name the same way.
		/// </summary>
		public ApiAvailableValue Clone()
		{
			ApiAvailableValue identifier = new ApiAvailableValue();
			identifier.Name = m_name;
			identifier.DisplayName = m_displayName;
            identifier.Description = m_description;
			identifier.VersionAltered = m_versionAltered;
			identifier.VersionIntroduced = m_versionIntroduced;
			identifier.Product = m_product;
			identifier.Parent = m_parent;
			identifier.Hidden = m_hidden;
			identifier.SingleDateOnly = m_singleDateOnly;
			identifier.ClientType = m_clientType;
			return identifier;
		}

        /// <summary>
        /// Returns the raw display name, which can be null, unlike DisplayName.
        /// </summary>
        public override string ToString()
        {
            return m_displayName;
        }
	}
}

/*
 * Describes a named identifier with a type, a display name, a description, a ranking flag and a
 * list of allowed values. These map to XML attributes and repeated AvailableValue elements. Clone
 * rebuilds the value list from clones of each entry, so editing the copy's values leaves the
 * original's untouched. The base element settings are copied along with the identifier's own
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Sollavo.Util.Properties;

namespace Sollavo.TalvelixApiCommon.DataModel
{
	public class ApiIdentifier : BaseElement
	{
		#region Attributes and constructors

		private string m_name;
        private string m_type;
		private string m_displayName;
        private string m_description;
        private bool m_supportsRanking;

		public ApiIdentifier() {}

		#endregion

		public ApiIdentifier Clone()
		{
			ApiIdentifier identifier = new ApiIdentifier();
			identifier.Name = m_name;
			// Copies the raw field, so the Name fallback of DisplayName is not frozen into the
			// copy.
			identifier.DisplayName = m_displayName;
            identifier.Description = m_description;
			identifier.VersionAltered = m_versionAltered;
			identifier.VersionIntroduced = m_versionIntroduced;
			identifier.Product = m_product;
			identifier.Parent = m_parent;
			identifier.Hidden = m_hidden;
			identifier.SingleDateOnly = m_singleDateOnly;
			identifier.ClientType = m_clientType;
            identifier.SupportsRanking = m_supportsRanking;
            identifier.Category = this.Category;
            identifier.Type = m_type;

			// A null list stays null in the copy rather than becoming empty.
			if(AvailableValues != null)
			{
				identifier.AvailableValues = new List<ApiAvailableValue>();
				foreach(ApiAvailableValue availableValue in AvailableValues)
				{
					identifier.AvailableValues.Add(availableValue.Clone());
				}
			}

			return identifier;
		}

		[XmlAttribute("Name")]
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

        [XmlAttribute("Type")]
        public string Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public string DisplayName
        {
            // An empty or null display name falls back to Name.
            get { return string.IsNullOrEmpty(m_displayName) ? m_name : m_displayName; }
            set { m_displayName = value; }
        }

        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        [XmlAttribute("supportsRanking")]
        public bool SupportsRanking
        {
            get { return m_supportsRanking; }
            set { m_supportsRanking = value; }
        }

        /// <summary>
        /// Each AvailableValue element becomes one entry; the list has no initializer, so it is
        /// null until assigned.
        /// </summary>
        [XmlElement("AvailableValue")]
        public List<ApiAvailableValue> AvailableValues { get; set; }
	}
}

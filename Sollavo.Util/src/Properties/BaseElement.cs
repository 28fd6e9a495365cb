/*
 * Stores the configurable values of one element and resolves most of them through its parent
 * chain. VersionRequired, Product, Hidden, SingleDateOnly and DateRestrictionName return the
 * element's own value when it is set, and otherwise ask Parent, which recurses upward until some
 * level has a value. VersionIntroduced, VersionAltered, ClientType and Category return only the
 * element's own value. The XML attribute properties read and write the raw fields, so inherited
 * values are never written out. Parent is excluded from XML, so inheritance works only once Parent
 * is assigned.
 */
using System;
using System.Xml.Serialization;

namespace Sollavo.Util.Properties
{
    /// <summary>
    /// Base of the configurable elements (groups, methods, data definitions, properties ...):
    /// holds the IElement values as XML attributes; an element that leaves a value unset takes
    /// its parent's.
    /// </summary>
    [Serializable]
    public class BaseElement : IElement
    {
        protected Version m_versionIntroduced;
        protected Version m_versionAltered;
        protected Version m_versionRequired;
        protected String m_product;
        protected IElement m_parent;
        /// <summary>
        /// These fields are nullable so that "unset, inherit from the parent" differs from an
        /// explicit false.
        /// </summary>
        protected bool? m_hidden;
        protected bool? m_singleDateOnly;
        protected String m_clientType;
        protected String m_dateRestrictionName;
        protected String m_category;

        public BaseElement()
        {
        }

        /// <summary>Copies the other element's own values and its parent link.</summary>
        public BaseElement(BaseElement other)
        {
            m_versionIntroduced = other.m_versionIntroduced;
            m_versionAltered = other.m_versionAltered;
            m_versionRequired = other.m_versionRequired;
            m_product = other.m_product;
            // The copy shares the original's parent, so it resolves the same inherited values.
            m_parent = other.m_parent;
            m_hidden = other.m_hidden;
            m_singleDateOnly = other.m_singleDateOnly;
            m_clientType = other.m_clientType;
            m_dateRestrictionName = other.m_dateRestrictionName;
            m_category = other.m_category;
        }

        [XmlIgnore]
        public Version VersionIntroduced { get { return m_versionIntroduced; } set { m_versionIntroduced = value; } }

        [XmlIgnore]
        public Version VersionAltered { get { return m_versionAltered; } set { m_versionAltered = value; } }

        [XmlIgnore]
        public Version VersionRequired
        {
            // The element's own value wins. Otherwise the parent's resolved value is used, so a
            // value set two levels up reaches this element. The result is null when no level sets
            // it.
            get { return m_versionRequired ?? (m_parent != null ? m_parent.VersionRequired : null); }
            set { m_versionRequired = value; }
        }

        [XmlAttribute("versionIntroduced")]
        public string VersionIntroducedForXml { get { return m_versionIntroduced?.ToString(); } set { m_versionIntroduced = ParseVersion(value); } }

        [XmlAttribute("versionAltered")]
        public string VersionAlteredForXml { get { return m_versionAltered?.ToString(); } set { m_versionAltered = ParseVersion(value); } }

        [XmlAttribute("versionRequired")]
        public string VersionRequiredForXml { get { return m_versionRequired?.ToString(); } set { m_versionRequired = ParseVersion(value); } }

        [XmlAttribute("product")]
        public String Product
        {
            get { return m_product ?? (m_parent != null ? m_parent.Product : null); }
            set { m_product = value; }
        }

        [XmlIgnore]
        public IElement Parent { get { return m_parent; } set { m_parent = value; } }

        [XmlIgnore]
        public bool? Hidden
        {
            get { return m_hidden ?? (m_parent != null ? m_parent.Hidden : null); }
            set { m_hidden = value; }
        }

        [XmlAttribute("hidden")]
        public bool HiddenForXml { get { return m_hidden ?? false; } set { m_hidden = value; } }
        public bool ShouldSerializeHiddenForXml() { return m_hidden.HasValue; }

        [XmlAttribute("clientType")]
        public String ClientType { get { return m_clientType; } set { m_clientType = value; } }

        /// <summary>
        /// True when this element and its parents allow the client type: an empty list allows
        /// every type, otherwise the type must be in the comma separated list.
        /// </summary>
        public Boolean ClientTypePermitted(String clientType)
        {
            // A null or empty list puts no limit at this level.
            if (!String.IsNullOrEmpty(m_clientType))
            {
                bool found = false;
                foreach (string type in m_clientType.Split(','))
                {
                    // Entries are trimmed and compared case-insensitively, so "Excel, Web" allows
                    // "excel". A null client type is compared as empty, so it matches only an
                    // empty entry, such as the one a trailing comma creates.
                    if (type.Trim().Equals(clientType ?? String.Empty, StringComparison.OrdinalIgnoreCase))
                        found = true;
                }
                if (!found) return false;
            }
            // Every ancestor must also allow the type. A child listing "Excel" under a parent
            // listing "Web" therefore allows nothing.
            return m_parent == null || m_parent.ClientTypePermitted(clientType);
        }

        [XmlIgnore]
        public bool? SingleDateOnly
        {
            get { return m_singleDateOnly ?? (m_parent != null ? m_parent.SingleDateOnly : null); }
            set { m_singleDateOnly = value; }
        }

        [XmlAttribute("singleDateOnly")]
        public bool SingleDateOnlyForXml { get { return m_singleDateOnly ?? false; } set { m_singleDateOnly = value; } }
        public bool ShouldSerializeSingleDateOnlyForXml() { return m_singleDateOnly.HasValue; }

        [XmlAttribute("dateRestriction")]
        public String DateRestrictionName
        {
            get { return m_dateRestrictionName ?? (m_parent != null ? m_parent.DateRestrictionName : null); }
            set { m_dateRestrictionName = value; }
        }

        [XmlAttribute("category")]
        public String Category { get { return m_category; } set { m_category = value; } }

        static Version ParseVersion(string value)
        {
            return String.IsNullOrEmpty(value) ? null : new Version(value);
        }
    }
}

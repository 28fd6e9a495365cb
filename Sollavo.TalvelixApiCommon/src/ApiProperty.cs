/*
 * ApiProperty describes one API property, serialized to and from XML through its attributes. Most
 * of its values are nullable or reference fields that act as overrides; while a field is unset,
 * the getter falls back to the attached PropertyDefinition. Because of this, PropertyDefinition
 * must be assigned before those getters are read, except Name and CodeName, which check for null.
 * A namespace can be put in front of names and display names. The class also holds the modifiers,
 * filters and types the property accepts, and it can build or clone a PropertyDefinition carrying
 * its own name values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Sollavo.Util.Properties;

namespace Sollavo.TalvelixApiCommon
{
    /// <summary>
    /// Class holding all information about a Property Element (this is a superset holding the individual property itself as well as all the meta information)
    /// </summary>
    public class ApiProperty : BaseElement
    {
        /// <summary>
        /// The dot joins the namespace to Name in NameWithNamespace, and the space joins it to
        /// ShortDisplayName.
        /// </summary>
        public const char SPACE_SEPARATOR = ' ';
        public const char DOT_SEPARATOR = '.';  

        /// <summary>
        /// Default Constructor.
        /// </summary>
        /// 
        public ApiProperty()
        {
        }

        /// <summary>
        /// The XML attribute is named latestDateOnly, which differs from the property name.
        /// Renaming either one changes how existing XML maps onto this value.
        /// </summary>
        [XmlAttribute("latestDateOnly")]
        public bool LatestDataOnly
        {
            get { return m_latestDataOnly; }
            set { m_latestDataOnly = value; }
        }

        public string DefaultModifier { get { return m_defaultModifier; } set { m_defaultModifier = value; } }
        public string MandatoryModifier { get { return m_mandatoryModifier; } set { m_mandatoryModifier = value; } }
        /// <summary>
        /// The definition and the group objects are runtime links and are left out of the XML. Only
        /// the group names are serialized.
        /// </summary>
        [XmlIgnore]
        public PropertyDefinition PropertyDefinition { get { return m_propertyDefinition; } set { m_propertyDefinition = value; } }
        [XmlIgnore]
        public PropertyGroupList Groups { get { return m_groups; } set { m_groups = value; } }
        [XmlArray("Groups")]
        [XmlArrayItem("Group")]
        public string[] GroupNames
        {
            // An explicitly set array wins, even an empty one. With neither an array nor a
            // definition, reading this throws a NullReferenceException.
            get 
            {
                // Take the optionally present groups first. If they are not present, take the property definition's
                if (m_groupNames != null)
                {
                    return m_groupNames;
                }
                return m_propertyDefinition.GroupNames;
            }
            set { m_groupNames = value; } 
        }

        /// <summary>
        /// There is no setter, so the names come from the definition unless the private field has
        /// been filled.
        /// </summary>
        public ExternalNameList ExternalNames { get { if (m_externalNames != null) return m_externalNames; return PropertyDefinition.ExternalNames; } }
        public DataModel.DateRestrictionSet DateRestriction { get; set; }

        [XmlAttribute("missingValueDefault")]
        public string MissingValueDefault { get { return m_missingValueDefault; } set { m_missingValueDefault = value; } }

        /// <summary>
        /// The nullable field tells apart "never set" and a set value of 0, so an explicit 0 still
        /// overrides the definition's index.
        /// </summary>
        public int ResultIndex { get {  if (!m_resultIndex.HasValue) return m_propertyDefinition.ResultIndex; return m_resultIndex.Value; } set { m_resultIndex = value; } }

        [XmlAttribute("name")]
        public string Name { get { if (m_propertyDefinition == null) return m_name; return m_propertyDefinition.Name; } set { m_name = value; } }
        [XmlAttribute("namespace")]
        public string Namespace { get { return m_namespace; } set { m_namespace = value; } }
        public string NameWithNamespace { get { return AppendNamespaceToValue(Name, DOT_SEPARATOR); } }

        /// <summary>
        /// Puts the namespace and the separator in front of the value unless the value already
        /// starts with them. With namespace "ns" and separator '.', "Price" becomes "ns.Price" and
        /// "ns.Price" stays as it is. An empty namespace or an empty value comes back unchanged.
        /// The prefix check is case-sensitive.
        /// </summary>
        public string AppendNamespaceToValue(string value, char separator)
        {
            string lReturn = value;
            if (!string.IsNullOrEmpty(m_namespace) && !string.IsNullOrEmpty(value) && !value.StartsWith(m_namespace + separator))
            {
                lReturn = string.Format("{0}{1}{2}", m_namespace, separator, value);
            }
            return lReturn;
        }

        /// <summary>
        /// The fallback happens only on null, so an override set to an empty string is kept and
        /// returned as empty.
        /// </summary>
        public string LongDisplayName { get {  if (m_longDisplayName == null) return m_propertyDefinition.LongDisplayName; return m_longDisplayName; } set { m_longDisplayName = value; } }
        /// <summary>
        /// Without an override or a definition this gives string.Empty rather than null, which lets
        /// ApiPropertyList.Add call ToUpper on it.
        /// </summary>
        public string CodeName { get { if (m_codeName == null) { if (m_propertyDefinition == null) return string.Empty; return m_propertyDefinition.CodeName; } return m_codeName; } set { m_codeName = value; } }

        public string ShortDisplayName 
        { 
            get 
            {  
                // Tries the property's own short name, then the definition's, then Name. The first
                // non-empty one gets the namespace added with a space, for example "ns Price".
                if (!string.IsNullOrEmpty(m_shortDisplayName)) return AppendNamespaceToValue(m_shortDisplayName, SPACE_SEPARATOR);
                if (!string.IsNullOrEmpty(m_propertyDefinition.ShortDisplayName)) return AppendNamespaceToValue(m_propertyDefinition.ShortDisplayName, SPACE_SEPARATOR);
                return AppendNamespaceToValue(Name, SPACE_SEPARATOR);
            } 
            set { m_shortDisplayName = value; } 
        }
        
        public string Description { get {  if (m_description == null) return m_propertyDefinition.Description; return m_description; } set { m_description = value; } }
        public string Units { get {  if (m_units == null) return m_propertyDefinition.Units; return m_units; } set { m_units = value; } }
        /// <summary>
        /// A nullable double is used so that an explicit override of 0 stays distinct from "unset".
        /// </summary>
        public double ScaleFactor { get { if (!m_scaleFactor.HasValue) return m_propertyDefinition.ScaleFactor; return m_scaleFactor.Value; } set { m_scaleFactor = value; } }

        /// <summary>
        /// Each of these nullable flags overrides the definition only when it has been assigned. An
        /// explicit false therefore masks a true from the definition.
        /// </summary>
        public bool IsDateDependent { get { if (!m_isDateDependent.HasValue || !m_isDateDependent.HasValue) return m_propertyDefinition.IsDateDependent; return m_isDateDependent.Value; } set { m_isDateDependent = value; } }
        public bool IsNumericValue { get { if (!m_isNumericValue.HasValue || !m_isNumericValue.HasValue) return m_propertyDefinition.IsNumericValue; return m_isNumericValue.Value; } set { m_isNumericValue = value; } }
        public bool IsCurrencyValue { get { if (!m_isCurrencyValue.HasValue || !m_isCurrencyValue.HasValue) return m_propertyDefinition.IsCurrencyValue; return m_isCurrencyValue.Value; } set { m_isCurrencyValue = value; } }
        public bool IsDateValue { get { if (!m_isDateValue.HasValue || !m_isDateValue.HasValue) return m_propertyDefinition.IsDateValue; return m_isDateValue.Value; } set { m_isDateValue = value; } }
        public bool IsStringValue { get { if (!m_isStringValue.HasValue || !m_isStringValue.HasValue) return m_propertyDefinition.IsStringValue; return m_isStringValue.Value; } set { m_isStringValue = value; } }

        /// <summary>
        /// This is true only when the value counts as a currency and the flag is set. The flag
        /// defaults to true, so currency properties apply the exchange rate unless it is switched
        /// off.
        /// </summary>
        public bool ApplyCurrencyExchangeRate { get { return IsCurrencyValue && m_applyCurrencyExchangeRate; } set { m_applyCurrencyExchangeRate = value; } }

        /// <summary>
        /// Unlike the other flags, this one does not fall back to the definition. When unset it is
        /// simply false.
        /// </summary>
        public bool IsModifierMandatoryForRange { get { if (!m_isModifierMandatoryForRange.HasValue || !m_isModifierMandatoryForRange.HasValue) return false; return m_isModifierMandatoryForRange.Value; } set { m_isModifierMandatoryForRange = value; } }

        public string Classification { get { if (m_classification == null) return m_propertyDefinition.Classification; return m_classification; } set { m_classification = value; } }

        public string FormatString { get {  if (m_formatString == null) return m_propertyDefinition.FormatString; return m_formatString; } set { m_formatString = value; } }
        
        public string ToolTipFormatString { get { if (m_toolTipFormatString == null) return m_propertyDefinition.ToolTipFormatString; return m_toolTipFormatString; } set { m_toolTipFormatString = value; } }
        public double ToolTipScaleFactor { get { if (!m_toolTipScaleFactor.HasValue) return m_propertyDefinition.ToolTipScaleFactor; return m_toolTipScaleFactor.Value; } set { m_toolTipScaleFactor = value; } }
        public string ToolTipUnits { get { if (m_toolTipUnits == null) return m_propertyDefinition.ToolTipUnits; return m_toolTipUnits; } set { m_toolTipUnits = value; } }
        
        public bool IgnoreFilters { get { if (!m_ignoreFilters.HasValue || !m_ignoreFilters.HasValue) return m_propertyDefinition.IgnoreFilters; return m_ignoreFilters.Value; } set { m_ignoreFilters = value; } }
        [XmlAttribute("Deprecated")]
        public bool Deprecated { get { if (!m_deprecated.HasValue || !m_deprecated.HasValue) return m_propertyDefinition.Deprecated; return m_deprecated.Value; } set { m_deprecated = value; } }
        [XmlAttribute("Explicit")]
        public bool IsExplicit { get { if (!m_isExplicit.HasValue || !m_isExplicit.HasValue) return m_propertyDefinition.IsExplicit; return m_isExplicit.Value; } set { m_isExplicit = value; } }

        /// <summary>
        /// Checks the runtime ApplicableModifiers list, not the serialized ApplicableModifierNames
        /// array. Each is set through its own property.
        /// </summary>
        public bool supportsModifier(string modifier)
        {
            return m_applicableModifiers.Find(modifier) != null;
        }

        public bool supportsFilter(string filter)
        {
            return m_applicableFilters.Find(filter) != null;
        }

        /// <summary>
        /// An empty type table means every type is accepted. Otherwise the upper-cased argument is
        /// looked up, so "fund" and "FUND" match the same entry. A null argument throws.
        /// </summary>
        public bool supportsType(string type)
        {
            return m_applicableTypes.Count == 0 || m_applicableTypes.ContainsKey(type.ToUpper());
        }

        [XmlIgnore]
        public PropertyModifierList ApplicableModifiers { get { return m_applicableModifiers; } set { m_applicableModifiers = value; } }
        [XmlArray("ApplicableModifiers")]
        [XmlArrayItem("Modifier")]
        public ApplicablePropertyModifier[] ApplicableModifierNames { get { return m_applicableModifierNames; } set { m_applicableModifierNames = value; } }

        [XmlIgnore]
        public PropertyFilterList ApplicableFilters { get { return m_applicableFilters; } set { m_applicableFilters = value; } }
        /// <summary>
        /// Read-only projection that takes each Value from ApplicablePropertyFilters, in list
        /// order.
        /// </summary>
        public string[] ApplicableFilterNames { get { return m_applicablePropertyFilters.Select(x => x.Value).ToArray(); } }
        [XmlArray("ApplicableFilters")]
        [XmlArrayItem("Filter")]
        public List<ApplicablePropertyFilter> ApplicablePropertyFilters { get { return m_applicablePropertyFilters; } set { m_applicablePropertyFilters = value; } }
        [XmlArray("ApplicableTypes")]
        [XmlArrayItem("Type")]
        public string[] ApplicableTypes 
        { 
            // Returns the types with the casing they were stored with, not the upper-cased lookup
            // keys.
            get 
            {
                string[] lReturn = new string[m_applicableTypes.Count];
                int i = 0;
                foreach (string strType in m_applicableTypes.Values)
                {
                    lReturn[i] = strType;
                    i++;
                } 
                return lReturn; 
            } 
            set 
            {
                // Replaces the whole table. Two entries that differ only in case, such as "Fund"
                // and "FUND", collide on the upper-cased key and make Dictionary.Add throw
                // ArgumentException. A null array throws as well.
                m_applicableTypes = new Dictionary<string,string>(value.Length);
                for (int i = 0; i < value.Length; i++)
                {
                    m_applicableTypes.Add(value[i].ToUpper(), value[i]);
                }
            } 
        }

        [XmlIgnore]
        public bool IsMetricDate
        {
            get 
            {   
                // The result is computed on the first read and cached. Changing
                // ApplicableModifierNames afterwards does not change what this returns.
                if (!m_isMetricDate.HasValue)
                {
                    m_isMetricDate = false;
                    if (ApplicableModifierNames != null)
                    {
                        foreach(ApplicablePropertyModifier applicableModifier in ApplicableModifierNames)
                        {
                            if (applicableModifier.IsMetricDate)
                            {
                                m_isMetricDate = true;
                                break;
                            }
                        }
                    }
                }
                return m_isMetricDate.Value; 
            }
        }

        internal PropertyDefinition createPropertyDefinition()
        {
            // Builds the definition from the raw stored name and short display name, without the
            // namespace and without any fallback. Unset numeric and string flags become false.
            PropertyDefinition lDefinition = new PropertyDefinition(m_name, m_shortDisplayName, -1);
            lDefinition.IsNumericValue = m_isNumericValue.HasValue ? m_isNumericValue.Value : false;
            lDefinition.IsStringValue = m_isStringValue.HasValue ? m_isStringValue.Value : false;
            return lDefinition;
        }

        internal PropertyDefinition clonePropertyDefinition(PropertyDefinition original)
        {
            // Use the Name with namespace here, because the Name may differ. 
            PropertyDefinition liDDefinition = original.clone();
            // The clone takes the namespaced name and the effective CodeName, so several
            // namespaced properties can share one original definition under different names.
            liDDefinition.Name = NameWithNamespace;
            liDDefinition.CodeName = CodeName;
            return liDDefinition;
        }

        /// <summary>
        /// In the nullable and reference fields below, null means "not overridden here". The
        /// getters above then read the PropertyDefinition instead.
        /// </summary>
        bool m_latestDataOnly = false;
        string m_defaultModifier;
        string m_mandatoryModifier;
        bool? m_ignoreFilters;
        int? m_resultIndex;
        string m_name;
        string m_shortDisplayName;
        string m_longDisplayName;
        string m_codeName;
        string m_description;
        string m_units;
        double? m_scaleFactor;
        string m_formatString;
        bool? m_isCurrencyValue;
        bool? m_isDateValue;
        bool? m_isStringValue;
        bool? m_isNumericValue;
        bool m_applyCurrencyExchangeRate = true;
        bool? m_isDateDependent;
        bool? m_isExplicit;
        bool? m_isModifierMandatoryForRange = null;
        bool? m_deprecated;
        string m_toolTipFormatString;
        double? m_toolTipScaleFactor;
        string m_toolTipUnits;
        /// <summary>
        /// These collections start empty rather than null, so the support checks and
        /// ApplicablePropertyFilters can be used before any assignment.
        /// </summary>
        PropertyModifierList m_applicableModifiers = new PropertyModifierList();
        PropertyFilterList m_applicableFilters = new PropertyFilterList();
        Dictionary<string, string> m_applicableTypes = new Dictionary<string, string>();
        PropertyDefinition m_propertyDefinition;
        PropertyGroupList m_groups;
        string[] m_groupNames;
        ApplicablePropertyModifier[] m_applicableModifierNames;
        string[] m_applicableFilterNames;
        ExternalNameList m_externalNames = null;
        string m_classification;
        bool? m_isMetricDate = null;
        string m_namespace;
        string m_missingValueDefault;
        List<ApplicablePropertyFilter> m_applicablePropertyFilters = new List<ApplicablePropertyFilter>();
    }
}

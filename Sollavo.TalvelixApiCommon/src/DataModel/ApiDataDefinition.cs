/*
 * Describes one kind of data as read from XML: its attributes carry the data type, namespace,
 * ranking limits and flags, and its Properties element carries the ApiPropertyList. The
 * [XmlIgnore] setters are linking steps: each walks m_properties and resolves the names stored on
 * every ApiProperty (definitions, groups, date restrictions, modifiers, filters) against a shared
 * lookup list, then attaches the resolved objects to that property. Because they iterate
 * m_properties, Properties must be assigned before any of them is called. ApiIdentifiers resolves
 * only the names in IdentifierNames, so IdentifierNames must be set first. SupportsRanking,
 * SupportedIdentifiers and supportsIdentifierType read only m_identifierTypes, so they report
 * nothing until ApiIdentifiers has been set.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Sollavo.Util.Properties;

namespace Sollavo.TalvelixApiCommon.DataModel
{

    public class ApiDataDefinition : BaseElement
    {

        /// <summary>
        /// Dereferenced without a null check by every linking setter, so it must be assigned before
        /// they are called.
        /// </summary>
        private ApiPropertyList m_properties;
        private PropertyDefinitionList<PropertyDefinition> m_definitions;

        private string m_namespaceAlias;

        private string m_type = "INSTRUMENT";
        private string m_namespace = "Instrument";
        /// <summary>
        /// Raw identifier names from the XML IdentifierTypes array; they stay unresolved until the
        /// ApiIdentifiers setter looks them up.
        /// </summary>
        private string[] m_identifierNames;

        private string m_displayName;
        private string m_description;
        private string m_codeName;
        private string[] m_groupNames;

        /// <summary>
        /// Case-insensitive keys, so supportsIdentifierType("isin") and
        /// supportsIdentifierType("ISIN") give the same answer. Because entries are added with Add,
        /// a name listed twice, in any casing, throws ArgumentException.
        /// </summary>
        private Dictionary<string, ApiIdentifier> m_identifierTypes = new Dictionary<string, ApiIdentifier>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Read by ApiMethodDefinition.retrieveTopPriorityDefinition, which tries the values 1 to
        /// 99 in turn, so the default of 0 is never chosen by that search.
        /// </summary>
        private int m_priority;

        private int m_maxRank = 20; //no. of periods supported
        private int m_defaultRankRange = 20; // default number of periods to retrieve
        private int m_maxRankRange = 1000; //max number of periods to retrieve
        /// <summary>
        /// Keyed by RankType; the RankMaximumForXml setter replaces the whole set.
        /// </summary>
        private RankMaximumSet m_rankMaximums = new RankMaximumSet();

        private PropertyGroupList m_propertyGroups;
        private bool m_autoAddProperties;
        private bool m_xsdSharedElement = true;
        private bool m_sortByDisplayName;
        private string m_preserveApiDataTypeAsList = String.Empty;

        public ApiDataDefinition()
        {

        }

        [XmlAttribute("dataType")]
        public string DataType
        {
            get { return m_type; }
            set { m_type = value; }
        }

        [XmlAttribute("namespace")]
        public string Namespace
        {
            get { return m_namespace; }
            set { m_namespace = value; }
        }

        [XmlAttribute("namespaceAlias")]
        public string NamespaceAlias
        {
            get { return m_namespaceAlias; }
            set { m_namespaceAlias = value; }
        }

        [XmlAttribute("preserveApiDataTypeAsList")]
        public string PreserveApiDataTypeAsList
        {
            get { return m_preserveApiDataTypeAsList; }
            set { m_preserveApiDataTypeAsList = value; }
        }

        [XmlAttribute(AttributeName="codeName")]
        public string CodeName
        {
            get
            {
                // Computed lazily from Namespace with its spaces removed, e.g. "Instrument Data"
                // gives "InstrumentData". The result is cached in the field, so a later change to
                // Namespace does not change it.
                if (String.IsNullOrEmpty(m_codeName))
                {
                    m_codeName = m_namespace.Replace(" ", "");
                }
                return m_codeName;
            }
            set { m_codeName = value; }
        }

        [XmlAttribute(AttributeName="displayName")]
        public string DisplayName
        {
            get
            {
                // Falls back to Namespace and caches it, so a later Namespace change is not
                // reflected here.
                if (String.IsNullOrEmpty(m_displayName))
                {
                    m_displayName = m_namespace;
                }
                return m_displayName;
            }
            set { m_displayName = value; }
        }

        [XmlAttribute(AttributeName = "description")]
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        [XmlAttribute("maxRank")]
        public int MaxRank
        {
            // Also used by the RankMaximumForXml setter to replace a MaximumRanking of -1, using
            // whatever value this holds when that setter runs.
            get { return m_maxRank; }
            set { m_maxRank = value; }
        }

        [XmlAttribute("defaultRankRange")]
        public int DefaultRankRange
        {
            get { return m_defaultRankRange; }
            set { m_defaultRankRange = value; }
        }

        [XmlAttribute("maxRankRange")]
        public int MaxRankRange
        {
            get { return m_maxRankRange; }
            set { m_maxRankRange = value; }
        }

        [XmlAttribute("priority")]
        public int Priority
        {
            get { return m_priority; }
            set { m_priority = value; }
        }

        [XmlAttribute("xsdSharedElement")]
        public bool XsdSharedElement
        {
            get { return m_xsdSharedElement; }
            set { m_xsdSharedElement = value; }
        }

        [XmlAttribute("autoAddProperties")]
        public bool AutoAddProperties
        {
            get { return m_autoAddProperties; }
            set { m_autoAddProperties = value; }
        }

        [XmlAttribute("sortByDisplayName")]
        public bool SortByDisplayName
        {
            get { return m_sortByDisplayName; }
            set { m_sortByDisplayName = value; }
        }

        [XmlIgnore]
        public bool SupportsRanking
        {
            get
            {
                // True as soon as any resolved identifier supports ranking; false when no
                // identifiers have been resolved yet.
                bool supportsRanking = false;
                foreach (ApiIdentifier identifier in m_identifierTypes.Values)
                {
                    if (identifier.SupportsRanking)
                    {
                        supportsRanking = true;
                        break;
                    }
                }
                return supportsRanking;
            }
        }

        [XmlIgnore]
        public PropertyDefinitionList<PropertyDefinition> PropertyDefinitions
        {
            get { return m_definitions; }
            set
            {
                // The given list is modified: missing definitions are added to it. Each property
                // is first looked up by its namespaced name, then by its plain name. If neither
                // lookup finds it, a new definition is created from the property. If only the
                // plain name matches and the property has a namespace, a clone of the match is
                // added, so the namespaced property does not share the plain definition.
                m_definitions = value;
                foreach (ApiProperty property in m_properties.Values)
                {
                    PropertyDefinition def = m_definitions.Find(property.NameWithNamespace);
                    if (def == null)
                    {
                        def = m_definitions.Find(property.Name);
                        if(def == null)
                        { 
                            def = property.createPropertyDefinition();
                            m_definitions.Add(def);
                        }
                        else if(!String.IsNullOrEmpty(property.Namespace))
                        {
                            def = property.clonePropertyDefinition(def);
                            m_definitions.Add(def);
                        }
                    }
                    property.PropertyDefinition = def;
                }

                // Sorting happens after linking, so each property already carries its
                // PropertyDefinition when it is sorted.
                if (m_properties != null && this.SortByDisplayName)
                {
                    m_properties.SortItemsByDisplayName();
                }

            }
        }

        [XmlIgnore]
        public PropertyGroupList PropertyGroups
        {
            get { return m_propertyGroups; }
            set
            {
                // Each property receives a fresh list. Group names that are not found are skipped.
                // A property left with no groups gets DefaultGroup, or an empty list if there is
                // no default group.
                m_propertyGroups = value;
                foreach (ApiProperty property in m_properties.Values)
                {
                    PropertyGroupList groups = new PropertyGroupList();
                    if (property.GroupNames != null)
                    {
                        foreach (String groupName in property.GroupNames)
                        {
                            PropertyGroup group = m_propertyGroups.Find(groupName);
                            if (group != null)
                            {
                                groups.Add(group);
                            }
                        }
                    }
                    if (groups.Count == 0 && m_propertyGroups.DefaultGroup != null)
                    {
                        groups.Add(m_propertyGroups.DefaultGroup) ;
                    }
                    property.Groups = groups;
                }
            }
        }

        [XmlIgnore]
        public ApiIdentifierList ApiIdentifiers
        {
            set
            {
                // Does nothing unless both IdentifierNames and the given list are present. Names
                // not found in the list are skipped. Each match is stored as its own Clone(),
                // keyed by the name as written in IdentifierNames. Calling this setter twice
                // re-adds the same keys and throws.
                if (m_identifierNames != null && value != null)
                {
                    foreach (String idName in m_identifierNames)
                    {
                        ApiIdentifier id = value.Find(idName);
                        if (id != null)
                        {
                            m_identifierTypes.Add(idName, id.Clone());
                        }
                    }
                }
            }
        }

        [XmlIgnore]
        public ApiIdentifierList SupportedIdentifiers
        {
            get
            {
                // A new list is built on each call, but it holds the same ApiIdentifier objects as
                // the dictionary.
                ApiIdentifierList lst = new ApiIdentifierList();
                foreach (ApiIdentifier ider in m_identifierTypes.Values)
                {
                    lst.Add(ider);
                }
                return lst;
            }
        }

        [XmlIgnore]
        public DateRestrictionSetList DateRestrictions
        {
            set
            {
                // Only properties that name a restriction are touched; a name not found in the
                // given list leaves that property's current DateRestriction as it is.
                foreach (ApiProperty property in m_properties.Values)
                {
                    if (!String.IsNullOrEmpty(property.DateRestrictionName))
                    {
                        DateRestrictionSet restrictions = value.Find(property.DateRestrictionName);
                        if (restrictions != null) {
                            property.DateRestriction = restrictions;
                        }
                    }
                }
            }
        }

        [XmlIgnore]
        public Dictionary<string, ApiIdentifier> IdentifierTypes
        {
            get { return m_identifierTypes ; }
        }
     

        [XmlIgnore]
        public PropertyModifierList PropertyModifiers
        {
            set
            {
                // Each property's ApplicableModifiers is replaced; a property with no modifier
                // names gets an empty list, and names that are not found are skipped.
                foreach (ApiProperty property in m_properties.Values)
                {

                    PropertyModifierList modiferList = new PropertyModifierList();
                    if (property.ApplicableModifierNames != null)
                    {
                        foreach (ApplicablePropertyModifier applicableModifier in property.ApplicableModifierNames)
                        {
                            PropertyModifier modifier = value.Find(applicableModifier.Name);

                            if (modifier != null)
                            {
                                // Only ranged or metric-date modifiers are cloned before being
                                // changed; every other property shares the single modifier
                                // instance from the given list.
                                if (applicableModifier.IsRanged || applicableModifier.IsMetricDate)
                                {
                                    //clone one
                                    PropertyModifier clonedModifier = modifier.Clone();

                                    //Set any ranges
                                    if (applicableModifier.IsRanged)
                                    {
                                        clonedModifier.RangeMin = applicableModifier.RangeMin;
                                        clonedModifier.RangeMax = applicableModifier.RangeMax;
                                    }

                                    //Remove some values if a metric and date
                                    //We need to do this as we can't remove the runtime values
                                    if (applicableModifier.IsMetricDate)
                                    {
                                        //(e.g. Min, Max & Quarter End)
                                        clonedModifier.AvailableValues.Remove("Average");
                                        clonedModifier.AvailableValues.Remove("Total");
                                    }

                                    modiferList.Add(clonedModifier);
                                }
                                else
                                {
                                    modiferList.Add(modifier);
                                }

                             }
                        }
                    }
                    // Replaces whatever modifiers the property had before.
                    property.ApplicableModifiers = modiferList;
                }
            }
        }

        [XmlIgnore]
        public PropertyFilterList PropertyFilters
        {
            set
            {
                foreach (ApiProperty property in m_properties.Values)
                {
                    PropertyFilterList filterList = new PropertyFilterList();
                    if (property.ApplicableFilterNames != null)
                    {
                        foreach (String filterName in property.ApplicableFilterNames)
                        {
                            //Create a copy for the property
                            PropertyFilter filter = value.Find(filterName);
                            if (filter != null)
                            {
                                // Copied through the copy constructor, so the per-property
                                // Category override below does not change the shared filter seen
                                // by other properties.
                                filter = new PropertyFilter(filter);

                                //Pull out the category for this filter and property from the XML settings.
                                ApplicablePropertyFilter xmlFilter = property.ApplicablePropertyFilters.Find(a => a.Value == filterName);
                                if (xmlFilter != null && xmlFilter.Category != null)
                                {
                                    //This is the category for this property and filter, overriding the filters default category
                                    filter.Category = xmlFilter.Category;
                                }
                                filterList.Add(filter);
                            }
                        }
                    }
                    // Replaces the property's filters; a property with no filter names gets an
                    // empty list.
                    property.ApplicableFilters = filterList;
                }
            }
        }

        [XmlIgnore]
        public bool SupportsFilters
        {
            get
            {
                // Checks the raw ApplicableFilterNames rather than the resolved filters, so this
                // is true even before PropertyFilters is set and even if none of the names
                // resolve.
                bool support = false;

                foreach (ApiProperty property in Properties.Values)
                {
                    if (property.ApplicableFilterNames != null && property.ApplicableFilterNames.Length > 0)
                    {
                        support = true;
                        break;
                    }
                }

                return support;
            }
        }



        /// <summary>
        /// Serialized as an element, not an attribute; it must be set before any of the linking
        /// setters above.
        /// </summary>
        public ApiPropertyList Properties
        {
            get { return m_properties; }
            set { m_properties = value; }
        }

        [XmlIgnore]
        public RankMaximumSet RankMaximums
        {
            get { return m_rankMaximums; }
            set { m_rankMaximums = value; }
        }

        [XmlArray("Groups")]
        [XmlArrayItem("Group")]
        public string[] GroupNames
        {
            get { return m_groupNames; }
            set { m_groupNames = value; }
        }

        /// <summary>
        /// Ensures that all properties have a category if the data definition has a default category.
        /// </summary>
        internal void updatePropertyCategories()
        {
            if (!string.IsNullOrEmpty(Category))
            {
                foreach (ApiProperty property in Properties.Properties)
                {
                    // Only blank categories are filled in; a property's own category always wins.
                    if (string.IsNullOrEmpty(property.Category))
                    {
                        property.Category = Category;
                    }
                }

            }
        }

        [XmlArray("RankMaximums")]
        [XmlArrayItem("RankMaximum")]
        public RankMaximum[] RankMaximumForXml
        {
            get
            {
                // Copies the values into an array in dictionary enumeration order for
                // serialization.
                RankMaximum[] RMs = new RankMaximum[m_rankMaximums.Count];
                int RMCount = 0;
                foreach (RankMaximum RM in m_rankMaximums.Values)
                {
                    RMs[RMCount] = RM;
                    RMCount++;
                }
                return RMs;
            }
            set
            {
                // Rebuilds the set from the XML array. A MaximumRanking of -1 is replaced by the
                // current MaxRank, e.g. with maxRank 20 it becomes 20, and the item itself is
                // changed. A RankType that appears twice throws on Add.
                m_rankMaximums = new RankMaximumSet(value.Length) ;
                for (int i = 0; i < value.Length; i++)
                {
                    RankMaximum q = value[i];
                    if (q.MaximumRanking == -1)
                    {
                        q.MaximumRanking = m_maxRank;
                    }
                    m_rankMaximums.Add(q.RankType, q);
                }
            }
        }


        [XmlArray("IdentifierTypes")]
        [XmlArrayItem("IdentifierType")]
        public string[] IdentifierNames
        {
            get { return m_identifierNames; }
            set { m_identifierNames = value; }
        }

        public Boolean supportsIdentifierType(String type)
        {
            // Case-insensitive because of the dictionary's comparer; always false before
            // ApiIdentifiers has been set.
            return m_identifierTypes.ContainsKey(type);
        }

    }

 }

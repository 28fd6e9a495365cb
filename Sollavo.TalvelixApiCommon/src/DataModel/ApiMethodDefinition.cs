using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Sollavo.Util.Properties;

using Sollavo.TalvelixApiCommon;

namespace Sollavo.TalvelixApiCommon.DataModel
{

    /// <summary>
    /// Describes one API method and the data sets it can return, keyed by data type.
    /// </summary>
    public class ApiMethodDefinition:BaseElement
    {

        public const string ID_TYPE_DATATYPE = "DATATYPE";

        private string m_methodName;
        private string m_alias;
        private string m_namespace;
        private string m_defaultDefinitionNamespace;

        private Dictionary<string, ApiDataDefinition> m_dataDefinitions;

        private string m_displayName;
        private string m_description;
        private string m_codeName;

        private DataType m_updateType = DataType.Data;
        private string m_updateDataType = "Data";

        public ApiMethodDefinition()
        {

        }

        /// <summary>
        /// This method takes an input of either a datatype string, a namespace string or an instrument identifier
        /// and returns the appropriate ApiDataDefinition object suitiable to describe the data.
        /// </summary>
        /// <returns>An ApiDataDefinition</returns>
        public ApiDataDefinition findDataDefinition(String searchString)
        {
            // An exact data type match wins over any identifier match; among identifier matches
            // the last one seen is kept.
            ApiDataDefinition defaultDefinition = null;
            ApiDataDefinition dataDefinition = null;

            foreach (ApiDataDefinition definition in m_dataDefinitions.Values)
            {
                //Check if we have a data type match
                if (String.Compare(definition.DataType, searchString, true) == 0)
                {
                    dataDefinition = definition;
                    break; //Exit for each loop
                }

                //Check if we have a supported identifier
                if (definition.supportsIdentifierType(searchString))
                {
                    defaultDefinition = definition;
                }
            }

            if (dataDefinition != null)
            {
                return dataDefinition;
            }
            else
            {
                return defaultDefinition;
            }
        }


        /// <summary>
        /// This method takes an input queryitem and returns the correct api definition based upon it's identifiers to use.
        /// </summary>
        /// <returns>An ApiDataDefinition</returns>
        public ApiDataDefinition findDataDefinition(QueryItem item)
        {
            Dictionary<string, string> identifiers = new Dictionary<string, string>();

            foreach (ItemIdentifier identifier in item.Identifiers)
            {
                // Upper-cased so keys compare with ID_TYPE_DATATYPE; repeated types keep the first
                // value.
                string key = identifier.Type.ToUpper();
                string value = identifier.Value;

                //Check for duplicates, first in wins
                if (!identifiers.ContainsKey(key))
                {
                    identifiers.Add(key, value);
                }
            }

            return findDataDefinition(identifiers);
        }

        /// <summary>
        /// This method takes an input of a dictionary of identifiers and returns the most
        /// appropriate data definition to use based upon the data type (from the ID_TYPE_DATATYPE identifier)
        /// and the identifier types.
        /// </summary>
        /// <returns>An ApiDataDefinition</returns>
        public ApiDataDefinition findDataDefinition(Dictionary<string, string> identifiers)
        {

            /* Create a list of definitions which support these identifiers, noting if
             * the data type is used and supported.
             */
            List<ApiDataDefinition> definitions = new List<ApiDataDefinition>();

            foreach (ApiDataDefinition definition in m_dataDefinitions.Values)
            {
                bool identifierSupportedInMethod = false;
                bool dataTypePassedAsIdentifer = false;

                // A definition qualifies only if it supports every identifier passed; any
                // unsupported key drops it. An empty dictionary leaves it unqualified, so the
                // result is null.
                foreach (string key in identifiers.Keys)
                {
                    string value = identifiers[key];

                    //Check if we have a supported identifier
                    if (definition.supportsIdentifierType(key))
                    {
                        identifierSupportedInMethod = true;

                        // A DATATYPE identifier naming this definition's own data type is taken as
                        // an explicit choice and returned at once.
                        if (key.Equals(ID_TYPE_DATATYPE, StringComparison.InvariantCultureIgnoreCase) && value.Equals(definition.DataType, StringComparison.InvariantCultureIgnoreCase))
                        {
                            dataTypePassedAsIdentifer = true;
                        }

                    }
                    else
                    {
                        identifierSupportedInMethod = false;
                        break;
                    }
                }


                //Collect the possible candidates
                if (identifierSupportedInMethod)
                {
                    if (dataTypePassedAsIdentifer)
                    {
                        //Data type is both provided and identifier, return immediately as that is the clear match
                        return definition;
                    }
                    else
                    {
                        //Found a match, add the candidate to the list
                        definitions.Add(definition);
                    }
                }
            }

            /*
             * At this point we have a potential collected list of definitions that are
             * candidates that support the passed identifiers.  Depending upon the size
             * of the list at this point we need to do some further work.
             * 
             * For large lists, we can't guarantee that the input list of identifiers
             * aligns with what's supported. So we should try and align them, and look for
             * both the data type defintion name match and define a default set in XML
             * e.g. we choose "MidRate" instead of "IntradayData" which has identifiers
             * that make them both a match.
             */

            ApiDataDefinition dataDefinition = null;

            if (definitions.Count > 1)
            {
                /*If we have more than we need, we need to make sure there are no others
                 * that better fit the requirements by contaning the exact number of identifiers.
                 * e.g. IntradayData might support 3, Otherwise we have to pick the first MidRate data
                 * def, or a clearly defined default instead
                 */
                List<ApiDataDefinition> exact = new List<ApiDataDefinition>();

                /* 
                 * We need to remove 1 from the count if we add the data type definition to the search
                 * and it is not required.
                 */
                bool hasDataTypeIdentifier = identifiers.ContainsKey(ID_TYPE_DATATYPE);

                foreach (ApiDataDefinition definition in definitions)
                {
                    int idCount = definition.IdentifierTypes.Count;

                    // Without a DATATYPE identifier, that type is left out of the definition's
                    // count so it is not penalised for also accepting it. E.g. 3 identifier types
                    // including DATATYPE against 2 passed identifiers counts as exact.
                    if ((!hasDataTypeIdentifier) && (definition.IdentifierTypes.ContainsKey(ID_TYPE_DATATYPE)))
                    {
                        idCount = idCount - 1;
                    }

                    if (idCount == identifiers.Count)
                    {
                        exact.Add(definition);
                    }
                }
                if (exact.Count > 1)
                {
                    dataDefinition = retrieveDefaultDefinition(exact);

                    if (dataDefinition == null)
                    {
                        dataDefinition = retrieveTopPriorityDefinition(exact);
                    }
                }
                else if (exact.Count == 1)
                {
                    dataDefinition = exact[0];
                }
                else
                {
                    // No exact fit: choose among all candidates, first by the configured default
                    // data type, then by priority.
                    dataDefinition = retrieveDefaultDefinition(definitions);

                    if (dataDefinition == null)
                    {
                        dataDefinition = retrieveTopPriorityDefinition(definitions);
                    }
                }
            }
            else if (definitions.Count == 1)
            {
                /*If we have a 1 to 1 relationship, we can be sure we have
                 * found the right match
                 */
                dataDefinition = definitions[0];
            }

            return dataDefinition;

        }

        public ApiDataDefinition findDataDefinitionByNamespace(String namespaceName)
        {

            ApiDataDefinition foundDefinition = null;

            foreach (ApiDataDefinition definition in m_dataDefinitions.Values)
            {

                if ((!String.IsNullOrEmpty(definition.Namespace) && String.Compare(definition.Namespace, namespaceName, true) == 0) ||
                    (!String.IsNullOrEmpty(definition.NamespaceAlias) && String.Compare(definition.NamespaceAlias, namespaceName, true) == 0))
                {
                    foundDefinition = definition;
                    break;
                }
            }

            return foundDefinition;
        }

        private ApiDataDefinition retrieveDefaultDefinition(List<ApiDataDefinition> definitions)
        {
            ApiDataDefinition lastFound = null;

            foreach (ApiDataDefinition definition in definitions)
            {
                // Compares the data type, not the namespace, with DefaultDefinitionNamespace,
                // ignoring case; the first match in list order wins.
                if (String.Compare(definition.DataType, DefaultDefinitionNamespace, true) == 0)
                {
                    lastFound = definition;
                    break;
                }
            }

            return lastFound;
        }

        private ApiDataDefinition retrieveTopPriorityDefinition(List<ApiDataDefinition> definitions)
        {
            /* Ok, we have no obvious right choice, so look for the highest priority. This is
             * a custom attribute at the data type level that tells us which one to use.
             */
            ApiDataDefinition lastFound = null;
            // Only priorities 1 to 99 are considered, lowest first; a definition with priority 0,
            // the default, or 100 and over is never chosen here, so the result can be null.
            for (int priority = 1; priority < 100; priority++)
            {
                foreach (ApiDataDefinition definition in definitions)
                {
                    if (definition.Priority == priority)
                    {
                        lastFound = definition;
                        break;
                    }
                }

                if (lastFound != null)
                {
                    break;
                }
            }

            return lastFound;
        }



        [XmlAttribute("method")]
        public string MethodName
        {
            get { return m_methodName; }
            set { m_methodName = value; }
        }

        [XmlAttribute("namespace")]
        public string Namespace
        {
            get { return m_namespace; }
            set { m_namespace = value; }
        }

        [XmlAttribute("alias")]
        public string Alias
        {
            get { return m_alias; }
            set { m_alias = value; }
        }

        [XmlAttribute("codeName")]
        public string CodeName
        {
            get
            {
                if (String.IsNullOrEmpty(m_codeName))
                {
                    // Falls back to the method name without spaces and caches it; throws if
                    // MethodName is also null.
                    m_codeName = m_methodName.Replace(" ", "");
                }
                return m_codeName;
            }
            set { m_codeName = value; }
        }

        [XmlAttribute("displayName")]
        public string DisplayName
        {
            get
            {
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

        [XmlAttribute(AttributeName = "updateType")]
        public DataType UpdateType
        {
            get { return m_updateType; }
            // Setting the enum also overwrites UpdateDataType with its name, so when both are in
            // XML the later-read one wins.
            set {
                m_updateType = value; 
                m_updateDataType = m_updateType.ToString();
            }
        }

        [XmlAttribute(AttributeName = "updateDataType")]
        public string UpdateDataType
        {
            get { return m_updateDataType; }
            set { m_updateDataType = value; }
        }

        [XmlAttribute("defaultDefinitionNamespace")]
        public string DefaultDefinitionNamespace
        {
            get { return m_defaultDefinitionNamespace; }
            set { m_defaultDefinitionNamespace = value; }
        }

        [XmlElement("DataDefinition")]
        public ApiDataDefinition[] DataDefinitions
        {
            get {
                ApiDataDefinition[] DDs = new ApiDataDefinition[m_dataDefinitions.Count];
                int DDCount = 0;
                foreach (ApiDataDefinition DD in m_dataDefinitions.Values)
                {
                    DDs[DDCount] = DD;
                    DDCount++;
                }
                return DDs;
            }
            set
            {
                // Keys are data types compared with case; a repeated data type makes Add throw.
                // Null input leaves an empty dictionary rather than null.
                m_dataDefinitions = new Dictionary<string, ApiDataDefinition>();
                if (value != null)
                {
                    for (int i = 0; i < value.Length; i++)
                    {
                        ApiDataDefinition q = value[i];
                        m_dataDefinitions.Add(q.DataType, q);
                    }
                }
            }
        }

    }

 }

/*
 * Wraps one parsed XML document with its source configuration and an XPath context, and answers
 * node and property queries against it. getDataNodes turns a configured node name into a compiled
 * XPath, applies any configured sort and keeps the matching navigators per name. getPropertyValue
 * builds XMLPropertyValue objects and keeps them keyed by the property's unique name. Clone gives
 * a copy with its own navigator and context clone and empty lookup maps. setContext pushes
 * variables into the context that later XPath evaluations read.
 */
using System;

using System.Collections.Generic;


using System.Xml.XPath;


namespace Sollavo.Util.Cache.XML
{

    public class XMLData
	{
        private XMLDataSourceConfig m_xmlDataSourceConfig;
        private XSLDynamicContext m_context;
        private XPathNavigator m_rootNode;

		/// <summary>
		/// Node lists keyed by node name, filled on first request and kept for the life of this
		/// object. An empty list marks a name that was already tried and matched nothing.
		/// </summary>
		private Dictionary<string, List<XPathNavigator>> m_nodeValueMap = new Dictionary<string, List<XPathNavigator>>();
        /// <summary>
        /// Property values keyed by XMLProperty.UniqueName, created lazily in getPropertyValue.
        /// </summary>
        public Dictionary<string, XMLPropertyValue> m_propertyValueMap = new Dictionary<string, XMLPropertyValue>();
        
        /// <summary>
        /// Used only by Clone, which sets the fields through an object initializer.
        /// </summary>
        private XMLData()
        {

        }
		public XMLData(XPathNavigator rootNode, XMLDataSourceConfig xmlDataSourceConfig, XSLDynamicContext context )
        {
            m_rootNode = rootNode;
            m_xmlDataSourceConfig = xmlDataSourceConfig;
            m_context = context;
        }

        /// <summary>
        /// The copy shares the source config but gets its own navigator and context clones. The
        /// field initializers give it empty node and property maps, so it re-evaluates queries on
        /// first use.
        /// </summary>
        public XMLData Clone()
        {
            return new XMLData()
            {
                m_rootNode = m_rootNode.Clone(),
                m_context = m_context.Clone(),
                m_xmlDataSourceConfig = m_xmlDataSourceConfig
            };
        }

        public XMLProperty getProperty(string propertyNamespace, string propertyName)
        {
            return m_xmlDataSourceConfig.FindProperty(propertyNamespace, propertyName);
        }

        public bool isValidProperty(string propertyNamespace, string propertyName)
        {
            bool isValid = false;
            XMLProperty prop = m_xmlDataSourceConfig.FindProperty(propertyNamespace, propertyName);
            // A property counts as valid only when the config knows it and it has a compiled value
            // path; a known property without one gives false.
            if (prop != null && prop.CompiledValuePath != null)
            {
                isValid = true;
            }
            return isValid;
        }
 

        internal void setContext(XMLDataContext dataContext)
        {
            // Node lists are kept after their first evaluation, so variables set here change only
            // node names not yet requested on this object.
            foreach (string key in dataContext.Variables.Keys)
            {
                m_context.SetVariable(key, dataContext.Variables[key]);
            }
        }

        internal XSLDynamicContext Context
        {
            get { return m_context; }
        }

        internal XMLPropertyValue getPropertyValue(string propertyNamespace, string propertyName)
        {
            XMLPropertyValue propertyValue = null;
            
            // The map is keyed by UniqueName, so this first lookup hits only when the requested
            // name equals a stored unique name. Otherwise the property is resolved and checked
            // again under its UniqueName.
            if (!m_propertyValueMap.TryGetValue(propertyName, out propertyValue))
            {
                XMLProperty prop = getProperty(propertyNamespace, propertyName);
                if (prop != null && !m_propertyValueMap.TryGetValue(prop.UniqueName, out propertyValue))
                {
                    // Reached only when the config knows the property; for an unknown one nothing
                    // is stored and null is returned.
                    propertyValue = new XMLPropertyValue(this, prop);
                    m_propertyValueMap.Add(prop.UniqueName, propertyValue);
                }
            }
            return propertyValue;


        }       

        internal List<XPathNavigator> getDataNodes(string nodeName, out XMLDataKey.Error error)
        {
            List<XPathNavigator> rtnValue = null;
            List<XPathNavigator> xpathNodeList = null;
            error = XMLDataKey.Error.NO_ERROR;

            if (!m_nodeValueMap.TryGetValue(nodeName, out xpathNodeList))
            {
                // Never tried to get the data before.
                // Create an empty entry for it
                xpathNodeList = new List<XPathNavigator>();
                // The empty list is stored before the config lookup. A second call for an unknown
                // name therefore finds it and reports NO_NODE_DATA_ERROR rather than
                // MISSING_NODE_CONFIG_ERROR.
                m_nodeValueMap.Add(nodeName, xpathNodeList);

                XMLDataNodeConfig nodeConfig = m_xmlDataSourceConfig.FindNode(nodeName);
               

                if (nodeConfig != null)
                {                   
                    // Compiled expressions are cloned before SetContext and AddSort, so the copies
                    // held by the node config are not bound to this document's context or given
                    // its sort.
                    XPathExpression xpath = nodeConfig.CompiledPath.Clone();
                    xpath.SetContext(m_context);

                    XPathNodeIterator nodeIter;
                    
                    if ( nodeConfig.CompiledSortPath != null )
                    {
                        XPathExpression sortPath = nodeConfig.CompiledSortPath.Clone();
                        sortPath.SetContext(m_context);

                       
                        XPathExpression sortOrderPath = nodeConfig.CompiledSortOrder.Clone();
                        sortOrderPath.SetContext(m_context);
                        // The order comes from evaluating an expression on the document, and a
                        // non-string result or an empty string keeps Ascending. Enum.TryParse here
                        // is case-sensitive, so "Descending" sorts descending while "descending"
                        // or "desc" fall back to Ascending.
                        string sortOrderStr = m_rootNode.Evaluate(sortOrderPath) as string;
                        XmlSortOrder sortOrder = XmlSortOrder.Ascending;
                        if ( !string.IsNullOrEmpty(sortOrderStr))
                        {
                            if (!Enum.TryParse(sortOrderStr, out sortOrder))
                            {
                                sortOrder = XmlSortOrder.Ascending;
                            }
                        }

                        // A comparer supplied by the config takes priority. Otherwise a built-in
                        // sort is used, numeric only for SortDataType.Number and text for
                        // everything else.
                        System.Collections.IComparer comparer = nodeConfig.getSortComparer(m_context, sortOrder);
                        if (comparer != null)
                        {
                            xpath.AddSort(sortPath, comparer);
                        }
                        else
                        {
                            XmlDataType sortType = XmlDataType.Text;

                            if (nodeConfig.SortType == XMLDataNodeConfig.SortDataType.Number)
                            {
                                sortType = XmlDataType.Number;
                            }

                            xpath.AddSort(sortPath, sortOrder, XmlCaseOrder.None, string.Empty, sortType);
                        }
                    }
                    


                    nodeIter = m_rootNode.Select(xpath);
                    while (nodeIter.MoveNext())
                    {
                        XPathNavigator navi = nodeIter.Current;
                        // Current is repositioned as the iterator advances, so each node is cloned
                        // to keep a stable navigator in the list.
                        xpathNodeList.Add(navi.Clone());
                    }                    
                }
                else
                {
                    // Unknown Node Name
                    error = XMLDataKey.Error.MISSING_NODE_CONFIG_ERROR;

                    return null;
                }
            }

            // A name whose query matched nothing returns null with NO_NODE_DATA_ERROR, both on the
            // first call and on every later call.
            if (xpathNodeList.Count > 0)
            {
                rtnValue = xpathNodeList;
            }
            else
            {
                error = XMLDataKey.Error.NO_NODE_DATA_ERROR;
            }

            return rtnValue;
        }
    }
}

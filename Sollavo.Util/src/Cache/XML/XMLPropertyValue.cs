/*
 * Evaluates one configured property against the data nodes of an XMLData instance and caches the
 * results by index. getValue asks the XMLData for the nodes of the property's namespace, then
 * either returns a cached value or walks the nodes to the requested index, storing the values it
 * passes. With aggregate set, it walks to the end and returns the whole list. Once any evaluation
 * throws, the instance answers DATA_ERROR on every later call.
 */
using System.Collections.Generic;
using System.Xml.XPath;
namespace Sollavo.Util.Cache.XML
{
    public class XMLPropertyValue
    {
        XMLProperty m_xmlProperty;
        XMLData m_xmlData;
        XPathExpression m_xPathExpression;
        bool m_inError;
        /// <summary>
        /// Set once a scan has run past the last node, meaning the cache holds every value there
        /// is.
        /// </summary>
        private bool m_hasAllValues = false;
        List<System.Object> m_values = new List<System.Object>();

        public XMLPropertyValue(XMLData xmlData, XMLProperty xmlProperty)
        {
            // The compiled expression is cloned so that setting the data's context on it leaves
            // the expression held by the shared XMLProperty alone. The property must therefore
            // have a compiled value path.
            m_xPathExpression = xmlProperty.CompiledValuePath.Clone();
            m_xmlData = xmlData;
            m_xmlProperty = xmlProperty;
            m_xPathExpression.SetContext(xmlData.Context);
        }

        public XMLProperty Property
        {
            get { return m_xmlProperty; }
        }

        public string getValueAsString(int index, out XMLDataKey.Error error)
        {
            object data = getValue(index, out error);
            if (data != null)
            {
                return data.ToString();
            }
            return null;

        }

        public object getValue(int index, out XMLDataKey.Error error, bool aggregate = false)
        {
            error = XMLDataKey.Error.NO_ERROR;

            if (m_inError)
            {
                error = XMLDataKey.Error.DATA_ERROR;
                return null;
            }

            if (index < 0)
            {
                error = XMLDataKey.Error.INDEX_OUT_OF_RANGE_ERROR;
                return null;
            }

            object result = null;

            List<XPathNavigator> nodes = m_xmlData.getDataNodes(m_xmlProperty.Namespace, out error);
            if (error != XMLDataKey.Error.NO_ERROR)
            {
                return null;
            }

            
            if (aggregate)
            {
                // Aggregate sets the index past any possible value index so that the scan collects
                // every value and then returns the whole list.
                index = int.MaxValue;
            }
            var valueCachedList = m_values;
            int counter = 0;
            int maxIndex = valueCachedList.Count - 1;
            // Requests past the end of a complete cache are answered from the cache alone: the
            // live list itself for aggregate, INDEX_OUT_OF_RANGE_ERROR otherwise.
            if (m_hasAllValues && index > maxIndex)
            {
                if (aggregate)
                {
                    result = valueCachedList;
                }
                else
                {
                    error = XMLDataKey.Error.INDEX_OUT_OF_RANGE_ERROR;
                }
            }
            else if (index <= maxIndex)
            {
                result = valueCachedList[index];
            }
            else if (m_xmlProperty.ValuePath == "nodeCount")
            {
                // The special value path "nodeCount" returns the number of nodes, and the count is
                // not cached.
                result = nodes.Count;
            }
            else
            {
                try
                {

                    // For a scalar property, the expression is evaluated once on the node at
                    // position index. The cache is then reset to hold only that result and is
                    // marked complete.
                    if (m_xmlProperty.IsScalar)
                    {
                        bool found = false;
                        foreach (XPathNavigator matchedNode in nodes)
                        {
                            if (counter == index)
                            {
                                found = true;
                                result = matchedNode.Evaluate(m_xPathExpression);
                                if (maxIndex >= 0)
                                {
                                    valueCachedList.Clear();
                                }
                                valueCachedList.Add(result);
                                m_hasAllValues = true;
                                counter++;
                                break;
                            }
                            if (counter < index)
                            {
                                counter += 1;
                            }
                        }
                        if (!found)
                        {
                            m_hasAllValues = true;
                            if (aggregate)
                            {
                                result = valueCachedList;
                                found = true;
                            }
                        }

                        if (!found)
                        {
                            error = XMLDataKey.Error.INDEX_OUT_OF_RANGE_ERROR;
                        }
                    }
                    else
                    {

                        bool indexFound = false;
                        // iterate through the nodes (i.e. UserData) and get the value for each node (e.g. TaskName for each UserData))
                        foreach (XPathNavigator matchedNode in nodes)
                        {
                            // Positions count values across nodes in document order, and a node
                            // with no match takes one position holding null. For index 3 with
                            // nodes A (x, y), B (none) and C (z), the cache becomes [x, y, null,
                            // z] and z is returned.
                            XPathNodeIterator valueIter = matchedNode.Select(m_xPathExpression);
                            bool hasValue = valueIter.MoveNext();
                            if (!hasValue)
                            {
                                if (counter > maxIndex)
                                {
                                    valueCachedList.Insert(counter, null);
                                }
                                if (counter == index)
                                {
                                    result = null;
                                    indexFound = true;
                                    break;
                                }
                            }
                            else
                            {
                                while (hasValue)
                                {
                                    string resultStr = valueIter.Current.Value;
                                    // Only positions beyond the earlier cache are inserted,
                                    // because each scan restarts at the first node and would
                                    // otherwise store cached values again.
                                    if (counter > maxIndex)
                                    {
                                        valueCachedList.Insert(counter, resultStr);
                                    }

                                    if (counter == index)
                                    {
                                        result = resultStr;
                                        indexFound = true;
                                        break;
                                    }

                                    hasValue = valueIter.MoveNext();
                                    if (hasValue)
                                    {
                                        counter += 1;
                                    }
                                }
                            }
                            if (indexFound || (counter > index))
                            {
                                break;
                            }
                            // The counter only advances while below index, which stops the scan at
                            // the target. With aggregate the index is int.MaxValue, so every value
                            // is stored.
                            if (counter < index)
                            {
                                counter += 1;
                            }
                        }

                        if (!indexFound)
                        {
                            // Running out of nodes means every value is now cached.
                            m_hasAllValues = true;
                            if (aggregate)
                            {
                                result = valueCachedList;
                                indexFound = true;
                            }
                        }

                        if (!indexFound && counter <= index)
                        {
                            error = XMLDataKey.Error.INDEX_OUT_OF_RANGE_ERROR;
                        }
                    }
                }
                catch (System.Exception xpe)
                {
                    // The flag is never cleared, so this instance keeps returning DATA_ERROR.
                    this.m_inError = true;
                    error = XMLDataKey.Error.DATA_ERROR;
                    Util.Logging.LogHelper.log(xpe);
                }
            }

            return result;
        }
    }
}

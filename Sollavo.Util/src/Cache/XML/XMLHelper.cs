/*
 * Static helpers that derive and use property mappings for the configured XML data sources.
 * GenerateXPath loads each source's data and turns every attribute and text value into a path. It
 * attaches a new XMLProperty to the configured node whose predicate-free path is the longest
 * prefix of that value's path. GenerateApiProperties writes those properties into a
 * Root/MethodDefinitions document, with one MethodDefinition per source namespace and one
 * DataDefinition per source name. QueryXML reads property values per index through
 * XMLDataProvider.
 */
using Sollavo.Util;
using Sollavo.Util.BaseTypes;
using Sollavo.Util.Cache.XML;
using Sollavo.Util.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Sollavo.Util.Cache.XML
{
    public class XMLHelper
    {
        /// <summary>
        /// Two-space indentation with CRLF breaks; NewLineHandling.Replace also turns line breaks
        /// inside text into CRLF.
        /// </summary>
        public static string Format(XmlDocument doc)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = true,
                IndentChars = "  ",
                NewLineChars = "\r\n",
                NewLineHandling = NewLineHandling.Replace
            };
            using (XmlWriter writer = XmlWriter.Create(sb, settings))
            {
                // Disposing the writer at the end of the using block flushes it, so the
                // StringBuilder holds the whole document before it is read.
                doc.Save(writer);
            }
            return sb.ToString();
        }

        /// <summary>
        /// DescendantNodes of the document includes the root element, text and comments but not
        /// attributes, so each element's attributes are added separately. Every key is a distinct
        /// object, so Add meets no duplicate. A failure to load or walk is logged, and the entries
        /// gathered so far are returned; a document that fails to load yields an empty dictionary.
        /// </summary>
        public static Dictionary<XObject, string> GenerateXPathFromUrl(string url)
        {
            Dictionary<XObject, string> results = new Dictionary<XObject, string>();

            try
            {
                XDocument doc = XDocument.Load(url);

                foreach (XObject obj in doc.DescendantNodes())
                {
                    results.Add(obj, obj.GetXPath());
                    XElement element = obj as XElement;
                    if (element != null)
                    {
                        foreach (XAttribute attribute in element.Attributes())
                        {
                            results.Add(attribute, attribute.GetXPath());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.log(ex);
            }

            return results;
        }

        /// <summary>
        /// For every configured source, this builds a key from the given name/value pairs and loads
        /// the data at the URL XMLDataCache gives for it. Each attribute or text value found there
        /// becomes a property of its best-matching node, unless that node already knows the name.
        /// </summary>
        public static void GenerateXPath(Dictionary<string, object> keys)
        {
            foreach (XMLDataSourceConfig config in XMLDataConfig.getInstance().XMLSources)
            {
                XMLDataKey key = new XMLDataKey(config.Name, null);
                foreach (string k in keys.Keys)
                {
                    key.AddKey(k, keys[k]);
                }
                // A key that reports errors once the pairs are added skips the whole source.
                if (!key.HasErrors)
                {
                    string url = XMLDataCache.getInstance().getDataUrl(config, key);
                    Dictionary<XObject, string> results = GenerateXPathFromUrl(url);

                    XMLDataNodeConfig node = null;
                    foreach (XObject obj in results.Keys)
                    {
                        if (isProperty(obj))
                        {
                            // Predicates are stripped so an indexed value path such as
                            // /Root/Item[2]/Price compares with a node path written as /Root/Item.
                            string xPath = getNodeXPath(results[obj]);
                            string name = getPropertyName(obj);
                            int best = 0;
                            node = null;

                            // The longest node path that prefixes the value path wins: for
                            // /Root/Item/Price/@currency, a node at /Root/Item/Price beats one at
                            // /Root/Item.
                            foreach (XMLDataNodeConfig n in config.Nodes)
                            {
                                string nodePath = getNodeXPath(n.Path);
                                if (xPath.StartsWith(nodePath) && nodePath.Length > best)
                                {
                                    best = nodePath.Length;
                                    node = n;
                                }
                            }

                            // The node is reset per value, so a value with no prefix match
                            // is not attached to any node.
                            if (node != null)
                            {
                                // A name already known to the node is left as it is, so repeated
                                // values with one name add a single property.
                                XMLProperty prop = node.FindProperty(name);
                                if (prop == null)
                                {
                                    prop = new XMLProperty();
                                    prop.Name = name;
                                    prop.Namespace = node.Name;
                                    // The path is stored relative to the node; both sides are
                                    // stripped of predicates first so the prefix can be found.
                                    prop.ValuePath = getPropertyXPath(xPath, getNodeXPath(node.Path));

                                    node.AddProperty(prop);

                                    LogHelper.log(string.Format("{0} - {1} - {2}", node.Name, name, prop.ValuePath), LogLevel.INFO);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ensures Root and Root/MethodDefinitions exist, then adds for each source a
        /// MethodDefinition by namespace, a DataDefinition by name and a Properties list. Each
        /// lookup reuses an existing element, so running it again on the same document adds only
        /// what is new.
        /// </summary>
        public static void GenerateApiProperties(XmlDocument document)
        {
            XmlNode root = document.SelectSingleNode("/Root");
            if (root == null)
            {
                root = document.CreateElement("Root");
                document.AppendChild(root);
            }

            XmlNode methodDefinitions = document.SelectSingleNode("/Root/MethodDefinitions");
            if (methodDefinitions == null)
            {
                methodDefinitions = document.CreateElement("MethodDefinitions");
                root.AppendChild(methodDefinitions);
            }

            foreach (XMLDataSourceConfig source in XMLDataConfig.getInstance().XMLSources)
            {
                // Existing definitions are matched by attribute value, so earlier entries are
                // reused rather than duplicated.
                XmlNode methodDefinition = methodDefinitions.SelectSingleNode(string.Format("{0}[@method=\"{1}\"]", "MethodDefinition", source.Namespace));
                if (methodDefinition == null)
                {
                    methodDefinition = document.CreateElement("MethodDefinition");
                    XmlAttribute attr = document.CreateAttribute("method");
                    attr.Value = source.Namespace;
                    methodDefinition.Attributes.Append(attr);

                    attr = document.CreateAttribute("namespace");
                    attr.Value = source.Namespace;
                    methodDefinition.Attributes.Append(attr);

                    attr = document.CreateAttribute("defaultDefinitionNamespace");
                    attr.Value = source.Namespace;
                    methodDefinition.Attributes.Append(attr);

                    attr = document.CreateAttribute("displayName");
                    attr.Value = source.Namespace;
                    methodDefinition.Attributes.Append(attr);

                    attr = document.CreateAttribute("description");
                    attr.Value = source.Namespace;
                    methodDefinition.Attributes.Append(attr);

                    methodDefinitions.AppendChild(methodDefinition);
                }

                XmlNode dataDefinition = methodDefinition.SelectSingleNode(string.Format("{0}[@dataType=\"{1}\"]", "DataDefinition", source.Name));
                if (dataDefinition == null)
                {
                    dataDefinition = document.CreateElement("DataDefinition");
                    XmlAttribute attr = document.CreateAttribute("dataType");
                    attr.Value = source.Name;
                    dataDefinition.Attributes.Append(attr);

                    attr = document.CreateAttribute("namespace");
                    attr.Value = source.Name;
                    dataDefinition.Attributes.Append(attr);

                    attr = document.CreateAttribute("displayName");
                    attr.Value = source.Name;
                    dataDefinition.Attributes.Append(attr);

                    methodDefinition.AppendChild(dataDefinition);
                }

                // Each DataDefinition holds a single Properties child, created on first need.
                XmlNode properties = dataDefinition.SelectSingleNode(string.Format("{0}", "Properties"));
                if (properties == null)
                {
                    properties = document.CreateElement("Properties");
                    dataDefinition.AppendChild(properties);
                }

                foreach (XMLDataNodeConfig node in source.Nodes)
                {
                    foreach (XMLProperty property in node.Properties)
                    {
                        string propName = property.UniqueName;
                        // findProperty compares names ignoring case, so UniqueNames differing only
                        // in case share one Property element.
                        XmlElement property1 = findProperty(properties, propName);
                        if (property1 == null)
                        {
                            property1 = createApiPropertyElement(document, property);
                            properties.AppendChild(property1);

                            LogHelper.log(string.Format("{0} - {1} - {2}", source.Namespace, source.Name, propName, propName), LogLevel.INFO);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one dictionary per value index, up to maxIndex, mapping property name to string
        /// value. Each error-free key contributes those node properties of its source that lie in
        /// nameSpace, are listed in properties and are accepted by the provider. Keys with errors
        /// are only logged. With maxIndex 3 and one matching Price property, results holds three
        /// dictionaries, each with a Price entry.
        /// </summary>
        public static List<Dictionary<string, object>> QueryXML(List<XMLDataKey> keys, XMLDataContext dataContext, string nameSpace, List<string> properties, int maxIndex = 1)
        {
            List<Dictionary<string, object>> results = new List<Dictionary<string, object>>();

            // One provider, built from all keys and sharing the given context, serves every
            // lookup.
            XMLDataProvider provider = new XMLDataProvider(keys);
            provider.Context = dataContext;
            foreach (XMLDataKey key in keys)
            {
                if (!key.HasErrors)
                {
                    XMLDataSourceConfig source = XMLDataConfig.getInstance().getXMLConfig(key.Namespace);
                    LogHelper.log(string.Format("SOURCE - {0}\n", source.Name), LogLevel.INFO);

                    foreach (XMLDataNodeConfig node in source.Nodes)
                    {
                        foreach (XMLProperty property in node.Properties)
                        {
                            if (nameSpace == property.Namespace && properties.Contains(property.Name) && provider.isValidProperty(key, property.Namespace, property.Name))
                            {
                                for (int i = 0; i < maxIndex; i++)
                                {
                                    Dictionary<string, object> dict;
                                    // Index i's dictionary is made the first time any property
                                    // reaches i; by then all lower indices exist, so Count equals
                                    // i and Insert appends.
                                    if (results.Count > i)
                                    {
                                        dict = results[i];
                                    }
                                    else
                                    {
                                        dict = new Dictionary<string, object>();
                                        results.Insert(i, dict);
                                    }

                                    string val = provider.getValueAsString(key, property.Namespace, property.Name, i);
                                    // A null value with the key now reporting errors ends this
                                    // property's remaining indices. The dictionary for that index
                                    // was already made, so it can stay without this property. A
                                    // null value from a key without errors is stored as null.
                                    if (val == null && key.HasErrors)
                                    {
                                        break;
                                    }

                                    // If two keys or node configs supply the same property name
                                    // for one index, the later value replaces the earlier one.
                                    dict[property.Name] = val;
                                    LogHelper.log(string.Format("{0} - {1} - {2}", i, property.Name, val), LogLevel.INFO);
                                }
                            }

                        }
                    }
                }
                else
                {
                    // Lists the key's errors, comma-separated, in one warning.
                    LogHelper.log(string.Format("ERROR: {0} - {1}", key.Namespace, string.Join<XMLDataKey.Error>(",", key.Errors.ToArray())), LogLevel.WARNING);
                }
            }

            return results;
        }

        /// <summary>
        /// Downloads a schema as text and parses it with XmlSchema.Read, then walks the direct
        /// items of each top-level element's sequence.
        /// </summary>
        public static void LoadSchemas()
        {
            XmlSchema schema = null;
            
            using (WebClient client = new WebClient())
            using (StringReader reader = new StringReader(client.DownloadString("http://xml.equities.markit.com/Markit.Web/Schemas/7.0/etpEncyclopedia.xsd")))   
            {
                  // With a null handler, schema parse errors throw instead of being reported to a
                  // callback.
                  schema = XmlSchema.Read(reader, null);
            } 

            XmlSchemaObject rootObj = schema.Items[0];

            foreach (XmlSchemaElement el in schema.Items.OfType<XmlSchemaElement>())
            {
                XmlSchemaComplexType type = el.ElementSchemaType as XmlSchemaComplexType;
                if (type != null)
                {
                    XmlSchemaSequence seq = type.ContentTypeParticle as XmlSchemaSequence;
                    if (seq != null)
                    {
                        foreach (XmlSchemaObject item in seq.Items)
                        {
                            if (!item.GetType().Equals(typeof(XmlSchemaElement)) &&
                                !item.GetType().Equals(typeof(XmlSchemaSequence)) &&
                                !item.GetType().Equals(typeof(XmlSchemaAny)) &&
                                item.GetType().Equals(typeof(XmlSchemaChoice)))
                            {
                                XmlSchemaChoice choice = (XmlSchemaChoice)item;
                                foreach (XmlSchemaObject c in choice.Items)
                                {
                                }
                            }
                        }
                    }
                }
            }
        }

        private static bool hasProperty(XmlNode parentElement, string name)
        {
            return findProperty(parentElement, name) != null;
        }

        /// <summary>
        /// Scans only direct child elements and returns the first whose name attribute equals name,
        /// ignoring case; other children and elements without a name attribute are passed over.
        /// </summary>
        private static XmlElement findProperty(XmlNode parentElement, string name)
        {
            foreach (XmlNode node in parentElement.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlAttribute attr = node.Attributes["name"];
                    if (attr != null && attr.Value.Equals(name, StringComparison.OrdinalIgnoreCase))
                    {
                        return node as XmlElement;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a Property element with name set to the UniqueName and latestDateOnly set to
        /// true. It has a ShortDisplayName child holding getPropertyDisplayName's text and a Groups
        /// child with one Group holding the property's Namespace.
        /// </summary>
        private static XmlElement createApiPropertyElement(XmlDocument doc, XMLProperty property)
        {
            XmlElement prop = doc.CreateElement("Property");
            XmlAttribute attr = doc.CreateAttribute("name");
            attr.Value = property.UniqueName;
            prop.Attributes.Append(attr);

            attr = doc.CreateAttribute("latestDateOnly");
            attr.Value = "true";
            prop.Attributes.Append(attr);

            XmlElement displayNames = doc.CreateElement("ShortDisplayName");
            XmlText text = doc.CreateTextNode(getPropertyDisplayName(property));
            displayNames.AppendChild(text);
            prop.AppendChild(displayNames);

            XmlElement groups = doc.CreateElement("Groups");
            XmlElement group = doc.CreateElement("Group");
            text = doc.CreateTextNode(property.Namespace);
            group.AppendChild(text);
            groups.AppendChild(group);
            prop.AppendChild(groups);

            return prop;
        }

        private static string getPropertyXPath(string xPath, string nodePath)
        {
            int idx = xPath.IndexOf(nodePath);
            if (idx >= 0)
            {
                idx = xPath.IndexOf('/', idx + nodePath.Length);
            }

            return xPath.Substring(idx + 1);
        }

        /// <summary>
        /// Strip the predicates off the path to make sure it can match an exact parent node
        /// </summary>
        /// <param name="xPath"></param>
        /// <returns></returns>
        private static string getNodeXPath(string xPath)
        {
            // The bracket class allows letters, digits, spaces and , $ @ = - ( ) and double quote,
            // so /Root/Item[@id=1]/Price[2] becomes /Root/Item/Price. A predicate with any other
            // character, such as a single quote or slash, stays in place.
            return Regex.Replace(xPath, @"\[[,$@a-zA-Z0-9= \-\(\)""]+\]", string.Empty);
        }

        /// <summary>
        /// Counts attributes other than namespace declarations and any attribute whose local name
        /// is schemaLocation, plus text nodes, which include CDATA since XCData derives from XText.
        /// Elements and comments are not values.
        /// </summary>
        private static bool isProperty(XObject xobj)
        {
            bool isProp = false;

            XAttribute attr = xobj as XAttribute;
            if (attr != null)
            {
                if (!attr.IsNamespaceDeclaration && attr.Name.LocalName != "schemaLocation")
                {
                    isProp = true;
                }
            }
            else if (xobj is XText)
            {
                isProp = true;
            }

            return isProp;
        }

        /// <summary>
        /// An attribute on an element without child elements takes that element's name as a prefix.
        /// Price currency=USD with text 10 yields Price_currency for the attribute and Price for
        /// the text. The same attribute on an element with children is just currency.
        /// </summary>
        private static string getPropertyName(XObject xobj)
        {
            string name = string.Empty;

            XElement element = xobj as XElement;
            if (element != null)
            {
                name = element.Name.LocalName;
            }
            else
            {
                XAttribute attr = xobj as XAttribute;
                if (attr != null)
                {
                    name = attr.Name.LocalName;
                    if (!attr.Parent.HasElements)
                    {
                        name = attr.Parent.Name.LocalName + "_" + name;
                    }
                }
                else
                {
                    XText text = xobj as XText;
                    if (text != null)
                    {
                        name = text.Parent.Name.LocalName;
                    }
                }
            }

            return name;
        }

        /// <summary>
        /// Skips up to and including the first underscore and capitalises the first character and
        /// any character after an underscore. It puts a space before an uppercase letter that
        /// follows a non-uppercase one, and turns later underscores into spaces. Price_currencyCode
        /// gives Currency Code, and lastPrice, having no underscore, starts at 0 and gives Last
        /// Price.
        /// </summary>
        private static string getPropertyDisplayName(XMLProperty property)
        {
            StringBuilder buffer = new StringBuilder();

            string propName = property.UniqueName;
            int idx = propName.IndexOf('_') + 1;
            if (idx < 0)
            {
                idx = 0;
            }
            for (int i = idx; i < propName.Length; i++)
            {
                char c = propName[i];
                if (i == idx || propName[i - 1] == '_')
                {
                    c = char.ToUpper(c);
                }
                else 
                if (char.IsUpper(c) && !char.IsUpper(propName[i - 1]))
                {
                    buffer.Append(' ');
                }
                else
                if (c == '_')
                {
                    c = ' ';
                }

                buffer.Append(c);
            }

            return buffer.ToString();
        }
    }
}

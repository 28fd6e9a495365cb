/*
 * Describes one XML data source for XML serialization, with its URL, namespaces, cache settings
 * and node configurations. Setting Nodes prepares the configuration: each node is compiled and
 * indexed by name without regard to case. Each of a node's properties gets the node name as its
 * namespace, is compiled against the node, then is registered under its unique name. FindProperty
 * looks a property up inside a named node or, failing that, by unique name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System;

namespace Sollavo.Util.Cache.XML
{
  public class XMLDataSourceConfig
  {
    private Dictionary<string, XMLDataNodeConfig> m_xmlDataNodeMap = new Dictionary<string, XMLDataNodeConfig>(StringComparer.OrdinalIgnoreCase);
    private Dictionary<string, XMLProperty> m_xmlUniquePropertyMap = new Dictionary<string, XMLProperty>(StringComparer.OrdinalIgnoreCase);
    private bool m_autoRefreshCache;
    private int m_maxCacheSize = 100;
    private int m_dataFrequency = 3600;
    
    [XmlAttribute]
    public string Name { get; set; }

    [XmlAttribute]
    public string Namespace { get; set; }

    [XmlElement]
    public string Url { get; set; }

    [XmlElement]
    public string DefaultNamespace { get; set; }

    [XmlElement]
    public int MaxCacheSize
    {
      get { return m_maxCacheSize; }
      set { m_maxCacheSize = value; }
    }

    [XmlElement("DataFrequency")]
    public int DataFrequency
    {
      get { return m_dataFrequency; }
      set { m_dataFrequency = value; }
    }

    [XmlElement("AutoRefreshCache")]
    public bool AutoRefreshCache
    {
      get { return m_autoRefreshCache; }
      set { m_autoRefreshCache = value; }
    }

    [XmlArray("Nodes")]
    [XmlArrayItem("Node")]
    public XMLDataNodeConfig[] Nodes
    {
      get { return m_xmlDataNodeMap.Values.ToArray(); }
      set
      {
        m_xmlDataNodeMap.Clear();
        if (value != null)
        {
          foreach (XMLDataNodeConfig dataNode in value)
          {
            dataNode.Compile();
            m_xmlDataNodeMap.Add(dataNode.Name, dataNode);
            foreach (XMLProperty property in dataNode.Properties)
            {
              property.Namespace = dataNode.Name;
              property.Compile(dataNode);
              // Only the first property with a given unique name is kept, while a repeated node
              // name makes Add above throw.
              if (!m_xmlUniquePropertyMap.ContainsKey(property.UniqueName))
              {
                m_xmlUniquePropertyMap.Add(property.UniqueName, property);
              }
            }
          }
        }
      }
    }

    public XMLDataNodeConfig FindNode(string name)
    {
      XMLDataNodeConfig node = null;
      m_xmlDataNodeMap.TryGetValue(name, out node);
      return node;
    }

    public XMLProperty FindPropertyFromName(string name)
    {
      XMLProperty property = null;
      m_xmlUniquePropertyMap.TryGetValue(name, out property);
      return property;
    }

    public XMLProperty FindProperty(string nameSpace, string name)
    {
      XMLProperty property = null;
      XMLDataNodeConfig node = null;
      if (!string.IsNullOrEmpty(nameSpace))
      {
        node = FindNode(nameSpace);
      }

      // An empty or unknown namespace falls back to the unique-name map, whose keys have the form
      // "Node_Property", as in FindProperty(null, "Tasks_Name"). A known node whose property is
      // missing returns null with no fallback.
      if (node == null)
      {
        property = FindPropertyFromName(name);
      }
      else
      {
        property = node.FindProperty(name);
      }
      return property;
    }


  }
}

using System.Collections.Generic;
using System.Management.Instrumentation;

namespace Sollavo.Util.Cache.XML
{

  /// <summary>
  /// This class uniquely identifies an XML data set. This means it has a source file and key/value pair
  /// that is used to identify a specific data set in a source. For example, you could have an XML 
  /// containing multiple task metrics over the time range. The namespace would identify the XML file
  /// and the key/value pairs could identify the task metric data.
  /// </summary>
  public class XMLDataKey : System.IEquatable<XMLDataKey>
  {
    /// <summary>
    /// Error code for an XMLDataKey. If there are multiple errors, the error with the highest value will be set.
    /// </summary>
    public enum Error
    {
      NO_ERROR = 0,
      /// <summary>
      /// The data could not be found. This could mean the specified namepsace does not exist, the node configuration doesn't exist or the data file does not exist on disk.
      /// </summary>
      NOT_FOUND = 1,
      /// <summary>
      /// Permission, etc. to the service that provides the data.
      /// </summary>
      NO_PERMISSION = 2,
      /// <summary>
      /// There is a data configuration error. Either a property configuration XPath reference is not valid or the value of a specified variable was invalid.
      /// </summary>
      DATA_ERROR = 3,
      /// <summary>
      /// There are no nodes that match the requested node so index values for property configuration XPath's are out of range. E.g. there are no "TaskDetail" nodes that match a requested node index of 17.
      /// </summary>
      INDEX_OUT_OF_RANGE_ERROR = 4,
      /// <summary>
      /// The XML expected to contain a list of nodes from the node configuration XpPath was not found.
      /// </summary>
      NO_NODE_DATA_ERROR = 5,
      /// <summary>
      /// No node configuration was found for a property namespace or variable.
      /// </summary>
      MISSING_NODE_CONFIG_ERROR = 6,
      /// <summary>
      /// No properties were found in the XML to evaluate.
      /// </summary>
      NO_PROPERTY_DATA_ERROR = 7,
      /// <summary>
      /// A property configuration was not found.
      /// </summary>
      MISSING_PROPERTY_CONFIG_ERROR = 8,
      /// <summary>
      /// A data variable was not received or was explicitly set to null
      /// </summary>
      MISSING_VARIABLE_ERROR = 9,
      /// <summary>
      /// Configuration for the data source type could not be found.
      /// </summary>
      MISSING_SOURCE_CONFIG_ERROR = 10,
      /// <summary>
      /// An internal server error occured .
      /// </summary>
      SERVER_ERROR = 99
    }

    /// <summary>
    /// Sorted so that two keys built from the same pairs enumerate in the same order.
    /// </summary>
    private SortedDictionary<string, object> m_keyValueMap;
    private string m_dataNamespace = string.Empty;

    List<Error> m_errors = new List<Error>();

    public XMLDataKey(string dataNamespace, IDictionary<string, object> keys = null)
    {
      m_dataNamespace = dataNamespace;
      if (keys != null)
      {
        // Copies the caller's dictionary, so later changes to it do not alter this key.
        m_keyValueMap = new SortedDictionary<string, object>(keys);
      }
      else
      {
      	m_keyValueMap = new SortedDictionary<string, object>();
      }
    }

    /// <summary>
    /// The XML document namespace defined in the XML data source
    /// </summary>
    public string Namespace
    {
      get { return m_dataNamespace; }
    }

    /// <summary>
    /// A dictionary of key/value pairs to uniquely identify a dataset (e.g. specific "TaskMetric" data node)
    /// </summary>
    public IDictionary<string, object> Dictionary
    {
      // Returns a copy; adding to it does not change the key. Use AddKey instead.
      get { return new SortedDictionary<string, object>(m_keyValueMap); }
    }
    
    /// <summary>
    /// Indicates whether any error occurred during the data fetch for this key.
    /// </summary>
    public bool HasErrors
    {
      get { return m_errors.Count > 0;}
    }

    /// <summary>
    /// Holds any errors that occurred during fetching data associated with this data key instance.
    /// </summary>
    public List<Error> Errors
    {
      // The list itself is returned and is appended to during value lookups. It never affects
      // equality or hashing.
      get {return m_errors;}
    }

    /// <summary>
    /// Adds or overwrites. If the key is already used in a hashed collection, its hash changes with
    /// it.
    /// </summary>
    public void AddKey(string name, object value)
    {
      if (!m_keyValueMap.ContainsKey(name))
      {
        m_keyValueMap.Add(name, value);
      }
      else
      {
        m_keyValueMap[name] = value;
      }
    }

    /// <summary>
    /// XOR of the namespace hash with every value hash, so the order of the pairs has no effect.
    /// Key names are not hashed, so {a=1} and {b=1} collide but still differ under Equals. A null
    /// value hashes as 0.
    /// </summary>
    public override int GetHashCode()
    {
      int hash = m_dataNamespace.GetHashCode();
      foreach (string key in m_keyValueMap.Keys)
      {
        hash = hash ^ (m_keyValueMap[key] != null ? m_keyValueMap[key].GetHashCode() : 0);
      }
      return hash;

    }

    public override bool Equals(object obj)
    {
      return this.Equals(obj as XMLDataKey);
    }

    public bool Equals(XMLDataKey other)
    {
      if (other == null)
      {
        return false;
      }

      if (m_dataNamespace != other.m_dataNamespace)
      {
        return false;
      }

      if (m_keyValueMap.Count != other.m_keyValueMap.Count)
      {
        return false;
      }

      foreach (string key in other.m_keyValueMap.Keys)
      {
        if (!m_keyValueMap.ContainsKey(key))
        {
          return false;
        }
        // object.Equals accepts null values on either side.
        if (!object.Equals(m_keyValueMap[key], other.m_keyValueMap[key]))
        {
          return false;
        }
      }

      return true;
    }
  }
}

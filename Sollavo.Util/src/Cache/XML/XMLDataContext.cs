/*
 * Keeps named variables in a map that ignores the case of names, where setting a value to null
 * deletes the name. Value-based Equals and GetHashCode let XMLDataProvider use a context, paired
 * with an XMLDataKey, as a dictionary key.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Management.Instrumentation;

namespace Sollavo.Util.Cache.XML
{
  public class XMLDataContext
  {
    /// <summary>
    /// A missing name goes through addVariable, which ignores a null value. An existing name is
    /// removed on null or overwritten otherwise, so values stored through these methods are never
    /// null.
    /// </summary>
    public void setVariable(string name, object value)
    {
      if (!hasVariable(name))
      {
        addVariable(name, value);
        return;
      }
      if (value == null)
      {
        removeVariable(name);
        return;
      }
      m_variableMap[name] = value;
    }
    public void addVariable(string name, object value)
    {
      if (value != null)
      {
        if (!m_variableMap.ContainsKey(name))
        {
          m_variableMap.Add(name, value);
        }
      }
      else
      {
        removeVariable(name);
      }
    }

    public void removeVariable(string name)
    {
      if (m_variableMap.ContainsKey(name))
      {
        m_variableMap.Remove(name);
      }
    }

    public bool hasVariable(string name)
    {
      return m_variableMap.ContainsKey(name);
    }

    public System.Collections.IDictionary Variables
    {
      get { return m_variableMap; }
    }

    /// <summary>
    /// XOR of the value hashes, seeded with 37, so the order of the entries has no effect and key
    /// names are not hashed. The result changes whenever a variable is set or removed.
    /// </summary>
    public override int GetHashCode()
    {
      int hash = 37;
      foreach (string key in m_variableMap.Keys)
      {
        hash = hash ^ m_variableMap[key].GetHashCode();
      }
      return hash;

    }

    public override bool Equals(object obj)
    {
      return this.Equals(obj as XMLDataContext);
    }

    public bool Equals(XMLDataContext other)
    {
      if (other == null)
      {
        return false;
      }
      if (m_variableMap.Count != other.m_variableMap.Count)
      {
        return false;
      }
      // Equal counts, plus every key of other found here without regard to case with an equal
      // value, mean both maps hold the same entries.
      foreach (string key in other.m_variableMap.Keys)
      {
        if (!m_variableMap.ContainsKey(key))
        {
          return false;
        }
        if (!m_variableMap[key].Equals(other.m_variableMap[key]))
        {
          return false;
        }
      }

      return true;
    }

    private Dictionary<string, object> m_variableMap = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
  }
}

/*
 * Configures one named value to read from each data node with an XPath expression and marks
 * whether it is scalar. The expression is compiled when ValuePath is set and again by Compile,
 * which puts the node's filter path in front, and every $name found in the path is recorded in
 * Variables. Namespace is assigned from outside and also builds UniqueName.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Xml.XPath;
using System.Xml;
using System;

namespace Sollavo.Util.Cache.XML
{
  public class XMLProperty
  {
    /// <summary>
    /// Used to identify variables in node configuration Xpath's.
    /// </summary>
    public static readonly Regex REGEX_VARIABLE_PATTERN = new Regex("\\$[a-zA-Z0-9_]+", RegexOptions.IgnoreCase);

    private string m_valuePath;
    private string m_namespace;
    private XPathExpression m_compiledValuePath;
    private List<string> m_variables = new List<string>();
    private static XmlDocument s_doc = new XmlDocument();



    [XmlAttribute]
    public string Name { get; set; }

    [XmlAttribute]
    public bool IsScalar { get; set; }

    [XmlElement]
    public string ValuePath
    {
      get { return m_valuePath; }
      set
      {
        // Recompiles only for a non-empty path that differs from the current one; a failure is
        // logged and leaves the compiled expression null. Variables from each compiled path are
        // appended.
        if (!string.IsNullOrEmpty(value) && value != m_valuePath)
        {
          m_compiledValuePath = null;
          try
          {
            m_compiledValuePath = s_doc.CreateNavigator().Compile(value);
            MatchCollection matchedVars = REGEX_VARIABLE_PATTERN.Matches(value);
            if (matchedVars != null)
            {
              foreach (Match match in matchedVars)
              {
                m_variables.Add(match.Value.Substring(1));
              }
            }
          }
          catch (Exception e)
          {
            Util.Logging.LogHelper.log(e);
          }
        }
        m_valuePath = value;
      }
    }

    [XmlIgnore]
    public XPathExpression CompiledValuePath
    {
      get { return m_compiledValuePath; }
    }

    [XmlIgnore]
    public string Namespace
    {
      get { return m_namespace; }
      set 
      { 
        m_namespace = value;
        // Reads Name at the time of the call, so Name must already be set: namespace "Tasks" and
        // name "Status" give "Tasks_Status". A later change to Name does not update UniqueName.
        UniqueName = string.Format("{0}_{1}", value, Name);
      }
    }

    [XmlIgnore()]
    public List<string> Variables
    {
      get { return m_variables; }
    }

    [XmlIgnore()]
    public bool HasVariables
    {
      get { return m_variables.Count > 0; }
    }

    [XmlIgnore()]
    public string UniqueName { get; private set; }

    internal void Compile(XMLDataNodeConfig node)
    {
      string valuePath = this.m_valuePath;
      if (!string.IsNullOrEmpty(node.FilterPath))
      {
        // A filter "Item[@active='1']" and value path "Title" compile as
        // "Item[@active='1']/Title". Variables found here are appended to those already collected
        // by the ValuePath setter.
        valuePath = string.Format("{0}/{1}", node.FilterPath, valuePath);
      }

      if (!string.IsNullOrEmpty(valuePath))
      {
        m_compiledValuePath = null;
        try
        {
          m_compiledValuePath = s_doc.CreateNavigator().Compile(valuePath);
          MatchCollection matchedVars = REGEX_VARIABLE_PATTERN.Matches(valuePath);
          if (matchedVars != null)
          {
            foreach (Match match in matchedVars)
            {
              m_variables.Add(match.Value.Substring(1));
            }
          }
        }
        catch (Exception e)
        {
          Util.Logging.LogHelper.log(e);
        }
      }
    }

  }
}

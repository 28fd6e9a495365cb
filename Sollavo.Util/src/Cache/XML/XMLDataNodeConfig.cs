/*
 * Describes one set of data nodes for XML serialization: the XPath that selects the nodes, an
 * optional filter path that XMLProperty.Compile puts in front of each property path, sort
 * settings, and the node's properties keyed by name without regard to case. Compile turns the path
 * strings into XPathExpression objects and collects the $variable names used in the node path. It
 * has to run after the setters and before CompiledPath, CompiledSortPath, CompiledSortOrder or
 * Variables are read. getSortComparer picks an IComparer for the configured SortType, taking the
 * search text for the Search type from a variable in an XSLDynamicContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Xml;
using System.Collections;

namespace Sollavo.Util.Cache.XML
{
  public class XMLDataNodeConfig
  {
    /// <summary>
    /// Sort data type - string, number, datetime
    /// </summary>
    public enum SortDataType { String, Number, DateTime, Search }

    /// <summary>
    /// Defaults to the text "Ascending", which Compile treats like any other SortOrderPath and
    /// compiles as an XPath expression.
    /// </summary>
    private string m_sortOrder = XmlSortOrder.Ascending.ToString();
    private string m_path;
    private string m_filterPath;
    private string m_sortPath;
    private SortDataType m_sortType;
    private string[] m_sortVariables;
    private XPathExpression m_compiledValuePath;
    private XPathExpression m_compiledSortPath;
    private XPathExpression m_compiledSortOrder;
    private List<string> m_variables = new List<string>();
    private SortedDictionary<string, XMLProperty> m_xmlPropertyMap = new SortedDictionary<string, XMLProperty>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// An empty document shared by all instances; it only supplies a navigator whose Compile method
    /// parses the expression strings.
    /// </summary>
    private static XmlDocument s_doc = new XmlDocument();

    [XmlAttribute]
    public string Name { get; set; }

    [XmlElement]
    public string Path
    {
      get { return m_path; }
      set { m_path = value; }
    }

    [XmlElement]
    public string FilterPath
    {
      get { return m_filterPath; }
      set { m_filterPath = value; }
    }

    [XmlElement]
    public string SortPath
    {
      get { return m_sortPath; }
      set { m_sortPath = value; }
    }

    [XmlElement]
    public string SortOrderPath
    {
      get { return m_sortOrder; }
      set { m_sortOrder = value; }
    }

    [XmlElement]
    public SortDataType SortType
    {
      get { return m_sortType; }
      set { m_sortType = value; }
    }

    [XmlArray("Properties")]
    [XmlArrayItem("Property")]
    public XMLProperty[] Properties
    {
      // Returned in name order, ignoring case, because the backing map is a SortedDictionary with
      // that comparer. The setter replaces all properties, and two names that differ only by case
      // make Add throw.
      get { return m_xmlPropertyMap.Values.ToArray(); }
      set
      {
        m_xmlPropertyMap.Clear();
        if (value != null)
        {
          foreach (XMLProperty property in value)
          {
            m_xmlPropertyMap.Add(property.Name, property);
          }
        }
      }
    }

    [XmlIgnore]
    public XPathExpression CompiledPath
    {
      get { return m_compiledValuePath; }
    }

    [XmlIgnore]
    public XPathExpression CompiledSortPath
    {
      get { return m_compiledSortPath; }
    }

    [XmlIgnore]
    public XPathExpression CompiledSortOrder
    {
      get { return m_compiledSortOrder; }
    }

    /// <summary>
    /// String and Number have no case here, so for them the method returns null. For Search, only
    /// the first sort variable is looked up, and only when the context has it; otherwise SearchCode
    /// stays null, which Compare treats as an empty string.
    /// </summary>
    public XMLNodeComparer getSortComparer(XSLDynamicContext context, XmlSortOrder sortOrder)
    {
      XMLNodeComparer comparer = null;
      switch (m_sortType)
      {
        case SortDataType.DateTime:
          comparer = new DateTimeComparer() {SortOrder = sortOrder};
          break;
        case SortDataType.Search:
           SearchComparer searchComparer = new SearchComparer { SortOrder = sortOrder };
           if (m_sortVariables != null && m_sortVariables.Length > 0 && context.HasVariable(m_sortVariables[0]))
           {
             XSLDynamicContext.DynamicVariable dynVariable = context.ResolveVariable(null, m_sortVariables[0]) as XSLDynamicContext.DynamicVariable;
             searchComparer.SearchCode = dynVariable.Value.ToString();
           }
          comparer = searchComparer;
          break;
      }
      
      return comparer;
    }

    [XmlArray("SortVariables")]
    [XmlArrayItem("SortVariable")]
    public string[] SortVariables
    {
      get { return m_sortVariables; }
      set { m_sortVariables = value; }
    }

    public abstract class XMLNodeComparer : IComparer
    {
      public XmlSortOrder SortOrder { get; set; }
      /// <summary>
      /// Treats every pair as equal unless a subclass overrides it.
      /// </summary>
      public virtual int Compare(object x, object y)
      {
        return 0;
      }
    }
    
    class DateTimeComparer : XMLNodeComparer
    {
      public override int Compare(object x, object y)
      {
        DateTime dateX = DateTime.MinValue, dateY = DateTime.MinValue;
        // Both values must parse as dates, and if either fails the pair counts as equal.
        // Descending order negates the result.
        if (DateTime.TryParse(x.ToString(), out dateX) && DateTime.TryParse(y.ToString(), out dateY))
        {
          int result = dateX.CompareTo(dateY);
          return (SortOrder == XmlSortOrder.Ascending) ? result : -result;
        }
        return 0;
      }
    }
    
    class SearchComparer : XMLNodeComparer
    {
      /// <summary>
      /// Hides the base SortOrder, so Compare reads only this property. A value set through an
      /// XMLNodeComparer reference lands on the base property and is not used here.
      /// </summary>
      public new XmlSortOrder SortOrder { get; set; }
      public string SearchCode { get; internal set; }

      public override int Compare(object x, object y)
      {
        int result = 0;
        string xString = x as string;
        string yString = y as string;
        if (xString != null && yString != null)
        {
          // A value that starts with the search code sorts before one that does not. With code
          // "ab", "abc" comes before "cab" because their match positions are 0 and 1. When both or
          // neither start with it, plain string comparison decides, and an empty code matches
          // every string at 0. Non-string values compare as equal.
          int xMatched = xString.IndexOf(SearchCode ?? string.Empty, StringComparison.OrdinalIgnoreCase);
          int yMatched = yString.IndexOf(SearchCode ?? string.Empty, StringComparison.OrdinalIgnoreCase);
          if (xMatched == 0 && yMatched != 0)
          {
            result = -1;
          }
          else if (yMatched == 0 && xMatched != 0)
          {
            result = 1;
          }
          else
          {
            result = xString.CompareTo(yString);
          }

        }
        return (SortOrder == XmlSortOrder.Ascending) ? result : -result;
      }
    }


    // PROPERTIES
    public void AddProperty(XMLProperty property)
    {
      if (!m_xmlPropertyMap.ContainsKey(property.Name))
      {
        m_xmlPropertyMap.Add(property.Name, property);
      }
    }

    public XMLProperty FindProperty(string name)
    {
      XMLProperty property = null;
      m_xmlPropertyMap.TryGetValue(name, out property);
      return property;
    }

    [XmlIgnore]
    public List<string> Variables
    {
      get { return m_variables; }
    }

    [XmlIgnore]
    public bool HasVariables
    {
      get { return m_variables.Count > 0; }
    }

    /// <summary>
    /// Each expression is reset first, and one that fails to compile is logged and left null.
    /// Variable names are found with XMLProperty's pattern and added without the leading $, so
    /// "$taskId" gives "taskId"; the list is not cleared first.
    /// </summary>
    public void Compile()
    {
      m_compiledValuePath = null;
      m_compiledSortPath = null;
      m_compiledSortOrder = null;

      string valuePath = this.Path;
      if (!string.IsNullOrEmpty(valuePath))
      {
        try
        {
          m_compiledValuePath = s_doc.CreateNavigator().Compile(valuePath);
          System.Text.RegularExpressions.MatchCollection matchedVars = XMLProperty.REGEX_VARIABLE_PATTERN.Matches(valuePath);
          if (matchedVars != null)
          {
            foreach (System.Text.RegularExpressions.Match match in matchedVars)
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

      string sortPath = this.SortPath;
      if (!string.IsNullOrEmpty(sortPath))
      {
        try
        {
          m_compiledSortPath = s_doc.CreateNavigator().Compile(sortPath);
        }
        catch (Exception e)
        {
          Util.Logging.LogHelper.log(e);
        }
      }

      string sortOrderPath = this.SortOrderPath;
      if (!string.IsNullOrEmpty(sortOrderPath))
      {
        try
        {
          m_compiledSortOrder = s_doc.CreateNavigator().Compile(sortOrderPath);
        }
        catch (Exception e)
        {
          Util.Logging.LogHelper.log(e);
        }
      }
    }
  }
}

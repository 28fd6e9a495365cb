/*
 * Serves property values for a fixed set of data keys. The constructor loads their XMLData from
 * the shared XMLDataCache, and each lookup works on a clone of that data bound to the provider's
 * current Context. Clones are kept per key and context pair, so Context should be set before
 * values are read; changing it later makes later lookups build and use fresh clones.
 */
using System.Collections.Generic;

namespace Sollavo.Util.Cache.XML
{
  public class XMLDataProvider
  {
    private IDictionary<XMLDataKey, XMLData> m_dataMap;
    private XMLDataContext m_dataContext;
    private Dictionary<System.Tuple<XMLDataKey, XMLDataContext>, XMLData> m_instanceDataMap = new Dictionary<System.Tuple<XMLDataKey, XMLDataContext>, XMLData>();
      
    public XMLDataProvider(IEnumerable<XMLDataKey> keys)
    {
      m_dataMap = XMLDataCache.getInstance().load(keys, true);
    }

    public XMLDataContext Context
    {
      get { return m_dataContext; }
      set { m_dataContext = value; }
    }

    public bool isValidProperty(XMLDataKey dataKey, string propertyNamespace, string propertyName)
    {
      bool result = false;
      XMLData data = findOrCreate(dataKey);
      if (data != null)
      {
        result = data.isValidProperty(propertyNamespace, propertyName);
      }
      return result;
    }

    public string getValueAsString(XMLDataKey dataKey, string propertyNamespace, string propertyName, int index)
    {
      object propertyValue = getValue(dataKey, propertyNamespace, propertyName, index);
      if (propertyValue != null)
      {
        return propertyValue.ToString();
      }

      return null;
    }

    /// <summary>
    /// Returns null without recording an error when the key was not loaded or the property is
    /// unknown. An error from the property value is added to the Errors list of the dataKey passed
    /// in.
    /// </summary>
    public object getValue(XMLDataKey dataKey, string propertyNamespace, string propertyName, int index, bool aggregate = false)
    {
      object resultObj = null;

      XMLData data = findOrCreate(dataKey);
      if (data != null)
      {
        XMLPropertyValue property = data.getPropertyValue(propertyNamespace, propertyName);
        if (property != null)
        {
          XMLDataKey.Error error = XMLDataKey.Error.NO_ERROR;
          resultObj = property.getValue(index, out error, aggregate);
          if (error != XMLDataKey.Error.NO_ERROR)
          {
            dataKey.Errors.Add(error);
          }
        }
      }

      return resultObj;
    }

    /// <summary>
    /// Key and context are matched through their Equals methods, so equal instances share one
    /// clone. A key missing from the loaded map yields null, and nothing is stored.
    /// </summary>
    private XMLData findOrCreate(XMLDataKey dataKey)
    {
      XMLData xmlData = null;

      // Create a tuple for the key. This will hold a reference to the dataKey instance used so the XMLData can report
      // any errors against the correct instance.
      var keyInstance = System.Tuple.Create<XMLDataKey, XMLDataContext>(dataKey, m_dataContext);
      
      // Now try to find the instance XMLData
      if (!m_instanceDataMap.TryGetValue(keyInstance, out xmlData))
      {
        // create a instance of the data loaded in the cache
        XMLData cachedData = null;
        if (m_dataMap.TryGetValue(dataKey, out cachedData))
        {
          xmlData = cachedData.Clone();
          xmlData.setContext(this.m_dataContext);
          m_instanceDataMap.Add(keyInstance, xmlData);
        }
      }
      return xmlData;
    }
  }
}

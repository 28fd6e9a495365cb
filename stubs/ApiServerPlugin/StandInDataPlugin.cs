// Stand-in for the API server's data plug-in. The API server stand-in (stubs/ApiServer) loads it
// by MEF through Sollavo.TalvelixApiCommon's PluginDataProviderConfig; it answers getData, the update dates and the
// permission checks from the server's data file (data/stand_in_data.xml beside the server),
// and ranked data (searches, rankings) from the rank maximums of the field config.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Sollavo.TalvelixApiCommon;
using Sollavo.TalvelixApiCommon.DataModel;
using Sollavo.TalvelixApiCommon.Plugin;

namespace Sollavo.ApiServerPlugin
{
    /// <summary>Reads the data file once; the server composes a new factory to reload it.</summary>
    [Plugin(Name = "StandInData", Version = "1.0")]
    public class StandInDataProviderFactory : IPluginDataProviderFactory
    {
        readonly Lazy<XElement> m_data = new Lazy<XElement>(() =>
            XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "stand_in_data.xml")).Root);

        internal IEnumerable<XElement> Entities { get { return m_data.Value.Element("Entities").Elements("Entity"); } }

        public IPluginDataProvider GetDataProvider(PluginContext context, ApiDataDefinition dataDefinition)
        {
            return new StandInDataProvider(this, dataDefinition);
        }

        public IPluginDataUpdateHandler GetDataUpdateHandler(PluginContext context, string dataType)
        {
            return new StandInUpdateHandler(this, dataType);
        }

        public IPluginDataPermission GetDataPermission(PluginContext context)
        {
            XElement user = m_data.Value.Element("Users").Elements("User")
                .FirstOrDefault(u => String.Equals((string)u.Attribute("name"), context.Username, StringComparison.OrdinalIgnoreCase));
            return new StandInPermission(user);
        }

        internal IEnumerable<XElement> Updates(string dataType)
        {
            return m_data.Value.Element("Updates").Elements("Update")
                .Where(u => String.Equals((string)u.Attribute("dataType"), dataType, StringComparison.OrdinalIgnoreCase));
        }

        const string RANK = "RANK";

        internal static bool IsRanked(QueryItem item)
        {
            return item.Identifiers.Any(i => String.Equals(i.Type, RANK, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The entity of the data type whose identifiers hold every identifier of the item
        /// (DATATYPE aside; ANY matches a value of any type), or null. An item with a rank is
        /// the instrument at that rank among those the other identifiers find (see Ranked).
        /// </summary>
        internal XElement FindEntity(QueryItem item, string dataType, RankMaximum order = null)
        {
            var ids = item.Identifiers.Where(i => !String.Equals(i.Type, ApiMethodDefinition.ID_TYPE_DATATYPE, StringComparison.OrdinalIgnoreCase)).ToList();
            ItemIdentifier rank = ids.FirstOrDefault(i => String.Equals(i.Type, RANK, StringComparison.OrdinalIgnoreCase));
            int position;
            if (rank != null)
                return Int32.TryParse(Identifier.decode(rank.Value), out position) && position > 0
                    ? Ranked(ids.Where(i => i != rank), order).ElementAtOrDefault(position - 1) : null;
            if (ids.Count == 0)
                return null;
            return Entities.FirstOrDefault(e =>
                (dataType == null || String.Equals((string)e.Attribute("dataType"), dataType, StringComparison.OrdinalIgnoreCase))
                && ids.All(i => e.Elements("Id").Any(x =>
                    (i.Type.Equals(Identifier.ANY, StringComparison.OrdinalIgnoreCase) || i.Type.Equals((string)x.Attribute("type"), StringComparison.OrdinalIgnoreCase))
                    && Identifier.decode(i.Value).Equals((string)x.Attribute("value"), StringComparison.OrdinalIgnoreCase))));
        }

        /// <summary>
        /// The instruments with, for each identifier, a field or identifier of its type that
        /// contains its value (ANY: any identifier or the name; instrument type Any: every type),
        /// ordered by the latest value of the rank maximum's field in its direction, or in the
        /// file's order without a rank maximum.
        /// </summary>
        IEnumerable<XElement> Ranked(IEnumerable<ItemIdentifier> ids, RankMaximum order)
        {
            var found = Entities.Where(e => (string)e.Attribute("dataType") == "INSTRUMENT"
                && ids.All(i => contains(e, i.Type, Identifier.decode(i.Value))));
            if (order == null)
                return found;
            Func<XElement, string> text = e => (string)e.Elements("Value")
                .Where(v => String.Equals((string)v.Attribute("field"), order.RankType, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(v => (DateTime?)v.Attribute("date")).FirstOrDefault();
            Func<XElement, double?> number = e =>
            {
                double n;
                return Double.TryParse(text(e), NumberStyles.Float, CultureInfo.InvariantCulture, out n) ? n : (double?)null;
            };
            return order.Direction == RankMaximum.RankDirection.Descending.ToString()
                ? found.OrderByDescending(number).ThenByDescending(text) : found.OrderBy(number).ThenBy(text);
        }

        static bool contains(XElement entity, string type, string value)
        {
            if (type.Equals("INSTRUMENTTYPE", StringComparison.OrdinalIgnoreCase) && value.Equals("Any", StringComparison.OrdinalIgnoreCase))
                return true;
            bool any = type.Equals(Identifier.ANY, StringComparison.OrdinalIgnoreCase);
            return entity.Elements("Id").Where(x => any || type.Equals((string)x.Attribute("type"), StringComparison.OrdinalIgnoreCase))
                .Select(x => (string)x.Attribute("value"))
                .Concat(entity.Elements("Value").Where(v => (any ? "InstrumentName" : type).Equals((string)v.Attribute("field"), StringComparison.OrdinalIgnoreCase)).Select(v => v.Value))
                .Any(t => t.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>Units of the currency per US dollar on the date, or on the latest date before it.</summary>
        internal double? RateToUsd(string currencyIso, DateTime date)
        {
            if (String.Equals(currencyIso, "USD", StringComparison.OrdinalIgnoreCase))
                return 1.0;
            XElement value = Entities
                .Where(e => e.Elements("Id").Any(x => (string)x.Attribute("type") == "CURRENCYISO" && String.Equals((string)x.Attribute("value"), currencyIso, StringComparison.OrdinalIgnoreCase)))
                .SelectMany(e => e.Elements("Value"))
                .Where(v => (string)v.Attribute("field") == "ExchangeRate" && (DateTime)v.Attribute("date") <= date)
                .OrderByDescending(v => (DateTime)v.Attribute("date")).FirstOrDefault();
            return value == null ? (double?)null : Double.Parse(value.Value, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Field values of the entities of one data type, by item, filter and date.</summary>
    public class StandInDataProvider : IPluginDataProvider
    {
        readonly StandInDataProviderFactory m_factory;
        readonly ApiDataDefinition m_definition;
        readonly Dictionary<QueryItem, XElement> m_entities = new Dictionary<QueryItem, XElement>();
        XElement m_entity;
        string m_filter;
        DateTime m_date;

        public StandInDataProvider(StandInDataProviderFactory factory, ApiDataDefinition definition)
        {
            m_factory = factory;
            m_definition = definition;
        }

        public void initialise(IEnumerable<QueryItem> queryItems)
        {
            foreach (QueryItem item in queryItems)
                m_entities[item] = m_factory.FindEntity(item, m_definition.DataType, m_definition.RankMaximums.Values.FirstOrDefault());
        }

        public bool setItemContext(QueryItem queryItem)
        {
            m_entities.TryGetValue(queryItem, out m_entity);
            return m_entity != null;
        }

        public bool setFilterContext(string filterOptions, out bool filterValueIsValid)
        {
            m_filter = filterOptions ?? String.Empty;
            filterValueIsValid = m_filter.Length == 0 || m_entity.Elements("Value").Any(v => (string)v.Attribute("filter") == m_filter);
            return filterValueIsValid;
        }

        /// <summary>False for a date after today: no data can exist for it yet.</summary>
        public bool setDateContext(DateTime date)
        {
            m_date = date;
            return date <= DateTime.Today;
        }

        public bool isPropertySupported(ApiProperty property)
        {
            return m_entity.Elements("Value").Any(v => String.Equals((string)v.Attribute("field"), property.Name, StringComparison.OrdinalIgnoreCase))
                || identifier(property) != null;
        }

        /// <summary>The entity's identifier of the type the field is named after (ISIN, DXLID, ...).</summary>
        XElement identifier(ApiProperty property)
        {
            return m_entity.Elements("Id").FirstOrDefault(x => String.Equals((string)x.Attribute("type"), property.Name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The value of the field for the modifier and filter on the context date (the latest date
        /// for QueryDate.DATE_LATEST, any date for a field that does not depend on dates),
        /// converted to the client currency where the property applies exchange rates; a field
        /// named after an identifier type is that identifier.
        /// </summary>
        public object getResult(ApiProperty property, object modifierResultKey, string currencyIso, ApiErrorList errorList)
        {
            if (identifier(property) != null)
                return (string)identifier(property).Attribute("value");
            string modifier = modifierResultKey as string ?? String.Empty;
            var values = m_entity.Elements("Value").Where(v =>
                String.Equals((string)v.Attribute("field"), property.Name, StringComparison.OrdinalIgnoreCase)
                && String.Equals((string)v.Attribute("modifier") ?? String.Empty, modifier, StringComparison.OrdinalIgnoreCase)
                && ((string)v.Attribute("filter") ?? String.Empty) == m_filter);
            if (property.IsDateDependent)
            {
                values = m_date == QueryDate.DATE_LATEST
                    ? values.OrderByDescending(v => (DateTime)v.Attribute("date")).Take(1)
                    : values.Where(v => (DateTime)v.Attribute("date") == m_date.Date);
            }
            XElement value = values.FirstOrDefault();
            if (value == null)
            {
                errorList.Add(ApiErrors.ERROR_CODE_NO_DATA);
                return null;
            }
            if (property.IsStringValue)
                return value.Value;
            if (property.IsDateValue)
                return DateTime.Parse(value.Value, CultureInfo.InvariantCulture);

            double result = Double.Parse(value.Value, CultureInfo.InvariantCulture);
            string currency = (string)m_entity.Attribute("currency");
            if (property.ApplyCurrencyExchangeRate && !String.IsNullOrEmpty(currencyIso) && currency != null
                && !currency.Equals(currencyIso, StringComparison.OrdinalIgnoreCase))
            {
                DateTime date = value.Attribute("date") != null ? (DateTime)value.Attribute("date") : DateTime.Today;
                double? from = m_factory.RateToUsd(currency, date), to = m_factory.RateToUsd(currencyIso, date);
                if (from == null || to == null)
                {
                    errorList.Add(ApiErrors.ERROR_CODE_NOT_AVAILABLE);
                    return null;
                }
                result = result / from.Value * to.Value;
            }
            return result;
        }
    }

    /// <summary>Update dates of one data type, later than the query's last query time.</summary>
    public class StandInUpdateHandler : IPluginDataUpdateHandler
    {
        readonly StandInDataProviderFactory m_factory;
        readonly string m_dataType;

        public StandInUpdateHandler(StandInDataProviderFactory factory, string dataType)
        {
            m_factory = factory;
            m_dataType = dataType;
        }

        /// <summary>
        /// With items, only updates of their instruments and updates of all instruments (no
        /// DXLID) count, and any instrument's for a ranked item (its instrument is chosen by the
        /// data); each data date keeps its latest update time.
        /// </summary>
        public DataUpdateInfoList getDataUpdates(DataUpdateQuery updateQuery)
        {
            var dxlids = new HashSet<string>(updateQuery.Items
                .Select(i => m_factory.FindEntity(i, null)).Where(e => e != null)
                .Select(e => (string)e.Attribute("dxlid")), StringComparer.OrdinalIgnoreCase);
            DateTime since = updateQuery.LastQueryDateTime.ToUniversalTime();
            bool anyInstrument = updateQuery.Items.Count == 0 || updateQuery.Items.Any(StandInDataProviderFactory.IsRanked);

            var list = new DataUpdateInfoList();
            foreach (XElement update in m_factory.Updates(m_dataType))
            {
                DateTime updated = ((DateTime)update.Attribute("updated")).ToUniversalTime();
                string dxlid = (string)update.Attribute("dxlid");
                if (updated <= since || (!anyInstrument && dxlid != null && !dxlids.Contains(dxlid)))
                    continue;
                DateTime dataDate = (DateTime)update.Attribute("dataDate");
                DataUpdateInfo info = list.Find(dataDate);
                if (info == null)
                {
                    info = new DataUpdateInfo(dataDate, m_dataType, updated);
                    list.Add(info);
                }
                else if (info.LastUpdateDate < updated)
                {
                    info.LastUpdateDate = updated;
                }
                info.Add(dxlid != null ? new InstrumentUpdateInfo(dxlid, updated)
                    : new InstrumentUpdateInfo(updated, m_factory.Entities.Count(e => (string)e.Attribute("dxlid") != null)));
            }
            return list;
        }
    }

    /// <summary>
    /// The empty category stands for access to the API itself; other categories must be listed
    /// among the user's permissions.
    /// </summary>
    public class StandInPermission : IPluginDataPermission
    {
        readonly XElement m_user;

        public StandInPermission(XElement user)
        {
            m_user = user;
        }

        public bool HasCategory(string category)
        {
            if (m_user == null || !(bool)m_user.Attribute("apiAccess"))
                return false;
            return String.IsNullOrEmpty(category)
                || m_user.Elements("Permission").Any(p => p.Value.Equals(category, StringComparison.OrdinalIgnoreCase));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Text;
using Sollavo.TalvelixApiCommon;
namespace Sollavo.TalvelixRtdServer.TopicMap
{
    /// <summary>
    /// A TopicMap containing topics indexed by date
    /// </summary>
    class DateTopicMap : Dictionary<DateTime, Topic>
    {
        /// <summary>
        /// Creates a new DateTopicMap with the specified queryField
        /// </summary>
        /// <param name="queryField"></param>
        public DateTopicMap(QueryField queryField)
        {
            m_queryField = queryField;
        }

        /// <summary>
        /// The query field
        /// </summary>
        public QueryField QueryField
        {
            get
            {
                return m_queryField;
            }
        }
        /// <summary>
        /// Adds the specified topic
        /// </summary>
        /// <param name="topic"></param>
        public void AddTopic(Topic topic)
        {
            QueryDate date = new QueryDate();
            // A null or non-string date value reaches getDateFromString as null.
            date.Date = DataConversionHelper.getDateFromString(topic.Values.GetValue(TopicValueIndices.DATE) as string);
            // Only the first topic for a given date is kept and registered on the query field. A
            // later topic with the same field and date is dropped here and will not appear in
            // getAllTopics.
            if (!ContainsKey(date.Date))
            {
                QueryField.Dates.Add(date);
                Add(date.Date, topic);
            }
        }

        /// <summary>
        /// Gets all the topics from the topic map
        /// </summary>
        /// <param name="list"></param>
        public void getAllTopics(TopicList list)
        {
            // Appends into the caller's list. A topic ID already in the list is overwritten, not
            // duplicated.
            foreach (Topic t in this.Values)
            {
                list.Add(t);
            }
        }

        /// <summary>
        /// Gets all topics as a topic list
        /// </summary>
        /// <returns></returns>
        public TopicList getAllTopics()
        {
            TopicList list = new TopicList();
            getAllTopics(list);
            return list;
        }

        private QueryField m_queryField;
    }

    /// <summary>
    /// A map that indexes DateTopicMaps by field name
    /// </summary>
    class FieldTopicMap : Dictionary<string, DateTopicMap>
    {
        /// <summary>
        /// Creates a new FieldTopicMap for the given query item
        /// </summary>
        /// <param name="item"></param>
        public FieldTopicMap(QueryItem item)
        {
            m_item = item;
        }

        /// <summary>
        /// The query item
        /// </summary>
        public QueryItem QueryItem
        {
            get
            {
                return m_item;
            }
        }

        /// <summary>
        /// Gets or creates the date topic map for the specified field
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public DateTopicMap getDateTopicMap(QueryField field)
        {
            DateTopicMap result = null;
            // Fields are grouped by buildKey, so two topics that produce the same key share one
            // QueryField and one date map.
            string key = field.buildKey();
            if (ContainsKey(key))
            {
                result = this[key];
            }
            else
            {
                // The field is added to the query item only the first time its key is seen. This
                // keeps the batched query free of duplicate fields.
                this.QueryItem.Fields.Add(field);
                result = new DateTopicMap(field);
                Add(key, result);
            }

            return result;
        }

        /// <summary>
        /// Adds the specified topic
        /// </summary>
        /// <param name="topic"></param>
        public void AddTopic(Topic topic)
        {
            QueryField field = new QueryField();
            field.Name = topic.Values.GetValue(TopicValueIndices.FIELD_NAME) as string;
            field.Modifier = topic.Values.GetValue(TopicValueIndices.FIELD_MODIFIER) as string;
            field.Filter = topic.Values.GetValue(TopicValueIndices.FIELD_FILTER) as string;
            getDateTopicMap(field).AddTopic(topic);
        }

        /// <summary>
        /// Gets all the topics from the topic map
        /// </summary>
        /// <param name="list"></param>
        public void getAllTopics(TopicList list)
        {
            foreach (DateTopicMap t in this.Values)
            {
                t.getAllTopics(list);
            }
        }

        /// <summary>
        /// Gets all topics as a topic list
        /// </summary>
        /// <returns></returns>
        public TopicList getAllTopics()
        {
            TopicList list = new TopicList();
            getAllTopics(list);
            return list;
        }

        private QueryItem m_item;
    }

    /// <summary>
    /// A map that indexes FieldTopicMaps by item key
    /// </summary>
    class ItemTopicMap : Dictionary<string, FieldTopicMap>
    {
        public const char TYPE_VALUE_SEPARATOR = ':';
        public const char IDENTIFIER_SEPARATOR = '|';
        /// <summary>
        /// Creates a new ItemTopicMap for the specified Query
        /// </summary>
        /// <param name="query"></param>
        public ItemTopicMap(Query query)
        {
            m_query = query;
        }

        /// <summary>
        /// The query
        /// </summary>
        public Query Query
        {
            get
            {
                return m_query;
            }
        }

        /// <summary>
        /// Returns the item key for the specified item
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private string getItemKey(QueryItem item)
        {
            System.Text.StringBuilder key = new StringBuilder();
            bool first = true;
            foreach (ItemIdentifier identifier in item.Identifiers)
            {
                // The separator goes between identifiers only. Two pairs (Type "a", Value "x") and
                // (Type "b", Value "y") give "A:X|B:Y".
                if (!first)
                {
                    key.Append(IDENTIFIER_SEPARATOR);
                }
                // Type and value are upper-cased, so identifiers differing only in case map to one
                // item. A null Type or Value throws here.
                key.Append(identifier.Type.ToUpper());
                key.Append(TYPE_VALUE_SEPARATOR);
                key.Append(identifier.Value.ToUpper());
                first = false;
            }

            return key.ToString();
        }

        /// <summary>
        /// Gets the FieldTopicMap for a QueryItem
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public FieldTopicMap getFieldTopicMap(QueryItem item)
        {
            FieldTopicMap result = null;
            string key = getItemKey(item);
            if (ContainsKey(key))
            {
                result = this[key];
            }
            else
            {
                // The item is added to the query only on first sight of its key. Later topics for
                // the same identifiers reuse the stored item and discard the new one.
                Query.Items.Add(item);
                result = new FieldTopicMap(item);
                Add(key, result);
            }

            return result;
        }

        /// <summary>
        /// Creates a query item from a topic
        /// </summary>
        /// <param name="topic"></param>
        /// <returns></returns>
        public static QueryItem CreateQueryItem(Topic topic)
        {
            QueryItem item = new QueryItem();
            // Reads identifiers as Type/Value pairs starting at index 5. The bound Length - 1
            // skips an unpaired trailing value. A 9-element array yields pairs (5,6) and (7,8); a
            // 10-element array still stops after (7,8).
            for (int i = TopicValueIndices.FIRST_ID_TYPE; i < topic.Values.Length - 1; i += 2)
            {
                ItemIdentifier identifier = new ItemIdentifier();
                identifier.Type = topic.Values.GetValue(i) as string;
                identifier.Value = topic.Values.GetValue(i + 1) as string;
                item.Identifiers.Add(identifier);
            }

            return item;
        }

        /// <summary>
        /// Adds the specified topic to this topic map
        /// </summary>
        /// <param name="topic"></param>
        public void AddTopic(Topic topic)
        {
            // A new item is built for every topic, but only the first one for each item key is
            // kept.
            QueryItem item = CreateQueryItem(topic);
            getFieldTopicMap(item).AddTopic(topic);
        }

        /// <summary>
        /// Gets all the topics from the topic maps
        /// </summary>
        /// <param name="list"></param>
        public void getAllTopics(TopicList list)
        {
            foreach (FieldTopicMap item in this.Values)
            {
                item.getAllTopics(list);
            }
        }

        /// <summary>
        /// Gets all topics in the topic map
        /// </summary>
        /// <returns></returns>
        public TopicList getAllTopics()
        {
            TopicList list = new TopicList();
            getAllTopics(list);
            return list;
        }

        private Query m_query;
    }

    /// <summary>
    /// A map that indexes ItemTopicMaps by Query ID
    /// </summary>
    class QueryTopicMap : Dictionary<Guid, ItemTopicMap>
    {
        /// <summary>
        /// Gets the Item Topic map for the given query
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public ItemTopicMap getItemTopicMap(Query query)
        {
            ItemTopicMap map = null;
            // Maps are keyed by query ID, so each buildQuery call gets its own new map because it
            // uses a fresh Guid. Maps stay in this dictionary after the query is built.
            if (ContainsKey(query.ID))
            {
                map = this[query.ID];
            }
            else
            {
                map = new ItemTopicMap(query);
                Add(query.ID, map);
            }

            return map;
        }

        /// <summary>
        /// Builds a query from the specified topic list
        /// </summary>
        /// <param name="topics"></param>
        /// <returns></returns>
        public Query buildQuery(TopicList topics)
        {
            Query query = new Query();
            query.ID = Guid.NewGuid();
            // The method name comes from the list, not from index 0 of each topic's values. Every
            // topic in one list is batched under one method.
            query.MethodName = topics.MethodName;
            ItemTopicMap itemMap = getItemTopicMap(query);

            // Each topic is routed by identifiers, then field key, then date. The query's items,
            // fields and dates are filled as a side effect of this routing.
            foreach(Topic topic in topics)
            {
                itemMap.AddTopic(topic);
            }

            return query;
        }
    }

    /// <summary>
    /// Indexes for topic values array
    /// </summary>
    class TopicValueIndices
    {
        public const int METHOD_NAME = 0;
        public const int DATE = 1;
        public const int FIELD_NAME = 2;
        public const int FIELD_MODIFIER = 3;
        public const int FIELD_FILTER = 4;
        public const int FIRST_ID_TYPE = 5;
    }
}

using System.Collections.Generic;
using System.Collections;
namespace Sollavo.TalvelixRtdServer
{
    /// <summary>
    /// A topic list
    /// </summary>
    public class TopicList : IEnumerable<Topic>
    {
        /// <summary>
        /// Creates a new topic list
        /// </summary>
        public TopicList()
        {
        }

        /// <summary>
        /// Clears the list
        /// </summary>
        public void Clear()
        {
            m_topics.Clear();
        }

        /// <summary>
        /// Adds the specified topic
        /// </summary>
        /// <param name="topic"></param>
        public void Add(Topic topic)
        {
            // Adding a topic whose ID is already present replaces the earlier one, so each Excel
            // topic ID appears at most once.
            if (m_topics.ContainsKey(topic.ID))
            {
                m_topics.Remove(topic.ID);
            }
            m_topics.Add(topic.ID, topic);
        }

        /// <summary>
        /// Removes the topic with the specified id
        /// </summary>
        /// <param name="topicId"></param>
        public void Remove(int topicId)
        {
            // Removing an unknown ID does nothing.
            if (m_topics.ContainsKey(topicId))
            {
                m_topics.Remove(topicId);
            }
        }

        /// <summary>
        /// Returns the topic with the specified id
        /// </summary>
        /// <param name="topicId"></param>
        /// <returns></returns>
        public Topic Find(int topicId)
        {
            // Returns null when no topic has this ID, rather than throwing.
            Topic topic = null;
            if (m_topics.ContainsKey(topicId))
            {
                topic = m_topics[topicId];
            }

            return topic;
        }

        /// <summary>
        /// The number of topics
        /// </summary>
        public int Count
        {
            get
            {
                return m_topics.Count;
            }
        }

        /// <summary>
        /// The method name
        /// </summary>
        public string MethodName
        {
            get
            {
                return m_methodName;
            }
            set
            {
                m_methodName = value;
            }
        }

        /// <summary>
        /// Removes the specified topic
        /// </summary>
        /// <param name="topic"></param>
        public void Remove(Topic topic)
        {
            Remove(topic.ID);
        }

        #region IEnumerable<Topic> Members

        /// <summary>
        /// Gets the enumerator for this topic list
        /// </summary>
        /// <returns></returns>
        public IEnumerator<Topic> GetEnumerator()
        {
            // Enumerates over the live dictionary, so adding or removing topics during a foreach
            // throws.
            return m_topics.Values.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_topics.Values.GetEnumerator();
        }

        #endregion

        private string m_methodName;
        private Dictionary<int, Topic> m_topics = new Dictionary<int,Topic>();
    }

}

using System;
using System.Collections;
using System.Xml.Serialization;

namespace Sollavo.Util.BaseTypes
{
	/// <summary>
	/// A base class for a collection that can be searched.  It must contain objects that implement
	/// the ISearchable interface.
	/// </summary>
	public abstract class SearchableCollection : ISearchableCollection
	{
		public const int ID_NONE = 0x0000;
		protected int m_maxId;
		protected Hashtable m_items = new Hashtable();
		protected Hashtable m_itemsById = new Hashtable();
		/// <summary>
		/// This just inits the member maxID to 0.  The id 0 always refers to the
		/// static ID of ID_NONE;
		/// </summary>
		public SearchableCollection()
		{
			m_maxId = 0;
		}

		public ArrayList getWebServiceItems()
		{
			ArrayList items = new ArrayList();

			foreach (ISearchable item in m_items.Values)
			{
				items.Add(item);
			}

			return items;
		}

		/// <summary>
		/// Items with Id 0 get the next id, which changes the item itself. An explicit id below the
		/// current max is kept as it is, and a duplicate id or key makes Hashtable.Add throw.
		/// </summary>
		protected void addItem(ISearchable item)
		{
			// if item has a non-ID_NONE Id, set m_maxID to biggest Id
			if(item.Id != ID_NONE && item.Id > m_maxId)
				m_maxId = item.Id;
			// else set increment m_maxID and change the item's Id to m_maxID;
			else if (item.Id == ID_NONE)
			{
				m_maxId++;
				item.Id = m_maxId;
			}
			// The key table is added first, so a duplicate id throws after the key entry is
			// already stored, leaving the two tables out of step.
			m_items.Add(item.SearchKey, item);
			m_itemsById.Add(item.Id, item);
		}
		protected ISearchable findItem(string key)
		{
			if(key != null)
			{
				if(m_items.ContainsKey(key))
					return (ISearchable) m_items[key];
			}
			return null;
		}
		/// <summary>
		/// Returns the searchable with the hashed id from id.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public ISearchable findItem(int id)
		{
			// An unknown id returns null rather than throwing.
			return (ISearchable) m_itemsById[id];
		}

		/// <summary>
		/// Removal is by the item's current Id and SearchKey. If either changed after it was added,
		/// the stale entry stays.
		/// </summary>
		public virtual void removeItem(ISearchable item)
		{
			m_itemsById.Remove(item.Id);
			m_items.Remove(item.SearchKey);
		}

		public virtual void removeAllItems()
		{
			this.m_itemsById.Clear();
			this.m_items.Clear();
		}

		public virtual void clear()
		{
			// Resetting the counter means ids handed out before clear can be reused.
			this.m_maxId = 0;
			this.m_items.Clear();
			this.m_itemsById.Clear();
		}

		/// <summary>
		/// Readonly property.  Returns the largest Id in this collection.
		/// </summary>
		public int MaxId
		{
			get
			{
				return m_maxId;
			}
		}
        [XmlIgnore()]
		public Hashtable ItemsByKey
		{
			get
			{
				// some how, the deserilization is not calling addItem, but is adding items straight to m_itemsById.
				if(m_items.Count < m_itemsById.Count)
					this.addToKeyListFromCollection(m_itemsById.Values);
				return m_items;
			}
		}
		/// <summary>
		/// Ok -- do not call this function.  We have added this due to a bug with what seems to be the XML Serilization & Xml Deserialization library.
		/// For some reason, the values in the hashtable m_items are being added without being to addItem -- therefore they are going to hashtable m_itemsById.
		/// This was causing problems because the ID members would get set to zero.  Since the m_items lacks these items, we need to recall them from m_itemsById.
		/// </summary>
		/// <param name="values"></param>
		protected void addToKeyListFromCollection(ICollection values)
		{
			// The rebuild starts from an empty key table. Null entries are skipped, and items with
			// Id 0 get new ids here but are not re-keyed in m_itemsById.
			m_items.Clear();
			if(values.Count > 0)
			{
				foreach(ISearchable item in values)
				{
					if(item != null)
					{
						// if item has a non-ID_NONE Id, set m_maxID to biggest Id
						if(item.Id != ID_NONE && item.Id > m_maxId)
							m_maxId = item.Id;
						// else set increment m_maxID and change the item's Id to m_maxID;
						else if (item.Id == ID_NONE)
						{
							m_maxId++;
							item.Id = m_maxId;
						}
						m_items.Add(item.SearchKey, item);
					}
				}
			}
		}
	}
}

/*
 * Keeps identifiers in a dictionary keyed by Name and exposes them to XML serialization as an
 * array of Identifier elements. On deserialization the array setter rebuilds the dictionary
 * through Add.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Sollavo.TalvelixApiCommon.DataModel
{
	[XmlInclude(typeof(ApiIdentifier))]
	public class ApiIdentifierList
	{
		private Dictionary<string, ApiIdentifier> m_items = new Dictionary<string, ApiIdentifier>();

		public ApiIdentifierList()	{ }

		public void Add(ApiIdentifier identifier)
		{
			// Dictionary.Add throws when the name is already present or is null.
			m_items.Add(identifier.Name, identifier);
		}

		public ApiIdentifier Find(string name)
		{
			// Unknown names return null; a null name makes ContainsKey throw.
			if(m_items.ContainsKey(name))
			{
				return m_items[name];
			}
			return null;
		}

		public void Clear()
		{
			m_items.Clear();
		}

		public bool Remove(ApiIdentifier identifier)
		{
			// Any exception, such as one from a null identifier or null name, is turned into
			// false.
			try
			{
				return m_items.Remove(identifier.Name);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Setter is only used for deserialization.
		/// </summary>
		[XmlElement(ElementName = "Identifier")]
		public ApiIdentifier[] Identifiers
		{
			get
			{
				// Builds a fresh array each call, in dictionary enumeration order.
				ApiIdentifier[] identifiers = new ApiIdentifier[m_items.Count];
				int i = 0;
				foreach(ApiIdentifier apiIdentifier in m_items.Values)
				{
					identifiers[i++] = apiIdentifier;
				}
				return identifiers;
			}
			set
			{
				// Replaces all contents; a duplicate name in the array throws midway, leaving only
				// the items added before it.
				m_items = new Dictionary<string, ApiIdentifier>();
				if(value != null)
				{
					for(int i = 0; i < value.Length; i++)
					{
						this.Add(value[i]);
					}
				}
			}
		}

		[XmlIgnore]
		public ICollection<ApiIdentifier> Values
		{
			// Live view of the dictionary values, not a copy.
			get { return m_items.Values; }
		}
	}
}

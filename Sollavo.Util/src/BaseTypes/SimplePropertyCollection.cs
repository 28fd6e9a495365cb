using System.Collections;
using System.Xml.Serialization;

namespace Sollavo.Util.BaseTypes
{
	/// <summary>
	/// This is an implementation of IPropertyCollection -- see docs on it for details.
	/// This class is not thread safe.
	/// </summary>
	public class SimplePropertyCollection : IPropertyCollection
	{
		private IDictionary m_dictionary;

		/// <summary>
		/// This is a simple implementation of an IPropertyCollection.
		/// </summary>
		public SimplePropertyCollection()
		{
			// Names are matched case-insensitively, so "Name" and "name" are one property, and
			// adding both throws.
			m_dictionary = new Hashtable(CaseInsensitiveHashCodeProvider.Default, CaseInsensitiveComparer.Default);
		}

		public SimplePropertyCollection(int size)
		{
			m_dictionary = new Hashtable(size, CaseInsensitiveHashCodeProvider.Default, CaseInsensitiveComparer.Default);
		}

		public void addValue(string name, object value)
		{
			m_dictionary.Add(name, value);
		}

		public void clear()
		{
			m_dictionary.Clear();
		}

		public object getValue(string propertyName)
		{
			// A missing name returns null, the same as a name stored with a null value.
			return m_dictionary[propertyName];
		}

		public ICollection Names
		{
			get
			{
				return m_dictionary.Keys;
			}
		}

		public ICollection Values
		{
			get
			{
				return m_dictionary.Values;
			}
		}
	}
}

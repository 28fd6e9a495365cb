using System;
using System.Collections;

namespace Sollavo.Util.BaseTypes
{
	/// <summary>
	/// Instances are interned through getType, so two types holding the same values in the same
	/// order are the same object. Order matters, since the index of a value is its bit position in
	/// EnumValue.
	/// </summary>
	[Serializable]
	public class EnumType
	{
		private ArrayList m_enumValues = new ArrayList();
		// we don't want to have hundreds of copies of the same enum type.  This also makes it so the == operator works for EnumTypes.
		private static ArrayList s_enumTypes = new ArrayList();

		/// <summary>
		/// These array of enums represents a type.  These are the permitted values.  You can look at this array to find an index
		/// using the static method fromIndex.
		/// </summary>
		/// <param name="enumValues">An array of objects</param>
		private EnumType(object[] enumValues)
		{
			if(enumValues == null || enumValues.Length == 0)
				throw new System.ArgumentException("Invalid argument", "enumValues");
			// Each element is cast to String, so a non-string value throws InvalidCastException.
			// Values are later matched by their ToString() text.
			foreach(System.String str in enumValues)
				m_enumValues.Add(str);
		}
		/// <summary>
		/// Array of object vaules, and element i in this array represents an index into the big integer of EnumValue where
		/// bit i is on (1), if enumValues includes value Values[i]
		/// </summary>
		public object[] Values
		{
			get
			{
				return m_enumValues.ToArray();
			}
		}
		public int Count
		{
			get 
			{
				return m_enumValues.Count;
			}
		}
		/// <summary>
		/// Given a value in this type, will return the corresponding index.
		/// </summary>
		/// <param name="enumValue"></param>
		/// <returns></returns>
		public int ToIndex(object enumValue)
		{
			// A value is matched by its string form, so any object whose ToString() equals a
			// stored value is accepted. A null value throws NullReferenceException here.
			int index = m_enumValues.IndexOf(enumValue.ToString());
			if(index < 0)
				// Invalid Value
				throw new System.ArgumentOutOfRangeException(enumValue.ToString(), "Value not in this enum type");
			return index;
		}

		/// <summary>
		/// Inverse operation of toIndex
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public object FromIndex(int index)
		{
			if(index < 0 || index > (m_enumValues.Count-1))
				throw new IndexOutOfRangeException("Index " + index + " is out of range");
			return m_enumValues[index];
		}
		/// <summary>
		/// Do you mean -- Is value in this enum?
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool IsValidValue(object value)
		{
			return m_enumValues.IndexOf(value.ToString()) >= 0;
		}
		/// <summary>
		/// Are all of these values in this enum?
		/// </summary>
		/// <param name="values"></param>
		/// <returns></returns>
		public bool IsValidValue(object[] values)
		{
			foreach(object val in values)
				if(IsValidValue(val) == false)
					return false;
			return true;
		}
		/// <summary>
		/// Returns the shared enum type instance holding these values.
		/// </summary>
		static public EnumType getType(object[] enumValues)
		{
			// A throwaway instance is built only to search the interned list, which compares with
			// the overridden Equals. If a match is found, the new instance is discarded.
			EnumType type = new EnumType(enumValues);
			int index = s_enumTypes.IndexOf(type);
			if(index >= 0)
				type = (EnumType) s_enumTypes[index];
			else
				s_enumTypes.Add(type);
			return type;
		}

		public override bool Equals(object other)
		{
			if(other == null)
				return false;
			return GetType() == other.GetType() && this == (EnumType) other;
		}
		public override int GetHashCode()
		{
			// This hashes the ArrayList reference, not its contents, so equal types built
			// separately may hash differently. Only getType's interning keeps equal types sharing
			// one list.
			return m_enumValues.GetHashCode();
		}

		public static bool operator ==(EnumType lhs, EnumType rhs)
		{
			if(((object)lhs == null) || ((object)rhs == null))
				return (((object)lhs == null) && ((object)rhs == null));
			// Equality is element by element in order, so {"A","B"} and {"B","A"} are different
			// types.
			if(lhs.m_enumValues.Count != rhs.m_enumValues.Count)
				return false;
			for(int i=0; i < lhs.m_enumValues.Count; i++)
				if(((string) lhs.m_enumValues[i]) != ((string) rhs.m_enumValues[i]))
					return false;
			// if we are made it here, all the elements are equal.
			return true;
		}

		public static bool operator !=(EnumType lhs, EnumType rhs)
		{
			return !(lhs == rhs);
		}
	}
}

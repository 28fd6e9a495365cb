using System;
using System.Collections;

namespace Sollavo.Util.BaseTypes
{
	[Serializable]
	public class EnumValue
	{
		EnumType m_enumType;
		ulong m_internalValue;
		BitArray m_internalValueArray;

		/// <summary>
		/// Initializes this enum value to have one value, enumValue, which must be a value in enumType
		/// </summary>
		/// <param name="enumValue"></param>
		/// <param name="enumType"></param>
		public EnumValue(object enumValue, EnumType enumType)
			: this(new object[] { enumValue }, enumType)
		{
		}
		/// <summary>
		/// Initializes this enum value to have all the values in enumValues.
		/// Enum types of more than 64 elements are stored in a bit array.
		/// </summary>
		/// <param name="enumValues">Each value in this param must be a value in the enumType.</param>
		/// <param name="enumType"></param>
		public EnumValue(object[] enumValues, EnumType enumType)
		{
			// catch errors.
			if(enumType == null)
				throw new System.ArgumentNullException("enumType");
			// A zero-length array is allowed and produces an empty set.
			if(enumValues == null)
				throw new System.ArgumentNullException("enumValues");

			// create internal value
			if(enumType.Count > 64)
				m_internalValueArray = new BitArray(enumType.Count);

			// set values to argument values and store enumType in member
			m_enumType = enumType;

			// turn on appropriate bits.
			if(enumValues != null)
			{
				// The literal 1 is held as UInt64 so the shift runs in 64 bits. With index 40, 1UL
				// << 40 sets bit 40, whereas an int 1 << 40 would wrap to bit 8.
				UInt64 ii = 1;
				foreach(object enumValue in enumValues)
				{
					// This throws ArgumentOutOfRangeException for a value that is not in the type.
					// Duplicate values just set the same bit again.
					int index = m_enumType.ToIndex(enumValue);
					if(m_internalValueArray != null)
						m_internalValueArray.Set(index, true);
					else
						// could use Math.Pow or something, but that insn't safe for UInt64
						m_internalValue = (ii << index) | m_internalValue;
				}
			}
		}
		/// <summary>
		/// Returns if enum value this function returns is a super set of other.  In other words, it is true only if
		/// every value in other is in this enumValue's values.
		/// Returns false if the two enum values are not of the same type.
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public bool IsSuperSetOf(EnumValue other)
		{
			// This uses the EnumType == operator, which compares contents, so separately built but
			// equal types still count as the same type.
			if(m_enumType != other.m_enumType)
				return false;
			if(m_internalValueArray != null)
			{
				// Both clones are needed because BitArray.And and Not change the instance they are
				// called on.
				BitArray temp = (BitArray) other.m_internalValueArray.Clone();
				// want to and temp w/ the opposite of my array -- if this turns on a bit -- this is 
				// NOT a superset
				BitArray maskedTemp = temp.And(((BitArray) this.m_internalValueArray.Clone()).Not());
				for(int i=0; i< maskedTemp.Length; i++)
					if(maskedTemp.Get(i))
						return false;
				return true;
			}
			else
				// set my bit properly if both true
				// if after we negate m_internalValue, (all the bits that are turned off are now on) and other bits are on,
				// and any of them are on that shouldn't be, we have a problem.
				return ((other.m_internalValue & ~m_internalValue) == 0);
		}
		/// <summary>
		/// Returns this enumvalue is a subset of the other.  Logically opposite of is superset.  Again, both enum values must be of
		/// the same Type.
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public bool IsSubSetOf(EnumValue other)
		{
			return other.IsSuperSetOf(this);
		}
		public override bool Equals(object other)
		{
			if(other == null)
				return false;
			return GetType() == other.GetType() && this == (EnumValue) other;
		}
		public override int GetHashCode()
		{
			// Enum values stored in the BitArray all hash from the ulong, which is 0, so they
			// share one hash code. This stays consistent with ==, though.
			return m_internalValue.GetHashCode();
		}
		public static bool operator ==(EnumValue lhs, EnumValue rhs)
		{
			if(Object.ReferenceEquals(lhs, rhs))
				return true;
			if(((object) lhs == null) || ((object) rhs == null))
				return (((object) lhs == null) && ((object) rhs == null));
			bool enumsEqual = false;
			// since enums can be crossdomain -- must test to GetType -- but the first is normal case so lets do it that 
			// way.
			if((object) lhs.m_enumType == (object) rhs.m_enumType)
				enumsEqual = true;
			else
				enumsEqual = lhs.m_enumType == rhs.m_enumType;
			if(!enumsEqual)
				return false;
			if(lhs.m_internalValueArray != null)
			{
				// exlusive or -- (a ^ b) are all the bits that are not shared -- this should be equal to 0
				BitArray temp = (BitArray) lhs.m_internalValueArray.Clone();
				temp.Xor(rhs.m_internalValueArray);
				for(int i=0; i < temp.Length; i++)
					if(temp.Get(i))
						return false;
				return true;
			}
			else
				// exlusive or -- (a ^ b) are all the bits that are not shared -- this should be equal to 0
				return (lhs.m_internalValue ^ rhs.m_internalValue) == 0;
		}
		public static bool operator !=(EnumValue lhs, EnumValue rhs)
		{
			return !(lhs == rhs);
		}
		/// <summary>
		/// Is the value of the enum type
		/// </summary>
		public EnumType Type
		{
			get 
			{
				return m_enumType;
			}
		}
		/// <summary>
		/// Returns all the values (in array) that are set.
		/// </summary>
		public object[] Values
		{
			get
			{
				ArrayList list = new ArrayList();
				if(m_internalValueArray != null)
				{
					// if bit i is on, then add indexFromValue(i)
					for(int i=0; i < m_internalValueArray.Length; i++)
						if(m_internalValueArray.Get(i) == true)
							list.Add(m_enumType.FromIndex(i));
				}
				else
				{
					UInt64 temp = 1;
					// This scans all 64 bit positions, and values come out in index order, not in
					// the order they were given. Example: internal 0b101 gives values 0 and 2.
					for(int i=0; i < 64; i++)
						if(((temp << i) & m_internalValue) > 0)
							list.Add(m_enumType.FromIndex(i));
				}
				return list.ToArray();
			}
		}

		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// The output is comma-joined values with no spaces, and an empty set gives "".
			object[] values = this.Values;
			for(int i = 0; i < values.Length; i++)
			{
				sb.Append(values[i].ToString());
				if (i < values.Length - 1)
				{
					sb.Append(",");
				}
			}
			return sb.ToString();
		}
	}
}

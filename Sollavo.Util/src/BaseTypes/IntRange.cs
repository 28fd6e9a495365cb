using System;

namespace Sollavo.Util.BaseTypes
{
	/// <summary>
	/// A range of integers.  From is inclusive.  To is inclusive.  Behavior is undefined
	/// when both are not set properly (NullRange is returned).
	/// From is the inclusive lower bound, To is the inclusive upper bound.
	/// </summary>
	[Serializable]
	public struct IntRange :IFormattable
	{
		/// <summary>
		/// Both bounds are int.MaxValue, so NullRange is a real one-element range and
		/// Contains(int.MaxValue) is true for it. Check for it with == NullRange.
		/// </summary>
		[NonSerialized()] public static readonly IntRange NullRange = new IntRange{ m_from=int.MaxValue, m_to=int.MaxValue};
		int m_from, m_to;

		public IntRange(int from, int to)
		{
			if(to < from)
				throw new System.ArgumentOutOfRangeException("Bad  Range");
			m_from = from;
			m_to = to;
		}
		/// <summary>
		/// The range is open-ended up to int.MaxValue, so Span overflows to a negative number
		/// whenever from is 0 or below.
		/// </summary>
		public IntRange(int from)
		{
			m_to = int.MaxValue;
			m_from = from;
		}
		public int From
		{
			get 
			{
				return m_from;
			}
			// Each setter is checked against the current opposite bound. To widen both ways past
			// the old range, the assignment order matters: lower From before raising To.
			set 
			{
				if (value > m_to)
					throw new ArgumentOutOfRangeException();
				m_from = value;
			}
		}
		public int To
		{
			get 
			{
				return m_to;
			}
			set 
			{
				if (value < m_from)
					throw new ArgumentOutOfRangeException();
				m_to = value;
			}
		}
		public int Span
		{
			get 
			{
				// Both ends are inclusive. Example: 3->7 gives 5.
				return m_to - m_from + 1;
			}
		}
		public bool Contains(int value) 
		{
			if (value >= m_from && value <= m_to)
				return true;
			else 
				return false;
		}
		public bool Contains(IntRange value)
		{
			return Contains(value.From) && Contains(value.To);
		}

		/// <summary>
		/// Returns whether the two ranges overlaps.
		/// </summary>
		/// <param name="r1">The r1.</param>
		/// <param name="r2">The r2.</param>
		/// <returns>
		/// 	<c>true</c> if the specified r1 overlaps; otherwise, <c>false</c>.
		/// </returns>
		public static bool Overlaps(IntRange r1, IntRange r2) 
		{
			// Checking endpoints both ways also catches one range lying wholly inside the other.
			// Example: 1->10 and 4->5 overlap through r1.Contains(4).
			return (
				r1.Contains(r2.From) || 
				r1.Contains(r2.To)     || 
				r2.Contains(r1.From) || 
				r2.Contains(r1.To)
				);
		}
		/// <summary>
		/// Returns the intersection of the passed ranges.
		/// </summary>
		/// <param name="r1">The r1.</param>
		/// <param name="r2">The r2.</param>
		/// <returns></returns>
		public static IntRange Intersection(IntRange r1, IntRange r2) 
		{
			if (!IntRange.Overlaps(r1, r2))
				return IntRange.NullRange;
			int highLow = (r1.From > r2.From) ? r1.From : r2.From;
			int lowHigh = (r1.To < r2.To) ? r1.To : r2.To;
			return new IntRange(highLow, lowHigh);
		}
		public static IntRange operator +(IntRange r1, IntRange r2) 
		{

			// This gives the bounding span of both ranges, including any gap between them.
			// Example: 1->2 + 8->9 gives 1->9.
			return new IntRange( ((r1.From < r2.From) ? r1.From : r2.From), ((r1.To > r2.To) ? r1.To : r2.To));
		}
		public static IntRange operator - (IntRange r1, IntRange r2) 
		{
			// Subtraction only trims one end. When r2 lies strictly inside r1, this falls to the
			// else branch and returns r1 unchanged, because a split cannot be expressed.
			if( Overlaps(r1, r2) && (r1.From >= r2.From || r1.To <= r2.To) && !r2.Contains(r1))
			{
				int from = r1.From;
				// Example: 5->10 minus 3->6 gives 7->10, and 5->10 minus 8->12 gives 5->7.
				if(r2.From <= r1.From)
					from = r2.To + 1;
				int to = r1.To;
				if(r2.To >= r1.To )
					to = r2.From - 1;
				return new IntRange(from, to);
			}
			else 
			{
				if(r2.Contains(r1))
					return NullRange;
				else
					return r1;
			}
		}

		public static bool operator == (IntRange r1, IntRange r2) 
		{
			return ((r1.m_from == r2.m_from) && (r1.m_to == r2.m_to));
		}
		public static bool operator != (IntRange r1, IntRange r2) 
		{
			return !((r1.m_from == r2.m_from) && (r1.m_to == r2.m_to));
		}

		public override bool Equals(object o) 
		{
			if (null == o || o.GetType() != this.GetType())
			{
				return false;
			}

			IntRange range = (IntRange)o;
			return (this.From.Equals(range.From) && this.To.Equals(range.To));
		}

		public override int GetHashCode() 
		{
			//Just arbitrarily combine From and To ... doesn't 
			//matter what you do as long as you are consistent.
			int hy = To.GetHashCode();
			int hx = From.GetHashCode();
			// The + operator binds tighter than the shifts, so this evaluates as hx << (16 + hx)
			// >> 16.
			return hy ^ ( hx << 16 + hx >> 16 );

		}
		public IntRange Clone() 
		{
			return new IntRange(m_from, m_to);
		}
		public string ToString(string format, IFormatProvider formatProvider)
		{
			return String.Format("{0}->{1}", m_from, m_to);
		}

		public override string ToString()
		{
			return ToString(null, null);
		}
	}
}

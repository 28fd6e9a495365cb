/*
 * A row and column cell address held in a Point with X = col and Y = row. Equality and hashing
 * compare both values. CompareTo orders positions row-major, so (0,5) sorts before (1,0).
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace Sollavo.Util.Layout
{
	[Serializable]
	public class GridPosition: IComparable
	{
		private Point m_position = Point.Empty;

		public GridPosition()
		{
			m_position = new Point();
		}
		public GridPosition(int row, int col)
		{
			m_position = new Point( col, row );
		}

		/// <summary>
		/// The field initializer has already created m_position, so these setters overwrite its
		/// fields.
		/// </summary>
		public GridPosition( GridPosition other )
		{
			Row = other.Row;
			Col = other.Col;
		}

		[XmlAttribute("Row")]
		public int Row
		{
			get {return m_position.Y; }
			set { m_position.Y = value; }
		}

		[XmlAttribute("Col")]
		public int Col
		{
			get {return m_position.X; }
			set { m_position.X = value; }
		}

		public override bool Equals(object obj)
		{
			if (obj is GridPosition)
			{
				return m_position.Equals((obj as GridPosition).m_position);
			}
			return false;
		}

		public override int GetHashCode()
		{
			return m_position.GetHashCode();
		}

		/// <summary>
		/// obj must be a GridPosition. A null cast result throws when other.Row is read.
		/// </summary>
		public int CompareTo(object obj)
		{
			GridPosition other = obj as GridPosition;
			// Example: comparing (1,0) with (0,5) gives 1 - 0 = 1, which is positive, so the row
			// decides the order.
			int result =Row - other.Row;
			if (result == 0)
			{
				result = Col - other.Col;
			}
			return result;
		}
	}
}

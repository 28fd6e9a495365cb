/*
 * A block of grid cells held in a Rectangle with X = col, Y = row, Width = colSpan and Height =
 * rowSpan. Equality, hashing and ordering look only at the top-left position, so a sorted
 * dictionary keyed on areas treats two areas at one position as the same key.
 */
using System;
using System.Drawing;

namespace Sollavo.Util.Layout
{
	/// <summary>
	/// An area of the grid, given by its position and the rows and cols it spans.
	/// </summary>
	public class GridArea : IComparable
	{
		private Rectangle m_area = Rectangle.Empty;

		public GridArea(int row, int col, int rowSpan, int colSpan)
		{
			m_area = new Rectangle( col, row, colSpan, rowSpan );
		}

		public GridArea(GridPosition position, int rowSpan, int colSpan)
		{
			m_area = new Rectangle( position.Col, position.Row, colSpan, rowSpan );
		}

		public int Row
		{
			get {return m_area.Y;}
			set {m_area.Y = value;}
		}

		public int RowSpan
		{
			get {return m_area.Height;}
		}

		public int Col
		{
			get {return m_area.X;}
			set {m_area.X = value;}
		}

		public int ColSpan
		{
			get {return m_area.Width;}
		}

		public GridPosition Position
		{
			get {return new GridPosition( Row, Col );}
		}

		public bool ContainsRow(int row)
		{
			// The range is half-open: Row 2 with RowSpan 1 contains row 2 but not row 3.
			return row >= Row && row < Row + RowSpan;
		}

		public bool ContainsCol(int col)
		{
			return col >= Col && col < Col + ColSpan;
		}

		public bool ContainsPosition(GridPosition position)
		{
			return ContainsRow( position.Row ) && ContainsCol( position.Col );
		}

		public bool Overlaps(GridArea other)
		{
			// Areas that only touch do not overlap. For example, col 0 span 1 and col 1 span 1 do
			// not intersect.
			return m_area.IntersectsWith( other.m_area );
		}

		public override bool Equals(object obj)
		{
			// Spans are ignored, so 1x1 and 1x2 areas at (0,0) are equal.
			return obj is GridArea && Position.Equals( (obj as GridArea).Position );
		}

		public override int GetHashCode()
		{
			return m_area.Location.GetHashCode();
		}

		public int CompareTo(object obj)
		{
			GridArea other = obj as GridArea;
			// obj must be a GridArea. Otherwise other is null and reading its Position throws.
			return Position.CompareTo( other.Position );
		}
	}
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Sollavo.Util.Layout
{
	/// <summary>
	/// Does the layout for a GridPanelLayout.
	/// </summary>
	public class GridPanelLayout : IInteractiveLayout
	{
		private int m_width;
		private int m_height;
		private int m_panelWidth;
		private int m_panelHeight;
		private int m_rows = 3;
		private int m_cols = 2;
		private int m_rowSpacing = 20;
		private int m_colSpacing = 20;

		private ArrayList m_layoutableObjects = new ArrayList();
		/// <summary>
		/// Keyed by GridArea, which compares by top-left cell only. Iteration therefore runs row by
		/// row, then column by column.
		/// </summary>
		private SortedDictionary<GridArea, ILayoutable> m_gridLayout =
			new SortedDictionary<GridArea, ILayoutable>(); 

		private bool m_layoutRequired = true;
		
		public GridPanelLayout() 
		{
		}

		public GridPanelLayout clone()
		{
			return new GridPanelLayout( Rows, Cols, RowSpacing, ColSpacing, Width, Height );
		}

		public GridPanelLayout(int rows, int columns, int rowSpacing, int colSpacing,
			int width, int height)
		{
			m_rows = rows;
			m_cols = columns;
			m_rowSpacing = rowSpacing;
			m_colSpacing = colSpacing;
			m_width = width;
			m_height = height;
			// Worked example: width 800, 2 cols, spacing 20 gives (800-20)/2 = 390 px per panel.
			// This uses integer division, and 0 cols throws.
			m_panelWidth = (m_width - ((m_cols-1) * m_colSpacing))/m_cols;
			m_panelHeight = (m_height - ((m_rows-1) * m_rowSpacing))/m_rows;
		}

		public virtual int Rows
		{
			get {return m_rows;}
			set 
			{
				m_rows = value;
				invalidateLayout();
			}
		}
		public virtual int Cols
		{
			get {return m_cols;}
			set 
			{
				m_cols = value;
				invalidateLayout();
			}
		}
		public virtual int RowSpacing
		{
			get {return m_rowSpacing;}
			set 
			{
				m_rowSpacing = value;
				invalidateLayout();
			}
		}
		public virtual int ColSpacing
		{
			get {return m_colSpacing;}
			set 
			{
				m_colSpacing = value;
				invalidateLayout();
			}
		}
		public virtual int Width
		{
			get {return m_width;}
			set 
			{
				m_width = value;
				invalidateLayout();
			}
		}
		public virtual int Height
		{
			get {return m_height;}
			set 
			{
				m_height = value;
				invalidateLayout();
			}
		}

		/// <summary>
		/// position is only where the search starts. The item goes to the first free cell at or
		/// after it, wrapping to 0,0. The method returns the cell actually used, or null if the
		/// item is already placed or there is no room.
		/// </summary>
		public GridPosition addLayoutable( ILayoutable layoutable, GridPosition position )
		{
			if (canAddLayoutable(layoutable))
			{
				GridArea gridArea = addLayoutableTo( layoutable, position, m_gridLayout );
				if (gridArea != null)
				{
					invalidateLayout();
					return gridArea.Position;
				}
			}
			return null;
		}

		public GridPosition getCurrentGridPosition(ILayoutable layoutable)
		{
			GridArea current = getCurrentGridArea( layoutable );
			if (current != null)
			{
				return current.Position;
			}
			return null;
		}

		/// <summary>
		/// Linear scan that matches with Equals. For PanelConfig that means by Name, so two panels
		/// with the same name count as one.
		/// </summary>
		public GridArea getCurrentGridArea( ILayoutable layoutable )
		{
			foreach( GridArea key in m_gridLayout.Keys )
			{
				if ( layoutable.Equals( m_gridLayout[key] ) )
				{
					return key;
				}
			}
			return null;
		}

		/// <summary>
		/// This is a live view of the current dictionary. A move replaces the dictionary, so do not
		/// keep the view across moves.
		/// </summary>
		public ICollection getLayoutableObjects()
		{
			return m_gridLayout.Values;
		}

		/// <summary>
		/// Does the layout based on the configuration of the layout.
		/// </summary>
		public void layout()
		{
			if (m_layoutRequired)
			{
				SortedDictionary<GridArea, ILayoutable> previousLayout =
					new SortedDictionary<GridArea, ILayoutable> (m_gridLayout);		
				try
				{
					m_gridLayout.Clear();
					GridPosition pos = new GridPosition(0,0);

					foreach( GridArea gridArea in previousLayout.Keys )
					{
						ILayoutable layoutable = previousLayout[gridArea];
						pos.Row = gridArea.Row;
						pos.Col = gridArea.Col;
						GridArea newGridArea = getNextFreeGridArea( 
							layoutable, pos, true, m_gridLayout );
						if (newGridArea != null)
						{
							m_gridLayout.Add( newGridArea, layoutable );
							layoutable.Visible = true;
						}
						else
						{
							layoutable.Visible = false;
						}
					}
					setPositions();
					m_layoutRequired = false;
				}
				catch (Exception)
				{
					//roll it back to before.
					m_gridLayout = previousLayout;
				}
			}
		}

		public void addLayoutable(ILayoutable layoutable)
		{
			addLayoutable(layoutable, new GridPosition(0,0));
		}

		public bool removeLayoutable(ILayoutable layoutable)
		{
			GridArea gridArea = getCurrentGridArea( layoutable );
			if (gridArea != null)
			{
				m_gridLayout.Remove(gridArea);
				invalidateLayout();
				return true;
			}
			return false;
		}

		public bool canAddLayoutable(ILayoutable layoutable)
		{
			if (getCurrentGridArea(layoutable) == null &&
				getNextFreeGridArea( layoutable, new GridPosition(0, 0), false, m_gridLayout ) != null)
			{
				return true;
			}
			return false;
		}

		public Size getPreferredLayoutableSize(ILayoutable layoutable)
		{
			Size preferredSize = layoutable.getPreferredSize();
			if (preferredSize.Width == 0)
			{
				preferredSize.Width = m_panelWidth;
			}

			if (preferredSize.Height == 0)
			{
				preferredSize.Height = m_panelHeight;
			}

			return preferredSize;
		}

		public void removeAllLayoutable()
		{
			m_gridLayout.Clear();
			invalidateLayout();
		}

		/// <summary>
		/// Dry run of moveLayoutableTo. It edits m_gridLayout and restores the snapshot in finally,
		/// so no state changes. Keep its steps identical to moveLayoutableTo, or the answer will
		/// not match the real move.
		/// </summary>
		public bool canMoveLayoutableTo( ILayoutable layoutable, System.Drawing.Point to)
		{
			// Positions must be current, because the target cell is found by hit-testing pixel
			// areas.
			layout();
			bool canMove = false;

			GridArea newGridArea = getGridAreaFromPixelPosition(to);
			GridArea oldGridArea = getCurrentGridArea(layoutable);
			
			//already there, can not move here.
			if (newGridArea == null || (oldGridArea != null && oldGridArea.Equals(newGridArea)))
				return false;

			//does it fit in this position? as specified
			if (doesLayoutableFitAtPosition( layoutable, newGridArea.Position))
			{
				SortedDictionary<GridArea, ILayoutable> previousLayout =
					new SortedDictionary<GridArea, ILayoutable> (m_gridLayout);	
				
				SortedDictionary<GridArea, ILayoutable> movedLayout =
					new SortedDictionary<GridArea, ILayoutable> ();

				try
				{
					//moving an existing layoutable?		
					if (oldGridArea != null)
					{
						//move the target to the new position, remove the old.
						newGridArea = addLayoutableTo( layoutable, newGridArea.Position,
							movedLayout );
						m_gridLayout.Remove(oldGridArea);
						
						//now move all layoutable's that would be over laying over 
						//the new position to the current ones current position
						ArrayList overlayList = getExistingAt( newGridArea, m_gridLayout );
						
						if (overlayList.Count > 0)
						{
							foreach( ILayoutable overLayable in overlayList)
							{
								//move this guy to the other position
								GridArea oldOverLayableArea = getCurrentGridArea(overLayable);
								m_gridLayout.Remove(oldOverLayableArea);
								addLayoutableTo(overLayable, oldGridArea.Position, movedLayout);
							}
						}
						//move everything in the the new layout pushing layout able's along
						//as necessary.
						moveLayoutablesTo( m_gridLayout, movedLayout );

						// The move is allowed only if rebuilding dropped nothing: the rebuilt
						// layout must hold as many items as before.
						canMove = previousLayout.Count == movedLayout.Count;
					}
					else
					{
						canMove = (addLayoutableTo(layoutable, newGridArea.Position,
							m_gridLayout) != null);
					}  
				}
				finally
				{
					m_gridLayout = previousLayout;
				}

				return canMove;
			}
			return canMove;
		}

		/// <summary>
		/// Move the specified layout able to the new position, pushing other layout able's
		/// along to make way for the one being moved. If layout able is being moved over
		/// an existing position then this existing layout will be moved to the original position.
		/// If the layout able can not be moved to the specified position nothing is moved.
		/// </summary>
		/// <param name="layoutable">the layout able to be moved.</param>
		/// <param name="to">point in pixels to drop at.</param>
		public void moveLayoutableTo( ILayoutable layoutable, System.Drawing.Point to )
		{
			// Order matters. The moved item claims its target first, displaced items then take its
			// old cell, and everything else is re-added afterwards, pushed along to the next free
			// cells.
			layout();	//ensure layout is complete.
			if (canMoveLayoutableTo(layoutable, to))
			{
				GridArea newGridArea = getGridAreaFromPixelPosition(to);
				GridArea oldGridArea = getCurrentGridArea(layoutable);
				
				SortedDictionary<GridArea, ILayoutable> previousLayout =
					new SortedDictionary<GridArea, ILayoutable> (m_gridLayout);	
				
				SortedDictionary<GridArea, ILayoutable> movedLayout =
					new SortedDictionary<GridArea, ILayoutable> ();

				try
				{
					//moving an existing layoutable?		
					if (oldGridArea != null)
					{
						//move the target to the new position, remove the old.
						newGridArea = addLayoutableTo( layoutable, newGridArea.Position,
							movedLayout );
						m_gridLayout.Remove(oldGridArea);
						
						//now move all layoutable's that would be over laying over 
						//the new position to the current ones current position
						ArrayList overlayList = getExistingAt( newGridArea, m_gridLayout );
						
						if (overlayList.Count > 0)
						{
							foreach( ILayoutable overLayable in overlayList)
							{
								//move this guy to the other position
								GridArea oldOverLayableArea = getCurrentGridArea(overLayable);
								m_gridLayout.Remove(oldOverLayableArea);
								addLayoutableTo(overLayable, oldGridArea.Position, movedLayout);
							}
						}
						//move everything in the the new layout pushing layout able's along
						//as necessary.
						moveLayoutablesTo( m_gridLayout, movedLayout );
						
						//set the new layout, all seems kosher.
						m_gridLayout = movedLayout;
					}
					else
					{
						addLayoutableTo(layoutable, newGridArea.Position,
							m_gridLayout);
					}  
				}
				catch(Exception e)
				{
					//abort...rollback to what we had.
					m_gridLayout = previousLayout;
					throw e;
				}

				setPositions();
			}
		}

		/// <summary>
		/// Recomputes cell sizes at once but defers placement to layout(). Cols or Rows of 0 throws
		/// DivideByZeroException. A width smaller than cols makes m_panelWidth 0, and
		/// getRequiredCols then divides by it.
		/// </summary>
		public void invalidateLayout()
		{
			m_panelWidth = (m_width - ((m_cols-1) * m_colSpacing))/m_cols;
			m_panelHeight = (m_height - ((m_rows-1) * m_rowSpacing))/m_rows;
			m_layoutRequired = true;
		}

		/// <summary>
		/// Given a specific starting position get the next free grid area for this layout able.
		/// Will start at the start position to look for a good fit. The row and col values of the
		/// start position will be updated to where a suitable free position was found.
		/// </summary>
		/// <param name="layoutable">the layoutable</param>
		/// <param name="startPosition">from where to start the search.</param>
		/// <param name="gridLayout">the layout to use to check against.</param>
		/// <returns>the next free grid area.</returns>
		private GridArea getNextFreeGridArea(ILayoutable layoutable, GridPosition startPosition, 
			bool wrapSearch, SortedDictionary<GridArea, ILayoutable> gridLayout)
		{
			GridArea requiredArea = null; 
			bool found = false;

			int rowIndex = startPosition.Row;
			int colIndex = startPosition.Col;

			Size layoutableSize = getPreferredLayoutableSize(layoutable);
			
			int requiredRows = 1;
			int requiredCols = getRequiredCols( layoutableSize.Width );

			// An item wider than the whole grid can never be placed.
			if (requiredCols > m_cols)
			{
				return null;
			}

			//for each row starting at the specified row.
			for (;( rowIndex < m_rows ) && !found; rowIndex++ )
			{
				//for each col starting at the specified col.
				for (;( colIndex < m_cols ) && !found; colIndex++ )
				{
					//can this one fit at this position?
					if ((colIndex+requiredCols) <= m_cols )
					{
						requiredArea = new GridArea(rowIndex, 
							colIndex, requiredRows, requiredCols );
						if (!isOccupied(requiredArea, gridLayout))
						{
							found = true;
							//break out of both loops
							break;
						}
					}
				}
				if (found)
				{
					break;
				}
				//if not found move back to the left col from the specified col for next row
				colIndex = 0;
			}

			//if not found search again using original location as start but from 0..
			if (!found)
			{
				if (wrapSearch)
				{
					startPosition.Row = 0;
					startPosition.Col = 0;
					return getNextFreeGridArea(layoutable, startPosition, 
						false, gridLayout);
				}
				else
				{
					//give up.
					return null;
				}
			}

			//mutate start position to be the free one.
			startPosition.Row = rowIndex;
			startPosition.Col = colIndex;

			return requiredArea;
		}

		private bool isOccupied( GridArea testGridArea, 
			SortedDictionary<GridArea, ILayoutable> gridLayout )
		{
			foreach( GridArea gridArea in gridLayout.Keys)
			{
				if ( gridArea.Overlaps( testGridArea ))
				{
					return true;
				}
			}
			return false;
		}

		private void setPositions()
		{
			//worry about spans later.
			foreach( GridArea gridArea in m_gridLayout.Keys)
			{
				ILayoutable layoutable = m_gridLayout[gridArea];
				Rectangle pixelArea = getPixelArea( gridArea, layoutable.getPreferredSize() );
				layoutable.setPosition( pixelArea.Location );
			}
		}

		/// <summary>
		/// top is the sum of the tallest item heights of all earlier rows plus spacing, while left
		/// uses the fixed cell width. Worked example: col 1 with 390 px cells and 20 px spacing
		/// gives left 410. Row 2 after rows of 186 and 250 px gives top 186+20+250+20 = 476.
		/// </summary>
		private Rectangle getPixelArea(GridArea gridArea, Size preferredSize)
		{
			int top = 0;
			int left;

			if (gridArea.Row > 0)
			{
				for(int rowIndex = 0; rowIndex < gridArea.Row; rowIndex++)
				{
					top += getMaxRowHeight(rowIndex);
					top += m_rowSpacing;
				}
			}
			
			left = gridArea.Col*m_panelWidth;

			if (gridArea.Col > 0)
			{
				left += gridArea.Col*m_colSpacing;
			}

			//ignoring spans
			return new Rectangle(left, top, preferredSize.Width, preferredSize.Height);
		}

		private int getTotalWidth(int columns)
		{
			if (columns > 0)
			{
				return (columns*m_panelWidth) + ((columns-1)*m_colSpacing);
			}
			return 0;
		}

		/// <summary>
		/// Fewest columns whose combined width, gaps included, covers panelWidth. With 390 px cells
		/// and 20 px spacing: 800 px needs 2, 801 px needs 3, and 0 px needs 0.
		/// </summary>
		private int getRequiredCols( int panelWidth )
		{
			int cols = (panelWidth)/m_panelWidth;
			if (getTotalWidth(cols) < panelWidth)
				cols++;
			return cols;
		}

		private GridArea getRequiredGridArea(GridPosition atPos, ILayoutable layoutable)
		{
			int cols = getRequiredCols(getPreferredLayoutableSize(layoutable).Width);
			return new GridArea( atPos, 1, cols);
		}

		/// <summary>
		/// An empty row, or one whose items all have height 0, falls back to the computed cell
		/// height.
		/// </summary>
		private int getMaxRowHeight(int row)
		{
			int maxHeight = 0;
			//find all in theat row...
			foreach( GridArea gridArea in m_gridLayout.Keys )
			{
				if (gridArea.ContainsRow(row))
				{
					Size layoutableSize = ((ILayoutable)m_gridLayout[gridArea]).getPreferredSize();
					if (layoutableSize.Height > maxHeight)
					{
						maxHeight = layoutableSize.Height;
					}
				}
			}
			if (maxHeight == 0)
			{
				maxHeight = m_panelHeight;
			}
			return maxHeight;
		}

		private bool doesLayoutableFitAtPosition(ILayoutable layoutable, GridPosition pos)
		{
			Size size = layoutable.getPreferredSize();
			int requiredRows = 1;
			int requiredCols = getRequiredCols(size.Width);

			if (pos.Col + requiredCols > m_cols) return false;
			if (pos.Row + requiredRows > m_rows) return false;

			return true;
		}

		/// <summary>
		/// Placed items are hit-tested first by their preferred size, and the key returned keeps
		/// its span. Otherwise a 1×1 cell is returned. A point in a spacing gap or outside the grid
		/// returns null.
		/// </summary>
		private GridArea getGridAreaFromPixelPosition(Point pixelPosition)
		{
			//lazy solution for the moment. just convert it to rectangles.
			
			//first try and find an existig layout with this point.
			foreach( GridArea gridArea in m_gridLayout.Keys)
			{
				ILayoutable layoutable = m_gridLayout[gridArea];
				Rectangle pixelArea = getPixelArea( gridArea, 
					layoutable.getPreferredSize() );
				if (pixelArea.Contains(pixelPosition))
				{
					return gridArea;
				}
			}

			//not in an existing, see if its in a free area.
			Size size = new Size( m_panelWidth, m_panelHeight );
			GridArea checkGridArea = new GridArea(0,0,1,1);

			for( int row = 0; row < m_rows ; row++ )
			{
				int height = getMaxRowHeight(row);
				for (int col = 0; col < m_cols; col++ )
				{
					checkGridArea.Row = row;
					checkGridArea.Col = col;
					size.Height = height;
					if ( getPixelArea( checkGridArea, 
						size ).Contains(pixelPosition) )
					{
						//no layout able at this position yet, specify it.
						return checkGridArea;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Row-major step that wraps past the last cell. On a 3×2 grid, (0,1) becomes (1,0) and
		/// (2,1) becomes (0,0).
		/// </summary>
		private GridPosition incrementGridPosition( GridPosition gridPosition )
		{
			int rowIndex = gridPosition.Row;
			int colIndex = gridPosition.Col;

			//increment the position
			if (colIndex < (m_cols-1))
			{
				colIndex++;
			}
			else
			{
				colIndex =0;
				if (rowIndex < (m_rows-1))
				{
					rowIndex++;
				}
				else
				{
					rowIndex = 0;
				}
			}
		
			return new GridPosition(rowIndex, colIndex);
		}

		/// <summary>
		/// Re-adds items in key order. An item with no room left is silently not added, which
		/// callers detect by comparing counts.
		/// </summary>
		private void moveLayoutablesTo( 
			SortedDictionary<GridArea, ILayoutable> fromLayout,
			SortedDictionary<GridArea, ILayoutable> toLayout)
		{
			foreach( GridArea gridArea in fromLayout.Keys )
			{
				addLayoutableTo( fromLayout[gridArea], 
					gridArea.Position, toLayout );
			}
		}

		/// <summary>
		/// The position is copied so the search cannot alter the caller's instance. Returns null
		/// and adds nothing when no free area exists.
		/// </summary>
		private GridArea addLayoutableTo(ILayoutable layoutable, GridPosition position, 
			SortedDictionary<GridArea, ILayoutable> toLayout)
		{
			//do the standard adding... to new layout.
			GridArea newGridArea = getNextFreeGridArea( layoutable, 
				new GridPosition( position ),
				true, toLayout );

			
			if (newGridArea != null)
			{
				toLayout.Add( newGridArea, layoutable );
				return newGridArea;
			}
			return null;
		}

		private ArrayList getExistingAt( GridArea atArea, 
			SortedDictionary<GridArea, ILayoutable> layout )
		{
			ArrayList existing = new ArrayList();
			foreach( GridArea gridArea in layout.Keys )
			{
				if (gridArea.Overlaps( atArea ))
				{
					existing.Add( layout[ gridArea ] );
				}
			}
			return existing;
		}
	}
}

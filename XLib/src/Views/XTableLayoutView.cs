using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using XLib.Drawing;
using XLib.Native;
using XLib.Native.Views;

namespace XLib.Views
{
   /// <summary>
   /// A table layout view is a basic view that can contain child views positioned in a
   /// grid of rows and columns. Child views are resized to fit the rows and columns of the
   /// table. 
	/// 
	/// The layout looks at the available height to determine the height of each row, then the
	/// available width to determine the width of each column.
	/// </summary>
	public class XTableLayoutView : XLayoutView
   {
      // Length used for an unconstrained dimension when measuring child views.
      private const int UnconstrainedLength = 1610612733;

		// Table storage.
		private XArray<XView> _table = new XArray<XView>(0, 0, null);

		/// <summary>
		/// Parallel grid to _table, resized together in ResizeTable. A cell left at Default falls
		/// back to DefaultCellAlignment when read, so changing the table default affects every cell
		/// never set explicitly.
		/// </summary>
		private XArray<XTableCellAlignment> _cellAlignments = new XArray<XTableCellAlignment>(0, 0, XTableCellAlignment.Default);
		private XTableCellAlignment _defaultCellAlignment = XTableCellAlignment.FillCell;

		// Temporary storage for tracking the preferred size of each child during a 
		// layout calculation.
		private XArray<Size> _preferredSizes = new XArray<Size>(0, 0, default(Size));

		// User-defined row heights and column widths (-1 = default, -2 = fill parent).
		private float[] _userRowHeights;
		private float[] _userColumnWidths;

      public XTableLayoutView()
         : this(null, 0, 0)
      {
      }

      public XTableLayoutView(string name)
         : this(name, 0, 0)
      {
      }

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="name"></param>
      /// <param name="rowCount"></param>
      /// <param name="colCount"></param>
      public XTableLayoutView( string        name, 
                               int           rowCount, 
                               int           colCount )
         : base(name)
      {
         // Sizes the grid, the alignment grid and the user row/column arrays together, so they
         // agree from construction on.
         ResizeTable(rowCount, colCount);
      }
      
		/// <summary>
		/// Also adds to the table, at the next free cell.
		/// </summary>
		/// <param name="view"></param>
		public override XView Add(XView view)
		{
			int row, col;
			// Fills gaps left to right, top to bottom before growing. When the grid is full this
			// returns a new row at column 0, and SetCellView grows the table to hold it.
			NextFreeCellPosition(out row, out col);

			SetCellView(row, col, view);

			return view;
		}

		public override void Remove(XView view)
		{
			if (_table.Contains(view))
			{
				// Clears the view's cell so the grid no longer refers to it. The base call below
				// detaches it as a child.
				_table.Remove(view);
			}

			base.Remove(view);
		}

		public override void Clear()
		{
			ResizeTable(0, 0);

			if (VerticalScrolling)
			{
				VerticalScrollPosition = 0;
			}

			RequiresLayout();
		}

      public int RowCount
		{
			get
			{
				return _table.RowCount;
			}

			set
			{
				ResizeTable(value, ColumnCount);
				RequiresLayout();
			}
		}

		public int ColumnCount
		{
			get
			{
				return _table.ColumnCount;
			}

			set
			{
				ResizeTable(RowCount, value);
				RequiresLayout();
			}
		}

		public XTableCellAlignment DefaultCellAlignment
		{
			get
			{
				return _defaultCellAlignment;
			}

			set
			{
				// Default is the "not set" marker for cells, so it can't also be the fallback, or
				// lookups would never resolve to a concrete alignment.
				if( !XLog.Assert(value != XTableCellAlignment.Default,
                             "DefaultCellAlignment must be a value other than 'Default'") )
				{
					return;
				}

				_defaultCellAlignment = value;
				RequiresLayout();
			}
		}

      public XView GetCellView(int row, int col)
		{
			return _table.Get(row, col);
		}
		
		public void SetCellView(int row, int col, XView view)
		{
			// Grows the table first so the Get below is in range. Setting a cell past the current
			// bounds enlarges the grid instead of failing.
			ResizeTableToInclude(row, col);

			XView existingView = _table.Get(row, col);
			if (existingView == view)
			{
				// No change.
				return;
			}

			// Moving a view that is already in the table keeps it as a child. Only its old cell is
			// cleared, so the base add is skipped. Any view already in the target cell is removed
			// as a child.
			if (view != null && _table.Contains(view))
			{
				// The view is already a child of the table layout, but is being added
				// in a different position. Just remove it from the old position and
				// add it in the new one.
				_table.Remove(view);
				if (existingView != null)
				{
               base.Remove(existingView);
				}
			}
			else
			{
				if (existingView != null)
				{
               base.Remove(existingView);
				}

				if (view != null)
				{
               base.Add(view);
				}
			}

			_table.Set(row, col, view);
			RequiresLayout();
		}

		public int GetColumnOfChild(XView view)
		{
			return _table.GetPositionOf(view).X;
		}

		public void SetCellAlignment(int row, int col, XTableCellAlignment align)
		{
			ResizeTableToInclude(row, col);

			_cellAlignments.Set(row, col, align);
		}

		public void SetCellAlignment(XView childView, XTableCellAlignment align)
		{
			Point pos = _table.GetPositionOf(childView);
			if (!XLog.Assert(pos.X != -1))
			{
				return;
			}

			_cellAlignments.Set(pos.Y, pos.X, align);
		}

		public XTableCellAlignment GetCellAlignment(int row, int col)
		{
			XTableCellAlignment align = _cellAlignments.Get(row, col);
			if (align == XTableCellAlignment.Default)
			{
				// If cell alignment was not explicitly set, use table's default
				// cell alignment, which itself defaults to FillCell.
				align = DefaultCellAlignment;
			}
			return align;
		}

		public XTableCellAlignment GetCellAlignment(XView childView)
		{
			Point pos = _table.GetPositionOf(childView);
			if (pos.X == -1)
			{
				return DefaultCellAlignment;
			}
			else
			{
				return GetCellAlignment(pos.Y, pos.X);
			}
		}

		private void ResizeTable(int rowCount, int colCount)
		{
			// The table must be resized before the user height/width arrays, because those resize
			// methods read RowCount and ColumnCount from _table.
			_table.ResizeTo(rowCount, colCount);
			_cellAlignments.ResizeTo(rowCount, colCount);

			ResizeUserRowHeights();
			ResizeUserColumnWidths();

			// Suspending layout batches the removals below into one layout pass. Shrinking the
			// grid drops views in the lost rows or columns, and this loop detaches them as
			// children too.
			SuspendLayout();
			{
				// Remove any child views that are no longer in the table.
				foreach (XView child in ChildViews.ToList())
				{
					if (!_table.AllValues.Contains(child))
					{
                  base.Remove(child);
					}
				}
			}
			ResumeLayout();
		}

		private void ResizeTableToInclude(int row, int col)
		{
			if (row < RowCount && col < ColumnCount)
			{
				// Already big enough.
				return;
			}

			// Only grows, never shrinks. For example, a 2x3 table asked to include (4,1) becomes
			// 5x3.
			int rowCount = Math.Max(RowCount, row + 1);
			int colCount = Math.Max(ColumnCount, col + 1);

			ResizeTable(rowCount, colCount);
		}

		/// <summary>
		/// Gets the height of the specific row in the table layout.
		/// Returns -1 if the height is the default (based on tallest child in the
		/// row) or -2 if HeightFillParent.
		/// </summary>
		/// <param name="row"></param>
		/// <returns></returns>
		public float GetRowHeight(int row)
		{
			// With a single row, any stored user height is ignored and the row follows
			// HeightFillParent.
			if (RowCount == 1)
			{
				// If there's just one row, allow it to fill the parent, if applicable.
				return (HeightFillParent ? -2 : -1);
			}

			if (_userRowHeights == null || row < 0 || _userRowHeights.Length <= row)
			{
				return -1;
			}
			else
			{
				return _userRowHeights[row];
			}
		}

		/// <summary>
		/// Sets the height, in DIP units, of the specified row in the table layout.
		/// Pass a value of -1 to set the height back to default (based on tallest child
		/// in the row), or -2 to set HeightFillParent.
		/// </summary>
		/// <param name="row"></param>
		/// <param name="height"></param>
		public void SetRowHeight(int row, float height)
		{
			if (!XLog.Assert(row >= 0) || !XLog.Assert(height >= 0 || height == -1 || height == -2))
			{
				return;
			}
			if (row >= RowCount)
			{
				// The RowCount setter resizes _userRowHeights, so the index below is valid
				// afterwards.
				RowCount = (row + 1);
			}

			_userRowHeights[row] = height;
			RequiresLayout();
		}
		public void SetAllRowHeights(float height)
		{
			// Applies only to the existing rows. It does not grow the table.
			if (!XLog.Assert(height >= 0 || height == -1 || height == -2) ||
			    !XLog.Assert(_userRowHeights != null && _userRowHeights.Length == RowCount))
			{
				return;
			}

			for (int row = 0; row < _userRowHeights.Length; row++)
			{
				_userRowHeights[row] = height;
			}

			RequiresLayout();
		}
		public void SetRowHeights(params float[] heights)
		{
			for (int i = 0; i < heights.Length; i++)
			{
				SetRowHeight(i, heights[i]);
			}
		}

		private void ResizeUserRowHeights()
		{
			int rowCount = RowCount;
			if (_userRowHeights != null && _userRowHeights.Length == rowCount)
			{
				return;
			}

			// New rows start at -1 (default height). Existing entries are kept, and shrinking
			// drops the trailing ones.
			float[] newHeights = new float[rowCount];

			for (int i = 0; i < rowCount; i++)
			{
				newHeights[i] = -1;
			}

			if (_userRowHeights != null)
			{
				int count = Math.Min(_userRowHeights.Length, rowCount);
				for (int i = 0; i < count; i++)
				{
					newHeights[i] = _userRowHeights[i];
				}
			}

			_userRowHeights = newHeights;
		}

		/// <summary>
		/// Gets the width of the specific column in the table layout.
		/// Returns -1 if the width is the default (based on widest child in the
		/// column) or -2 if WidthFillParent.
		/// </summary>
		/// <param name="col"></param>
		/// <returns></returns>
		public float GetColumnWidth(int col)
		{
			// With a single column, any stored user width is ignored and the column follows
			// WidthFillParent.
			if (ColumnCount == 1)
			{
				// If there's just one column, allow it to fill the parent, if applicable.
				return (WidthFillParent ? -2 : -1);
			}

			if (_userColumnWidths == null || col < 0 || _userColumnWidths.Length <= col)
			{
				return -1;
			}
			else
			{
				return _userColumnWidths[col];
			}
		}

		/// <summary>
		/// Sets the width, in DIP units, of the specified column in the table layout.
		/// Pass a value of -1 to set the width back to default (based on widest child
		/// in the column), or -2 to set WidthFillParent.
		/// </summary>
		/// <param name="col"></param>
		/// <param name="width"></param>
		public void SetColumnWidth(int col, float width)
		{
			if (!XLog.Assert(col >= 0) || !XLog.Assert(width >= 0 || width == -1 || width == -2))
			{
				return;
			}

			if (col >= ColumnCount)
			{
				// The ColumnCount setter resizes _userColumnWidths, so the index below is valid
				// afterwards.
				ColumnCount = (col + 1);
			}

			_userColumnWidths[col] = width;
			RequiresLayout();
		}
		public void SetAllColumnWidths(float width)
		{
			if (!XLog.Assert(width >= 0 || width == -1 || width == -2) ||
			    !XLog.Assert(_userColumnWidths != null && _userColumnWidths.Length == ColumnCount))
			{
				return;
			}

			for (int col = 0; col < _userColumnWidths.Length; col++)
			{
				_userColumnWidths[col] = width;
			}

			RequiresLayout();
		}
		public void SetColumnWidths(params float[] widths)
		{
			for (int i = 0; i < widths.Length; i++)
			{
				SetColumnWidth(i, widths[i]);
			}
		}

		private void ResizeUserColumnWidths()
		{
			int colCount = ColumnCount;
			if (_userColumnWidths != null && _userColumnWidths.Length == colCount)
			{
				return;
			}

			// New columns start at -1 (default width). Existing entries are kept, and shrinking
			// drops the trailing ones.
			float[] newWidths = new float[colCount];

			for (int i = 0; i < colCount; i++)
			{
				newWidths[i] = -1;
			}

			if (_userColumnWidths != null)
			{
				int count = Math.Min(_userColumnWidths.Length, colCount);
				for (int i = 0; i < count; i++)
				{
					newWidths[i] = _userColumnWidths[i];
				}
			}

			_userColumnWidths = newWidths;
		}

		/// <summary>
		/// Ensures that a re-layout request from a child view only requests a new via-parent
		/// layout from the parent view if the resizing of the child view will actually cause
		/// a change in other rows/columns within the table.
		/// </summary>
		/// <param name="requestFromChild"></param>
		protected override void RequiresLayoutParents(XView requestFromChild = null)
		{
			bool callBase = true;

			if (!LayoutSuspended && requestFromChild != null &&
			    XLog.Assert(_table.Contains(requestFromChild)))
			{
				// Decide whether or not changes in child view size will cause a layout
				// change in other rows/columns. If not, don't propagate the request.
				Point pos = _table.GetPositionOf(requestFromChild);
				int row = pos.Y;
				int col = pos.X;

				// Only a cell whose row and column both have a set size or fill (not -1) has a
				// fixed extent. Otherwise the child's size can change the row or column and the
				// request must propagate.
				if (GetRowHeight(row) != -1 && GetColumnWidth(col) != -1)
				{
					// If the child fills the parent or has 'fill cell' alignment,
					// then its size can't effect the outer layout.
					if (requestFromChild.FillParent)
					{
						callBase = false;
					}
					else
					{
						// Reads the raw alignment rather than calling GetCellAlignment, because
						// the position is already known.
						XTableCellAlignment align = _cellAlignments.Get(row, col);
						if (align == XTableCellAlignment.Default)
						{
							align = DefaultCellAlignment;
						}
						if (align == XTableCellAlignment.FillCell)
						{
							callBase = false;
						}
					}
				}
			}

			if (callBase)
			{
				base.RequiresLayoutParents(requestFromChild);
			}
		}

		// Used as temporary storage during layout calculation.
		private int[] _colWidths;
		private int[] _rowHeights;
		private float[] _colWeights;
		private float[] _rowWeights;

		protected override Size LayoutChildViews( Rectangle availableContentArea,
                                                bool      measureOnly )
		{
			// This algorithm measures and layout the table in several steps:
			//
			//	1. Calculate column widths to fit all widest child views in that column. If the column
			//    width is smaller than space available, then increase all column widths by
			//    a certain weight until the available space is filled. If the column width is
			//    larger than space available, then shrink all column widths by a certain weight
			//    until the available space is filled.
			//

			int colCount = ColumnCount;
			int rowCount = RowCount;

			// These scratch arrays are reused across passes and reallocated only when the row or
			// column count changes.
			if (_colWidths == null || _colWidths.Length != colCount)
			{
				_colWidths = new int[colCount];
			}
			if (_rowHeights == null || _rowHeights.Length != rowCount)
			{
				_rowHeights = new int[rowCount];
			}
			if (_colWeights == null || _colWeights.Length != colCount)
			{
				_colWeights = new float[colCount];
			}
			if (_rowWeights == null || _rowWeights.Length != rowCount)
			{
				_rowWeights = new float[rowCount];
			}

			// Cleared so that an empty Size marks cells not measured in this pass. The placement
			// step measures those cells lazily.
			_preferredSizes.ClearValues();
			_preferredSizes.ResizeTo(rowCount, colCount);

			int availableWidth = Math.Max(0, availableContentArea.Width);
			int availableHeight = Math.Max(0, availableContentArea.Height);

			bool fillWidth, fillHeight;
			// A nested table placed with FillCell always fills its cell in both directions, even
			// while only measuring.
			if (Parent is XTableLayoutView &&
			    ((XTableLayoutView)Parent).GetCellAlignment(this) == XTableCellAlignment.FillCell)
			{
				fillWidth = true;
				fillHeight = true;
			}
			else
			{
				fillWidth = (WidthFillParent || (!measureOnly && !IsUnconstrained(availableWidth)));
				fillHeight = (HeightFillParent || (!measureOnly && !IsUnconstrained(availableHeight)));
			}

			// Calculate column widths.
			bool unconstrainedWidth = IsUnconstrained(availableWidth) || !fillWidth;
			int autoWidthColCount = 0;
			int totalWidth = 0;
			for (int col = 0; col < colCount; col++)
			{
				int colMaxWidth = 0;
				// When not filling, user widths are ignored and every column is sized from its
				// contents.
				if (unconstrainedWidth || GetColumnWidth(col) == -1)
				{
					// Column width is not user defined, so measure child views to discover width.

					for (int row = 0; row < rowCount; row++)
					{
						XView child = _table.Get(row, col);
						// Invisible children still take space unless GoneWhenNotVisible is set.
						if (child != null && (child.Visible || !child.GoneWhenNotVisible))
						{
							Size prefSize = child.GetPreferredSize(UnconstrainedSize);

							_preferredSizes.Set(row, col, prefSize);

							colMaxWidth = Math.Max(colMaxWidth, prefSize.Width);
						}
					}

					totalWidth += colMaxWidth;
					autoWidthColCount++;
				}
				_colWidths[col] = colMaxWidth;
			}

			// If the combined width is too wide for available space, reduce column widths
			// proportionally.
			if (!IsUnconstrained(availableWidth) && totalWidth > availableWidth)
			{
				for (int col = 0; col < colCount; col++)
				{
					if (unconstrainedWidth || GetColumnWidth(col) == -1)
					{
						// Column sizes will be calculated by weight.
						_colWeights[col] = _colWidths[col];
					}
					else
					{
						// Column size is pre-defined.
						_colWeights[col] = 0;
					}
				}

				CalcWeightedSizesToFit(availableWidth, _colWeights, _colWidths);
			}

			// If combined width is too small, or FillWidth is set, and there is
			// an equal allocation to each auto column greater than zero, increase their widths
			// proportionally.
			int usedCols = colCount - autoWidthColCount;
			if (!unconstrainedWidth && usedCols > 0)
			{
				// Distributes the unused width by weight: fill columns (-2) weigh 1, fixed columns
				// weigh their own width, and auto columns get nothing.
				int spaceLeftOver = Math.Max(0, (availableWidth - totalWidth));

				if (spaceLeftOver > 0)
				{
					for (int col = 0; col < colCount; col++)
					{
						float colWidth = GetColumnWidth(col);
						if (colWidth == -2)
						{
							_colWeights[col] = 1;
						}
						else if (colWidth == -1)
						{
							_colWeights[col] = 0;
						}
						else
						{
							_colWeights[col] = colWidth;
						}
					}

					CalcWeightedSizesToFit(spaceLeftOver, _colWeights, _colWidths);
				}
			}
            else if (fillWidth && !IsUnconstrained(availableWidth))
            {
               // Scale all column widths proportionally to fill the available width.
               for (int col = 0; col < colCount; col++)
				   {
					   // Weights are the current widths, so every column scales by the same factor
					   // to fill the width exactly.
					   _colWeights[col] = _colWidths[col];
				   }

				   CalcWeightedSizesToFit(availableWidth, _colWeights, _colWidths);
            }

			// Calculate row heights based on column widths, similar as above.

			bool unconstrainedHeight = IsUnconstrained(availableHeight) || !fillHeight;
			int autoHeightRowCount = 0;

			int totalHeight = 0;
			for (int row = 0; row < rowCount; row++)
			{
				int rowMaxHeight = 0;
				if (unconstrainedHeight || GetRowHeight(row) == -1)
				{
					// Row height is not user defined, so measure child views to discover height.

					for (int col = 0; col < colCount; col++)
					{
						XView child = _table.Get(row, col);
						if (child != null && (child.Visible || !child.GoneWhenNotVisible))
						{
							// Rows are measured against the final column widths, so wrapping
							// content reports the height it needs at that width.
							Size prefSize = child.GetPreferredSize(
                        new Size(_colWidths[col], UnconstrainedLength));

							_preferredSizes.Set(row, col, prefSize);

							rowMaxHeight = Math.Max(rowMaxHeight, prefSize.Height);
						}
					}

					totalHeight += rowMaxHeight;
					autoHeightRowCount++;
				}
				_rowHeights[row] = rowMaxHeight;
			}

			// If the combined height is too heigh for the available space, reduce the destination
			// row heights proportionally.
			if (!IsUnconstrained(availableHeight) && totalHeight > availableHeight)
			{
				for (int row = 0; row < rowCount; row++)
				{
					if (unconstrainedHeight || GetRowHeight(row) == -1)
					{
						// Auto rows shrink in proportion to their measured heights, and fixed rows
						// keep their size.
						_rowWeights[row] = _rowHeights[row];
					}
					else
					{
						_rowWeights[row] = 0;
					}
				}

				CalcWeightedSizesToFit(availableHeight, _rowWeights, _rowHeights);
			}

			// If combined height is too small, or FillHeight is set, and there is
			// an equal allocation to each auto row greater than zero, increase their heights
			// proportionally.
			int usedRows = rowCount - autoHeightRowCount;
			if (!unconstrainedHeight && usedRows > 0)
			{
				// Distributes the unused height by weight: fill rows (-2) weigh 1, fixed rows
				// weigh their own height, and auto rows get nothing.
				int spaceLeftOver = Math.Max(0, (availableHeight - totalHeight));

				if (spaceLeftOver > 0)
				{
					for (int row = 0; row < rowCount; row++)
					{
						float rowHeight = GetRowHeight(row);
						if (rowHeight == -2)
						{
							_rowWeights[row] = 1;
						}
						else if (rowHeight == -1)
						{
							_rowWeights[row] = 0;
						}
						else
						{
							_rowWeights[row] = rowHeight;
						}
					}

					CalcWeightedSizesToFit(spaceLeftOver, _rowWeights, _rowHeights);
				}
			}
            else if (fillHeight && !IsUnconstrained(availableHeight))
            {
               // Scale all row heights proportionally to fill the available height.
               for (int row = 0; row < rowCount; row++)
				   {
					   _rowWeights[row] = _rowHeights[row];
				   }

				CalcWeightedSizesToFit(availableHeight, _rowWeights, _rowHeights);
            }

			int xPos = availableContentArea.X;
			int yPos = availableContentArea.Y;

			int arrangedWidth = availableContentArea.X;
			int arrangedHeight = availableContentArea.Y;

			//  2. Set positions of all child cells in the table.
			//
			for (int row = 0; row < rowCount; row++)
			{
				for (int col = 0; col < colCount; col++)
				{
					XView child = _table.Get(row, col);
					if (child != null && !child.Visible && child.GoneWhenNotVisible)
					{
						// Gone children collapse to an empty rect at the content origin, but their
						// cell still advances xPos below.
						child.ViewRect = new Rectangle(availableContentArea.X, availableContentArea.Y, 0, 0);
					}
					else if (child != null)
					{
						XTableCellAlignment align = _cellAlignments.Get(row, col);
						if (align == XTableCellAlignment.Default)
						{
							align = DefaultCellAlignment;
						}

						// Size the child to fit the cell.
						bool fillCell = (align == XTableCellAlignment.FillCell);

						int newChildWidth, newChildHeight;

						if (!fillCell && !child.FillParent)
						{
                     Size prefSize = _preferredSizes.Get(row, col);
                     // Cells in fixed-size rows and columns were never measured above, so they are
                     // measured here against the column width.
                     if( prefSize.IsEmpty )
                     {
                     prefSize = child.GetPreferredSize(
                           new Size(_colWidths[col], UnconstrainedLength));
                     }


							// If the child fills it's width, then assign the full column width. Otherwise
							// use the smaller of the child's preferred width and the column width.
							if (!child.WidthFillParent)
							{
								// Never larger than the cell, even if the child prefers more.
								newChildWidth = Math.Min(prefSize.Width, _colWidths[col]);
							}
							else
							{
								newChildWidth = _colWidths[col];
							}

							// If the child fills it's height, then assign the full row height. Otherwise
							// use the smaller of the child's preferred height and the row height.
							if (!child.HeightFillParent)
							{
								newChildHeight = Math.Min(prefSize.Height, _rowHeights[row]);
							}
							else
							{
								newChildHeight = _rowHeights[row];
							}
						}
						else
						{
							newChildWidth = _colWidths[col];
							newChildHeight = _rowHeights[row];
						}

						// Calculate the position of the child, taking account of alignment.
						if (!measureOnly)
						{
							Rectangle newChildRect = new Rectangle(xPos, yPos, newChildWidth, newChildHeight);

							if( !fillCell )
							{
								// Calculate padding, and adjust width.
								// For instance, if the cell is twice the width of the specified
								// child width, this should produce left/center/right padding accordingly.
								newChildRect = AlignCellContent(
                                     new Rectangle(xPos, yPos, _colWidths[col], _rowHeights[row]),
                                     newChildRect,
                                     align);
							}

							// Store the new position of the child, taking account of alignment
							child.ViewRect = newChildRect;
						}

						arrangedWidth = Math.Max(arrangedWidth, xPos + _colWidths[col]);
					}

					// Advances for every cell, including empty ones, so columns stay aligned
					// across rows.
					xPos += _colWidths[col];
					arrangedHeight = Math.Max(arrangedHeight, yPos + _rowHeights[row]);
				}

				xPos = availableContentArea.X;
				// The next row starts at the bottom of the tallest extent reached so far.
				yPos = arrangedHeight;
			}

			// The returned size is relative to the content area origin, not absolute coordinates.
			return new Size(arrangedWidth - availableContentArea.Left, 
                         arrangedHeight - availableContentArea.Top);
		}

		protected void CalcWeightedSizesToFit( int      availableSize,
                                             float[]  weights,
                                             int[]    sizes )
		{
			if (sizes.Length == 0)
			{
				return;
			}

			if (!XLog.Assert(weights.Length == sizes.Length && availableSize >= 0,
                    "No weights or sizes available in table layout calculation"))
			{
				return;
			}

			// Zero weights mean nothing may change size, so the sizes are left as they are.
			float totalWeights = weights.Sum();
			if (totalWeights == 0)
			{
				// Everything is fixed size.
				return;
			}

			int spaceRemaining = availableSize;
			int lastWeightedIndex = -1;
			for (int i = 0; i < sizes.Length; i++)
			{
				float sizeWeight = weights[i];
				if (sizeWeight != 0)
				{
					// Each weighted entry is overwritten with its share of the whole
					// availableSize, not added to its old value. Entries with weight 0 keep their
					// size.
					int promotedSize = (int)Math.Round(sizeWeight / totalWeights * availableSize);
					sizes[i] = promotedSize;
					spaceRemaining -= promotedSize;
					lastWeightedIndex = i;
				}
			}

			// If space remains, assign it to the end size.
			if (spaceRemaining != 0 && lastWeightedIndex != -1)
			{
				// Rounding leftovers go to the last weighted entry. For example, weights 1,1,1
				// over 10 give 3,3,3, and the last becomes 4.
				sizes[lastWeightedIndex] += spaceRemaining;
				if (!XLog.Assert(sizes[lastWeightedIndex] >= 0))
				{
					// Rounding up can overshoot and drive this entry negative, so it is clamped to
					// zero.
					sizes[lastWeightedIndex] = 0;
				}
			}
		}

		private static Rectangle AlignCellContent(Rectangle          containerRect,
                                                Rectangle          contentRect,
                                                XTableCellAlignment alignment)
		{
			int xPos;
			switch (alignment)
			{
				case XTableCellAlignment.TopLeft:
				case XTableCellAlignment.MiddleLeft:
				case XTableCellAlignment.BottomLeft:
					xPos = containerRect.X;
					break;

				case XTableCellAlignment.TopRight:
				case XTableCellAlignment.MiddleRight:
				case XTableCellAlignment.BottomRight:
					xPos = containerRect.Right - contentRect.Width;
					break;

				default:
					// Centres by integer division. A cell 11 wide holding content 4 wide gives an
					// offset of 3.
					xPos = containerRect.X + (containerRect.Width - contentRect.Width) / 2;
					break;
			}

			int yPos;
			switch (alignment)
			{
				case XTableCellAlignment.TopLeft:
				case XTableCellAlignment.TopCenter:
				case XTableCellAlignment.TopRight:
					yPos = containerRect.Y;
					break;

				case XTableCellAlignment.BottomLeft:
				case XTableCellAlignment.BottomCenter:
				case XTableCellAlignment.BottomRight:
					yPos = containerRect.Bottom - contentRect.Height;
					break;

				default:
					yPos = containerRect.Y + (containerRect.Height - contentRect.Height) / 2;
					break;
			}

			return new Rectangle(xPos, yPos, contentRect.Width, contentRect.Height);
		}

		private void NextFreeCellPosition(out int row, out int col)
		{
			int numRows = RowCount;
			int numCols = ColumnCount;

			for( int testRow = 0; testRow < numRows; testRow++ )
			{
				for (int testCol = 0; testCol < numCols; testCol++)
				{
					if (_table.Get(testRow, testCol) == null)
					{
						// This is the next free cell, since cells are added left to right, top to bottom.
						row = testRow;
						col = testCol;
						return;
					}
				}
			}

			// Need to add a new row to the table.
			row = numRows;
         col = 0;
		}
   }
}

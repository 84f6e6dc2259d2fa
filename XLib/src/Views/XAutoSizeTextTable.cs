/*
 * Lays out a grid of text cells in a table view and gives them one shared font size: the largest
 * size at which every cell's text fits its cell, up to a cap. Callers size the grid with
 * SetTableSize, then fill it through SetCellText, SetCellFontScale, SetCellAlignment and
 * SetColumnWeight. The text-based setters create a cell's text view the first time they touch it.
 * LayoutChildViews fits each cell to its weighted column width and an even row height, keeps the
 * smallest result, applies it times each cell's scale, and aligns the table inside the view.
 */
using XLib.Drawing;

namespace XLib.Views
{
    public class XAutoSizeTextTable : XLayoutView
    {
        /// <summary>
        /// Copy of each cell's text, by row and column. It starts with no cells, uses "" as its
        /// fill value, and is resized together with the table.
        /// </summary>
        XArray<string> _strings;
        XTableLayoutView _table;
        float _maxFontSize;
        XContentAlignment _tableAlignment = XContentAlignment.MiddleCenter;

        public XAutoSizeTextTable (string name)
            : base (name)
        {
            SuspendLayout (null);
            FillParent = true;
            _strings = new XArray<string> (0, 0, "");
            _table = new XTableLayoutView ();
            _table.WidthFillParent = true;
            Add (_table);
            _maxFontSize = XFont.DefaultFont.Size * 2;
            ResumeLayout (null);
        }

        public float MaxFontSize
        {
            set { 
                _maxFontSize = value;
                RequiresLayout(); 
            }
        }

        public XContentAlignment TableAlignment {
            set { 
                _tableAlignment = value;
                RequiresLayout(); 
            }
        }

        protected override System.Drawing.Size LayoutChildViews (
            System.Drawing.Rectangle availableContentRect, bool measureOnly)
        {
            if (_table.RowCount == 0 || _table.ColumnCount == 0) {
                return System.Drawing.Size.Empty;
            }

            // The width stays the available width; only the height is recomputed below. Rows share
            // the height evenly by integer division, so 200 px over 3 rows gives 66 px each.
            var size = availableContentRect.Size;

            // Setup an initial estimate
            var cellHeight = availableContentRect.Height / _table.RowCount;

            // Calc some limits:
            var minFontSize = 1f;
            var maxFontSize = _maxFontSize;

            // Column weights act as proportions of the available width. For example, weights 1 and
            // 3 on a 300 px width give columns of 75 px and 225 px.
            float totalUnits = 0;
            for (int c = 0; c < _table.ColumnCount; c++) {
                totalUnits += TableColumnWeight (c);
            }

            foreach (var v in _table.ChildViews) {
                var col = _table.GetColumnOfChild (v);
                var units = TableColumnWeight (col);
                var columnWidth = (int)(availableContentRect.Width * units / totalUnits);

                var orgText = v.Text;
                // A cell draws at the shared size times its own scale, so the fitted size is
                // divided by that scale. A cell that fits at 12 with scale 0.5 therefore allows a
                // shared size of 24.
                var fontScale = v.FloatProperty ("FontScale", 1);
                // Account for scaling: the cell's font is the base size times its scale
                var s = XFont.FontSizeToFit (
                           orgText,
                           columnWidth,
                           cellHeight,
                           v.Font,
                           minFontSize,
                           _maxFontSize,
                           false,
                           false) / fontScale;
                // Keeps the smallest allowed size over all cells, so the text that is longest
                // relative to its cell decides the size for every cell.
                if (s < maxFontSize) {
                    maxFontSize = s;
                }
            }

            var measuringFont = new XFont ();
            measuringFont.Size = maxFontSize;
            // The height is one line of the chosen font per row, which can be less than the
            // available height.
            size.Height = measuringFont.Height * _table.RowCount;

            if (!measureOnly) {
                // Set the sizes for everything
                foreach (var v in _table.ChildViews) {
                    // Use scale 
                    var fontScale = v.FloatProperty ("FontScale", 1);
                    var scaledFontSize = maxFontSize * fontScale;
                    v.Font.Size = scaledFontSize;
                }

                // The table gets the computed size and is placed inside the available area
                // according to TableAlignment.
                var tableRect = XUtils.AlignContent (
                    availableContentRect, new System.Drawing.Rectangle (0, 0, size.Width, size.Height),
                    _tableAlignment);
                _table.ViewRect = tableRect;
            }

            return size;
        }

        /// <summary>
        /// Reads a column's weight from the table's column width. A negative width counts as weight
        /// 1.
        /// </summary>
        float TableColumnWeight (int col)
        {
            var units = _table.GetColumnWidth (col);
            if (units < 0) {
                units = 1;
            }
            return units;
        }

        public XCollection<XView> CellViews {
            get { return _table.ChildViews; }
        }

        public void SetTableSize (int rowCount, int colCount)
        {
            _strings.ResizeTo (rowCount, colCount);
            _table.RowCount = rowCount;
            _table.ColumnCount = colCount;
            RequiresLayout ();
        }

        public void SetCellText (int row, int col, string cellText)
        {
            _strings.Set (row, col, cellText);
            GetCellTextView (row, col).Text = cellText;
            RequiresLayout ();
        }

        public void SetCellFontScale (int row, int col, float fontScale)
        {
            // A scale above 1 makes the XLog.Assert check return false, and the method returns
            // without storing the scale.
            if (!XLog.Assert (fontScale <= 1, "fontScale <= 1"))
                return;
            var cv = GetCellTextView (row, col);
            cv["FontScale"] = fontScale;
        }
        
        public void SetCellAlignment (int row, int col, XTableCellAlignment alignment)
        {
            _table.SetCellAlignment (row, col, alignment);
        }
        
        public void SetColumnWeight (int col, float weight)
        {
            _table.SetColumnWidth (col, weight);
        }

        /// <summary>
        /// Returns the cell's view. If the cell has none, it first creates an XDrawTextView with
        /// this view's fore color and no margins or padding, so the text and scale setters can be
        /// called on an empty cell.
        /// </summary>
        public XView GetCellTextView (int row, int col)
        {
            var child = _table.GetCellView (row, col);
            if (child == null) {
                child = new XDrawTextView ();
                child.ForeColor = ForeColor;
                child.MarginsAll = 0;
                child.PaddingAll = 0;
                _table.SetCellView (row, col, child);
            }
            return child;
        }
        
    }
}

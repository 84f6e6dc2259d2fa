using System.Collections.Generic;
using System.Drawing;

namespace XLib
{
    /// <summary>
    /// A grid of values by row and column; cells not set hold the default value.
    /// </summary>
    public class XArray<T>
    {
        T[,] _values;
        readonly T _defaultValue;

        public XArray (int rowCount, int colCount, T defaultValue)
        {
            _defaultValue = defaultValue;
            _values = new T[rowCount, colCount];
            ClearValues ();
        }

        public int RowCount => _values.GetLength (0);
        public int ColumnCount => _values.GetLength (1);

        /// <summary>
        /// A cell outside the grid reads as the default value.
        /// </summary>
        public T Get (int row, int col)
        {
            if (row < 0 || col < 0 || row >= RowCount || col >= ColumnCount)
                return _defaultValue;
            return _values[row, col];
        }

        public void Set (int row, int col, T value)
        {
            _values[row, col] = value;
        }

        public bool Contains (T value)
        {
            return GetPositionOf (value).X >= 0;
        }

        public bool Remove (T value)
        {
            var pos = GetPositionOf (value);
            if (pos.X < 0)
                return false;
            _values[pos.Y, pos.X] = _defaultValue;
            return true;
        }

        /// <summary>
        /// X is the column and Y the row of the first cell holding the value; (-1, -1) when none does.
        /// </summary>
        public Point GetPositionOf (T value)
        {
            var comparer = EqualityComparer<T>.Default;
            for (int row = 0; row < RowCount; row++)
                for (int col = 0; col < ColumnCount; col++)
                    if (comparer.Equals (_values[row, col], value))
                        return new Point (col, row);
            return new Point (-1, -1);
        }

        public void ResizeTo (int rowCount, int colCount)
        {
            var values = new T[rowCount, colCount];
            for (int row = 0; row < rowCount; row++)
                for (int col = 0; col < colCount; col++)
                    values[row, col] = (row < RowCount && col < ColumnCount) ? _values[row, col] : _defaultValue;
            _values = values;
        }

        public IEnumerable<T> AllValues {
            get {
                foreach (var value in _values)
                    yield return value;
            }
        }

        public void ClearValues ()
        {
            for (int row = 0; row < RowCount; row++)
                for (int col = 0; col < ColumnCount; col++)
                    _values[row, col] = _defaultValue;
        }
    }
}

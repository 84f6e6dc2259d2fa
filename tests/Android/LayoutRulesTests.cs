/*
 * Checks two rules of the Android layout views. Clearing a linear layout's child list unparents
 * each child and empties the native ContentPanel behind it. A table grows its row and column
 * counts to fit a cell set out of range, and keeps the cells it already holds. Each test builds
 * its views inside AndroidApp's factory callback and then acts on them inside the using block.
 */
using Xunit;

using XLib.Views;
using XLibAndroid.Controls;

namespace AndroidBackendTests
{
	/// <summary>
	/// Rules that the layout jobs rest on: removed children are detached, and a table keeps its
	/// cells as it grows.
	/// </summary>
	public class LayoutRulesTests
	{
		[Fact]
		public void ClearingChildViewsDetachesThemFromParentAndNativeLayout ()
		{
			// Set by the factory lambda, so the test body can reach the views after AndroidApp has
			// built them.
			XLinearLayoutView root = null;
			XTextView first = null, second = null;
			using (var app = new AndroidApp (() => {
				root = new XLinearLayoutView ("Root");
				first = (XTextView)root.Add (new XTextView ("First"));
				second = (XTextView)root.Add (new XTextView ("Second"));
				return root;
			})) {
				// Both children have reached the native panel, so the zero count after Clear shows
				// that Clear also detaches them there.
				Assert.Equal (2, AndroidApp.Control<ContentPanel> (root).ChildCount);

				root.ChildViews.Clear ();

				Assert.Null (first.Parent);
				Assert.Null (second.Parent);
				Assert.Equal (0, AndroidApp.Control<ContentPanel> (root).ChildCount);
			}
		}

		[Fact]
		public void TableGrowsKeepingItsCellsAndRemoveEmptiesTheCell ()
		{
			XTableLayoutView table = null;
			XTextView a = null, b = null;
			using (var app = new AndroidApp (() => {
				table = new XTableLayoutView ("Table") { RowCount = 1, ColumnCount = 1 };
				a = new XTextView ("A");
				b = new XTextView ("B");
				table.SetCellView (0, 0, a);
				return table;
			})) {
				// Cell (1,2) lies outside the 1x1 table, so the table grows to index plus one in
				// each direction: 2 rows and 3 columns.
				table.SetCellView (1, 2, b);

				Assert.Equal (2, table.RowCount);
				Assert.Equal (3, table.ColumnCount);
				Assert.Same (a, table.GetCellView (0, 0));
				Assert.Same (b, table.GetCellView (1, 2));
				Assert.Null (table.GetCellView (0, 2));
				// An index beyond the grown size gives null rather than throwing.
				Assert.Null (table.GetCellView (5, 5));

				table.Remove (a);

				Assert.Null (table.GetCellView (0, 0));
				Assert.Null (a.Parent);
				Assert.Same (table, b.Parent);

				// Moving b onto the cell that holds c detaches c.
				var c = new XTextView ("C");
				table.SetCellView (0, 0, c);
				table.SetCellView (0, 0, b);
				Assert.Same (b, table.GetCellView (0, 0));
				// Moving b also frees its previous cell, so a view holds at most one cell.
				Assert.Null (table.GetCellView (1, 2));
				Assert.Null (c.Parent);
			}
		}
	}
}

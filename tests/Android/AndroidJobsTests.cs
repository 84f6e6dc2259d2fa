/*
 * Each test builds a view tree inside a lambda, which the Activity's OnCreate runs during the
 * AndroidApp constructor, so views are captured into locals for use afterwards. It then acts
 * through the host: drawing, touches, taps, drags and dialog clicks. RunLooper runs the work those
 * actions post before the test checks the result. Some tests open several AndroidApp runs in a
 * row, and the saved preferences and app settings carry state from one run into the next.
 * ClearSharedPreferences resets that state at the start of those tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

using Android.Content;
using Android.Graphics;
using Android.Host;
using Android.Views;
using Android.Widget;

using Xunit;

using XLib;
using XLib.Dialogs;
using XLib.Dialogs.Parts;
using XLib.Drawing;
using XLib.Views;
using XLibAndroid.Controls;
using XLibAndroid.Native.Views;

using Color = System.Drawing.Color;
using Point = System.Drawing.Point;

namespace AndroidBackendTests
{
	/// <summary>
	/// Drawing, dialogs, settings, state, scrolling and platform jobs through the Android backend.
	/// </summary>
	public class AndroidJobsTests
	{
		/// <summary>
		/// True when the centre of a recorded operation's rectangle falls inside a screen
		/// rectangle; an operation with no rectangle never counts as inside.
		/// </summary>
		static bool Inside (Rectangle r, RectF f)
		{
			return f != null && r.Contains ((int)f.CenterX (), (int)f.CenterY ());
		}

		// 9. Custom-drawn views through AndroidGraphics
		[Fact]
		public void CustomDrawnViewsDrawThroughTheCanvas ()
		{
			// Filled in by the lambda while the AndroidApp constructor runs, so these are only
			// usable inside the using block.
			XCustomButton button = null, side = null;
			Rectangle sideImage = Rectangle.Empty;
			XBitmapView picture = null;
			XBitmap bitmap = null;
			int clicks = 0;
			using (var app = new AndroidApp (() => {
				var root = new XLinearLayoutView ("Root");
				button = (XCustomButton)root.Add (new XCustomButton ("Draw me") { ImageDrawMethod = XIconDrawMethods.DrawIconStart, ImageSize = new Size (20, 20) });
				// The image draw method records the rectangle it is handed instead of drawing, so
				// the test can check where the image was placed.
				side = (XCustomButton)root.Add (new XCustomButton ("Side") { ImageAlignment = XContentAlignment.MiddleLeft, ImageSize = new Size (20, 20),
					ImageDrawMethod = (v, g, r) => sideImage = r, WidthFillParent = true });
				var bar = (XCustomButtonBar)root.Add (new XCustomButtonBar { WidthFillParent = true });
				bar.AddButton ("Left");
				bar.AddButton ("Right");
				root.Add (new XDrawTextView ("Drawn", "Drawn text"));
				// The resource bitmap is 4 by 3 pixels (checked below), while the view shows it at
				// 40 by 30.
				bitmap = XBitmap.FromResource (typeof (AndroidJobsTests).Assembly, "android-test.png");
				picture = (XBitmapView)root.Add (new XBitmapView (bitmap, new Size (40, 30)));
				return root;
			})) {
				button.Click += (s, e) => clicks++;
				Assert.Equal (new Size (4, 3), new Size (bitmap.Width, bitmap.Height));
				Rectangle at = AndroidApp.ScreenRect (button);
				// Draw records each canvas call as an operation with its text, paint, bitmap and
				// absolute rectangle; operations that draw no text carry a null Text.
				var ops = app.Host.Draw ().Operations;
				Assert.Subset (new HashSet<string> (ops.Select (o => o.Text)), new HashSet<string> { "Draw me", "Left", "Right", "Drawn text" });
				// The first operation shaded by a linear gradient whose rectangle centre lies
				// inside the button is taken as the button's background.
				var gradient = (LinearGradient)ops.First (o => o.Paint != null && o.Paint.Shader is LinearGradient && Inside (at, o.AbsoluteRect)).Paint.Shader;
				Assert.True (gradient.Y1 > gradient.Y0);   // 90 degrees: top to bottom
				// A path drawn in the button's text colour must appear inside the button's
				// rectangle.
				Assert.Contains (ops, o => o.Kind == CanvasOperationKind.Path && o.Paint.Color.ToArgb () == button.TextDrawColor.ToArgb () && Inside (at, o.AbsoluteRect));
				// An image left of the text: image, padding gap and text are centred as one block.
				int block = 20 + side.DevicePadding.Horizontal + XPlatform.MeasureText (side.Font, "Side", side.ContentRect.Width).Width;
				// For example, with a content X of 10, a content width of 300, padding of 10 and
				// text 40 wide, the block is 70 and the image starts at 10 + 115 = 125.
				Assert.Equal (side.ContentRect.X + (side.ContentRect.Width - block) / 2, sideImage.X);
				// Single requires exactly one operation to draw this bitmap's native object.
				var image = ops.Single (o => o.Bitmap == bitmap.NativeObject);
				Assert.True (Inside (AndroidApp.ScreenRect (picture), image.AbsoluteRect));
				// Opacity is scaled to a 0 to 255 alpha, truncated by the cast: 1.0 gives 255 and
				// 0.5 gives 127.
				Assert.Equal ((int)(picture.Opacity * 255), image.Paint.Alpha);

				// Pressed: the gradient turns round (270 degrees) until the finger lifts, then Click.
				app.Host.Touch (MotionEventActions.Down, at.X + at.Width / 2, at.Y + at.Height / 2);
				// The touch is only delivered once the looper runs, so Pressed is read after it.
				app.Host.RunLooper ();
				Assert.True (button.Pressed);
				var pressed = (LinearGradient)app.Host.Draw ().Operations.First (o => o.Paint != null && o.Paint.Shader is LinearGradient && Inside (at, o.AbsoluteRect)).Paint.Shader;
				Assert.True (pressed.Y1 < pressed.Y0);
				app.Host.Touch (MotionEventActions.Up, at.X + at.Width / 2, at.Y + at.Height / 2);
				app.Host.RunLooper ();
				Assert.False (button.Pressed);
				// Click is raised once, on the finger lifting inside the button, not on the down.
				Assert.Equal (1, clicks);

				// Renders the button's native view into a bitmap whose size must equal the
				// button's size on screen.
				XBitmap shot = ((AndroidBaseView)button.NativeView).ToBitmap ();
				Assert.Equal (new Size (at.Width, at.Height), new Size (shot.Width, shot.Height));
				Assert.Empty (app.Errors);
			}
		}

		// 10. Auto-size text
		[Fact]
		public void AutoSizeTextPicksTheLargestFontThatFits ()
		{
			XAutoSizeTextView auto = null;
			XAutoSizeTextTable table = null;
			using (var app = new AndroidApp (() => {
				var root = new XTableLayoutView ("Root") { RowCount = 2, ColumnCount = 1, FillParent = true };
				root.SetRowHeights (-2f, -2f);
				auto = new XAutoSizeTextView ("Auto", "Sized") { FillParent = true, MaxFontSize = 200 };
				root.SetCellView (0, 0, auto);
				table = new XAutoSizeTextTable ("Table") { FillParent = true, MaxFontSize = 200 };
				table.SetTableSize (2, 2);
				table.SetCellText (0, 0, "a");
				table.SetCellText (0, 1, "bb");
				table.SetCellText (1, 0, "ccc");
				table.SetCellText (1, 1, "dddd");
				root.SetCellView (1, 0, table);
				root.SetCellAlignment (0, 0, XTableCellAlignment.FillCell);
				root.SetCellAlignment (1, 0, XTableCellAlignment.FillCell);
				return root;
			})) {
				// The view's text fits its content at the chosen size and not one point larger.
				AssertLargestThatFits (auto, auto.Font, auto.ContentRect);
				// The table's cells share one size, set by the cell that is tightest ("dddd").
				var cells = Enumerable.Range (0, 4).Select (i => table.GetCellTextView (i / 2, i % 2)).ToArray ();
				// Every cell must have the font size of cell (1,1), the one holding "dddd".
				Assert.All (cells, c => Assert.Equal (cells [3].FontSize, c.FontSize));
				AssertLargestThatFits (cells [3], cells [3].Font, cells [3].ContentRect);
			}
		}

		// 10. A scaled cell's font, the table's size times its scale, is the largest that fits its column
		[Fact]
		public void AutoSizeTableFitsAScaledCellAtItsScale ()
		{
			XAutoSizeTextTable table = null;
			using (var app = new AndroidApp (() => {
				table = new XAutoSizeTextTable ("Table") { MaxFontSize = 200 };
				table.SetTableSize (1, 2);
				table.SetCellText (0, 0, "a");
				table.SetCellText (0, 1, "a long scaled text");
				table.SetCellFontScale (0, 1, 0.5f);
				return table;
			})) {
				var scaled = table.GetCellTextView (0, 1);
				// The scaled cell's size is half the other cell's size, compared to three decimal
				// places.
				Assert.Equal (table.GetCellTextView (0, 0).FontSize / 2, scaled.FontSize, 3);
				// The space used is half the table's content width at its full height, the column
				// the test expects the scaled cell to get.
				AssertLargestThatFits (scaled, scaled.Font, new Rectangle (0, 0, table.ContentRect.Width / 2, table.ContentRect.Height));
			}
		}

		static void AssertLargestThatFits (XView view, XFont font, Rectangle space)
		{
			// Measured without wrapping and against a very large width, so the text stays on one
			// line and its natural size is compared with the space.
			Size fits = XPlatform.MeasureText (font, view.Text, int.MaxValue / 4 * 3, false);
			Size bigger = XPlatform.MeasureText (new XFont (font, font.Size + 1), view.Text, int.MaxValue / 4 * 3, false);
			// Requiring more than 12 points makes a view that stays at a small size fail, even
			// though such text would fit.
			Assert.True (font.Size > 12, view.Text + " " + font.Size);
			Assert.True (fits.Width <= space.Width && fits.Height <= space.Height, view.Text + " " + fits + " in " + space);
			// One point larger must overflow the space in width or in height, which shows the
			// chosen size is the largest that fits.
			Assert.True (bigger.Width > space.Width || bigger.Height > space.Height, view.Text + " " + bigger + " in " + space);
		}

		// 11. Colour picker
		[Fact]
		public void ColorPickerTapsChangeTheSelectedColor ()
		{
			XColorPickerTablesView picker = null;
			int changes = 0;
			using (var app = new AndroidApp (() => picker = new XColorPickerTablesView ())) {
				picker.SelectedColorChanged += () => changes++;
				app.Host.Draw ();
				Color start = picker.SelectedColor;
				app.Host.Tap (420, 300);   // the hue column runs down the right side
				Color hue = picker.SelectedColor;
				Assert.NotEqual (start, hue);
				app.Host.Draw ();
				app.Host.Tap (100, 600);   // the shades of that hue, below the sample on the left
				Assert.NotEqual (hue, picker.SelectedColor);
				// At least one change per tap is required, and a tap may raise the event more than
				// once.
				Assert.True (changes >= 2);
			}
		}

		// 12. Message boxes and notifications
		[Fact]
		public void MessageBoxesReportTheirButtons ()
		{
			using (var app = new AndroidApp (() => new XTextView ("App"))) {
				var log = new List<string> ();
				// Builds a box that logs every button event into log, so each step can be checked
				// by the log's contents in order.
				XMessageBox Box (XMessageBoxButtons buttons)
				{
					var box = new XMessageBox { Text = "Message", Caption = "Title", Buttons = buttons };
					box.OkClicked += (s, e) => log.Add ("ok");
					box.CancelClicked += (s, e) => log.Add ("cancel");
					box.CustomButtonClicked += (s, e) => log.Add ("custom " + box.CustomButtonClickedIndex);
					return box;
				}

				// 1. Plain AlertDialog: OK; OkCancel; Yes/No (Android's yes/no strings read OK/Cancel).
				Box (XMessageBoxButtons.Ok).Show ();
				Assert.Equal ("Title", app.Host.DialogTitle);
				Assert.Equal ("Message", app.Host.DialogMessage);
				// The OK click logs "ok", the first entry in the log.
				app.Host.ClickDialogButton ("OK");
				Box (XMessageBoxButtons.OkCancel).Show ();
				// The host lists negative before positive, so OkCancel reads Cancel, OK.
				Assert.Equal (new[] { "Cancel", "OK" }, app.Host.DialogButtons);
				app.Host.ClickDialogButton (DialogButtonType.Negative);
				Box (XMessageBoxButtons.YesNo).Show ();
				// With YesNo, the positive button reports through OkClicked.
				app.Host.ClickDialogButton (DialogButtonType.Positive);
				Box (XMessageBoxButtons.YesNo).Show ();
				// A dismiss with no button press logs "cancel", the fourth entry.
				app.Host.ShownDialog.Dismiss ();
				app.Host.RunLooper ();
				Assert.Equal (new[] { "ok", "cancel", "ok", "cancel" }, log);
				Assert.Null (app.Host.ShownDialog);

				// 2. Three custom buttons: accept, cancel and the neutral one in between.
				log.Clear ();
				var custom = Box (XMessageBoxButtons.None);
				// Indexes are Later 0, Never 1 and Now 2; Now becomes the accept button and Later
				// the cancel button.
				custom.CustomButtons = new[] { "Later", "Never", "Now" };
				custom.CustomAcceptButtonIndex = 2;
				custom.CustomCancelButtonIndex = 0;
				custom.Show ();
				// The host lists the neutral button first, then negative, then positive, so Never
				// (neither accept nor cancel) comes before Later and Now.
				Assert.Equal (new[] { "Never", "Later", "Now" }, app.Host.DialogButtons);
				app.Host.ClickDialogButton ("Never");
				// The neutral button reports its index in CustomButtons, 1, and no OK or cancel.
				Assert.Equal (new[] { "custom 1" }, log);

				// 3. A hosted dialog view with standard buttons; a dismiss reports cancel.
				log.Clear ();
				var hosted = Box (XMessageBoxButtons.OkCancel);
				var inside = new XTextView ("Inside");
				hosted.DialogView = inside;
				hosted.Show ();
				// LayoutDialog lays out the dialog's content, so the hosted view has a non-empty
				// ViewRect afterwards.
				app.Host.LayoutDialog ();
				// A dialog view is shown inside an XViewHostControl that holds the XView itself.
				var host = Assert.IsType<XViewHostControl> (app.Host.DialogView);
				Assert.Same (inside, host.XView);
				Assert.True (inside.ViewRect.Width > 0 && inside.ViewRect.Height > 0);
				app.Host.ShownDialog.Dismiss ();
				app.Host.RunLooper ();
				Assert.Equal (new[] { "cancel" }, log);

				// 4. A dialog view with custom buttons in a button bar: custom buttons report their
				// index and leave the dialog open; the OK after them closes it.
				log.Clear ();
				var bar = Box (XMessageBoxButtons.Ok);
				bar.DialogView = new XTextView ("Pick");
				bar.CustomButtons = new[] { "First", "Second" };
				bar.Show ();
				app.Host.LayoutDialog ();
				// The hosted content is a table whose row 1, column 0 holds the table of buttons.
				var table = (XTableLayoutView)((XViewHostControl)app.Host.DialogView).XView;
				var buttons = (XTableLayoutView)table.GetCellView (1, 0);
				// The button in column 1 logs "custom 1" and the dialog stays shown.
				app.Host.TapView (AndroidApp.Native (buttons.GetCellView (0, 1)));
				Assert.NotNull (app.Host.ShownDialog);
				// The button in column 3 logs "custom 3", then "ok", and its click closes the
				// dialog.
				app.Host.TapView (AndroidApp.Native (buttons.GetCellView (0, 3)));
				app.Host.RunLooper ();
				Assert.Null (app.Host.ShownDialog);
				Assert.Equal (new[] { "custom 1", "custom 3", "ok" }, log);   // the accept button also raises OkClicked

				// 5. With Buttons None a leading spacer comes first, yet "Small" reports index 0; with
				// YesNo after the custom buttons, Yes accepts.
				log.Clear ();
				// Looks up an XButtonView by its text anywhere in the dialog's current hosted view
				// tree.
				Func<string, XView> button = text => AndroidApp.Find (((XViewHostControl)app.Host.DialogView).XView, v => v is XButtonView && v.Text == text);
				var sizes = Box (XMessageBoxButtons.None);
				sizes.CustomButtons = new[] { "Small", "Large" };
				sizes.Show ();
				app.Host.LayoutDialog ();
				app.Host.TapView (AndroidApp.Native (button ("Small")));
				var really = Box (XMessageBoxButtons.YesNo);
				really.DialogView = new XTextView ("Really?");
				really.CustomButtons = new[] { "Maybe" };
				really.Show ();
				app.Host.LayoutDialog ();
				// Yes logs "custom 2" followed by "ok", and afterwards no dialog is shown.
				app.Host.TapView (AndroidApp.Native (button ("Yes")));
				app.Host.RunLooper ();
				Assert.Null (app.Host.ShownDialog);
				Assert.Equal (new[] { "custom 0", "custom 2", "ok" }, log);

				// 6. A box left at its default buttons has OK, and shows its view again; a box's Close
				// closes only its own dialog.
				log.Clear ();
				// No Buttons are set here, so the box keeps its default buttons.
				var note = new XMessageBox { Caption = "Note", DialogView = new XTextView ("Note") };
				note.OkClicked += (s, e) => log.Add ("note ok");
				note.Show ();
				// The default buttons give a single OK.
				Assert.Equal (new[] { "OK" }, app.Host.DialogButtons);
				app.Host.ClickDialogButton ("OK");
				// The note is shown again and a second box opens above it; note.Close then removes
				// only the note, leaving the box titled "Title".
				note.Show ();
				Box (XMessageBoxButtons.Ok).Show ();
				note.Close ();
				app.Host.RunLooper ();
				Assert.Equal ("Title", app.Host.DialogTitle);
				app.Host.ClickDialogButton ("OK");
				Assert.Null (app.Host.ShownDialog);
				// Only the first OK click on the note and the OK on the second box are logged;
				// closing the note logged nothing.
				Assert.Equal (new[] { "note ok", "ok" }, log);

				// A notification is shown as a toast, and the host records its text.
				XPlatform.NotificationMessage ("Saved");
				Assert.Equal ("Saved", app.Host.LastToast);
				Assert.Empty (app.Errors);
			}
		}

		// 13. Rate this app
		[Fact]
		public void RateThisAppCountsRunsAndFollowsItsButtons ()
		{
			// Cleared so the run count starts at 1 on this first run.
			AndroidHost.ClearSharedPreferences ();
			using (var app = new AndroidApp (() => new XTextView ("First run"))) {
				// With RunCountInterval 2 and no day interval, the first run (count 1) does not
				// show the dialog.
				var rate = new XRateThisAppDialog { RunCountInterval = 2, RunDaysInterval = 0 };
				Assert.Equal (1, rate.RunCount);
				Assert.False (rate.ShouldShowDialog);
				// Saves the count to the preferences, which outlive this AndroidApp and are read
				// by the next run.
				rate.Save ();
			}
			// Network is on for this run, and the market page is expected to be viewable.
			using (var app = new AndroidApp (() => new XTextView ("Second run"), network: true)) {
				var rate = new XRateThisAppDialog { RunCountInterval = 2, RunDaysInterval = 0 };
				Assert.Equal (2, rate.RunCount);
				Assert.True (rate.ShouldShowDialog);
				Assert.True (XRateThisAppDialog.CanViewAppMarketPage);
				int closed = 0;
				rate.DialogClosed += (s, e) => closed++;

				rate.ShowDialog ();
				// Once shown in this run, ShouldShowDialog turns false.
				Assert.False (rate.ShouldShowDialog);   // shown at this run
				app.Host.ClickDialogButton ("Later");
				Assert.False (rate.DontShowAgain);
				rate.ShowDialog ();
				// "Rate now" sets DontShowAgain and starts exactly one view intent at a market
				// details address.
				app.Host.ClickDialogButton ("Rate now");
				Assert.True (rate.DontShowAgain);
				var intent = app.Host.StartedIntents.Single ();
				Assert.Equal (Intent.ActionView, intent.Action);
				Assert.StartsWith ("market://details?id=", intent.Data.ToString ());
				// DialogClosed was raised once for each of the two dialogs shown.
				Assert.Equal (2, closed);
			}
			using (var app = new AndroidApp (() => new XTextView ("Third run"))) {
				var rate = new XRateThisAppDialog { RunCountInterval = 1, RunDaysInterval = 0 };
				// DontShowAgain, saved in the second run, stops the dialog even with an interval
				// of 1.
				Assert.True (rate.DontShowAgain);
				Assert.False (rate.ShouldShowDialog);
				// After the preferences are cleared, "Already done" still sets DontShowAgain but
				// starts no intent.
				AndroidHost.ClearSharedPreferences ();
				rate = new XRateThisAppDialog ();
				rate.ShowDialog ();
				app.Host.ClickDialogButton ("Already done");
				Assert.True (rate.DontShowAgain);
				Assert.Empty (app.Host.StartedIntents);
			}
		}

		/// <summary>
		/// Both runs of the state tests build this same tree, so the names "List" and "Scroll" find
		/// the matching views when state is restored.
		/// </summary>
		static XLinearLayoutView StateView ()
		{
			var root = new XLinearLayoutView ("Root");
			var list = (XListView)root.Add (new XListView ("List"));
			for (int i = 0; i < 3; i++)
				list.AddItem (new XTextView ("Item " + i));
			var scroll = (XLinearLayoutView)root.Add (new XLinearLayoutView ("Scroll") { VerticalScrolling = true, HeightFillParent = true });
			for (int i = 0; i < 40; i++)
				scroll.Add (new XTextView ("Line " + i));
			return root;
		}

		// 14. Instance state
		[Fact]
		public void InstanceStateIsKeptInAppSettings ()
		{
			AndroidHost.ClearSharedPreferences ();
			using (var app = new AndroidApp (StateView)) {
				var list = (XListView)AndroidApp.Find (app.AppView, "List");
				var scroll = (XLinearLayoutView)AndroidApp.Find (app.AppView, "Scroll");
				// Tapping the third item selects index 2.
				app.Tap (list.ChildViewAt (2));
				scroll.VerticalScrollPosition = 150;
				app.Host.RunLooper ();
				Assert.Equal (150, scroll.VerticalScrollPosition);
				// Saves the tree's state under the key "State" in the app settings, which the next
				// run reads back.
				app.AppView.SaveInstanceState (XPlatform.AppSettings (), "State");
			}
			using (var app = new AndroidApp (StateView)) {
				var list = (XListView)AndroidApp.Find (app.AppView, "List");
				var scroll = (XLinearLayoutView)AndroidApp.Find (app.AppView, "Scroll");
				// A fresh run starts with nothing selected.
				Assert.Equal (-1, list.SelectedItemIndex);
				app.AppView.RestoreInstanceState (XPlatform.AppSettings (), "State");
				// The looper runs before the checks, so the restored scroll position can be
				// applied.
				app.Host.RunLooper ();
				Assert.Equal (2, list.SelectedItemIndex);
				Assert.Equal (150, scroll.VerticalScrollPosition);
			}
		}

		// 14. A scroll position restored in OnCreate, before the first layout, is applied after it
		[Fact]
		public void ScrollPositionRestoredBeforeLayoutIsApplied ()
		{
			AndroidHost.ClearSharedPreferences ();
			int saved;
			using (var app = new AndroidApp (StateView)) {
				var scroll = (XLinearLayoutView)AndroidApp.Find (app.AppView, "Scroll");
				// A finger moving from y 700 up to y 300 scrolls the content down.
				app.Host.Drag (30, 700, 30, 300);
				saved = scroll.VerticalScrollPosition;
				Assert.True (saved > 0);
				app.AppView.SaveInstanceState (XPlatform.AppSettings (), "State");
			}
			using (var app = new AndroidApp (() => {
				var root = StateView ();
				// Restored inside the lambda, so it happens during OnCreate, before the tree has
				// been laid out.
				root.RestoreInstanceState (XPlatform.AppSettings (), "State");
				return root;
			})) {
				// Running the looper lets the first layout happen, after which the restored
				// position must hold.
				app.Host.RunLooper ();
				Assert.Equal (saved, ((XLinearLayoutView)AndroidApp.Find (app.AppView, "Scroll")).VerticalScrollPosition);
			}
		}

		/// <summary>
		/// A custom view that turns on drag events and keeps each drag event it receives, in order.
		/// </summary>
		class DragView : XCustomView
		{
			public readonly List<XViewUIEventArgs> Drags = new List<XViewUIEventArgs> ();

			public DragView ()
			{
				EnableDragEvents = true;
			}

			protected override void OnUIEvent (XViewUIEventArgs e)
			{
				base.OnUIEvent (e);
				// Only drag events are recorded; other UI events pass through base handling alone.
				if (e.IsDragEvent)
					Drags.Add (e);
			}
		}

		// 15. Scrolling and dragging
		[Fact]
		public void LayoutScrollsAndDragsRaiseDragEvents ()
		{
			XLinearLayoutView scroll = null;
			using (var app = new AndroidApp (() => {
				scroll = new XLinearLayoutView ("Scroll") { VerticalScrolling = true };
				for (int i = 0; i < 40; i++)
					scroll.Add (new XTextView ("Line " + i));
				return scroll;
			})) {
				var scrollView = AndroidApp.Control<ScrollView> (scroll);
				// The expected maximum is 40 lines at 32 px each, less the 800 px screen height.
				Assert.Equal (40 * 32 - 800, scroll.MaxVerticalScrollPosition);
				scroll.VerticalScrollPosition = 100;
				app.Host.RunLooper ();
				// The position set in XLib reaches the native ScrollView once the looper runs.
				Assert.Equal (100, scrollView.ScrollY);
				app.Host.Drag (100, 700, 100, 500);   // a finger moving up scrolls down
				// Starting from 100, a 200 px drag gives about 300, and the check against 250
				// leaves room for slack.
				Assert.True (scroll.VerticalScrollPosition > 250, scroll.VerticalScrollPosition.ToString ());
				// The first line's top on screen has moved up by more than 250 px.
				Assert.True (AndroidApp.ScreenRect (scroll.ChildViewAt (0)).Top < -250);
			}
			DragView drag = null;
			using (var app = new AndroidApp (() => drag = new DragView ())) {
				// A drag from (50,50) to (150,80) must give DragStart, then at least one DragMove,
				// then DragEnd.
				app.Host.Drag (50, 50, 150, 80);
				Assert.Equal (XViewUIEventType.DragStart, drag.Drags.First ().EventType);
				Assert.Contains (drag.Drags, e => e.EventType == XViewUIEventType.DragMove);
				var end = drag.Drags.Last ();
				Assert.Equal (XViewUIEventType.DragEnd, end.EventType);
				Assert.Equal (new Point (150, 80), end.Location);
				// The end point is 30 px below the start y of 50.
				Assert.Equal (30, end.Location.Y - 50);
			}
		}

		// 16. Platform services
		[Fact]
		public void PlatformMeasuresTextStoresFilesAndReadsTheDevice ()
		{
			using (var app = new AndroidApp (() => new XTextView ("Phone"))) {
				// With wrapping, "ab cd" at 30 px breaks into "ab" and "cd", 15 by 36; without
				// wrapping it stays 38 by 18, wider than 30. 5 characters at 7.5 px give 37.5,
				// which is reported as 38.
				var font = new XFont { Size = 10 };   // 15 px at density 1.5: 7.5 px a character, lines of 18 px
				Assert.Equal (new Size (38, 18), XPlatform.MeasureText (font, "ab cd", 40, true));
				Assert.Equal (new Size (15, 36), XPlatform.MeasureText (font, "ab cd", 30, true));
				Assert.Equal (new Size (38, 18), XPlatform.MeasureText (font, "ab cd", 30, false));
				// A newline breaks the line: the widest line, "bb", is 15 px, and two lines are 36
				// px.
				Assert.Equal (new Size (15, 36), XPlatform.MeasureText (font, "a\nbb", 100, true));
				var metrics = XPlatform.GetFontMetrics (font);
				// Ascent 13.5 plus descent 4.5 gives the 18 px line spacing.
				Assert.Equal (13.5f, metrics.Ascent, 3);
				Assert.Equal (4.5f, metrics.Descent, 3);
				Assert.Equal (18f, metrics.LineSpacing, 3);

				// Creates a "logs" directory under the app's private storage, which lies under the
				// host's files root.
				string path = XPlatform.FileSystem.TryCreatePath (XPlatform.FileSystem.PrivateAppStoragePath, "logs");
				Assert.True (Directory.Exists (path));
				Assert.StartsWith (app.Host.FilesRoot, path);

				Assert.Equal ("Android", XPlatform.Native.PlatformOS);
				Assert.Equal (app.Host.AndroidId, XPlatform.DeviceId);
				// The first run starts with network off, the AndroidApp default.
				Assert.False (XPlatform.IsNetworkAvailable ());
				app.Host.SetNetwork (true);
				Assert.True (XPlatform.IsNetworkAvailable ());

				Assert.Equal (XOrientation.Vertical, XPlatform.DeviceOrientation);
				Assert.Equal (XUserInterfaceIdiom.Phone, XPlatform.NativeViews.UserInterfaceIdiom);
				// Swapping width and height to 800 by 480 makes the device horizontal.
				app.Host.SetScreenSize (800, 480);
				Assert.Equal (XOrientation.Horizontal, XPlatform.DeviceOrientation);
			}
			using (var app = new AndroidApp (() => new XTextView ("Tablet"), 1600, 2560, 2f)) {
				Assert.Equal (XUserInterfaceIdiom.Tablet, XPlatform.NativeViews.UserInterfaceIdiom);
				Assert.Equal (2f, XPlatform.NativeViews.DevicePixelScaling);
				// The AndroidApp constructor sets the dpi to 160 times the density, so density 2
				// gives 320.
				Assert.Equal (320f, XPlatform.NativeViews.XDpi);
			}
		}

		// 16. Open with the default app: only a uri that an app on the device handles
		[Fact]
		public void OpenWithDefaultAppIsSupportedOnlyWhereAnAppResolves ()
		{
			using (var app = new AndroidApp (() => new XTextView ("Phone"))) {
				// Open with the default app is supported only when an app on the device resolves
				// the uri; nothing resolves the made-up scheme, while mailto resolves.
				Assert.False (XPlatform.Native.SupportsOpenWithDefaultApp ("nosuchscheme:thing"));
				Assert.True (XPlatform.Native.SupportsOpenWithDefaultApp ("mailto:someone@example.com"));
			}
		}
	}
}

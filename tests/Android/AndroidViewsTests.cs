/*
 * Each test builds views in the lambda that the Activity's OnCreate runs, then checks their native
 * Android views, as reached through AndroidApp. Properties set in XLib are checked on the native
 * controls, and taps, typed keys and selections made on the natives are checked back in XLib. All
 * the expected sizes assume the default 480 by 800 screen at density 1.5, apart from the last
 * test, which runs at 720 by 1280.
 */
using System;
using System.Drawing;
using System.Linq;

using Android.Host;
using Android.Views;
using Android.Widget;

using Xunit;

using XLib;
using XLib.Drawing;
using XLib.Views;
using XLibAndroid.Native.Views;

using View = Android.Views.View;

namespace AndroidBackendTests
{
	/// <summary>
	/// XLib's view jobs run through the Android backend on the host driver, one test per job.
	/// </summary>
	public class AndroidViewsTests
	{
		// 1. Start
		[Fact]
		public void StartGivesTheAppViewAndChildrenNativeViewsInsideTheScreen ()
		{
			XTextView label = null;
			XButtonView button = null;
			using (var app = new AndroidApp (() => {
				var root = new XLinearLayoutView ("Root");
				label = (XTextView)root.Add (new XTextView ("Hello"));
				button = (XButtonView)root.Add (new XButtonView ("Go"));
				return root;
			})) {
				// The default AndroidApp screen size.
				var screen = new Rectangle (0, 0, 480, 800);
				Assert.IsType<AndroidLayoutView> (app.AppView.NativeView);
				Assert.Equal (screen, app.AppView.ViewRect);
				Assert.Equal (screen, AndroidApp.ScreenRect (app.AppView));
				Assert.IsType<AndroidTextView> (label.NativeView);
				Assert.IsType<AndroidButtonView> (button.NativeView);
				foreach (XView child in new XView[] { label, button }) {
					Rectangle r = AndroidApp.ScreenRect (child);
					Assert.True (r.Width > 0 && r.Height > 0 && screen.Contains (r), r.ToString ());
					Assert.True (AndroidApp.Native (child).IsShown);
				}
				Assert.True (AndroidApp.ScreenRect (button).Top >= AndroidApp.ScreenRect (label).Bottom);
				// The native text gets a zero-width space (U+200B) appended, so the drawn text is
				// expected with it.
				Assert.Contains ("Hello\u200B", app.DrawnTexts ());
			}
		}
		// 2. Linear layouts, table layout, button bar
		[Fact]
		public void LayoutsPlaceTheirChildren ()
		{
			XLinearLayoutView row = null, wrap = null;
			XTableLayoutView table = null;
			XButtonBar bar = null;
			using (var app = new AndroidApp (() => {
				var root = new XLinearLayoutView ("Root");
				row = (XLinearLayoutView)root.Add (new XLinearLayoutView ("Row") { Orientation = XOrientation.Horizontal, WrapContents = false });
				row.Add (new XTextView ("Left"));
				row.Add (new XTextView ("Right"));
				wrap = (XLinearLayoutView)root.Add (new XLinearLayoutView ("Wrap") { Orientation = XOrientation.Horizontal });
				for (int i = 0; i < 12; i++)
					wrap.Add (new XTextView ("Word" + i));
				table = (XTableLayoutView)root.Add (new XTableLayoutView ("Table") { WidthFillParent = true, RowCount = 1, ColumnCount = 2 });
				table.SetCellView (0, 0, new XTextView ("x"));
				table.SetCellView (0, 1, new XTextView ("y"));
				table.SetColumnWidths (1f, 3f);
				table.SetCellAlignment (0, 0, XTableCellAlignment.FillCell);
				table.SetCellAlignment (0, 1, XTableCellAlignment.MiddleRight);
				bar = (XButtonBar)root.Add (new XButtonBar { WidthFillParent = true });
				bar.AddButton ("One");
				bar.AddButton ("Two");
				return root;
			})) {
				// Vertical: each child below the last.
				Assert.True (wrap.ViewRect.Top >= row.ViewRect.Bottom && table.ViewRect.Top >= wrap.ViewRect.Bottom && bar.ViewRect.Top >= table.ViewRect.Bottom);
				// Horizontal: side by side on one line.
				XView left = row.ChildViewAt (0), right = row.ChildViewAt (1);
				Assert.Equal (left.ViewRect.Top, right.ViewRect.Top);
				Assert.Equal (left.ViewRect.Right, right.ViewRect.Left);
				// Wrapping: 12 words of 55 px do not fit 480 px, so the ninth starts a second line.
				Assert.Equal (0, wrap.ChildViewAt (0).ViewRect.Top);
				// 8 words of 55 px take 440 px, and a ninth would need 495, more than 480; so the
				// ninth word (index 8) starts at x 0, directly below the first word.
				Assert.Equal (new Point (0, wrap.ChildViewAt (0).ViewRect.Bottom), wrap.ChildViewAt (8).ViewRect.Location);
				for (int i = 0; i < 12; i++)
					Assert.True (AndroidApp.ScreenRect (wrap.ChildViewAt (i)).Right <= 480);
				// Table: columns weighted 1 to 3 over the width; the FillCell cell fills its column, the
				// MiddleRight one keeps its size at the right.
				XView x = table.GetCellView (0, 0), y = table.GetCellView (0, 1);
				// The columns are weighted 1 to 3, so the first gets 480 / 4 = 120.
				Assert.Equal (120, x.ViewRect.Width);
				Assert.Equal (480, y.ViewRect.Right);
				// A MiddleRight cell keeps its unconstrained preferred width and sits against the
				// right edge.
				Assert.Equal (y.GetPreferredSize (XObject.UnconstrainedSize).Width, y.ViewRect.Width);
				// Button bar: two equal buttons across the bar.
				Rectangle one = AndroidApp.ScreenRect (Find (bar, "#Button1")), two = AndroidApp.ScreenRect (Find (bar, "#Button2"));
				Assert.Equal (one.Width, two.Width);
				// Two equal buttons of more than 150 px each, side by side within the 480 px
				// screen.
				Assert.True (one.Right <= two.Left && two.Right <= 480 && one.Width > 150);
				Assert.Empty (app.Errors);
			}
		}

		/// <summary>
		/// Shortcut to AndroidApp.Find by name.
		/// </summary>
		static XView Find (XView root, string name)
		{
			return AndroidApp.Find (root, name);
		}

		// 3. XTextView
		[Fact]
		public void TextViewPushesItsPropertiesAndMeasuresByItsText ()
		{
			XTextView label = null;
			using (var app = new AndroidApp (() => label = new XTextView ("Hello world"))) {
				label.Font = new XFont { Size = 20, Bold = true };
				label.ForeColor = Color.Red;
				label.TextAlign = XContentAlignment.MiddleCenter;
				var tv = AndroidApp.Control<TextView> (label);
				// The native text also carries the appended zero-width space (U+200B).
				Assert.Equal ("Hello world\u200B", tv.Text);
				Assert.Equal (30f, tv.TextSize);   // 20 sp at density 1.5
				Assert.True (tv.Typeface.IsBold);
				Assert.Equal (Color.Red.ToArgb (), tv.CurrentTextColor);
				Assert.Equal (GravityFlags.CenterVertical | GravityFlags.CenterHorizontal, tv.Gravity);

				// 11 characters of 15 px and one line of 36 px, with 5 px padding around; a narrower
				// width wraps to two lines.
				Assert.Equal (new Size (175, 46), label.GetPreferredSize (XObject.UnconstrainedSize));
				// At a width of 100, "Hello world" wraps to two lines: 2 × 36 + 10 = 82.
				Assert.Equal (new Size (100, 82), label.GetPreferredSize (new Size (100, 1000)));
				label.Text = "Hello";
				Assert.Equal ("Hello\u200B", tv.Text);
				// 5 × 15 + 10 = 85.
				Assert.Equal (new Size (85, 46), label.GetPreferredSize (XObject.UnconstrainedSize));
			}
		}

		/// <summary>A text edit that records the keys that reach it and handles one of them.</summary>
		class KeyTextEditView : XTextEditView
		{
			public readonly System.Collections.Generic.List<XKeys> Keys = new System.Collections.Generic.List<XKeys> ();
			public XKeys HandledKey;

			public KeyTextEditView (string text) : base ("Edit", text) { }

			protected override void OnUIEvent (XViewUIEventArgs e)
			{
				base.OnUIEvent (e);
				if (e.EventType == XViewUIEventType.KeyDown) {
					Keys.Add (e.Key);
					// The event is marked handled only for the key in HandledKey, which keeps that
					// key from changing the text.
					e.Handled = e.Key == HandledKey;
				}
			}
		}

		// 4. XTextEditView
		[Fact]
		public void TextEditViewEditsBothWays ()
		{
			KeyTextEditView edit = null;
			int changes = 0;
			using (var app = new AndroidApp (() => edit = new KeyTextEditView ("abc"))) {
				edit.TextChanged += (s, e) => changes++;
				var et = AndroidApp.Control<EditText> (edit);
				Assert.Equal ("abc", et.Text);
				app.Tap (edit);
				// A tap gives focus to the EditText inside the XLib view.
				Assert.Same (et, app.Host.FocusedView);

				// Typing at the caret reaches Text, TextChanged and KeyDown.
				edit.CaretPosition = 3;
				// The caret maps to the EditText's SelectionStart.
				Assert.Equal (3, et.SelectionStart);
				app.Host.TypeKeys ("de");
				Assert.Equal ("abcde", edit.Text);
				// One TextChanged for each typed character.
				Assert.Equal (2, changes);
				Assert.Equal (new[] { XKeys.D, XKeys.E }, edit.Keys);
				Assert.Equal (5, edit.CaretPosition);

				// A handled key is dropped.
				edit.HandledKey = XKeys.Q;
				app.Host.TypeKeys ("q");
				Assert.Equal ("abcde", edit.Text);
				// The handled key is still recorded in Keys, even though the text is unchanged.
				Assert.Equal (XKeys.Q, edit.Keys.Last ());

				// Text and selection set in XLib reach the EditText, and the other way.
				edit.Text = "hello world";
				Assert.Equal ("hello world", et.Text);
				edit.CaretPosition = 6;
				edit.SelectionLength = 5;
				// Caret 6 with length 5 selects "world" in "hello world".
				Assert.Equal ("world", et.Text.Substring (et.SelectionStart, et.SelectionEnd - et.SelectionStart));
				et.SetSelection (1, 4);
				// SetSelection(1, 4) reads back as caret 1 and a length of 4 − 1 = 3.
				Assert.Equal (1, edit.CaretPosition);
				Assert.Equal (3, edit.SelectionLength);

				// ReadOnly takes no typing.
				edit.ReadOnly = true;
				app.Host.TypeKeys ("z");
				Assert.Equal ("hello world", edit.Text);
				edit.ReadOnly = false;

				// MaxTextLength caps typing.
				edit.Text = "";
				edit.MaxTextLength = 3;
				// Of the six typed characters, only the first three are kept.
				app.Host.TypeKeys ("abcdef");
				Assert.Equal ("abc", edit.Text);
				Assert.Empty (app.Errors);
			}
		}

		// 5. XButtonView
		[Fact]
		public void ButtonTapRaisesClickAndSquareButtonIsSquare ()
		{
			XButtonView button = null, square = null;
			int clicks = 0;
			using (var app = new AndroidApp (() => {
				var root = new XLinearLayoutView ("Root");
				button = (XButtonView)root.Add (new XButtonView ("Press me"));
				square = (XButtonView)root.Add (new XButtonView ("OK") { SquareButton = true });
				return root;
			})) {
				button.Click += (s, e) => clicks++;
				// A tap raises Click once.
				app.Tap (button);
				Assert.Equal (1, clicks);
				Assert.True (square.ViewRect.Width > 0);
				// SquareButton makes the laid-out height equal the width.
				Assert.Equal (square.ViewRect.Width, square.ViewRect.Height);
			}
		}

		// 6. XCheckboxView and XRadioButtonView
		[Fact]
		public void CheckboxAndRadioButtonsFollowTaps ()
		{
			XCheckboxView check = null;
			var group = new XRadioButtonGroup ();
			using (var app = new AndroidApp (() => {
				var root = new XLinearLayoutView ("Root");
				check = (XCheckboxView)root.Add (new XCheckboxView ("Agree"));
				foreach (var text in new[] { "Red", "Green", "Blue" })
					root.Add (group.Add (new XRadioButtonView (text)));
				return root;
			})) {
				int checkedChanges = 0;
				check.CheckedChanged += (s, e) => checkedChanges++;
				var box = AndroidApp.Control<CheckBox> (check);
				app.Tap (check);
				Assert.True (check.Checked);
				Assert.Equal (1, checkedChanges);
				// Setting Checked in code also raises CheckedChanged and reaches the native
				// CheckBox.
				check.Checked = false;
				Assert.False (box.Checked);
				Assert.Equal (2, checkedChanges);

				app.Tap (group.GetRadioButtonViewAt (1));
				Assert.Equal (1, group.CheckedIndex);
				app.Tap (group.GetRadioButtonViewAt (2));
				Assert.Equal (2, group.CheckedIndex);
				// Checking one radio button unchecks the one checked before, both in XLib and in
				// the native controls.
				Assert.False (group.GetRadioButtonViewAt (1).Checked);
				Assert.False (AndroidApp.Control<RadioButton> (group.GetRadioButtonViewAt (1)).Checked);
				Assert.True (AndroidApp.Control<RadioButton> (group.GetRadioButtonViewAt (2)).Checked);
			}
		}

		// 7. XListView
		[Fact]
		public void ListViewTapSelectsAndEmptyListShowsItsMessage ()
		{
			XListView list = null;
			XView selected = null;
			using (var app = new AndroidApp (() => {
				list = new XListView ("List");
				for (int i = 0; i < 3; i++)
					list.AddItem (new XTextView ("Item " + i));
				// The empty-list message is set by its property name.
				list.SetProperty ("EmptyListMessage", "Nothing here");
				return list;
			})) {
				XView deselected = null;
				list.ItemSelected += (s, e) => selected = e.View;
				list.ItemDeselected += (s, e) => deselected = e.View;
				XView item = list.ChildViewAt (1);
				app.Tap (item);
				Assert.Same (item, selected);
				Assert.Equal (1, list.SelectedItemIndex);
				Assert.Equal (list.SelectedItemBackColor, item.BackColor);
				var ops = app.Host.Draw ().Operations;
				Rectangle at = AndroidApp.ScreenRect (item);
				// The selected item's background is expected to be drawn in LightSteelBlue, inside
				// the item's screen rectangle.
				Assert.Contains (ops, o => o.Paint != null && o.Paint.Color.ToArgb () == Color.LightSteelBlue.ToArgb () && o.AbsoluteRect != null
					&& at.Contains ((int)o.AbsoluteRect.CenterX (), (int)o.AbsoluteRect.CenterY ()));

				app.Tap (list.ChildViewAt (2));
				Assert.Same (item, deselected);
				// The deselected item returns to the normal background.
				Assert.Equal (list.NormalItemBackColor, item.BackColor);
				Assert.DoesNotContain ("Nothing here", app.DrawnTexts ());
				list.Clear ();
				// Once the list is empty, the message is drawn.
				Assert.Contains ("Nothing here", app.DrawnTexts ());
			}
		}

		// 8. XNumericUpDown and XCustomNumericUpDown
		[Fact]
		public void NumericUpDownStepsClampsAndReadsTypedText ()
		{
			XNumericUpDown num = null;
			XCustomNumericUpDown custom = null;
			using (var app = new AndroidApp (() => {
				var root = new XLinearLayoutView ("Root");
				num = (XNumericUpDown)root.Add (new XNumericUpDown ("Num") { Increment = 5, MinValue = 0, MaxValue = 12, WidthFillParent = true });
				custom = (XCustomNumericUpDown)root.Add (new XCustomNumericUpDown ("Custom") { MinValue = -1, MaxValue = 1, WidthFillParent = true });
				return root;
			})) {
				XView plus = Find (num, "NumPlus"), minus = Find (num, "NumMinus");
				// The value steps by the Increment of 5, clamped to 0 to 12: 0 → 5 → 10 → 12, and
				// minus then gives 7.
				app.Tap (plus);
				Assert.Equal (5, num.Value);
				app.Tap (plus);
				app.Tap (plus);
				Assert.Equal (12, num.Value);
				app.Tap (minus);
				Assert.Equal (7, num.Value);
				var valueEdit = (XTextEditView)Find (num, "NumValue");
				Assert.Equal ("7", AndroidApp.Control<EditText> (valueEdit).Text);

				// Typed text sets Value; text that is no number shows the error colour.
				app.Tap (valueEdit);
				// The caret goes after "7"; Del removes it, and typing "3" sets Value to 3.
				AndroidApp.Control<EditText> (valueEdit).SetSelection (1);
				app.Host.PressKey (Keycode.Del);
				app.Host.TypeKeys ("3");
				Assert.Equal (3, num.Value);
				// "3x" is not a number, so Value stays 3 and the edit shows LightPink.
				app.Host.CommitText ("x");
				Assert.Equal (3, num.Value);
				Assert.Equal (Color.LightPink, valueEdit.BackColor);

				// A range that leaves the value outside moves it inside, lowered or raised.
				num.MaxValue = 2;
				Assert.Equal (2, num.Value);
				num.MaxValue = 5000;
				num.MinValue = 1000;
				Assert.Equal (1000, num.Value);

				// Read-only shows thousand separators, which are no typing error.
				var customEdit = (XTextEditView)Find (custom, "CustomValue");
				custom.MaxValue = 5000;
				custom.Value = 1234;
				custom.ReadOnly = true;
				// Read-only text uses the current culture's N0 format, with thousand separators.
				Assert.Equal (1234.ToString ("N0"), AndroidApp.Control<EditText> (customEdit).Text);
				Assert.NotEqual (Color.LightPink, customEdit.BackColor);
				custom.ReadOnly = false;
				// A MaxValue of 1 brings 1234 down to 1, so the two minus taps go 1 → 0 → −1, and
				// plus returns to 0.
				custom.MaxValue = 1;

				XView customMinus = Find (custom, "CustomMinus");
				Assert.IsType<XCustomButton> (customMinus);
				app.Tap (customMinus);
				app.Tap (customMinus);
				Assert.Equal (-1, custom.Value);
				app.Tap (Find (custom, "CustomPlus"));
				Assert.Equal (0, custom.Value);
			}
		}

		// 8. An XNumericUpDown that does not fill its parent's width keeps buttons that can be tapped
		[Fact]
		public void NumericUpDownWithoutWidthFillParentKeepsItsButtons ()
		{
			XNumericUpDown num = null;
			using (var app = new AndroidApp (() => {
				var root = new XLinearLayoutView ("Root");
				num = (XNumericUpDown)root.Add (new XNumericUpDown ("Num"));
				return root;
			}, 720, 1280)) {
				XView plus = Find (num, "NumPlus");
				Rectangle at = AndroidApp.ScreenRect (plus);
				// The plus button must have a size and lie within the screen width.
				Assert.True (at.Width > 0 && at.Height > 0 && at.Right <= 720, at.ToString ());
				app.Tap (plus);
				Assert.Equal (1, num.Value);
			}
		}
	}
}

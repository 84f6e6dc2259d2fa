/*
 * A colour picker view that draws a strip of 36 hue cells plus a trailing grey cell, a 7x7 grid of
 * shades for the current hue, and an optional swatch of the selected colour. Layout builds both
 * tables as RectColor lists. The SelectedColor setter stores hue, saturation and brightness in
 * fields, then recolours the shade grid and moves both selection boxes. Click, mouse-down and drag
 * events hit-test the hue strip first and then the shade grid, and write the result back through
 * SelectedColor. Greyscale mode replaces the grid with grey steps plus white and black.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using XLib.Drawing;
using XLib.Views;

namespace XLib.Dialogs.Parts
{
	public class XColorPickerTablesView : XCustomView
	{
		#region Constructor
		/// <summary>
		/// Starts on full-saturation, mid-brightness red (hue 0). Sets the border width from device
		/// pixel scaling.
		/// </summary>
		public XColorPickerTablesView ()
		{
			EnableDragEvents = true;
			SelectedColor = XUtils.ColorFromHSB (0.0f, 1.0f, 0.5f);
			// The field is static, so every instance shares the last value set here, and the
			// static DefaultDrawColorSample reads it too.
			SelectionBorderSize = 3.0f * XPlatform.NativeViews.DevicePixelScaling;
		}
		#endregion

		#region Public Fields
		/// <summary>
		/// Optional custom painter for the swatch; when null, DefaultDrawColorSample is used.
		/// </summary>
		public XViewDrawMethod DrawColorSample;
		public event XVoidMethod SelectedColorChanged;
		#endregion

		#region Public Properties
		public Color SelectedColor
		{
			get { return GetProperty<Color>("SelectedColor", default(Color)); }
			set
			{
				bool isUpdated = SetProperty("SelectedColor", value);
				// A colour counts as greyscale only when R, G and B are exactly equal.
				ShowingGreyscale = value.R == value.G && value.R == value.B;
				// In greyscale only the brightness is refreshed, so _hueSelected and _satSelected
				// keep the last chromatic values, which a later hue click reuses.
				if (ShowingGreyscale)
					XUtils.ToHSB (value, out _, out _, out _lumSelected);
				else
					XUtils.ToHSB (value, out _hueSelected, out _satSelected, out _lumSelected);
				UpdateHueSelectionBox ();
				UpdateShadeColours ();
				Invalidate ();
				// The tables are refreshed and redrawn on every set, but SelectedColorChanged
				// fires only when SetProperty reports a change.
				if (isUpdated)
					SelectedColorChanged?.Invoke ();
			}
		}

		/// <summary>
		/// Has only a setter; changing it forces a new layout because the swatch takes space from
		/// the shade grid.
		/// </summary>
		public bool ShowColorSample
		{
			set
			{
				_showColorSample = value;
				RequiresLayout ();
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Measuring and arranging both rebuild the tables through the same layout routine.
		/// </summary>
		protected override Size LayoutContent (Rectangle layoutRect, bool measureOnly)
		{
			return LayoutColorPicker1 (layoutRect);
		}

		public override void OnDraw (XGraphics graphics)
		{
			base.OnDraw (graphics);
			DrawColorPicker1 (graphics);
		}

		protected override void OnUIEvent (XViewUIEventArgs e)
		{
			// Drag events are routed along with clicks, so dragging across the tables keeps
			// updating the selection.
			if (e.EventType == XViewUIEventType.Click || e.EventType == XViewUIEventType.MouseDown || e.IsDragEvent) {
				OnClickColorPicker1 (e);
			}
			base.OnUIEvent (e);
		}
		#endregion

		#region Private Methods
		private Size LayoutColorPicker1 (Rectangle layoutRect)
		{
			// With no width and no height to work with, the tables are cleared, which makes
			// drawing and hit-testing do nothing, and the size is zero.
			if (layoutRect.HasUnconstrainedWidth () && layoutRect.HasUnconstrainedHeight ()) {
				_rcMainColours = null;
				_rcShades = null;
				_rcSelectedHue = null;
				_rcSelectedShade = null;
				return System.Drawing.Size.Empty;
			}
			// With one dimension unconstrained, the view becomes square using the other one.
			if (layoutRect.HasUnconstrainedWidth ())
				layoutRect.Width = layoutRect.Height;
			else if (layoutRect.HasUnconstrainedHeight ())
				layoutRect.Height = layoutRect.Width;
			_rcMainColours = new List<RectColor> ();
			_rcShades = new List<RectColor> ();
			_rcSelectedHue = null;
			_rcSelectedShade = null;

			// Spacing scales with the font, so padding is one font height.
			int padding = Font.Height;
			int paddingx2 = 2 * padding;

			Rectangle hueLayoutRect;	// Layout rect for the hue selection table
			Rectangle shadeLayoutRect;	// Layout rect for the shade selection table

			if (layoutRect.IsPortrait ()) {
				// The hue strip runs down the right side. For example, a width of 300 with padding
				// 12 gives (276 / 9) * 3 / 2 = 45.
				int hueTableW = (layoutRect.Width - paddingx2) / 9 * 3 / 2;
				hueLayoutRect = new Rectangle (
					ContentRect.Right - padding - hueTableW,
					ContentRect.Top + padding,
					hueTableW,
					layoutRect.Height - paddingx2);
				// The remaining width minus three paddings. Continuing the example: 300 - 45 - 24
				// - 12 = 219, and the shade square is 219 by 219.
				int shadeSize = layoutRect.Width - hueLayoutRect.Width - paddingx2 - padding;
				if (_showColorSample) {
					shadeLayoutRect = new Rectangle (
						ContentRect.Left + padding,
						ContentRect.Bottom - padding - shadeSize,
						shadeSize,
						shadeSize);
					// The swatch goes in the space above the shade grid and left of the hue strip,
					// centred there.
					Rectangle selectedRc = new Rectangle (
						ContentRect.Left + padding,
						ContentRect.Top + padding,
						hueLayoutRect.Left - paddingx2,
						shadeLayoutRect.Top - paddingx2);
					// The swatch is capped at six paddings so it stays small in large views.
					int selectedSize = Math.Min (Math.Min (selectedRc.Width, selectedRc.Height), 3 * paddingx2);
					_rectSelectedColor = XUtils.CenterRectangle (selectedRc, new Size (selectedSize, selectedSize));
				} else {
					// Without a swatch, the shade square is centred in the whole area left of the
					// hue strip.
					shadeLayoutRect = XUtils.CenterRectangle (new Rectangle (
						ContentRect.Left + padding,
						ContentRect.Top + padding,
						hueLayoutRect.Left - paddingx2,
						layoutRect.Height - paddingx2),
						new Size (shadeSize, shadeSize));
					_rectSelectedColor = Rectangle.Empty;
				}
			} else {
				// Landscape mirrors the portrait layout: the hue strip runs along the bottom, and
				// the shade grid sits at top right with the swatch to its left.
				int hueTableH = (layoutRect.Height - paddingx2) / 9 * 3 / 2;
				hueLayoutRect = new Rectangle (
					ContentRect.Left + padding,
					ContentRect.Bottom - padding - hueTableH,
					layoutRect.Width - paddingx2,
					hueTableH);
				int shadeSize = layoutRect.Height - hueLayoutRect.Height - paddingx2 - padding;
				if (_showColorSample) {
					shadeLayoutRect = new Rectangle (
						ContentRect.Right - padding - shadeSize,
						ContentRect.Top + padding,
						shadeSize,
						shadeSize);
					Rectangle selectedRc = new Rectangle (
						ContentRect.Left + padding,
						ContentRect.Top + padding,
						shadeLayoutRect.Left - paddingx2,
						hueLayoutRect.Top - paddingx2);
					int selectedSize = Math.Min (Math.Min (selectedRc.Width, selectedRc.Height), 3 * paddingx2);
					_rectSelectedColor = XUtils.CenterRectangle (selectedRc, new Size (selectedSize, selectedSize));
				} else {
					shadeLayoutRect = XUtils.CenterRectangle (new Rectangle (
						ContentRect.Left + padding,
						ContentRect.Top + padding,
						layoutRect.Width - paddingx2,
						hueLayoutRect.Top - paddingx2),
						new Size (shadeSize, shadeSize));
					_rectSelectedColor = Rectangle.Empty;
				}
			}
			// Each table layout call also updates its selection box and colours from the current
			// fields.
			LayoutHueTable (hueLayoutRect);
			LayoutShadeTable (shadeLayoutRect);
			return layoutRect.Size;
		}

		private void DrawColorPicker1 (XGraphics graphics)
		{
			FillRectangle (graphics, _rcMainColours);
			FillRectangle (graphics, _rcShades);
			DrawSelectionRect (graphics, _rcSelectedHue);
			DrawSelectionRect (graphics, _rcSelectedShade);
			// The swatch is skipped when layout left it at 2 pixels or smaller in either
			// dimension, including Rectangle.Empty.
			if (_showColorSample && _rectSelectedColor.Width > 2 && _rectSelectedColor.Height > 2) {
				var drawColorSample = DrawColorSample ?? DefaultDrawColorSample;
				drawColorSample (this, graphics, _rectSelectedColor);
			}
		}

		/// <summary>
		/// Fills the rectangle with the view's SelectedColor property and outlines it in black
		/// using the shared border width.
		/// </summary>
		public static void DefaultDrawColorSample (XView xView, XGraphics graphics, Rectangle drawRect)
		{
			var color = xView.GetProperty<Color> ("SelectedColor", default (Color));
			{
				graphics.FillRectangle (color, drawRect);
			}
			var selectedPen = new XPen (Color.Black, SelectionBorderSize);
			graphics.DrawRectangle (selectedPen, drawRect);
		}

		/// <summary>
		/// Only the first cell containing the point is acted on, and a hit in the hue strip returns
		/// before the shade grid is checked.
		/// </summary>
		private void OnClickColorPicker1 (XViewUIEventArgs e)
		{
			// Tap on main colours
			if (_rcMainColours != null) {
				foreach (var item in _rcMainColours) {
					if (item.Rect.Contains (e.Location)) {
						// Clicking the grey cell while already in greyscale changes nothing.
						if (ShowingGreyscale && item.Greyscale) {
							return;
						}
						XUtils.ToHSB (SelectedColor, out float currH, out float currS, out float currB);
						XUtils.ToHSB (item.Color, out float itemH, out float itemS, out float itemB);
						if (!ShowingGreyscale) {
							if (item.Greyscale) {
								ShowingGreyscale = true;
								// Switching to greyscale keeps the current brightness but drops
								// hue and saturation.
								SelectedColor = XUtils.ColorFromHSB (0.0f, 0.0f, currB);
								return;
							}
							else {
								// Picking a new hue keeps the current saturation and brightness.
								SelectedColor = XUtils.ColorFromHSB (itemH, currS, currB);
								return;
							}
						}
						else
						{
							// Leaving greyscale clamps brightness into the grid's 0.2 to 0.8
							// range, or rounds it to two decimals, and reuses the saved
							// saturation. For example, white (1.0) becomes 0.8.
							ShowingGreyscale = false;
							if (_lumSelected > 0.8f) {
								_lumSelected = 0.8f;
							}
							else if (_lumSelected < 0.2f) {
								_lumSelected = 0.2f;
							}
							else {
								_lumSelected = (float)Math.Round (_lumSelected, 2);
							}
							SelectedColor = XUtils.ColorFromHSB (itemH, _satSelected, _lumSelected);
							return;
						}
					}
				}
			}
			// Tap on shade colours
			if (_rcShades != null) {
				foreach (var item in _rcShades) {
					// Transparent cells are the blanks of the greyscale grid and do not respond to
					// clicks.
					if (item.Rect.Contains (e.Location) && item.Color != Color.Transparent) {
						XUtils.ToHSB (SelectedColor, out float currH, out float currS, out float currB);
						XUtils.ToHSB (item.Color, out float colorH, out float colorS, out float colorB);
						// A shade keeps the current hue and takes only the cell's saturation and
						// brightness.
						SelectedColor = XUtils.ColorFromHSB (currH, colorS, colorB);
						return;
					}
				}
			}
		}

		/// <summary>
		/// Splits the strip's long side into 36 hue cells 10 degrees apart, then adds a grey cell
		/// that fills the rest.
		/// </summary>
		private void LayoutHueTable (Rectangle rect)
		{
			bool portrait = rect.IsPortrait ();
			int l = rect.Left, pl = 0;
			int t = rect.Top, pt = 0;
			int rw = rect.Width, rh = rect.Height;
			float h = 0.0f;
			// Half the short side, using integer division, is kept back for the grey cell. For
			// example, 45x400 portrait gives majorMin 22 and majorMax 378.
			float majorMin = (portrait ? rw : rh) / 2;
			float majorMax = (portrait ? rect.Height : rect.Width) - majorMin;
			for (int i = 1; i <= 36; i++) {
				var color = XUtils.ColorFromHSB (h, 1.0f, 0.5f);
				if (portrait) {
					// Each edge is computed from the strip's origin, so rounding never builds up
					// and the cells tile without gaps. For example, cell 1 ends at top + (int)(378
					// / 36) = top + 10.
					pt = rect.Top + (int)((i / 36.0f) * majorMax);
					rh = pt - t;
				}
				else {
					pl = rect.Left + (int)((i / 36.0f) * majorMax);
					rw = pl - l;
				}
				var rcb = new RectColor (l, t, rw, rh, color, h);
				_rcMainColours.Add (rcb);
				h += 360 / 36.0f;
				if (portrait)
					t = pt;
				else
					l = pl;
			}
			// After the loop, t (or l) sits at the end of the last hue cell, and the grey cell
			// runs from there to the strip's far edge.
			if (portrait)
				_rcMainColours.Add (new RectColor (l, t, rw, rect.Bottom - t, Color.Gray, true));
			else
				_rcMainColours.Add (new RectColor (l, t, rect.Right - l, rh, Color.Gray, true));
			// Called after the strip is built, while _rcMainColours is already allocated.
			UpdateHueSelectionBox ();
		}

		private void UpdateHueSelectionBox ()
		{
			if (_rcMainColours != null && _rcMainColours.Count > 0) {
				if (ShowingGreyscale)
					_rcSelectedHue = _rcMainColours [_rcMainColours.Count - 1];
				else {
					// Picks the cell whose Hue is nearest _hueSelected. The strict < keeps the
					// first of equal matches, so hue 0 selects the red cell, not the grey cell,
					// whose Hue is also 0.
					float min = 100.0f;
					foreach (var item in _rcMainColours) {
						var h = Math.Abs (item.Hue - _hueSelected);
						if (h < min) {
							min = h;
							_rcSelectedHue = item;
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds 49 transparent cells in row-major order. UpdateShadeColours depends on that order
		/// when it indexes by row and column.
		/// </summary>
		private void LayoutShadeTable (Rectangle rect)
		{
			int t = rect.Top;
			for (int row = 1; row <= 7; row++) {
				int l = rect.Left;
				// As in the hue strip, cell edges come from the rectangle origin, so the rows and
				// columns fill it exactly.
				int pt = rect.Top + (int)((row / 7.0f) * rect.Height);
				int h = pt - t;
				for (int col = 1; col <= 7; col++) {
					int pl = rect.Left + (int)((col / 7.0f) * rect.Width);
					int w = pl - l;
					var rcb = new RectColor (l, t, w, h, Color.Transparent);
					_rcShades.Add (rcb);
					l = pl;
				}
				t = pt;
			}
			UpdateShadeColours ();
		}

		/// <summary>
		/// Recolours the grid in place and picks the cell closest to the selected saturation and
		/// brightness.
		/// </summary>
		private void UpdateShadeColours ()
		{
			_rcSelectedShade = null;
			if (_rcShades == null)
				return;
			// In greyscale, row 3 holds grey steps and row 4 holds white in column 1 and black in
			// column 7.
			int greyRow = 3, bwRow = greyRow + 1;
			int n = _rcShades.Count;
			int iSrc = 0;
			float sat = 1.0f;
			float minVariation = 100.0f;
			for (int row = 1; row <= 7; row++) {
				float lum = 0.8f;
				// Brightness runs from 0.8 in column 1 down to 0.2 in column 7.
				for (int col = 1; col <= 7; col++, lum -= 0.1f, iSrc++) {
					// If the list holds fewer cells than the loop expects, it stops early and
					// leaves the rest unchanged.
					if (!XLog.Assert (iSrc < n))
						return;
					var rc = _rcShades [iSrc];
					float? variation = null;
					if (ShowingGreyscale) {
						rc.Greyscale = true;
						if (row == greyRow) {
							rc.Color = XUtils.ColorFromHSB (0.0f, 0.0f, lum);
							variation = Math.Abs (lum - _lumSelected);
						}
						else if (row == bwRow && col == 1) {
							rc.Color = Color.White;
							variation = Math.Abs (1 - _lumSelected);
						}
						else if (row == bwRow && col == 7) {
							rc.Color = Color.Black;
							variation = Math.Abs (0 - _lumSelected);
						}
						else {
							rc.Color = Color.Transparent;
						}
					}
					else
					{
						rc.Greyscale = false;
						rc.Color = XUtils.ColorFromHSB (_hueSelected, sat, lum);
						// Closeness is the sum of saturation and brightness distances. Hue is
						// constant across the grid.
						variation = Math.Abs (sat - _satSelected) + Math.Abs (lum - _lumSelected);
					}
					// Cells with no variation, such as greyscale blanks, can never be selected,
					// and the first cell with a variation is always taken.
					if (variation != null && (_rcSelectedShade == null || minVariation > variation)) {
						minVariation = (float)variation;
						_rcSelectedShade = rc;
					}
				}
				// Saturation drops by 0.1 per row, from 1.0 in row 1 to 0.4 in row 7.
				sat -= 0.1f;
			}
		}

		private void FillRectangle (XGraphics graphics, List<RectColor> rectColorList)
		{
			if (rectColorList == null)
				return;
			foreach (var item in rectColorList) {
				// White cells are outlined in black instead of filled.
				if (item.Color == Color.White) {
					graphics.DrawRectangle (new XPen (Color.Black, 1f * XPlatform.NativeViews.DevicePixelScaling), item.Rect);
				}
				else {
					graphics.FillRectangle (item.Color, item.Rect);
				}
			}
		}

		private void DrawSelectionRect (XGraphics graphics, RectColor rc)
		{
			if (rc == null)
				return;
			// A black border marks grey steps, and dim grey marks chromatic cells, white and
			// black.
			var selectedColor = (rc.Greyscale && rc.Color.ToArgb () != Color.White.ToArgb () && rc.Color.ToArgb () != Color.Black.ToArgb ()) ? Color.Black : Color.DimGray;
			var selectedPen = new XPen (selectedColor, SelectionBorderSize);
			var rect = rc.Rect;
			// Inflating by the border width draws the frame around the cell, not over it.
			rect.Inflate ((int)SelectionBorderSize, (int)SelectionBorderSize);
			graphics.DrawRectangle (selectedPen, rect);
		}
		#endregion

		#region Non Public Methods
		static List<Color> _identifyColors = new List<Color> { Color.White, Color.Red, Color.Blue, Color.Gray, Color.DarkGreen, Color.DarkOrange, Color.Black, Color.HotPink, Color.Purple, Color.Gold, Color.DeepSkyBlue, Color.Brown };

		/// <summary>
		/// A reference type, so the selection fields point at list entries and recolouring updates
		/// them in place.
		/// </summary>
		private class RectColor
		{
			public Rectangle Rect;
			public Color Color;
			public float Hue;
			public bool Greyscale;

			public RectColor (int x, int y, int w, int h, Color c)
			{
				Rect = new Rectangle (x, y, w, h);
				Color = c;
			}
			public RectColor (int x, int y, int w, int h, Color c, float hue)
			{
				Rect = new Rectangle (x, y, w, h);
				Color = c;
				Hue = hue;
			}
			public RectColor (int x, int y, int w, int h, Color c, bool greyscale)
			{
				Rect = new Rectangle (x, y, w, h);
				Color = c;
				Greyscale = greyscale;
			}
		}

		// Color Layout tables
		private List<RectColor> _rcMainColours;	// Main colours
		private List<RectColor> _rcShades;		// Shades table
		private RectColor _rcSelectedHue;			// Hue selection box
		private RectColor _rcSelectedShade;		// Shade selection box
		private Rectangle _rectSelectedColor;
		/// <summary>
		/// Hue is in degrees (0 to 350 from the strip). Saturation and brightness run from 0 to 1.
		/// </summary>
		private float _hueSelected = 0.0f, _satSelected, _lumSelected;
		static float SelectionBorderSize;
		bool _showColorSample = true;
		/// <summary>
		/// Set from SelectedColor; it picks between the greyscale grid and the chromatic grid.
		/// </summary>
		bool ShowingGreyscale;
		#endregion
	}
}

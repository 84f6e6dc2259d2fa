/*
 * Shows an XButtonView as a native Android Button that becomes this view's content control, so the
 * base class's text, font, color, focus and touch handling act on it. The button's own default
 * padding is captured at construction, and the XView's device padding is added on top of it.
 * Square buttons report a preferred size with equal sides.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Widget;

using XLib.Drawing;
using XLib.Views;
using XLib.Native.Views;

namespace XLibAndroid.Native.Views
{
	/// <summary>
	/// Very important to use android.widget.Button not Android.Views.Button - as the later one's rendering does not support Template (meaning no borders / buttons more like labels)
	/// </summary>
	public class AndroidButtonView : AndroidBaseView, INativeButtonView
	{
		Button _button;
		/// <summary>
		/// The Button's padding as first created, before any XView padding is added.
		/// </summary>
		XThickness _savePadding;

		public AndroidButtonView (Context context, XButtonView xButtonView)
			: base (context, xButtonView)
		{
			_button = new Button (context);
			_button.Focusable = true;

			UpdateAllCaps ();

			_savePadding = new XThickness (_button.PaddingLeft, _button.PaddingTop,
				_button.PaddingRight, _button.PaddingBottom);

			AddView (_button);
			// ContentControl must be set before the calls below, because the base text, font and
			// color handlers act only when the content control is a TextView, which Button is.
			ContentControl = _button;

			OnXViewTextChanged ();
			OnXViewFontChanged ();
			OnXViewForeColorChanged ();
			OnXViewPaddingChanged ();
		}

		protected XButtonView _xButtonView
		{
			get{ return (XButtonView)XView; }
		}

		// INativeButton implementation
		public override bool SupportsPadding
		{
			get { return true; }
		}

		public override System.Drawing.Size GetPreferredContentSize (System.Drawing.Size availableSize)
		{
			System.Drawing.Size size = base.GetPreferredContentSize (availableSize);

			// Square buttons take the smaller side for text of up to two characters and the larger
			// side otherwise. For example, a 40x30 measure gives 30x30 for "OK" and 40x40 for
			// "Save".
			if (_xButtonView.SquareButton)
			{
				int unifiedSize;

				if (_xButtonView.Text.Length <= 2)
				{
					unifiedSize = Math.Min (size.Width, size.Height);
				}
				else
				{
					unifiedSize = Math.Max (size.Width, size.Height);
				}

				size.Width = unifiedSize;
				size.Height = unifiedSize;

				// Needed ???? to get Measure to set it correctly
				base.GetPreferredContentSize (size);
			}
			return size;
		}

		/*
		 * 
		 *  XView Property Changed Handling
		 * 
		 */
		protected override void OnXViewBackColorChanged ()
		{
			base.OnXViewBackColorChanged ();

			// Setting a background color replaces the Button's background drawable with a plain
			// color.
			_button.SetBackgroundColor (_xButtonView.BackColor.ToAndroidColor ());
		}

		protected override void OnXViewPaddingChanged ()
		{
			base.OnXViewPaddingChanged ();

			// Adds the XView's device padding to the saved default; for example, a default left of
			// 16 plus 4 gives 20. Zero XView padding therefore returns the button to its default
			// rather than to nothing.
			XThickness padding = _xButtonView.DevicePadding;
			_button.SetPadding (_savePadding.Left + padding.Left,
				_savePadding.Top + padding.Top,
				_savePadding.Right + padding.Right,
				_savePadding.Bottom + padding.Bottom);
		}

		void UpdateAllCaps ()
		{
			// SetAllCaps exists from API 14 on; below that the button keeps its default caps. From
			// API 14 on, caps are only turned off, when the platform tweak says so.
			if (Utils.ApiLessThan (14))
			{
				return;
			}

			if (!XLib.XPlatform.Tweaks.Android.ButtonAllCaps)
			{
				_button.SetAllCaps (false);
			}
		}
	}
}

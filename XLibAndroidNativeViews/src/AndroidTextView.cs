/*
 * Wraps a multi-line Android TextView with no line limit for an XTextView, mapping alignment, word
 * wrap, padding and text shadow onto it. OnContentRectChanged measures and positions the TextView
 * itself. When the ascender or descender space is omitted, it enlarges the rect and shifts it
 * upward. GetPreferredContentSize subtracts the same font metrics from the base height and, for
 * any alignment other than top-left, re-runs that positioning.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Media;

using XLib;
using XLib.Drawing;
using XLib.Native;
using XLib.Native.Views;
using XLib.Views;
using XLibAndroid;

namespace XLibAndroid.Native.Views
{
	public class AndroidTextView : AndroidBaseView, INativeTextView
	{
		public AndroidTextView(Context context, XTextView xTextView)
			: base(context, xTextView)
		{
			_xTextView = xTextView;
			_textView = new TextView(context);
			_textView.SetSingleLine(false);
			_textView.SetMaxLines(Int32.MaxValue);

			AddView(_textView);
			ContentControl = _textView;

			OnXViewTextChanged();
			OnXViewFontChanged();
			OnXViewBackColorChanged();
			OnXViewForeColorChanged();
			OnXViewPaddingChanged();
			OnXViewTextAlignChanged();
			OnXViewWordWrapChanged();
		}

		protected XTextView XTextView { get { return this.XView as XTextView; } }

		public override bool SupportsPadding { get { return true; } }
		protected override void OnXViewPaddingChanged()
		{
			base.OnXViewPaddingChanged();
			var p = this._xTextView.DevicePadding;
			// The model's device padding is applied unchanged as the TextView's padding.
			_textView.SetPadding(p.Left, p.Top, p.Right, p.Bottom);
		}

		protected override void OnXViewPropertyChanged(string propertyName)
		{
			if (propertyName == "TextAlign")
			{
				OnXViewTextAlignChanged();
				return;
			}
			if (propertyName == "WordWrap")
			{
				OnXViewWordWrapChanged();
				return;
			}
			if (propertyName == "TextShadowSize")
			{
				OnXViewTextShadowSizeChanged();
				return;
			}
			base.OnXViewPropertyChanged(propertyName);
		}

		protected virtual void OnXViewTextAlignChanged()
		{
			_textView.Gravity = AndroidBaseView.GravityFromAlignment(_xTextView.TextAlign);
		}
		protected virtual void OnXViewWordWrapChanged()
		{
			_textView.SetHorizontallyScrolling(!_xTextView.WordWrap);
		}
		protected virtual void OnXViewTextShadowSizeChanged()
		{
			// The shadow size is scaled to device pixels and used as the radius and both offsets;
			// for example, 2 at a scaling of 1.5 gives 3.
			int iTextShadowSize = (int)(_xTextView.TextShadowSize * XPlatform.NativeViews.DevicePixelScaling);
			_textView.SetShadowLayer(iTextShadowSize, iTextShadowSize, iTextShadowSize, Android.Graphics.Color.Black);
		}

		public override System.Drawing.Size GetPreferredContentSize(System.Drawing.Size availableSize) 
		{
			var sz = base.GetPreferredContentSize(availableSize);
			if (_xTextView.OmitAscenderSpace || _xTextView.OmitDescenderSpace)
			{
				XFontMetrics fmh = XPlatform.GetFontMetrics(this._xTextView.Font);
				if (_xTextView.OmitAscenderSpace)
					sz.Height -= (int)fmh.TopSpace;
				if (_xTextView.OmitDescenderSpace)
					sz.Height -= (int)fmh.Descent;
			}

			if (_xTextView.TextAlign != XContentAlignment.TopLeft)
			{
				var rect = this._xTextView.ContentRect;
				// Repositions only when the rect has a positive size.
				if (rect.Width > 0 && rect.Height > 0)
					this.OnContentRectChanged();
			}

			return sz;
		}

		public override void OnContentRectChanged()
		{
			var controlRect = this._xTextView.ContentRect;
			if (_xTextView.OmitAscenderSpace || _xTextView.OmitDescenderSpace)
			{
				XFontMetrics fmh = XPlatform.GetFontMetrics(this._xTextView.Font);
				float omitAscender = fmh.TopSpace;
				float omitDescender = fmh.Descent;
				if (_xTextView.OmitAscenderSpace)
				{
					// Example: a TopSpace of 10 moves the rect up 16 px and makes it 20 px taller,
					// so its bottom ends 4 px below the original bottom.
					controlRect.Offset(0, -(int)(omitAscender * 1.6));
					controlRect.Height += (int)(omitAscender * 2);
				}
				if (_xTextView.OmitDescenderSpace)
				{
					// Example: a Descent of 8 moves the rect up 4 px and makes it 16 px taller.
					controlRect.Offset(0, -(int)(omitDescender / 2));
					controlRect.Height += (int)(omitDescender * 2);
				}
			}

			// Re-measures only when the size differs; the Exactly specs force the measured size to
			// equal the rect.
			if (this.ContentControl.MeasuredWidth != controlRect.Width || this.ContentControl.MeasuredHeight != controlRect.Height)
			{
				int widthSpec = Android.Views.View.MeasureSpec.MakeMeasureSpec(controlRect.Width, Android.Views.MeasureSpecMode.Exactly);
				int heightSpec = Android.Views.View.MeasureSpec.MakeMeasureSpec(controlRect.Height, Android.Views.MeasureSpecMode.Exactly);
				ContentControl.Measure(widthSpec, heightSpec);
			}
			ContentControl.Layout(controlRect.Left, controlRect.Top, controlRect.Right, controlRect.Bottom);
		}

		private XTextView _xTextView;
		TextView _textView;
	}
}

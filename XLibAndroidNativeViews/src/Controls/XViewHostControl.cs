using System;
using System.Drawing;

using Android.Content;
using Android.Views;

using XLib;
using XLib.Views;

namespace XLibAndroid.Controls
{
	/// <summary>
	/// Hosts an XView as a top-level view: its native view is the only child, and on layout its
	/// ViewRect becomes the host's size. Measured without an exact size, the host takes the
	/// view's preferred size.
	/// </summary>
	public class XViewHostControl : ViewGroup
	{
		XView _xView;

		public XViewHostControl (Context context) : base (context)
		{
		}

		public XView XView
		{
			get { return _xView; }
			set
			{
				if (_xView == value)
				{
					return;
				}
				if (_xView != null)
				{
					RemoveView ((View)_xView.NativeView);
					_xView.IsTopTopLevelView = false;
				}
				_xView = value;
				if (_xView != null)
				{
					_xView.IsTopTopLevelView = true;
					// A view hosted before, as by a message box shown again, leaves its old host.
					(((View)_xView.NativeView).Parent as ViewGroup)?.RemoveView ((View)_xView.NativeView);
					AddView ((View)_xView.NativeView);
				}
				RequestLayout ();
			}
		}

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			var widthMode = MeasureSpec.GetMode (widthMeasureSpec);
			var heightMode = MeasureSpec.GetMode (heightMeasureSpec);
			int width = MeasureSpec.GetSize (widthMeasureSpec);
			int height = MeasureSpec.GetSize (heightMeasureSpec);

			if (_xView != null && (widthMode != MeasureSpecMode.Exactly || heightMode != MeasureSpecMode.Exactly))
			{
				var available = new Size (
					widthMode == MeasureSpecMode.Unspecified ? XObject.UnconstrainedSize.Width : width,
					heightMode == MeasureSpecMode.Unspecified ? XObject.UnconstrainedSize.Height : height);
				Size preferred = _xView.GetPreferredSize (available);
				if (widthMode != MeasureSpecMode.Exactly)
				{
					width = preferred.Width;
				}
				if (heightMode != MeasureSpecMode.Exactly)
				{
					height = preferred.Height;
				}
			}
			SetMeasuredDimension (width, height);
		}

		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
			if (_xView != null)
			{
				_xView.ViewRect = new Rectangle (0, 0, r - l, b - t);
			}
		}
	}
}

using System;
using System.Drawing;

using Android.Content;
using Android.Views;

namespace XLibAndroid.Controls
{
	/// <summary>
	/// The panel of a layout view. XLib places its children; the panel only reports how far they
	/// reach, and measures to that so that a ScrollView around it can scroll over it.
	/// </summary>
	public class ContentPanel : ViewGroup
	{
		public ContentPanel (Context context) : base (context)
		{
		}

		/// <summary>
		/// The far right and bottom of the children.
		/// </summary>
		public Point GetControlBounds ()
		{
			int right = 0, bottom = 0;
			for (int i = 0; i < ChildCount; i++)
			{
				View child = GetChildAt (i);
				right = Math.Max (right, child.Right);
				bottom = Math.Max (bottom, child.Bottom);
			}
			return new Point (right, bottom);
		}

		/// <summary>
		/// An exact size is taken as given, at most is capped there, and unspecified is the
		/// children's extent.
		/// </summary>
		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			Point bounds = GetControlBounds ();
			SetMeasuredDimension (ResolveSize (bounds.X, widthMeasureSpec), ResolveSize (bounds.Y, heightMeasureSpec));
		}

		protected override void OnLayout (bool changed, int l, int t, int r, int b)
		{
		}
	}
}

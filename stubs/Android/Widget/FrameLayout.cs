// Stand-in for the Android platform (Xamarin.Android API): FrameLayout and ScrollView (which
// scrolls over its child's height, by ScrollTo or by a vertical drag).
using System;
using Android.Content;
using Android.Views;

namespace Android.Widget
{
	public class FrameLayout : ViewGroup
	{
		public FrameLayout (Context context) : base (context)
		{
		}

		protected override LayoutParams GenerateDefaultLayoutParams ()
		{
			return new LayoutParams (LayoutParams.MatchParent, LayoutParams.MatchParent);
		}

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			int maxWidth = 0, maxHeight = 0;
			for (int i = 0; i < ChildCount; i++) {
				var child = GetChildAt (i);
				if (child.Visibility == ViewStates.Gone)
					continue;
				MeasureChild (child, widthMeasureSpec, heightMeasureSpec);
				maxWidth = Math.Max (maxWidth, child.MeasuredWidth);
				maxHeight = Math.Max (maxHeight, child.MeasuredHeight);
			}
			maxWidth = Math.Max (maxWidth + PaddingLeft + PaddingRight, SuggestedMinimumWidth);
			maxHeight = Math.Max (maxHeight + PaddingTop + PaddingBottom, SuggestedMinimumHeight);
			SetMeasuredDimension (ResolveSize (maxWidth, widthMeasureSpec), ResolveSize (maxHeight, heightMeasureSpec));

			// Children that match the parent get its final size, as on Android.
			for (int i = 0; i < ChildCount; i++) {
				var child = GetChildAt (i);
				var lp = child.LayoutParameters;
				if (child.Visibility == ViewStates.Gone || lp == null)
					continue;
				bool matchWidth = lp.Width == LayoutParams.MatchParent && MeasureSpec.GetMode (widthMeasureSpec) != MeasureSpecMode.Exactly;
				bool matchHeight = lp.Height == LayoutParams.MatchParent && MeasureSpec.GetMode (heightMeasureSpec) != MeasureSpecMode.Exactly;
				if (!matchWidth && !matchHeight)
					continue;
				int w = matchWidth ? MeasureSpec.MakeMeasureSpec (Math.Max (0, MeasuredWidth - PaddingLeft - PaddingRight), MeasureSpecMode.Exactly)
					: GetChildMeasureSpec (widthMeasureSpec, PaddingLeft + PaddingRight, lp.Width);
				int h = matchHeight ? MeasureSpec.MakeMeasureSpec (Math.Max (0, MeasuredHeight - PaddingTop - PaddingBottom), MeasureSpecMode.Exactly)
					: ChildHeightSpec (heightMeasureSpec, lp.Height);
				child.Measure (w, h);
			}
		}

		internal virtual int ChildHeightSpec (int heightMeasureSpec, int childHeight)
		{
			return GetChildMeasureSpec (heightMeasureSpec, PaddingTop + PaddingBottom, childHeight);
		}

		protected override void OnLayout (bool changed, int left, int top, int right, int bottom)
		{
			for (int i = 0; i < ChildCount; i++) {
				var child = GetChildAt (i);
				if (child.Visibility == ViewStates.Gone)
					continue;
				// Each child is placed at the top-left padding corner in this stub, whereas
				// Android's FrameLayout also applies each child's layout gravity and margins.
				child.Layout (PaddingLeft, PaddingTop, PaddingLeft + child.MeasuredWidth, PaddingTop + child.MeasuredHeight);
			}
		}
	}

	public class ScrollView : FrameLayout
	{
		float _lastY;
		bool _isBeingDragged;

		public ScrollView (Context context) : base (context)
		{
			Focusable = true;
		}

		protected override LayoutParams GenerateDefaultLayoutParams ()
		{
			return new LayoutParams (LayoutParams.MatchParent, LayoutParams.WrapContent);
		}

		public bool FillViewport { get; set; }

		/// <summary>The child is measured with no limit on its height.</summary>
		protected override void MeasureChild (View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec)
		{
			var lp = child.LayoutParameters ?? GenerateDefaultLayoutParams ();
			child.Measure (GetChildMeasureSpec (parentWidthMeasureSpec, PaddingLeft + PaddingRight, lp.Width),
				ChildHeightSpec (parentHeightMeasureSpec, lp.Height));
		}

		internal override int ChildHeightSpec (int heightMeasureSpec, int childHeight)
		{
			return MeasureSpec.MakeMeasureSpec (Math.Max (0, MeasureSpec.GetSize (heightMeasureSpec) - PaddingTop - PaddingBottom), MeasureSpecMode.Unspecified);
		}

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure (widthMeasureSpec, heightMeasureSpec);
			if (!FillViewport || MeasureSpec.GetMode (heightMeasureSpec) == MeasureSpecMode.Unspecified || ChildCount == 0)
				return;
			var child = GetChildAt (0);
			int height = MeasuredHeight - PaddingTop - PaddingBottom;
			if (child.MeasuredHeight < height)
				child.Measure (MeasureSpec.MakeMeasureSpec (child.MeasuredWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec (height, MeasureSpecMode.Exactly));
		}

		protected override void OnLayout (bool changed, int left, int top, int right, int bottom)
		{
			base.OnLayout (changed, left, top, right, bottom);
			ScrollTo (ScrollX, ScrollY);
		}

		static int Clamp (int n, int my, int child)
		{
			if (my >= child || n < 0)
				return 0;
			if (my + n > child)
				return child - my;
			return n;
		}

		/// <summary>Clamped so that the child's far edge never passes this view's.</summary>
		public override void ScrollTo (int x, int y)
		{
			if (ChildCount > 0) {
				var child = GetChildAt (0);
				x = Clamp (x, Width - PaddingLeft - PaddingRight, child.Width);
				y = Clamp (y, Height - PaddingTop - PaddingBottom, child.Height);
			}
			base.ScrollTo (x, y);
		}

		bool CanScroll {
			get { return ChildCount > 0 && GetChildAt (0).Height > Height - PaddingTop - PaddingBottom; }
		}

		int TouchSlop { get { return ViewConfiguration.Get (Context).ScaledTouchSlop; } }

		public override bool OnInterceptTouchEvent (MotionEvent ev)
		{
			switch (ev.ActionMasked) {
			case MotionEventActions.Down:
				_lastY = ev.GetY ();
				_isBeingDragged = false;
				break;
			case MotionEventActions.Move:
				if (!_isBeingDragged && CanScroll && Math.Abs (ev.GetY () - _lastY) > TouchSlop) {
					_isBeingDragged = true;
					_lastY = ev.GetY ();
					var parent = Parent as ViewGroup;
					if (parent != null)
						parent.RequestDisallowInterceptTouchEvent (true);
				}
				break;
			case MotionEventActions.Up:
			case MotionEventActions.Cancel:
				_isBeingDragged = false;
				break;
			}
			return _isBeingDragged;
		}

		public override bool OnTouchEvent (MotionEvent ev)
		{
			switch (ev.ActionMasked) {
			case MotionEventActions.Down:
				if (ChildCount == 0)
					return false;
				_lastY = ev.GetY ();
				break;
			case MotionEventActions.Move:
				float delta = _lastY - ev.GetY ();
				if (!_isBeingDragged && Math.Abs (delta) > TouchSlop) {
					_isBeingDragged = true;
					delta += delta > 0 ? -TouchSlop : TouchSlop;
				}
				if (_isBeingDragged) {
					_lastY = ev.GetY ();
					ScrollTo (ScrollX, ScrollY + (int)delta);
				}
				break;
			// Lifting the finger just ends the drag, with no fling, unlike Android's ScrollView,
			// which keeps scrolling with the release velocity.
			case MotionEventActions.Up:
			case MotionEventActions.Cancel:
				_isBeingDragged = false;
				break;
			}
			return true;
		}
	}
}

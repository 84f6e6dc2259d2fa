// Stand-in for the Android platform (Xamarin.Android API): ViewGroup, with children, Android's
// touch-target dispatch (deepest visible view under the point keeps the gesture) and drawing of
// each child translated to its place.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;

namespace Android.Views
{
	public abstract class ViewGroup : View, IViewParent
	{
		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams (int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }
			public int Height { get; set; }
		}

		readonly List<View> _children = new List<View> ();
		View _touchTarget;
		bool _disallowIntercept;

		protected ViewGroup (Context context) : base (context)
		{
			SetWillNotDraw (true);
		}

		public int ChildCount { get { return _children.Count; } }

		public View GetChildAt (int index)
		{
			return index >= 0 && index < _children.Count ? _children [index] : null;
		}

		public int IndexOfChild (View child)
		{
			return _children.IndexOf (child);
		}

		protected virtual LayoutParams GenerateDefaultLayoutParams ()
		{
			return new LayoutParams (LayoutParams.WrapContent, LayoutParams.WrapContent);
		}

		public void AddView (View child) { AddView (child, -1); }
		public void AddView (View child, int index) { AddView (child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams ()); }
		public void AddView (View child, LayoutParams @params) { AddView (child, -1, @params); }

		public virtual void AddView (View child, int index, LayoutParams @params)
		{
			if (child == null)
				throw new Java.Lang.IllegalArgumentException ("Cannot add a null child view to a ViewGroup");
			if (child.Parent != null)
				throw new Java.Lang.IllegalStateException ("The specified child already has a parent. You must call removeView() on the child's parent first.");
			if (index > _children.Count)
				throw new Java.Lang.IndexOutOfBoundsException ("index=" + index + " count=" + _children.Count);
			child.LayoutParameters = @params;
			if (index < 0)
				_children.Add (child);
			else
				_children.Insert (index, child);
			child.Parent = this;
			RequestLayout ();
			Invalidate ();
			OnViewAdded (child);
		}

		public virtual void RemoveView (View view)
		{
			int index = _children.IndexOf (view);
			if (index >= 0)
				RemoveViewAt (index);
		}

		public virtual void RemoveViewAt (int index)
		{
			var child = _children [index];
			var focused = child.FindFocus ();
			if (focused != null)
				focused.SetFocused (false);
			if (_touchTarget == child)
				_touchTarget = null;
			_children.RemoveAt (index);
			child.Parent = null;
			RequestLayout ();
			Invalidate ();
			OnViewRemoved (child);
		}

		public virtual void RemoveAllViews ()
		{
			while (_children.Count > 0)
				RemoveViewAt (_children.Count - 1);
		}

		public virtual void OnViewAdded (View child)
		{
		}

		public virtual void OnViewRemoved (View child)
		{
		}

		// Measure and layout

		protected abstract override void OnLayout (bool changed, int l, int t, int r, int b);

		/// <summary>Android's rule for a child's spec from the parent's spec, the padding and the child's layout size.</summary>
		public static int GetChildMeasureSpec (int spec, int padding, int childDimension)
		{
			var specMode = MeasureSpec.GetMode (spec);
			int size = Math.Max (0, MeasureSpec.GetSize (spec) - padding);
			if (childDimension >= 0)
				return MeasureSpec.MakeMeasureSpec (childDimension, MeasureSpecMode.Exactly);
			if (childDimension == LayoutParams.MatchParent) {
				return specMode == MeasureSpecMode.Unspecified
					? MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified)
					: MeasureSpec.MakeMeasureSpec (size, specMode);
			}
			// WrapContent
			return specMode == MeasureSpecMode.Unspecified
				? MeasureSpec.MakeMeasureSpec (0, MeasureSpecMode.Unspecified)
				: MeasureSpec.MakeMeasureSpec (size, MeasureSpecMode.AtMost);
		}

		protected virtual void MeasureChild (View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec)
		{
			var lp = child.LayoutParameters ?? GenerateDefaultLayoutParams ();
			child.Measure (GetChildMeasureSpec (parentWidthMeasureSpec, PaddingLeft + PaddingRight, lp.Width),
				GetChildMeasureSpec (parentHeightMeasureSpec, PaddingTop + PaddingBottom, lp.Height));
		}

		// Drawing

		protected override void DispatchDraw (Canvas canvas)
		{
			foreach (var child in _children.ToArray ())
				if (child.Visibility == ViewStates.Visible)
					DrawChild (canvas, child, 0);
		}

		/// <summary>Draws the child translated to its place (less its scroll) and clipped to its bounds.</summary>
		protected virtual bool DrawChild (Canvas canvas, View child, long drawingTime)
		{
			int save = canvas.Save ();
			canvas.Translate (child.Left - child.ScrollX, child.Top - child.ScrollY);
			// The child is always clipped to its bounds. Android clips only while the group's
			// clip-children setting is on, which is its default, and this stub has no way to turn
			// clipping off.
			canvas.ClipRect (child.ScrollX, child.ScrollY, child.ScrollX + child.Width, child.ScrollY + child.Height);
			child.Draw (canvas);
			canvas.RestoreToCount (save);
			return false;
		}

		// Touch

		public virtual bool OnInterceptTouchEvent (MotionEvent ev)
		{
			return false;
		}

		public virtual void RequestDisallowInterceptTouchEvent (bool disallowIntercept)
		{
			_disallowIntercept = disallowIntercept;
			var parent = Parent as ViewGroup;
			if (parent != null)
				parent.RequestDisallowInterceptTouchEvent (disallowIntercept);
		}

		bool DispatchToChild (View child, MotionEvent ev, MotionEventActions? action = null)
		{
			var e = MotionEvent.Obtain (ev);
			if (action.HasValue)
				e.Action = action.Value;
			// Android also applies the child's transformation matrix (translation, scale,
			// rotation) when mapping the point. Here only the child's left and top and this
			// group's scroll are offset.
			e.OffsetLocation (ScrollX - child.Left, ScrollY - child.Top);
			return child.DispatchTouchEvent (e);
		}

		/// <summary>
		/// Down goes to the topmost visible child under the point that takes it (deepest first),
		/// else to this group; the taker keeps the gesture until Up or Cancel. OnInterceptTouchEvent
		/// can take the gesture over, sending the child a Cancel.
		/// </summary>
		public override bool DispatchTouchEvent (MotionEvent ev)
		{
			var action = ev.ActionMasked;
			if (action == MotionEventActions.Down) {
				// Android keeps a separate touch target for each pointer in multi-touch. This
				// group keeps only one target for the whole gesture, chosen on Down.
				_touchTarget = null;
				_disallowIntercept = false;
			}
			bool intercepted;
			if (action == MotionEventActions.Down || _touchTarget != null)
				intercepted = !_disallowIntercept && OnInterceptTouchEvent (ev);
			else
				intercepted = true;

			if (action == MotionEventActions.Down && !intercepted) {
				float x = ev.GetX () + ScrollX, y = ev.GetY () + ScrollY;
				for (int i = _children.Count - 1; i >= 0; i--) {
					var child = _children [i];
					if (child.Visibility != ViewStates.Visible)
						continue;
					if (x < child.Left || x >= child.Right || y < child.Top || y >= child.Bottom)
						continue;
					if (DispatchToChild (child, ev)) {
						_touchTarget = child;
						return true;
					}
				}
				return base.DispatchTouchEvent (ev);
			}

			if (_touchTarget != null) {
				var target = _touchTarget;
				if (intercepted) {
					_touchTarget = null;
					DispatchToChild (target, ev, MotionEventActions.Cancel);
					return true;
				}
				if (action == MotionEventActions.Up || action == MotionEventActions.Cancel)
					_touchTarget = null;
				return DispatchToChild (target, ev);
			}
			return base.DispatchTouchEvent (ev);
		}

		// Focus and keys

		public override View FindFocus ()
		{
			if (IsFocused)
				return this;
			foreach (var child in _children) {
				var focused = child.FindFocus ();
				if (focused != null)
					return focused;
			}
			return null;
		}

		/// <summary>The group itself first, then its children in order.</summary>
		public override bool RequestFocus (FocusSearchDirection direction)
		{
			if (RequestFocusSelf (direction))
				return true;
			if (Visibility != ViewStates.Visible)
				return false;
			foreach (var child in _children.ToArray ())
				if (child.Visibility == ViewStates.Visible && child.RequestFocus (direction))
					return true;
			return false;
		}

		public override bool DispatchKeyEvent (KeyEvent e)
		{
			if (IsFocused)
				return base.DispatchKeyEvent (e);
			foreach (var child in _children.ToArray ())
				if (child.HasFocus)
					return child.DispatchKeyEvent (e);
			return false;
		}

		internal override View FindViewTraversal (int id)
		{
			if (Id == id)
				return this;
			foreach (var child in _children) {
				var found = child.FindViewTraversal (id);
				if (found != null)
					return found;
			}
			return null;
		}
	}
}

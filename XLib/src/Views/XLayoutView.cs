using System;
using System.Drawing;
using XLib.Native.Views;


namespace XLib.Views
{
    /// <summary>
    /// Provides a base implementation for XViews that have child views. 
    /// </summary>
    public abstract class XLayoutView : XView
    {
        public XLayoutView() { }
        public XLayoutView(string name) : base(name) { }

        protected override void OnUIEvent(XViewUIEventArgs e)
        {
            base.OnUIEvent(e);

            // Drags are only turned into scrolling when custom touch scrolling is on and no
            // handler in the base chain has already consumed the event.
            if (!e.Handled && _customTouchScrollingEnabled && e.IsDragEvent)
            {
                if (e.EventType == XViewUIEventType.DragStart)
                {
                    // The scroll position at drag start is the anchor; every later move is
                    // measured from it rather than from the previous move.
                    _dragStartScrollPos = this.VerticalScrollPosition;

                }
                else if (e.EventType == XViewUIEventType.DragMove)
                {
                    // startOffset is how far the position has moved since the drag began, so
                    // adding it back makes the result depend only on the total drag offset.
                    int startOffset = _dragStartScrollPos - this.VerticalScrollPosition;
                    // The drag offset is negated so dragging down scrolls up. For example, with an
                    // anchor of 100, a current position of 90 and a drag offset of 30, startOffset
                    // is 10, offset is -20, and the new position is 70.
                    int offset = -e.DragOffsetY + startOffset;
                    this.VerticalScrollPosition = this.VerticalScrollPosition + offset;

                }

                // Every drag event that reaches this point is marked handled, including drag types
                // other than start and move, so no other handler scrolls as well.
                e.Handled = true;
            }
        }

        public override void Clear()
        {
            base.Clear();
            // Content is gone after the clear, so the scroll position is reset rather than left
            // past the new maximum.
            if (VerticalScrolling)
                VerticalScrollPosition = 0;
        }


        private INativeLayoutView _nativeLayoutView;

        public override INativeView NativeView
        {
            get
            {
                // The native view is created lazily, on first use, and is reused afterwards.
                if (_nativeLayoutView == null)
                    _nativeLayoutView = XPlatform.NativeViews.CreateLayoutView(this);
                return _nativeLayoutView;
            }
        }

        // same thing, just a tidy cast
        public INativeLayoutView NativeLayoutView => (INativeLayoutView)this.NativeView;


        protected override Size LayoutContent(Rectangle layoutRect, bool measureOnly)
        {
            // OnLayoutBegin and OnLayoutEnd are only called around a real layout; a measure-only
            // pass leaves the native view untouched.
            if (!measureOnly)
                this.NativeLayoutView.OnLayoutBegin();

            bool verticalScroll = this.VerticalScrolling;
            Rectangle childLayoutRect = layoutRect;
            // Child rectangles are relative to this view's content, not to the layout rectangle.
            childLayoutRect.X = 0;
            childLayoutRect.Y = 0;
            if (verticalScroll)
            {
                // Space for the scroll bar is reserved using the size found on the previous pass,
                // which is empty the first time.
                childLayoutRect.Width -= _scrollBarSizes.Width;
                // With vertical scrolling the height is unbounded, so children can grow past the
                // visible area.
                childLayoutRect.Height = UnconstrainedSize.Height;
            }

            // Layout requests raised while the children are placed are held back until
            // ResumeLayoutInternal, so they do not start a nested layout.
            SuspendLayoutInternal();

            Size sz = this.LayoutChildViews(childLayoutRect, measureOnly);
            // make sure we reach the minimum content width
            if (sz.Width < this.MinimumContentWidth)
                sz.Width = this.MinimumContentWidth;

            if (verticalScroll)
            {
                // get the real scroll bar size
                Size scrollSz = this.NativeLayoutView.GetScrollBarSizes(new Rectangle(0, 0, sz.Width, sz.Height));
                // if the scroll bar size changed, we need to recalc the preferred size
                if (scrollSz.Width != _scrollBarSizes.Width)
                {
                    // The scroll bar width is cached for later passes, so the second layout only
                    // happens when that width actually changes.
                    _scrollBarSizes = scrollSz;
                    childLayoutRect.Width = layoutRect.Width - _scrollBarSizes.Width;
                    sz = LayoutChildViews(childLayoutRect, measureOnly);

                }
                // When no scroll bar width is known yet, the width for a very large content area
                // is measured and added, so the returned size always leaves room for the bar.
                if (_scrollBarSizes.Width == 0)
                {
                    scrollSz = this.NativeLayoutView.GetScrollBarSizes(new Rectangle(0, 0, UnconstrainedSize.Width, UnconstrainedSize.Height));
                    sz.Width += scrollSz.Width;
                }
                else
                {
                    sz.Width += _scrollBarSizes.Width;
                }
            }

            // Resume must pair with the suspend above on every path through this method.
            ResumeLayoutInternal();

            if (!measureOnly)
            {
                this.NativeLayoutView.OnLayoutEnd();

                // make sure we are within our scrolling min/max
                if (this.VerticalScrolling)
                {
                    // The content may have shrunk, so the position is clamped after the native
                    // layout has ended and the new maximum is known.
                    if (this.VerticalScrollPosition > this.MaxVerticalScrollPosition)
                        this.VerticalScrollPosition = this.MaxVerticalScrollPosition;
                }
            }

            return sz;
        }



        public bool VerticalScrolling
        {
            get { return this.NativeLayoutView.VerticalScrolling; }
            set { this.NativeLayoutView.VerticalScrolling = value; }
        }

        public int VerticalScrollPosition
        {
            get
            {
                return this.NativeLayoutView.VerticalScrollPosition;
            }
            set
            {
                this.NativeLayoutView.VerticalScrollPosition = value;
            }
        }

        public int MaxVerticalScrollPosition
        {
            get
            {
                return this.NativeLayoutView.MaxVerticalScrollPosition;
            }
        }


        public void ScrollIntoViewVertical()
        {
            if (!VerticalScrolling)
                return;
            // The union starts from an empty rectangle at the origin, so the bounds always include
            // the point (0,0).
            Rectangle rect = new Rectangle();

            foreach (XView childView in this.ChildViews)
            {
                if (childView.NativeView != null)
                {
                    // Hidden children still count when they keep their space (GoneWhenNotVisible
                    // is false).
                    if (childView.Visible || !childView.GoneWhenNotVisible)
                        rect = Rectangle.Union(rect, childView.NativeView.ViewRect);
                }
            }

            // now scroll so it fits in our client view rect
            Rectangle contentRect = NativeView.ViewRect;
            // The position needed so the bottom of the content meets the bottom of the view. The
            // position is only ever lowered here, to remove empty space below the content, never
            // raised.
            int newScrollPos = Math.Max(0, rect.Bottom - contentRect.Bottom);
            if (this.VerticalScrollPosition > newScrollPos)
                this.VerticalScrollPosition = newScrollPos;
        }


        public void ScrollIntoViewVertical(XView childView)
        {
            if (!XLog.AssertArgumentNotNull(childView, "childView"))
                return;
            if (!XLog.AssertArgumentNotNull(childView.NativeView, "childView.NativeView"))
                return;

            if (!VerticalScrolling)
                return;

            // these rects are model relative
            Rectangle contentRect = NativeView.ViewRect;
            Rectangle rect = childView.NativeView.ViewRect;

            // just do min,max to work out the best adjustment.
            // remember that we're adjusting the scroll pos, but moving the bottom edge
            // of the screen..
            int newScrollPos = VerticalScrollPosition;
            // The lowest position at which the child's bottom edge is still visible. For example,
            // with a child bottom of 500 and a view height of 300, the position must be at least
            // 200.
            int minPos = (rect.Bottom - contentRect.Height);
            if (newScrollPos < minPos)
                newScrollPos = minPos;
            // The child's top is the highest position that keeps its top edge visible. It is
            // applied after minPos, so a child taller than the view is shown from its top.
            int maxPos = rect.Top;
            if (newScrollPos > maxPos)
                newScrollPos = maxPos;
            if (newScrollPos < 0)
                newScrollPos = 0;

            VerticalScrollPosition = newScrollPos;
        }


        public void ScrollToMiddleVertical(XView childView)
        {
            if (!XLog.AssertArgumentNotNull(childView, "childView"))
                return;
            if (!XLog.AssertArgumentNotNull(childView.NativeView, "childView.NativeView"))
                return;

            if (!VerticalScrolling)
                return;

            // we need to post this to the UI thread, because it's possible the view we're scrolling
            // to has not even been rendered after any changes to the view.
            // note: Android requires this, as by the time we call ScrollIntoViewVertical the
            // native views don't exist, and therefore don't know they exist yet or where they are
            PostToUIThread(() =>
            {
                // these rects are model relative
                Rectangle contentRect = NativeView.ViewRect;
                Rectangle rect = childView.NativeView.ViewRect;

                // The gap above the child when it is centred. For example, with a view height of
                // 400 and a child height of 100, the gap is 150, so a child with its top at 600
                // gives a position of 450.
                int pos = (contentRect.Height / 2) - (rect.Height / 2);
                int newScrollPos = rect.Top - pos;
                if (newScrollPos < 0)
                    newScrollPos = 0;

                VerticalScrollPosition = newScrollPos;
            });
        }



        private bool _customTouchScrollingEnabled;
        private int _dragStartScrollPos;


        public override void SaveInstanceState(ISettings state, string objectPath)
        {
            base.SaveInstanceState(state, objectPath);

            // This view's own native state is saved after the base state but before the children's
            // state, in the reverse of the order used by restore.
            if (NativeView != null)
                NativeView.SaveInstanceState(state, objectPath);

            if (SaveChildViewsInstanceState && this.HasChildViews)
            {
                // A copy is iterated so that saving cannot fail if the child list changes during
                // the loop.
                var childViews = this.ChildViews.SafeCopy();
                if (childViews.Count > 0)
                {
                    foreach (var childView in childViews)
                    {
                        // only save the state if the childview has a name, otherwise we can't check it's position, etc
                        if ((!String.IsNullOrEmpty(childView.Name)) && (!childView.Name.StartsWith("#")))
                            childView.SaveInstanceState(state, KeyPath(objectPath, childView.Name));
                    }
                }
            }
        }


        public override void RestoreInstanceState(ISettings state, string objectPath)
        {
            // Children are restored before this view's native and base state, which is the reverse
            // of the save order. Restore does not check SaveChildViewsInstanceState.
            if (this.HasChildViews)
            {
                var childViews = this.ChildViews.SafeCopy();
                if (childViews.Count > 0)
                {
                    foreach (var childView in childViews)
                    {
                        // only restore the state if the childview has a name, otherwise we can't check it's position, etc
                        if ((!String.IsNullOrEmpty(childView.Name)) && (!childView.Name.StartsWith("#")))
                            childView.RestoreInstanceState(state, KeyPath(objectPath, childView.Name));
                    }
                }
            }

            if (NativeView != null)
                NativeView.RestoreInstanceState(state, objectPath);

            base.RestoreInstanceState(state, objectPath);
        }


		protected abstract Size LayoutChildViews(Rectangle contentRect, bool measureOnly);

        private Size _scrollBarSizes = Size.Empty;



        protected bool SaveChildViewsInstanceState = true;
    }
}

using System;
using System.Drawing;
using XLib.Drawing;


namespace XLib.Views
{
    /// <summary>
    /// Layout view where children are stacked horizontally or vertically and can only fill their
    /// primary axis.
    /// </summary>
    public class XLinearLayoutView : XLayoutView
    {
        public XLinearLayoutView() { }
        public XLinearLayoutView(string name) : base(name) { }


		public XOrientation Orientation
		{
			get { return _orientation; }
			set 
			{
				if (_orientation != value)
				{
					_orientation = value;
					RequiresLayout();
				}
			}
		}

        public bool WrapContents
        {
            get { return _wrapContents; }
            set 
            { 
                if (_wrapContents != value)
                {
                    _wrapContents = value;
                    RequiresLayout();
                }
            }
        }

        public XContentAlignment ContentAlignment
        {
            get { return _contentAlignment; }
            set 
            {
                if (_contentAlignment != value)
                {
                    _contentAlignment = value;
                    RequiresLayout();
                }
            }
        }

        protected override Size LayoutChildViews(Rectangle availableContentRect, bool measureOnly)
        {
            int width = availableContentRect.Width;
            int height = availableContentRect.Height;
            bool vertical = this.Orientation == XOrientation.Vertical;

            // A scrolling list has no height limit, so the height used for children is treated as
            // unbounded.
            if (VerticalScrolling)
                height = UnconstrainedSize.Height;

            int childX = availableContentRect.X;
            int childY = availableContentRect.Y;
            // Right and bottom limits are absolute; every child size is clipped against them
            // below.
            int availableContentRight = childX + availableContentRect.Width;
            int availableContentBottom = childY + height;

            // these are child-relative coords
            Rectangle childRect = new Rectangle(childX, childY, 0, 0);

            int maxWidth = 0;
            int maxHeight = 0;
            // maxChildWidth tracks the widest clipped preferred width, taken before any
            // fill-parent widening, and is used at the end to narrow the reported width.
            int maxChildWidth = 0;

            foreach (XView childView in this.ChildViews)
            {
                if (childView.NativeView != null)
                {
                    if (childView.Visible || !childView.GoneWhenNotVisible)
                    {
                        Size childViewMaxSize;

                        if (vertical)
                        {
                            // use all the width we can, so special children, such as tables, 
                            // can decide how their children fit.
                            int vertSize = UnconstrainedSize.Height;
                            // only constrain the height when the child wants to fill it
                            if ((IsUnconstrained(height) == false) && (childView.HeightFillParent))
                                vertSize = Math.Max(0, availableContentBottom - childRect.Bottom);   // how much space left?

                            childViewMaxSize = new Size(width, vertSize);
                        }
                        else
                        {
                            // Without wrapping, a child in a row is limited to the width left
                            // after the previous children. With wrapping it is measured against
                            // the full width and then moved to a new line if needed.
                            int horzSize = IsUnconstrained(width) ? UnconstrainedSize.Width : Math.Max(0, availableContentRight - childRect.Right);  // how much space left?
                            childViewMaxSize = new Size(this.WrapContents ? width : horzSize, height);
                        }


                        Size preferredSize = childView.GetPreferredSize(childViewMaxSize);
                        int childW = preferredSize.Width;
                        int childH = preferredSize.Height;

                        // unfilled attribute or just an empty view?
                        if ((!vertical) && (this.WrapContents == false))
                        {
                            // In a non-wrapping row with no space left, the child gets a zero size
                            // instead of its preferred size.
                            if ((childViewMaxSize.Width == 0) || (childViewMaxSize.Height == 0))
                            {
                                childW = 0;
                                childH = 0;
                            }
                        }

                        // The preferred size is clipped so it never extends past the available
                        // area. This can go negative when childRect already lies beyond it.
                        if (childRect.X + childW > availableContentRight)
                            childW = availableContentRight - childRect.X;
                        if (childRect.Y + childH > availableContentBottom)
                            childH = availableContentBottom - childRect.Y;
                        maxChildWidth = Math.Max(maxChildWidth, childW);


                        // does this child fill its primary axis?   If so, we need to make it at least fill the entire
                        // width - this causes a squeeze where other children.
                        if (vertical)
                        {
                            if (childView.WidthFillParent)
                            {
                                // A fill-width child in a column always gets the whole width, even
                                // when it prefers less.
                                childW = width;
                            }
                            else
                            {
                                // make sure it's not so wide it exceeds the top level parent's content rect.
                                // this is possible in scrolling cases
                                childW = Math.Min(childW, width);
                            }

                            // do not allow a height to exceed the contents.
                            // therefore, a view that fills the width ends up with a height that matches its contents
                            // but if the controlling view fills the height, the child can fill the height
                            if ((childView.HeightFillParent) && (IsUnconstrained(height) == false))
                            {
                                // this cannot be constrained by layout, as it is not actually laid out
                                // as a child
                                childH = childViewMaxSize.Height;
                            }
                        }
                        else
                        {
                            // make sure it's not so wide it exceeds the top level parent's content rect.
                            // this is possible in scrolling cases
                            if ((childView.WidthFillParent) && (IsUnconstrained(width) == false))
                            {
                                // In a row, a fill-width child takes only the remaining width that
                                // was offered, not the whole width, so it shares the line with
                                // earlier children.
                                childW = childViewMaxSize.Width;
                            }

                            if ((childView.HeightFillParent) && (IsUnconstrained(height) == false))
                            {
                                childH = height;
                            }
                        }

                        // wrap into next 'line'?
                        if ((vertical == false) && (this.WrapContents) && ((childX + childW) > availableContentRect.Right))
                        {
                            childX = availableContentRect.X;
                            // The new line starts below the tallest child laid out so far, not
                            // below the current line only.
                            childY = maxHeight;

                            // the ChildW has already been set to the max width of this view, so get
                            // the size again with an unconstrained height
                            childViewMaxSize = new Size(width, UnconstrainedSize.Height);
                            preferredSize = childView.GetPreferredSize(childViewMaxSize);

                            if ((childView.WidthFillParent) && (IsUnconstrained(width) == false))
                            {
                                childW = width;
                            }
                            else
                            {
                                childW = preferredSize.Width;
                            }

                            childH = preferredSize.Height;

                            if (childY + childH > availableContentBottom)
                                childH = availableContentBottom - childY;
                        }

                        // update rect and do layout
                        childRect = new Rectangle(childX, childY, childW, childH);
                        if (vertical)
                        {
                            // vertical columns can lay out their children using their native alighments/gravities to do something
                            // meaningful with their children.  but we do not want the view itself going beyond its content
                            // height - this is only valid if the parent's width is defined - unconstrained, we don't set anything
                            if (IsUnconstrained(width) == false)
                            {
                                // Centre and right alignments move the child inside a
                                // full-width slot; left alignments keep it at the left.
                                if (!XUtils.IsLeft(ContentAlignment))
                                    childRect = XUtils.AlignContent(new Rectangle(childX, childY, width, childH), childRect, ContentAlignment);
                            }
                        }

                        // A measure-only pass computes sizes but never moves children.
                        if (measureOnly == false)
                            childView.ViewRect = childRect;

                        if (vertical)
                            childY += childH;
                        else
                            childX += childW;

                        maxWidth = Math.Max(maxWidth, childRect.Right);
                        maxHeight = Math.Max(maxHeight, childRect.Bottom);
                    }
                }
            }

			// A nested column reports its widest child instead of the furthest right edge when
			// that is narrower, for example when fill-width children were stretched to the full
			// width. The top-level view keeps the full width.
			if ((vertical) && (maxChildWidth > 0) && (maxChildWidth < maxWidth) && (Parent != null))
                maxWidth = maxChildWidth;

            return new Size(maxWidth, maxHeight);
        }

        /// <summary>
        /// The defaults are a vertical stack with wrapping on; wrapping only matters for horizontal
        /// rows.
        /// </summary>
        private XOrientation _orientation = XOrientation.Vertical;
        private bool _wrapContents = true;
        private XContentAlignment _contentAlignment = XContentAlignment.TopLeft;
    }
}

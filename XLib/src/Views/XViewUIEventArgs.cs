/*
 * Carries one UI event from a view: its type, the view handling it and the view it began on, plus
 * a pointer location, a drag start point or a key depending on the constructor used. Each
 * constructor sets View and OriginatingView to the same view. The drag helpers derive offset and
 * direction from Location minus DragStartLocation and assert that the event is a drag. Handled
 * records whether the event was consumed, and HandledChanged notes that it was ever assigned.
 */
namespace XLib.Views
{
    using System;
    using System.Drawing;

    public class XViewUIEventArgs : EventArgs
    {
        public bool Handled
        {
            get
            {
                return this._handled;
            }
            // Any assignment, even of the current value, sets HandledChanged. So it tells whether
            // some handler touched the flag at all, not whether the value changed.
            set
            {
                this._handled = value;
                this.HandledChanged = true;
            }
        }

        public bool IsDragEvent
        {
            get
            {
                return this.EventType == XViewUIEventType.DragStart || this.EventType == XViewUIEventType.DragMove || this.EventType == XViewUIEventType.DragEnd;
            }
        }

        public int DragOffsetY
        {
            get
            {
                // When the assertion fails this yields 0. Otherwise a negative offset matches the
                // Top direction below.
                if (!XLog.Assert(this.IsDragEvent, "IsDragEvent"))
                {
                    return 0;
                }
                return this.Location.Y - this.DragStartLocation.Y;
            }
        }

        public XLib.Drawing.XDirection4Way DragDirection4Way
        {
            get
            {
                if (!XLog.Assert(this.IsDragEvent, "IsDragEvent"))
                {
                    return XLib.Drawing.XDirection4Way.None;
                }
                int dx = this.Location.X - this.DragStartLocation.X;
                int dy = this.Location.Y - this.DragStartLocation.Y;
                // With no movement yet, this returns None rather than an arbitrary direction.
                if (dx == 0 && dy == 0)
                {
                    return XLib.Drawing.XDirection4Way.None;
                }
                // The larger axis wins, and ties go to the horizontal branch. Example: start
                // (10,10) and now (13,6) gives dx 3 and dy -4, so the result is Top. Start (0,0)
                // and now (5,-5) gives Right.
                if (Math.Abs(dy) > Math.Abs(dx))
                {
                    if (dy < 0)
                    {
                        return XLib.Drawing.XDirection4Way.Top;
                    }
                    return XLib.Drawing.XDirection4Way.Bottom;
                }
                else
                {
                    if (dx < 0)
                    {
                        return XLib.Drawing.XDirection4Way.Left;
                    }
                    return XLib.Drawing.XDirection4Way.Right;
                }
            }
        }
        public XViewUIEventArgs(XView xView, XViewUIEventType eventType)
        {
            this.View = xView;
            this.EventType = eventType;
            this.OriginatingView = xView;
        }

        public XViewUIEventArgs(XView xView, XViewUIEventType eventType, Point location)
        {
            this.View = xView;
            this.EventType = eventType;
            this.OriginatingView = xView;
            this.Location = location;
        }

        public XViewUIEventArgs(XView xView, XViewUIEventType eventType, Point location, Point dragStartLocation)
        {
            this.View = xView;
            this.EventType = eventType;
            this.OriginatingView = xView;
            this.Location = location;
            this.DragStartLocation = dragStartLocation;
        }

        public XViewUIEventArgs(XView xView, XViewUIEventType eventType, XKeys key)
        {
            this.View = xView;
            this.EventType = eventType;
            this.OriginatingView = xView;
            this.Key = key;
        }

        /// <summary>
        /// Key and DragStartLocation are not included in this text.
        /// </summary>
        public override string ToString()
        {
            return string.Concat(new string[]
            {
                "[",
                string.Format("{0}, View:{1}, OrigView:{2}", this.EventType, this.DebugViewName(this.View), this.DebugViewName(this.OriginatingView)),
                ", Location:",
                this.Location.ToString(),
                "]"
            });
        }

        private string DebugViewName(XView view)
        {
            if (view == null)
            {
                return "(no view)";
            }
            if (!string.IsNullOrEmpty(view.Name))
            {
                return view.Name;
            }
            // Used when Name is null or empty. Text is returned as it is.
            return view.Text;
        }

        public XView View;

        public XView OriginatingView;

        public XViewUIEventType EventType;

        private bool _handled;

        public bool HandledChanged;

        /// <summary>
        /// Stays (0,0) for events built without a location, such as key events.
        /// </summary>
        public Point Location = Point.Empty;

        public Point DragStartLocation = Point.Empty;

        public XKeys Key = XKeys.None;
    }
}

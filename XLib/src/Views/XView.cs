/*
 * Defines the abstract base view: it holds a view's visual properties, its parent and child tree,
 * layout state, drawing and pointer input, and passes each one on to a platform INativeView.
 * Property changes go through OnPropertyChanged, which calls RequiresLayout or Invalidate.
 * RequiresLayout clears the measure caches, marks ancestors and then runs PerformLayout unless
 * layout is suspended. Parents size children through GetPreferredSize, which measures with
 * LayoutContent(measureOnly: true), and place them by setting ViewRect, which runs LayoutContent
 * for real. UI events bubble from a view to its ancestors. Drag detection and the static velocity
 * history build on the mouse events.
 */
using System;
using System.Drawing;
using System.Collections.Specialized;
using System.ComponentModel;
using XLib.Drawing;
using XLib.Native.Views;
using System.Collections.Generic;

namespace XLib.Views
{
    public abstract class XView : XObject
    {
        public abstract INativeView NativeView { get; }

        public static XThickness XViewDefaultMargins { get; set; }
        public static XThickness XViewDefaultBorders { get; set; }
        public static XThickness XViewDefaultPadding { get; set; }
        /// <summary>
        /// Puts the shared defaults in place before any instance constructor reads them through
        /// DefaultMargins, DefaultBorders and DefaultPadding.
        /// </summary>
        static XView()
        {
            _lastMouseMoveLocation = Point.Empty;
            _lastMouseMoveTime = 0L;
            ResetXViewDefaults();
        }
        /// <summary>
        /// Restores the zero defaults. Views built later read the new values. Existing views keep
        /// the thicknesses their constructor read.
        /// </summary>
        public static void ResetXViewDefaults()
        {
            XViewDefaultMargins = new XThickness(0);
            XViewDefaultBorders = new XThickness(0);
            XViewDefaultPadding = new XThickness(0);
        }

        private XView _parent;
        /// <summary>
        /// Created lazily by the ChildViews getter, so views that never get children have no
        /// collection and no CollectionChanged subscription.
        /// </summary>
        private XCollection<XView> _childViews;
        private EventHandler<XViewUIEventArgs> UIEvent;
        public event EventHandler<XViewUIEventArgs> Click;

        private XBrush _backgroundBrush;
        private Color _borderColor = Color.Black;

        private XBitmap _backgroundImage;
        private XThickness _margins;
        /// <summary>
        /// Each device field is its logical thickness scaled by DevicePixelScaling. Every setter
        /// that changes a logical thickness also recomputes the matching device field. Layout and
        /// drawing use only the device values.
        /// </summary>
        private XThickness _deviceMargins;
        private XThickness _borders;
        private XThickness _deviceBorders;
        private int _borderCornerRadius;
        private XThickness _padding;
        private XThickness _devicePadding;

        // Layout State
        private EventHandler<NotifyCollectionChangedEventArgs> ChildViewsChanged;
        private bool _widthFillParent;
        private bool _heightFillParent;
        /// <summary>
        /// Set by RequiresLayout and cleared after a measure in GetPreferredSize. While it is
        /// false, the cached sizes below may be returned without measuring again.
        /// </summary>
        protected bool _needMeasure = true;
        /// <summary>
        /// Set by RequiresLayout and OnSizeChanged. Cleared when a layout pass through ViewRect or
        /// PerformLayout completes. Children check their parent's flag to decide whether to
        /// propagate upward or defer to the parent.
        /// </summary>
        protected bool _needLayout = true;
        /// <summary>
        /// Re-entrancy guard: PerformLayout returns at once while this view is already laying out
        /// its content.
        /// </summary>
        private bool _inLayout;
        protected Rectangle _viewRect;
        private Size _lastAvailableSize;
        private Size _lastPreferredSize;
        private Size _lastPreferredUnconstrainedSize;
        /// <summary>
        /// Width key for the height-unconstrained cache. -1 never matches, because GetPreferredSize
        /// returns Size.Empty before caching for any width of zero or less.
        /// </summary>
        private int _lastAvailableWidthWithUnconstrainedHeight = -1;
        private Size _lastPreferredSizeUnconstrainedHeight;
        private Rectangle? _contentRect;
        /// <summary>
        /// Keeps repeated RequiresLayout calls from walking up the parent chain again until a
        /// layout pass resets it.
        /// </summary>
        private bool _requiresLayoutCalled = false;

        /// <summary>
        /// Nesting counter for SuspendLayout and ResumeLayout. Layout is deferred while it or any
        /// ancestor's counter is above zero.
        /// </summary>
        private int _suspendLayout = 0;

        public bool IsTopTopLevelView;

        /// <summary>
        /// Cached border outline. It is set to null by the Borders and BorderCornerRadius setters,
        /// and OnDraw rebuilds it when the margin-deflated rectangle differs from _borderPathRect.
        /// </summary>
        private XGraphicsPath _borderPath;
        private Rectangle _borderPathRect = Rectangle.Empty;

        /// <summary>
        /// Virtual so subclasses can supply their own starting thicknesses. The constructor reads
        /// these before any subclass constructor body runs.
        /// </summary>
        public virtual XThickness DefaultMargins => XViewDefaultMargins;
        public virtual XThickness DefaultBorders => XViewDefaultBorders;
        public virtual XThickness DefaultPadding => XViewDefaultPadding;

        public XView() : this(null) { }
        /// <summary>
        /// Reads the defaults, scales them to device pixels, and sets Name only for a non-empty
        /// name. Assigning FontSize first reads Font, which creates and subscribes the default
        /// XFont.
        /// </summary>
        public XView(string name)
        {
            _margins = DefaultMargins;
            _borders = DefaultBorders;
            _padding = DefaultPadding;
            _deviceMargins = _margins.Scaled(XPlatform.NativeViews.DevicePixelScaling);
            _deviceBorders = _borders.Scaled(XPlatform.NativeViews.DevicePixelScaling);
            _devicePadding = _padding.Scaled(XPlatform.NativeViews.DevicePixelScaling);
            if (!string.IsNullOrEmpty(name)) {
                Name = name;
            }
            FontSize = XPlatform.NativeViews.DefaultFontSize;
            ForeColor = XPlatform.NativeViews.DefaultTextColor;
        }

        public virtual string Text
        {
            get { return StringProperty("Text", ""); }
            // A null text is stored as an empty string, so the getter never returns null.
            set { SetProperty("Text", value ?? ""); }
        }
        public XFont Font
        {
            get {
                // The font is created on first read and stored with SetPropertyNoNotify, so
                // reading Font does not raise a "Font" change or start a layout.
                XFont f = GetProperty<XFont>("Font", null);
                if (f == null) {
                    f = new XFont();
                    f.PropertyChanged += _font_PropertyChanged;
                    SetPropertyNoNotify("Font", f);
                }
                return f;
            }
            set {
                // A null font is rejected through the assertion, and the current font stays in
                // place.
                if (!XLog.AssertNotNull(value, "Font")) return;
                XFont oldFont = GetProperty<XFont>("Font", null);
                // The change handler moves from the old font to the new one, so edits to the new
                // font's own properties (for example Size) are re-raised as "Font" and the old
                // font no longer affects this view.
                if (oldFont != value) {
                    if (oldFont != null) {
                        oldFont.PropertyChanged -= _font_PropertyChanged;
                    }
                    oldFont = value;
                    if (oldFont != null) {
                        oldFont.PropertyChanged += _font_PropertyChanged;
                    }
                    SetProperty("Font", oldFont);
                }
            }
        }
        private void _font_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("Font");
        }
        /// <summary>
        /// Stored on the Font object, not in the view's property store. Changing it raises a "Font"
        /// change through _font_PropertyChanged, which leads to RequiresLayout.
        /// </summary>
        public virtual float FontSize
        {
            get { return Font.Size; }
            set { Font.Size = value; }
        }
        public int FontSizePixels => Font.Height;
        public float DefaultFontSize => XPlatform.DefaultFontSize;

        public bool Enabled
        {
            get { return BoolProperty("Enabled", true); }
            set { SetProperty("Enabled", value); }
        }
        public bool Visible
        {
            get { return BoolProperty("Visible", true); }
            set { SetProperty("Visible", value); }
        }

        /// <summary>
        /// Defaults to true. In that case hiding the view asks its parent for a new layout, as
        /// OnVisibleChanged shows.
        /// </summary>
        public bool GoneWhenNotVisible
        {
            get { return BoolProperty("GoneWhenNotVisible", true); }
            set { SetProperty("GoneWhenNotVisible", value); }
        }
        public virtual void Focus()
        {
            NativeView.Focus();
        }
        public bool Focused
        {
            get { return GetProperty<bool>("Focused", false); }
            set { SetProperty("Focused", value); }
        }

        public Color BackColor
        {
            get { return GetProperty<Color>("BackColor", Color.Transparent); }
            set { SetProperty("BackColor", value); }
        }

        public Color ForeColor
        {
            get { return GetProperty<Color>("ForeColor", Color.Black); }
            set { SetProperty("ForeColor", value); }
        }

        public XBrush BackgroundBrush
        {
            get {
                return _backgroundBrush;
            }
            set {
                if (_backgroundBrush != value) {
                    _backgroundBrush = value;
                    OnPropertyChanged("BackgroundBrush");
                    Invalidate();
                }
            }
        }

        public XBitmap BackgroundImage => _backgroundImage;

        /// <summary>
        /// Routes change notifications by name. Text, font and sizing-related names cause a
        /// relayout. Enabled, focus and colour changes only repaint, through the virtual On…Changed
        /// hooks that subclasses can override.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            switch (propertyName) {
            case "Text":
                OnTextChanged();
                break;
            case "Font":
                OnFontChanged();
                break;
            case "Enabled":
                OnEnabledChanged();
                break;
            case "Focused":
                OnFocusedChanged();
                break;
            case "ForeColor":
                OnForeColorChanged();
                break;
            case "BackColor":
                OnBackColorChanged();
                break;
            case "Visible":
                OnVisibleChanged();
                break;
            case "GoneWhenNotVisible":
            case "NativeBorder":
            case "MinimumContentWidth":
            case "MaximumViewWidth":
                RequiresLayout();
                break;
            }
        }
        protected virtual void OnTextChanged()
        {
            RequiresLayout();
        }
        protected virtual void OnFontChanged()
        {
            RequiresLayout();
        }
        protected virtual void OnEnabledChanged()
        {
            Invalidate();
        }
        protected virtual void OnFocusedChanged()
        {
            Invalidate();
        }
        protected virtual void OnForeColorChanged()
        {
            Invalidate();
        }
        protected virtual void OnBackColorChanged()
        {
            Invalidate();
        }
        protected virtual void OnVisibleChanged()
        {
            // The parent is asked to lay out again only when the view should vanish while hidden.
            // Otherwise Visible changes have no layout effect here.
            if (GoneWhenNotVisible && _parent != null)
                _parent.RequiresLayout();
        }

        public XThickness Margins
        {
            set {
                // The setter does nothing for an equal value. Otherwise it rescales to device
                // pixels and rebuilds ContentRect before notifying, so handlers see the new
                // content area. It then asks for a relayout and a repaint.
                if (_margins != value) {
                    _margins = value;
                    _deviceMargins = _margins.Scaled(XPlatform.NativeViews.DevicePixelScaling);
                    RecalcContentRect();
                    OnPropertyChanged("Margins");
                    RequiresLayout();
                    Invalidate();
                }
            }
        }
        public int MarginsAll
        {
            set { Margins = new XThickness(value); }
        }
        public XThickness DeviceMargins => _deviceMargins;

        public XThickness Borders
        {
            get { return _borders; }
            set {
                if (_borders != value) {
                    _borders = value;
                    _deviceBorders = _borders.Scaled(XPlatform.NativeViews.DevicePixelScaling);
                    // Dropping the cached path makes OnDraw rebuild the outline with the new
                    // border width.
                    _borderPath = null;
                    RecalcContentRect();
                    OnPropertyChanged("Borders");
                    RequiresLayout();
                    Invalidate();
                }
            }
        }
        public int BordersAll
        {
            set { Borders = new XThickness(value); }
        }
        public XThickness DeviceBorders => _deviceBorders;

        public Color BorderColor
        {
            get { return _borderColor; }
            set {
                if (_borderColor != value) {
                    _borderColor = value;
                    OnPropertyChanged("BorderColor");
                    Invalidate();
                }
            }
        }

        public int BorderCornerRadius
        {
            get { return _borderCornerRadius; }
            set {
                if (_borderCornerRadius != value) {
                    _borderCornerRadius = value;
                    // The corner radius affects only the outline shape, so this setter repaints
                    // but does not request a layout.
                    _borderPath = null;
                    OnPropertyChanged("BorderCornerRadius");
                    Invalidate();
                }
            }
        }
        public bool NativeBorder => BoolProperty("NativeBorder", false);

        public XThickness Padding
        {
            set {
                if (_padding != value) {
                    _padding = value;
                    // Unlike Margins and Borders, this setter does not call RecalcContentRect
                    // here. The new padding reaches ContentRect through the RequiresLayout that
                    // follows.
                    _devicePadding = _padding.Scaled(XPlatform.NativeViews.DevicePixelScaling);
                    OnPropertyChanged("Padding");
                    RequiresLayout();
                    Invalidate();
                }
            }
        }
        public int PaddingAll
        {
            set { Padding = new XThickness(value); }
        }
        public XThickness DevicePadding => _devicePadding;

        public XView Parent => _parent;

        public int ChildViewCount => _childViews != null ? _childViews.Count : 0;
        public XView ChildViewAt(int index)
        {
            // An out-of-range index or a view with no children gives null instead of throwing.
            if (_childViews == null || index < 0 || index >= _childViews.Count) {
                return null;
            }
            return _childViews[index];
        }
        public bool HasChildViews => _childViews != null && _childViews.Count > 0;
        /// <summary>
        /// First access creates the collection and subscribes OnChildViewsChanged, so every later
        /// Add, Remove or Clear on it updates parent links and native views.
        /// </summary>
        public XCollection<XView> ChildViews
        {
            get {
                if (_childViews == null) {
                    _childViews = new XCollection<XView>();
                    _childViews.CollectionChanged += (s, e) => OnChildViewsChanged(s, e);
                }
                return _childViews;
            }
        }
        /// <summary>
        /// Keeps _parent and the native view tree in step with the child collection. Removed
        /// children lose their parent and their native view. New children are detached from any
        /// previous parent first, then attached here. The native Add or Remove happens only when
        /// the native view is an INativeLayoutView.
        /// </summary>
        protected virtual void OnChildViewsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            INativeLayoutView nativeLayoutView = NativeView as INativeLayoutView;
            if (e.OldItems != null) {
                foreach (XView view in e.OldItems) {
                    view._parent = null;
                    if (nativeLayoutView != null) {
                        nativeLayoutView.Remove(view.NativeView);
                    }
                }
            }
            if (e.NewItems != null) {
                foreach (XView view in e.NewItems) {
                    // The assertion requires that the old parent is not this view. Only then is
                    // the child removed from the other parent's collection, which raises that
                    // parent's own change handling before this view takes ownership.
                    if (view._parent != null && XLog.Assert(view._parent != this)) {
                        view._parent.Remove(view);
                    }
                    view._parent = this;
                    if (nativeLayoutView != null) {
                        nativeLayoutView.Add(view.NativeView);
                    }
                }
            }
            ChildViewsChanged?.Invoke(this, e);
            RequiresLayout();
        }

        public virtual XView Add(XView childView)
        {
            // A child already in the collection is not added twice. The same instance is returned
            // either way, so calls can be chained.
            if (!XLog.Assert(!ChildViews.Contains(childView))) {
                return childView;
            }
            ChildViews.Add(childView);
            return childView;
        }
        public virtual void Remove(XView childView)
        {
            // Removing a view that is not a child only triggers the assertion and changes nothing.
            if (!XLog.Assert(ChildViews.Contains(childView))) {
                return;
            }
            ChildViews.Remove(childView);
        }
        public virtual void Clear()
        {
            // Checks the field rather than the property, so clearing a view with no children does
            // not create an empty collection.
            if (_childViews != null) {
                ChildViews.Clear();
            }
        }
        public int ChildViewIndex(XView childView)
        {
            if (childView == null || _childViews == null) return -1;
            for (int i = 0; i < _childViews.Count; ++i) {
                if (_childViews[i] == childView) {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Walks up from the given view through each parent. It returns true when this view is that
        /// view or one of its ancestors, and false for null.
        /// </summary>
        public bool ViewHierachyContains(XView view)
        {
            for (XView v = view; v != null; v = v._parent) {
                if (v == this) {
                    return true;
                }
            }
            return false;
        }

        public bool WidthFillParent
        {
            get { return _widthFillParent; }
            set {
                if (_widthFillParent != value) {
                    _widthFillParent = value;
                    OnPropertyChanged("WidthFillParent");
                    RequiresLayout();
                }
            }
        }
        public bool HeightFillParent
        {
            get { return _heightFillParent; }
            set {
                if (_heightFillParent != value) {
                    _heightFillParent = value;
                    OnPropertyChanged("HeightFillParent");
                    RequiresLayout();
                }
            }
        }
        public bool FillParent
        {
            get { return WidthFillParent && HeightFillParent; }
            set {
                if (WidthFillParent != value || HeightFillParent != value) {
                    // Suspending around both assignments turns the two RequiresLayout calls into a
                    // single layout when ResumeLayout brings the count back to zero.
                    SuspendLayout();
                    WidthFillParent = HeightFillParent = value;
                    ResumeLayout();
                }
            }
        }

        public int MinimumContentWidth
        {
            get { return IntProperty("MinimumContentWidth", 0); }
            set { SetProperty("MinimumContentWidth", value); }
        }
        /// <summary>
        /// Used by GetPreferredSize to clamp the available width before measuring.
        /// </summary>
        public int MaximumViewWidth => IntProperty("MaximumViewWidth", int.MaxValue / 4 * 3);

        public virtual Rectangle ViewRect
        {
            get {
                return _viewRect;
            }
            set {
                // Both flags are taken before the field is overwritten. A size change rebuilds
                // ContentRect and marks layout as needed. A pure move only repositions the view.
                bool sizeChanged = value.Size != _viewRect.Size;
                bool rectChanged = value != _viewRect;
                _viewRect = value;
                if (sizeChanged) {
                    RecalcContentRect();
                    OnSizeChanged();
                    Invalidate();
                }
                // A layout pass runs when one is pending or the rectangle moved. Setting _inLayout
                // blocks re-entrant PerformLayout calls from children. Suspending the native view
                // batches its updates.
                if (_needLayout || rectChanged) {
                    _inLayout = true;
                    NativeView.SuspendLayout();

                    try {
                        NativeView.ViewRect = _viewRect;
                        // Content is laid out only for a positive width and height. An empty
                        // rectangle still updates the native view.
                        if (_viewRect.Size.Width > 0 && _viewRect.Size.Height > 0) {
                            LayoutContent(LayoutRect, false);
                        }
                    } catch (Exception e) {
                        // Exceptions from layout are logged, not thrown, so the native view is
                        // always resumed and the flags are always reset afterwards.
                        XLog.Error(e);
                    }
                    NativeView.ResumeLayout();
                    _inLayout = false;
                    _needLayout = false;
                    _requiresLayoutCalled = false;
                    if (rectChanged) {
                        OnPropertyChanged("ViewRect");
                    }
                }
            }
        }

        public Point Location => _viewRect.Location;

        public virtual void OnSizeChanged()
        {
            _needLayout = true;
        }

        /// <summary>
        /// Returns the view's full size, including device margins, borders and padding, for the
        /// space offered. The result comes from one of three caches or from LayoutContent in
        /// measure-only mode. Example: available 200×100, margins and borders adding 10 each way,
        /// and the native view supporting padding. Content is measured in 190×90. If it reports
        /// 120×40, the method returns 130×50 and caches it under 200×100.
        /// </summary>
        public Size GetPreferredSize(Size availableSize)
        {
            // A non-positive width or height returns Size.Empty before any caching, so the caches
            // only ever hold positive keys.
            if (availableSize.Width <= 0 || availableSize.Height <= 0) {
                return Size.Empty;
            }
            if (availableSize.Width > MaximumViewWidth) {
                availableSize.Width = MaximumViewWidth;
            }
            bool availableUnconstrained = IsUnconstrained(availableSize.Width) && IsUnconstrained(availableSize.Height);

            bool heightUnconstrained = !IsUnconstrained(availableSize.Width) && IsUnconstrained(availableSize.Height);

            try {
                // The caches are consulted only while no RequiresLayout has happened since the
                // last measure. Fully unconstrained requests are checked first, then an exact size
                // match, then a height-unconstrained request with the same width.
                if (!_needMeasure) {
                    if (availableUnconstrained && !_lastPreferredUnconstrainedSize.IsEmpty) {
                        return _lastPreferredUnconstrainedSize;
                    }
                    if (availableSize == _lastAvailableSize && !_lastPreferredSize.IsEmpty) {
                        return _lastPreferredSize;
                    }
                    if (heightUnconstrained && _lastAvailableWidthWithUnconstrainedHeight == availableSize.Width && !_lastPreferredSizeUnconstrainedHeight.IsEmpty) {
                        return _lastPreferredSizeUnconstrainedHeight;
                    }
                }
                // Padding is added here only when the native view cannot apply it itself. This
                // matches the insets that ContentRect subtracts.
                int addw = DeviceMargins.Horizontal + DeviceBorders.Horizontal + (NativeView.SupportsPadding ? 0 : DevicePadding.Horizontal);
                int addh = DeviceMargins.Vertical + DeviceBorders.Vertical + (NativeView.SupportsPadding ? 0 : DevicePadding.Vertical);
                Rectangle r = new Rectangle(0, 0, availableSize.Width - addw, availableSize.Height - addh);
                // A space smaller than the insets is clamped to zero size rather than passed on as
                // negative.
                r.EnsureNonNegativeSize();
                Size size = LayoutContent(r, true);
                size.Width += addw;
                size.Height += addh;

                _lastAvailableSize = availableSize;
                _lastPreferredSize = size;
                if (availableUnconstrained) {
                    _lastPreferredUnconstrainedSize = size;
                }
                if (heightUnconstrained) {
                    _lastAvailableWidthWithUnconstrainedHeight = availableSize.Width;
                    _lastPreferredSizeUnconstrainedHeight = size;
                }
                _needMeasure = false;
                return size;
            } catch (Exception e) {
                XLog.Error(e);
                // A measuring failure is logged and reported as Size.Empty, and _needMeasure stays
                // true so the next call measures again.
                return Size.Empty;
            }
        }

        /// <summary>
        /// Computed lazily and cached until RecalcContentRect clears it. Example: ViewRect 100×50,
        /// device margins Left and Top 2 with Horizontal and Vertical 4, borders 1 and 2, padding 3
        /// and 6, and no native padding support. The result is (6, 6, 88, 38).
        /// </summary>
        public Rectangle ContentRect
        {
            get {
                if (_contentRect.HasValue == false) {
                    bool p = NativeView.SupportsPadding;
                    var rc = new Rectangle(
                        DeviceMargins.Left + DeviceBorders.Left + (p ? 0 : DevicePadding.Left),
                        DeviceMargins.Top + DeviceBorders.Top + (p ? 0 : DevicePadding.Top),
                        _viewRect.Width - DeviceMargins.Horizontal - DeviceBorders.Horizontal - (p ? 0 : DevicePadding.Horizontal),
                        _viewRect.Height - DeviceMargins.Vertical - DeviceBorders.Vertical - (p ? 0 : DevicePadding.Vertical)
                    );
                    rc.EnsureNonNegativeSize();
                    // MinimumContentWidth is applied after the clamp to non-negative, so the
                    // content can be wider than the view's own rectangle.
                    if (rc.Width < MinimumContentWidth) {
                        rc.Width = MinimumContentWidth;
                    }
                    _contentRect = rc;
                }
                return _contentRect.Value;
            }
        }
        /// <summary>
        /// Clears the cache and reads the property straight away, so the rectangle is rebuilt from
        /// the current _viewRect and insets.
        /// </summary>
        void RecalcContentRect()
        {
            _contentRect = null;
            var r = ContentRect;
        }

        /// <summary>
        /// The content area in the content's own coordinates, with its origin at zero.
        /// </summary>
        public Rectangle LayoutRect => new Rectangle(0, 0, ContentRect.Width, ContentRect.Height);

        /// <summary>
        /// Measure mode asks the native view for its preferred content size, with at least
        /// MinimumContentWidth. Layout mode refreshes ContentRect, tells the native view that it
        /// changed, and reports the full size it was given. The internal suspend keeps nested
        /// RequiresLayout calls from starting layouts inside this pass.
        /// </summary>
        protected virtual Size LayoutContent(Rectangle layoutRect, bool measureOnly)
        {
            SuspendLayoutInternal();
            Size ret;
            if (measureOnly) {
                ret = NativeView.GetPreferredContentSize(layoutRect.Size);
                if (ret.Width < MinimumContentWidth) {
                    ret.Width = MinimumContentWidth;
                }
            } else {
                RecalcContentRect();
                NativeView.OnContentRectChanged();
                ret = layoutRect.Size;
            }
            ResumeLayoutInternal();
            return ret;
        }

        /// <summary>
        /// Every call clears the measure caches. The upward walk and the layout attempt happen only
        /// once until a layout pass clears _requiresLayoutCalled. An ancestor that already needs
        /// layout stops the walk, because the whole subtree will be laid out from there.
        /// </summary>
        public void RequiresLayout()
        {
            _needMeasure = true;
            _needLayout = true;
            _lastPreferredUnconstrainedSize = Size.Empty;
            _lastPreferredSize = Size.Empty;
            _lastAvailableWidthWithUnconstrainedHeight = -1;
            if (_requiresLayoutCalled) return;
            _requiresLayoutCalled = true;
            if (_parent != null && !_parent._needLayout) {
                RequiresLayoutParents();
            }
            // While this view or any ancestor is suspended, layout waits for the ResumeLayout that
            // brings the counter back to zero.
            if (!LayoutSuspended) {
                PerformLayout();
            }
        }

        /// <summary>
        /// Marks this view and each ancestor as needing measure and layout, stopping at the first
        /// ancestor that already needs layout.
        /// </summary>
        protected virtual void RequiresLayoutParents(XView requestFromChild = null)
        {
            _needMeasure = true;
            _needLayout = true;
            _lastPreferredUnconstrainedSize = Size.Empty;
            _lastPreferredSize = Size.Empty;
            _lastAvailableWidthWithUnconstrainedHeight = -1;
            if (_parent != null && !_parent._needLayout) {
                _parent.RequiresLayoutParents(this);
            }
        }
        public void SuspendLayout(string label = null)
        {
            _suspendLayout++;
        }
        internal void SuspendLayoutInternal()
        {
            _suspendLayout++;
        }

        /// <summary>
        /// Each call balances one SuspendLayout. When neither this view nor any ancestor is still
        /// suspended, the deferred layout runs at once. An unbalanced call is logged and still
        /// tries to lay out.
        /// </summary>
        public void ResumeLayout(string label = null)
        {
            if (_suspendLayout > 0) {
                _suspendLayout--;
            }
            else {
                XLog.Error("Suspend/Resume Layout mismatch.");
            }

            if (!LayoutSuspended) {
                PerformLayout();
            }
        }
        /// <summary>
        /// Balances SuspendLayoutInternal without starting a layout, so LayoutContent can end its
        /// own suspension without recursing into PerformLayout.
        /// </summary>
        internal void ResumeLayoutInternal()
        {
            if (_suspendLayout > 0) {
                _suspendLayout--;
            }
            else {
                XLog.Error("Suspend/Resume Layout mismatch.");
            }
        }
        public bool LayoutSuspended => _suspendLayout > 0 || (_parent != null && _parent.LayoutSuspended);

        /// <summary>
        /// Lays out this view's content in place. Views that are detached and not top-level are
        /// skipped. When the parent also needs layout, the work is handed to the parent so the
        /// outermost pending view lays out first and places its children through ViewRect.
        /// </summary>
        public void PerformLayout()
        {
            if (_parent == null && !IsTopTopLevelView) {
                return;
            }
            if (_inLayout) {
                return;
            }
            if (_parent != null && _parent._needLayout) {
                _parent.PerformLayout();
                return;
            }
            try {
                _inLayout = true;
                // Uses the current LayoutRect, so PerformLayout never changes the view's own size
                // or position. Only a parent setting ViewRect does that.
                LayoutContent(LayoutRect, false);
                _needLayout = false;
                _requiresLayoutCalled = false;
            }
            finally {
                _inLayout = false;
            }
        }

        public void Invalidate()
        {
            // Repainting is sent to the UI thread, so Invalidate can be called from any thread.
            RunOnUIThread(NativeView.Invalidate);
        }

        /// <summary>
        /// Fills the background inside the margins, draws the background image, then the border.
        /// The fill uses BackgroundBrush if set, otherwise BackColor unless it is fully
        /// transparent. When DeviceBorders.All yields -1, each side is drawn on its own by
        /// DrawVariableBorders. Any other non-zero value draws one uniform stroke along the cached
        /// outline.
        /// </summary>
        public virtual void OnDraw(XGraphics graphics)
        {
            XThickness m = DeviceMargins;
            XThickness b = DeviceBorders;
            int bsize = b.All;
            XBrush bkBrush = BackgroundBrush;
            var vr = new Rectangle(0, 0, ViewRect.Width, ViewRect.Height);
            Rectangle r = DeviceMargins.DeflateRect(vr);
            // The outline is rebuilt only when it was cleared or the deflated rectangle changed,
            // for example after a resize.
            if (_borderPath == null || _borderPathRect != r) {
                _borderPathRect = r;
                if (BorderCornerRadius == 0) {
                    _borderPath = PathRectangle(r, bsize == -1 ? 0 : bsize);
                } else {
                    _borderPath = PathRoundedRectangle(r, bsize == -1 ? 0 : bsize, BorderCornerRadius);
                }
            }
            Color backColor = BackColor;
            if (bkBrush != null) {
                graphics.FillPath(bkBrush, _borderPath);
            } else if (backColor.ToArgb() != Color.Transparent.ToArgb()) {
                graphics.FillPath(backColor, _borderPath);
            }
            XBitmap backgroundImage = BackgroundImage;
            if (backgroundImage != null && backgroundImage.NativeObject != null) {
                graphics.DrawImage(backgroundImage, r);
            }
            if (bsize != 0) {
                Color borderColor = BorderColor;
                if (borderColor.ToArgb() != Color.Transparent.ToArgb()) {
                    if (bsize == -1) {
                        DrawVariableBorders(graphics, m, b);
                    } else {
                        // Square caps and mitre joins keep the stroke's corners sharp, so it meets
                        // the outline's corners fully.
                        XPen pen = new XPen(BorderColor, bsize);
                        pen.LineCap = XLineCap.Square;
                        pen.LineJoin = XLineJoin.Mitre;
                        graphics.DrawPath(pen, _borderPath);
                    }
                }
            }
        }
        /// <summary>
        /// Draws up to four sides with their own widths. Each line is offset inward by about half
        /// its width, so the stroke stays within the border band. Example: borders left 3, top 2,
        /// right 4, bottom 1 give lh = 1, th = 1, rh = (4-1)/2 = 1 and bh = 0. With width 100 and
        /// no right margin, mr = 99, and the right edge is drawn at x = 98.
        /// </summary>
        private void DrawVariableBorders(XGraphics graphics, XThickness platformMargins, XThickness platformBorders)
        {
            XPen pen = new XPen(BorderColor);
            pen.LineCap = XLineCap.Square;
            int left = platformBorders.Left, top = platformBorders.Top, right = platformBorders.Right, bottom = platformBorders.Bottom;
            int lh = left / 2, th = top / 2;
            int rh = (right - 1) / 2, bh = (bottom - 1) / 2;

            int ml = platformMargins.Left, mt = platformMargins.Top;
            // The right and bottom coordinates point at the last pixel column and row inside the
            // margins, hence the -1.
            int mr = ViewRect.Width - platformMargins.Right - 1, mb = ViewRect.Height - platformMargins.Bottom - 1;

            if (platformBorders.Top > 0) {
                pen.Width = platformBorders.Top;
                graphics.DrawLine(pen, ml, mt + th, mr - rh, mt + th);
            }
            if (platformBorders.Right > 0) {
                pen.Width = platformBorders.Right;
                graphics.DrawLine(pen, mr - rh, mt + th, mr - rh, mb - bh);
            }
            if (platformBorders.Bottom > 0) {
                pen.Width = platformBorders.Bottom;
                graphics.DrawLine(pen, ml, mb - bh, mr - rh, mb - bh);
            }
            if (platformBorders.Left > 0) {
                pen.Width = platformBorders.Left;
                graphics.DrawLine(pen, ml + lh, mt + th, ml + lh, mb - bh);
            }
        }
        /// <summary>
        /// Builds a closed rectangle inset by half the border width, so a pen of that width stays
        /// inside rect. On Windows the split between the top-left and bottom-right insets moves by
        /// one pixel: for borderSize 3, t = 1 and m = 2 there, against 1.5 and 1.5 elsewhere.
        /// </summary>
        protected XGraphicsPath PathRectangle(Rectangle rect, int borderSize)
        {
            int windowsOffset = XPlatform.IsWindows ? 1 : 0;
            float t = (borderSize - windowsOffset) / 2f, m = (borderSize + windowsOffset) / 2f;
            XGraphicsPath path = XPlatform.NewGraphicsPath();
            path.MoveTo(rect.Left + t, rect.Top + t);
            path.LineTo(rect.Right - m, rect.Top + t);
            path.LineTo(rect.Right - m, rect.Bottom - m);
            path.LineTo(rect.Left + t, rect.Bottom - m);
            path.LineTo(rect.Left + t, rect.Top + t);
            return path;
        }
        /// <summary>
        /// Uses the same half-width insets as PathRectangle, with the radius grown by the border
        /// size. The path starts at the top midpoint and goes clockwise through four 90° arcs.
        /// Example: radius 4 and border 2 give a corner radius of 6 and 12×12 arc boxes.
        /// </summary>
        protected XGraphicsPath PathRoundedRectangle(Rectangle rect, int borderSize, int cornerRadius)
        {
            int windowsOffset = XPlatform.IsWindows ? 1 : 0;
            float t = (borderSize - windowsOffset) / 2f;
            float m = (borderSize + windowsOffset) / 2f;
            cornerRadius += borderSize;
            int cornerd = cornerRadius * 2;

            XGraphicsPath path = XPlatform.NewGraphicsPath();
            float top = rect.Top + t, right = rect.Right - m, bottom = rect.Bottom - m, left = rect.Left + t, midx = (left + right) / 2;
            path.AddLine(midx, top, right - cornerRadius, top);
            path.ArcTo(right - cornerd, top, cornerd, cornerd, 270, 90);
            path.ArcTo(right - cornerd, bottom - cornerd, cornerd, cornerd, 0, 90);
            path.ArcTo(left, bottom - cornerd, cornerd, cornerd, 90, 90);
            path.ArcTo(left, top, cornerd, cornerd, 180, 90);
            path.LineTo(midx, top);
            return path;
        }

        public void Notify(XViewUIEventType eventType, Point location)
        {
            Notify(new XViewUIEventArgs(this, eventType, location));
        }
        /// <summary>
        /// Events raised off the UI thread are posted to it, so handlers and bubbling always run on
        /// the UI thread.
        /// </summary>
        public void Notify(XViewUIEventArgs e)
        {
            if (!OnUIThread) {
                PostToUIThread(() => { NotifyUIEvent(e); });
            }
            else {
                NotifyUIEvent(e);
            }
        }
        /// <summary>
        /// Order of handling: the view's own OnUIEvent (drag handling), then Click subscribers,
        /// then UIEvent, then the parent with the same args object. The first step that marks the
        /// event handled stops the bubbling.
        /// </summary>
        private void NotifyUIEvent(XViewUIEventArgs e)
        {
            // A click that ends a drag is dropped, so releasing after a drag does not also count
            // as a click.
            if (e.EventType == XViewUIEventType.Click && _dragging) {
                return;
            }
            OnUIEvent(e);
            if (e.Handled) {
                return;
            }
            e.View = this;
            if (e.EventType == XViewUIEventType.Click && Click != null) {
                e.HandledChanged = false;
                Click(this, e);
                // A Click subscriber consumes the event unless it explicitly sets Handled to
                // false. Leaving Handled untouched counts as handled.
                if (!e.HandledChanged || e.Handled) {
                    e.Handled = true;
                    return;
                }
            }
            UIEvent?.Invoke(this, e);
            if (e.Handled) {
                return;
            }
            if (_parent != null) {
                _parent.NotifyUIEvent(e);
            }
        }

        protected virtual void OnUIEvent(XViewUIEventArgs e)
        {
            if (EnableDragEvents) {
                OnDragEvent(e);
            }
        }

        public bool EnableDragEvents { get; set; }
        /// <summary>
        /// Turns raw mouse events into DragStart, DragMove and DragEnd. All positions are converted
        /// into this view's coordinates, and events handled here do not bubble further.
        /// </summary>
        void OnDragEvent(XViewUIEventArgs e)
        {
            if (!EnableDragEvents) return;

            if (e.EventType == XViewUIEventType.MouseDown) {
                _mouseDown = true;
                _mouseDownLocation = FindLocation(e.OriginatingView, e.Location);
                return;
            }
            if (e.EventType == XViewUIEventType.MouseMove) {
                if (_mouseDown) {
                    if (!_dragging) {
                        Point curMouseDownLocation = FindLocation(e.OriginatingView, e.Location);
                        // Dragging starts only after the pointer moves more than
                        // DragStartThreshold on either axis from the press point. Smaller
                        // movements pass through as plain mouse moves.
                        if (Math.Abs(curMouseDownLocation.X - _mouseDownLocation.X) > XPlatform.NativeViews.DragStartThreshold
                            || Math.Abs(curMouseDownLocation.Y - _mouseDownLocation.Y) > XPlatform.NativeViews.DragStartThreshold) {
                            StartDragging(this, curMouseDownLocation, curMouseDownLocation);
                            e.Handled = true;
                            return;
                        }
                    }
                    else {
                        Point loc = FindLocation(e.OriginatingView, e.Location);
                        VelocityUpdate(loc);
                        Notify(new XViewUIEventArgs(this, XViewUIEventType.DragMove, loc, _dragStartLocation));
                        e.Handled = true;
                        return;
                    }
                }
            }
            else if (e.EventType == XViewUIEventType.MouseUp) {
                // The press state is cleared on every release. DragEnd is sent, and the release is
                // marked handled, only when a drag was in progress.
                _mouseDown = false;
                if (_dragging) {
                    Point loc = FindLocation(e.OriginatingView, e.Location);
                    VelocityUpdate(loc);
                    _dragging = false;
                    Notify(new XViewUIEventArgs(this, XViewUIEventType.DragEnd, loc, _dragStartLocation));
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Resets the velocity history at the starting point, sets the drag state, and raises
        /// DragStart through Notify, so it bubbles like any other UI event.
        /// </summary>
        protected void StartDragging(XView originatingView, Point location, Point dragStartLocation)
        {
            VelocityInit(location);
            _dragging = true;
            _dragStartLocation = dragStartLocation;
            _mouseDown = true;
            _mouseDownLocation = location;
            Notify(new XViewUIEventArgs(originatingView, XViewUIEventType.DragStart, location, _dragStartLocation));
        }

        /// <summary>
        /// Converts a point from a descendant's coordinates into this view's by adding each view's
        /// Location while walking up to this view. If this view is not an ancestor, the walk stops
        /// at the root, and the result is in the root's coordinates.
        /// </summary>
        protected Point FindLocation(XView descendentView, Point pointWithinDescendentView)
        {
            Point point = pointWithinDescendentView;
            for (; descendentView != this && descendentView != null; descendentView = descendentView.Parent) {
                point.Offset(descendentView.Location);
            }
            return point;
        }

        private bool _mouseDown;  // unlike 'dragging', is mouseDown continues outside of view
        private bool _dragging;
        private Point _mouseDownLocation;
        private Point _dragStartLocation;

        // Velocity

        static float[] VelocityXHistory;
        /// <summary>
        /// The velocity history is static, so all views share one drag history. Index 0 holds the
        /// newest sample, in pixels per second.
        /// </summary>
        static float[] VelocityYHistory;
        static Point _lastMouseMoveLocation = Point.Empty;
        static long _lastMouseMoveTime = 0;
        /// <summary>
        /// Zeroes both histories and records the starting point and time in milliseconds. The
        /// arrays are created on first use.
        /// </summary>
        static void VelocityInit(Point lastMouseMoveLocation)
        {
            if (VelocityXHistory == null) {
                VelocityXHistory = new float[10];
                VelocityYHistory = new float[10];
            }
            for (int i = 0; i < 10; i++) {
                VelocityXHistory[i] = 0f;
                VelocityYHistory[i] = 0f;
            }
            _lastMouseMoveLocation = lastMouseMoveLocation;
            _lastMouseMoveTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
        }
        /// <summary>
        /// Records one velocity sample per axis and shifts older samples down, dropping the oldest
        /// of ten. A pause over 300 ms starts a fresh history instead. Example: a 12 px move in 40
        /// ms gives 12 / 40 × 1000 = 300 px/s. A zero or negative time gap counts as 1 ms to avoid
        /// dividing by zero.
        /// </summary>
        static void VelocityUpdate(Point mouseMoveLocation)
        {
            long mouseMoveTime = DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
            float timeDiff = mouseMoveTime - _lastMouseMoveTime;
            if (timeDiff <= 0) {
                timeDiff = 1f;
            }
            if (timeDiff > 300) {
                VelocityInit(mouseMoveLocation);
                return;
            }
            float curXVelocity = ((mouseMoveLocation.X - _lastMouseMoveLocation.X) / timeDiff) * 1000;
            for (var i = 9; i > 0; i--) {
                VelocityXHistory[i] = VelocityXHistory[i - 1];
            }
            VelocityXHistory[0] = curXVelocity;

            float curYVelocity = ((mouseMoveLocation.Y - _lastMouseMoveLocation.Y) / timeDiff) * 1000;
            for (var i = 9; i > 0; i--) {
                VelocityYHistory[i] = VelocityYHistory[i - 1];
            }
            VelocityYHistory[0] = curYVelocity;

            _lastMouseMoveLocation = mouseMoveLocation;
            _lastMouseMoveTime = mouseMoveTime;
        }
    }
}

using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using XLib;
using XLib.Drawing;

namespace XLib.Views
{
    /// <summary>
    /// A list of XViews that can be scrolled.  Implemented by extending XLinearLayoutView
    /// with hooks for the custom "item" views.
    /// </summary>
    public class XListView : XLinearLayoutView
    {
		public XListView(string name) : base(name)
		{
			// A list always scrolls. Child state is not saved, because only the selected index is
			// kept.
			this.VerticalScrolling = true;
            this.SaveChildViewsInstanceState = false;
		}


		public static readonly string CatListView = "ListView";


        // ================================================
        // === Instance State (save and restore state) ====
        // ================================================
        // save state of the selected item when instance saving state
        // it's assuming the selected item, if any, will have the same index

        public override void SaveInstanceState(ISettings state, string objectPath)
        {
            base.SaveInstanceState(state, objectPath);
            // The selection is saved by index, so a restore only selects the same item when the
            // list has the same items in the same order.
            SaveInstanceStateInt(state, objectPath, "SelectedItemIndex", this.ChildViewIndex(this._selectedItem));
        }

        public override void RestoreInstanceState(ISettings state, string objectPath)
        {
            base.RestoreInstanceState(state, objectPath);
            // -1 is the default when nothing was saved, and ChildViewAt decides what that index
            // gives.
            int index = GetInstanceStateInt(state, objectPath, "SelectedItemIndex", -1);
            // we can do this here because SelectItem won't raise the events if nothing is changed
            this.SelectItem(this.ChildViewAt(index));
        }



        // =========================================================
        // === Properties
        // =========================================================

        public override XThickness DefaultPadding => new XThickness(1);
        public virtual Color DefaultNormalItemBackColor => Color.White;
        public virtual Color DefaultSelectedItemBackColor => Color.LightSteelBlue;

        public virtual bool DefaultEnsureSelectedItemAlwaysInView => true;

        //  properties - these are scrapped and rescaped to the actual views
        public Color NormalItemBackColor => GetProperty<Color>("NormalItemBackColor", DefaultNormalItemBackColor);

        public Color SelectedItemBackColor => GetProperty<Color>("SelectedItemBackColor", DefaultSelectedItemBackColor);

        public bool EnsureSelectedItemAlwaysInView => BoolProperty("EnsureSelectedItemAlwaysInView", DefaultEnsureSelectedItemAlwaysInView);

        public string EmptyListMessage => StringProperty("EmptyListMessage", "");


        /// <summary>
        /// Adds an item to the list of items.  Because the ListView will be
        /// taking control of the colors (backcolor) for this item want to set these properties 
        /// on the childview, since we are controlling their color and attributes in the listview.
        /// </summary>
        /// <param name="view">View.</param>
        public XView AddItem(XView view)
        {
            // make sure it fills the width of the parent
            view.Margins = new XThickness(0, 0, 0, 1);
            // The bottom margin of 1 leaves a one-pixel gap between items, and filling the width
            // lets the selection colour span the whole row.
            view.WidthFillParent = true;
            return Add(view);
        }



        public event EventHandler<XViewUIEventArgs> ItemSelected;

        public event EventHandler<XViewUIEventArgs> ItemDeselected;


        private XView _selectedItem;

        public void SelectItem(XView view)
        {
            // Reselecting the current item does nothing and raises no events; passing null clears
            // the selection.
            if (this._selectedItem == view)
                return;
            if (!XObject.OnUIThread)
            {
                // Calls from other threads are replayed on the UI thread, and this call returns
                // before the selection changes.
                XObject.RunOnUIThread(() =>
                {
                    SelectItem(view);
                });
                return;
            }

            // deselect currently selected item, if one
            if (_selectedItem != null)
            {
                // The handler is removed before colours are restored, so the colour change below
                // does not trigger a repaint as selected.
                _selectedItem.PropertyChanged -= _selectedItem_PropertyChanged;
                this.SetSelectedItemColors(_selectedItem, false);
                OnItemDeselected(_selectedItem);
            }

            this._selectedItem = view;

            // select the item
            if (_selectedItem != null)
            {
                this.SetSelectedItemColors(_selectedItem, true);
                // The handler is attached after the colour is set, so that change does not call
                // back into this method.
                _selectedItem.PropertyChanged += _selectedItem_PropertyChanged;
            }
            // OnItemSelected also runs when the selection is cleared to null.
            OnItemSelected(_selectedItem);
        }


        void _selectedItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // If something else changes the selected item's colour, the selection colour is put
            // back.
            if (e.PropertyName == "BackColor")
                this.SetSelectedItemColors(this._selectedItem, true);
        }

        public void SetSelectedItemColors(XView view, bool selected)
        {
            if (selected)
            {
                // The original colour is only recorded when it differs from the selection colour,
                // so reselecting cannot overwrite it with the selection colour.
                if (view.BackColor != this.SelectedItemBackColor)
                {
                    view.SetProperty("#OriginalBackColor", view.BackColor);
                    view.BackColor = this.SelectedItemBackColor;
                }
            }
            else
            {
                // An item's own NormalItemBackColor takes priority over the colour recorded at
                // selection time.
                if (view.HasProperty("NormalItemBackColor"))
                {
                    view.BackColor = view.GetProperty<Color>("NormalItemBackColor", this.NormalItemBackColor);
                }
                else if (view.HasProperty("#OriginalBackColor"))
                {
                    view.BackColor = view.GetProperty<Color>("#OriginalBackColor", this.NormalItemBackColor);
                    view.RemoveProperty("#OriginalBackColor");
                }
                else
                {
                    view.BackColor = this.NormalItemBackColor;
                }
            }
        }


        public XView SelectedItem
        {
            get
            {
                // A selected item that is no longer a child triggers an assertion and reads as
                // null.
                if (!XLog.Assert(this._selectedItem == null || this.ChildViews.Contains(this._selectedItem)))
                    return null;
                return this._selectedItem;
            }
            set
            {
                if (value != this._selectedItem)
                    this.SelectItem(value);
            }
        }


        public int SelectedItemIndex
        {
            get
            {
                if (this._selectedItem == null)
                    return -1;
                return this.IndexOf(this._selectedItem);
            }
            set
            {
                this.SelectItem(this.ChildViewAt(value));
            }
        }



        public int IndexOf(XView item)
        {
            for (int i = 0; i < ChildViews.Count; i++)
            {
                if (ChildViews[i] == item)
                    return i;
            }
            return -1;
        }


        // =============================================================
        // === Listview functionality
        // =============================================================

        protected override void OnUIEvent(XViewUIEventArgs e)
        {
            base.OnUIEvent(e);

            // was this us that sent the event?
            if (e.View == this)
                return;

            // are we sure it's not another view that utilizes us?
            if (!XLog.Assert(this.ChildViews.Contains(e.View)))
                return;

            // just view clicks
            if (e.EventType == XViewUIEventType.Click)
            {
                SelectItem(e.View);
            }
        }

        /// <summary>
        /// Scroll the selected item into view.  This is useful to keep selected item in view
        /// when laying out again, when appropriate.
        /// </summary>
        public void ScrollSelectedItemIntoView()
        {
            // scrolling to the selectd item is a great example - listviews with many items will not
            // scroll to your selected item without this
            if (this.SelectedItem != null)
                this.ScrollIntoViewVertical(this.SelectedItem);
        }

        /// <summary>
        /// Scroll the selected item to the middle of the list if possible
        /// </summary>
        public void ScrollSelectedToMiddle()
        {
            if (this.SelectedItem != null)
                this.ScrollToMiddleVertical(this.SelectedItem);
        }



        /// <summary>
        /// Called whenever a view is selected or cleared.
        /// </summary>
        /// <param name="view">View.</param>
        protected virtual void OnItemSelected(XView view)
        {
            if (view != null)
            {
                if (EnsureSelectedItemAlwaysInView)
                    ScrollIntoViewVertical(view);
            }
           
            ItemSelected?.Invoke(this, new XViewUIEventArgs(view, XViewUIEventType.Selected));
        }

        protected virtual void OnItemDeselected(XView view)
        {
            ItemDeselected?.Invoke(this, new XViewUIEventArgs(view, XViewUIEventType.Deselected));
        }


        protected override void OnChildViewsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnChildViewsChanged(sender, e);

            // make sure we color children with us
            if (e.NewItems != null)
            {
                // New children get the list's item colour only if they are transparent. Items with
                // their own NormalItemBackColor use that colour instead.
                foreach (XView childView in e.NewItems)
                {
                    // if the view has a color it wants to use, give it to it now, 
                    // otherwise we will give it our default item backcolor
                    if (childView.HasProperty("NormalItemBackColor"))
                        childView.BackColor = childView.GetProperty<Color>("NormalItemBackColor", new Color());
                    else if (childView.BackColor == Color.Transparent)
                        childView.BackColor = NormalItemBackColor;
                }
            }

            if (this._selectedItem != null)
            {
                // was it the thing we're moving (spot reset)?
                if (e.Action == NotifyCollectionChangedAction.Move)
                {
                    // After a move the item is still present. SelectItem returns at once because
                    // the item is already selected, so this call changes nothing.
                    this.SelectItem(this._selectedItem);
                }
                // was it a reset or is the object in the old list?
                else if ((e.Action == NotifyCollectionChangedAction.Reset) || ((e.OldItems != null) && (e.OldItems.Contains(this._selectedItem))))
                {
                    _selectedItem.PropertyChanged -= _selectedItem_PropertyChanged;
                    OnItemDeselected(this._selectedItem);
                    this._selectedItem = null;
                    OnItemSelected(this._selectedItem);
                }
            }
        }


        protected override Size LayoutContent(Rectangle layoutRect, bool measureOnly)
        {
            // layout the child views first so we know how big we are
            Size newSize = base.LayoutContent(layoutRect, measureOnly);

            // ensure the selected item always stays in view during layout
            if ((!measureOnly) && (this._selectedItem != null) && (this.EnsureSelectedItemAlwaysInView))
                ScrollSelectedItemIntoView();

            return newSize;
        }

        public override void OnDraw(XGraphics graphics)
        {
            base.OnDraw(graphics);

            // The empty-list message is drawn only when there are no children at all, centred in
            // grey.
            if ((ChildViewCount == 0) && (!String.IsNullOrEmpty(this.EmptyListMessage)))
            {
                graphics.DrawText(this.EmptyListMessage, this.Font, this.ContentRect, Color.Gray, XContentAlignment.MiddleCenter);
            }
        }
    }
}

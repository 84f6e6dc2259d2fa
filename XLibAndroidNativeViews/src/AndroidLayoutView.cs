/*
 * Holds child native views in a ContentPanel and, when vertical scrolling is on, wraps that panel
 * in a ScrollView. Add, Remove, IndexOf and ChildAt forward to the panel once their assertions
 * pass; a failed assertion returns without changing anything. Toggling VerticalScrolling moves the
 * panel between this view and the ScrollView and updates ContentControl to match. A scroll request
 * is kept in _scrollTo, where -1 means none. It is applied at once on the UI thread, again in a
 * posted callback, and then in OnLayoutEnd until it takes effect.
 */
using System;
using System.Linq;
using System.Drawing;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Media;

using XLib;
using XLib.Native;
using XLib.Native.Views;
using XLib.Views;
using XLibAndroid;

namespace XLibAndroid.Native.Views
{
	public class AndroidLayoutView : AndroidBaseView, INativeLayoutView
	{
		public AndroidLayoutView(Context context, XLayoutView xLayoutView)
			: base(context, xLayoutView)
		{
			_contentPanel = new XLibAndroid.Controls.ContentPanel(context);
			_contentPanel.FocusableInTouchMode = true;

			this.AddView(_contentPanel);
			ContentControl = _contentPanel;
		}

		public void Add(INativeView childNativeView, int childIndex = -1)
		{
			var control = childNativeView as View;
			if (!XLog.AssertNotNull(control, "control"))
				return;
			// Rejects a child whose Id is already found inside the panel.
			if (!XLog.Assert(_contentPanel.FindViewById(control.Id) == null))
				return;
			// A childIndex of -1 appends the child. An index from 0 to ChildCount inserts at that
			// position. An out-of-range index fails the assertion and the child is appended
			// instead.
			if (childIndex != -1 && XLog.Assert(childIndex >= 0 && childIndex <= _contentPanel.ChildCount))
				_contentPanel.AddView(control, childIndex);
			else
				_contentPanel.AddView(control);
		}
		public void Remove(INativeView childNativeView)
		{
			var control = childNativeView as View;
			if (!XLog.AssertNotNull(control, "control"))
				return;
			if (!XLog.Assert(_contentPanel.FindViewById(control.Id) != null))
				return;
			_contentPanel.RemoveView(control);
		}
		public int IndexOf(INativeView childNativeView)
		{
			var control = childNativeView as View;
			if (!XLog.AssertNotNull(control, "control"))
				return -1;
			return _contentPanel.IndexOfChild(control);
		}
		public INativeView ChildAt(int childIndex)
		{
			if (!XLog.Assert(childIndex >= 0 && childIndex < _contentPanel.ChildCount))
				return null;
			// Also returns null when the child at that index is not an INativeView.
			return _contentPanel.GetChildAt(childIndex) as INativeView;
		}

		public int ChildCount
		{
			get
			{
				return _contentPanel.ChildCount;
			}
		}
		
		public bool VerticalScrolling
		{
			get
			{
				return _verticalScrolling;
			}
			set
			{
				if (_verticalScrolling == value)
					return;
				_verticalScrolling = value;
				if (_verticalScrolling)
				{
					_scrollView = new ScrollView(this.Context);
					_scrollView.FocusableInTouchMode = true;
					AddDefaultClickListeners(_scrollView);

					// The panel is detached first because an Android view can have only one
					// parent.
					RemoveView(_contentPanel);
					AddView(_scrollView);

					_scrollView.AddView(_contentPanel);
					ContentControl = _scrollView;
					OnContentRectChanged();
					// Lays the panel out again so the ScrollView can see the panel's full
					// scrolling height.
					UpdateVerticalScrollingState();
				}
				else
				{
					// Reverses the enabling steps. Once _scrollView is null, the scroll getters
					// return 0 and the setters do nothing.
					RemoveDefaultClickListeners(_scrollView);
					RemoveView(_scrollView);

					_scrollView.RemoveView(_contentPanel);
					_scrollView = null;

					AddView(_contentPanel);
					ContentControl = _contentPanel;
					OnContentRectChanged();
				}
			}
		}

		public int VerticalScrollPosition
		{
			get
			{
				if (_scrollView == null)
					return 0;
				return _scrollView.ScrollY;
			}
			set
			{
				if (_scrollView == null)
					return;
				ScrollToDelayed(value);
			}
		}

		public int MaxVerticalScrollPosition
		{
			get
			{
				if (_scrollView == null)
					return 0;
				// Example: a 1500 px panel inside a 600 px scroll view gives 900. A panel shorter
				// than the view gives 0.
				return Math.Max(0, _contentPanel.Height - _scrollView.Height);
			}
		}

		public Point ScrollPosition
		{
			get
			{
				if (_scrollView == null)
					return new Point(0, 0);
				else
					return new Point(_scrollView.ScrollX, _scrollView.ScrollY);
			}
			set
			{
				if (_scrollView == null)
					return;
				// Clears any pending delayed target so that it cannot later override this direct
				// position.
				_scrollTo = -1;
				this.InternalScrollTo(value.X, value.Y);
			}
		}

		public Point MaxScrollPosition
		{
			get
			{
				return new Point(0, this.MaxVerticalScrollPosition);
			}
		}

		public Size GetScrollBarSizes(Rectangle contentRect)
		{
			return Size.Empty;
		}
		
		public void OnLayoutBegin()
		{
		}

		public void OnLayoutEnd()
		{
			if (VerticalScrolling)
				UpdateVerticalScrollingState();

			// A target that could not be applied before layout is tried again here, now that the
			// panel has its size.
			if (_scrollView != null && _scrollTo >= 0)
				ScrollToDelayed();
		}

		public override void SaveInstanceState(ISettings state, string objectPath)
		{
			base.SaveInstanceState(state, objectPath);
			if (_scrollView != null)
			{
				int scrollY = _scrollView.ScrollY;
				state.SetInt(XObject.KeyPath(objectPath, "_ScrollYPos"), scrollY);
			}
		}

		public override void RestoreInstanceState(ISettings state, string objectPath)
		{
			base.RestoreInstanceState(state, objectPath);
			if (_scrollView != null)
			{
				// Returns -1 when nothing was saved. ScrollToDelayed then stores -1, which means
				// no pending scroll, and returns at once.
				int scrollY = state.GetInt(XObject.KeyPath(objectPath, "_ScrollYPos"), -1);
				ScrollToDelayed(scrollY);
			}
		}


		public override void OnContentRectChanging()
		{
			base.OnContentRectChanging();
			// Records the current position before the rect changes, unless a target is already
			// pending, so the position can be restored after layout.
			if (_scrollView != null && _scrollTo == -1)
			{
				_scrollTo = _scrollView.ScrollY;
			}
		}

		private void ScrollToDelayed(int scrollY)
		{
			_scrollTo = scrollY;
			ScrollToDelayed();
		}

		private void ScrollToDelayed()
		{
			if (_scrollView == null || _scrollTo == -1)
				return;
			if (_scrollView.ScrollY == _scrollTo)
			{
				_scrollTo = -1;
				return;
			}
			// Scrolls immediately when already on the UI thread. It also posts DoScrollTo, so the
			// scroll is applied again after the queued UI work runs.
			if (XObject.OnUIThread && _scrollView != null && _scrollTo >= 0)
			{
				InternalScrollTo(0, _scrollTo);
			}
			XObject.PostToUIThread(DoScrollTo);
		}

		private void DoScrollTo()
		{
			if (_scrollView != null && _scrollTo >= 0)
			{
				if (_scrollView.ScrollY != _scrollTo)
					InternalScrollTo(0, _scrollTo);
				// Before layout the ScrollView has no height and clamps the scroll to 0, so the
				// scroll stays pending for OnLayoutEnd.
				if (_scrollView.ScrollY == _scrollTo || _scrollView.Height > 0)
					_scrollTo = -1;
			}
		}

		private void UpdateVerticalScrollingState()
		{
			// We need to trigger a re-layout of the _contentPanel so it can determine its
			// actual scrolling height.
			Point p = _contentPanel.GetControlBounds();
			// Uses the Point from GetControlBounds as the panel's width and height.
			_contentPanel.Layout(0, 0, p.X, p.Y);
		}

		private void InternalScrollTo(int x, int y)
		{
			if (_scrollView != null)
				_scrollView.ScrollTo(x, y);
		}

		private Controls.ContentPanel _contentPanel;
		private ScrollView _scrollView;
		private bool _verticalScrolling;
		/// <summary>
		/// -1 means no pending scroll; any value of 0 or more is a target ScrollY.
		/// </summary>
		private int _scrollTo = -1;
	}
}

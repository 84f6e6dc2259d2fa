/*
 * Keeps a list of radio button views, not itself a view, so that at most one is checked. It
 * listens to each view's PropertyChanged. When a view becomes checked, it sets CheckedIndex, which
 * unchecks the others while _loading mutes their echoes and then raises CheckedViewChanged.
 * Indices follow the order of Add calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace XLib.Views
{
	public class XRadioButtonGroup
	{
		private List<XRadioButtonView> _views = new List<XRadioButtonView>();
		/// <summary>
		/// True while the CheckedIndex setter changes views, so View_PropertyChanged ignores the
		/// changes that setter causes.
		/// </summary>
		private bool _loading;

		public event EventHandler<EventArgs>? CheckedViewChanged;


		public XRadioButtonGroup()
		{
		}

		public XRadioButtonView Add(XRadioButtonView radioButtonView)
		{
			// A view already in the list is returned as is, without being subscribed a second
			// time.
			if (!XLog.Assert(!_views.Contains(radioButtonView)))
			{
				return radioButtonView;
			}

			_views.Add(radioButtonView);
			radioButtonView.PropertyChanged += View_PropertyChanged;

			return radioButtonView;
		}

		/// <summary>
		/// Unsubscribes first, so removed views no longer drive the group.
		/// </summary>
		public void Clear()
		{
			foreach (XRadioButtonView radioButtonView in _views)
			{
				radioButtonView.PropertyChanged -= View_PropertyChanged;
			}
			_views.Clear();
		}

		public int Count => _views.Count;

		public int CheckedIndex
		{
			get
			{
				// The first checked view wins; -1 means none is checked.
				for (int i = 0; i < _views.Count; i++)
				{
					if (_views[i].BoolProperty("Checked", false))
					{
						return i;
					}
				}
				return -1;
			}
			// An index outside the list, such as -1, unchecks every view. CheckedViewChanged is
			// raised on every set, even when nothing changed.
			set
			{
				// Reset checked state in all views
				_loading = true;
				for (int i = 0; i < _views.Count; i++)
				{
					if (i != value && _views[i].BoolProperty("Checked", false))
					{
						_views[i]["Checked"] = false;
					}
				}

				// Set checked state in this view
				if (value >= 0 && value < _views.Count)
				{
					_views[value]["Checked"] = true;
				}
				_loading = false;

				NotifyCheckedViewChanged();
			}
		}

		public int IndexOf(string radioButtonText)
		{
			for (int i = 0; i < _views.Count; i++)
			{
				if (_views[i].Text == radioButtonText)
				{
					return i;
				}
			}
			return -1;
		}

		public XRadioButtonView? GetRadioButtonViewAt(int index)
		{
			if (index < 0 || index >= _views.Count)
			{
				return null;
			}

			return _views[index];
		}

		private void View_PropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			if (_loading)
			{
				return;
			}

			if (e.PropertyName == "Checked")
			{
				// Value in view changed, so sync with backing radio button index.
				XRadioButtonView? view = sender as XRadioButtonView;
				if (!XLog.AssertNotNull(view, "view"))
				{
					return;
				}

				// Only a change to checked moves the group; a view turning unchecked leaves the
				// others as they are.
				if (!view.BoolProperty("Checked", false))
				{
					// Checked went false for some reason...
					return;
				}

				int index = _views.IndexOf(view);
				CheckedIndex = index;
			}
		}

		protected void NotifyCheckedViewChanged()
		{
			CheckedViewChanged?.Invoke(this, EventArgs.Empty);
		}

	}
}

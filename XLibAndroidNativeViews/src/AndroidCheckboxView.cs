/*
 * Wraps an Android CheckBox for an XCheckboxView and keeps the checked state in sync in both
 * directions. Text and font changes also recompute the checkbox padding. The constructor builds
 * the control and then runs each property handler once, so the native state starts out matching
 * the model. The _loading flag stops a model-to-control write from echoing back into the model.
 */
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
	public class AndroidCheckboxView : AndroidBaseView, INativeCheckboxView
	{
		public AndroidCheckboxView(Context context, XCheckboxView xCheckboxView)
			: base(context, xCheckboxView)
		{
			_checkbox = new CheckBox(context);
			_checkbox.Focusable = true;
			_checkbox.CheckedChange += _checkbox_CheckedChange;
			// The original left padding is saved before any change, so UpdateControlPadding always
			// starts from it instead of adding offsets on top of earlier ones.
			_savePaddingLeft = _checkbox.PaddingLeft;
			// Converts 10 dp to pixels, rounded to the nearest whole pixel; for example, a density
			// of 2.0 gives 20 px.
			_textSpacing = (int)(10 * this.Resources.DisplayMetrics.Density + 0.5f);

			AddView(_checkbox);
			ContentControl = _checkbox;

			OnXViewTextChanged();
			OnXViewFontChanged();
			OnXViewBackColorChanged();
			OnXViewForeColorChanged();
			OnXViewCheckedChanged();
		}

		protected XCheckboxView _xCheckboxView { get { return (XCheckboxView)XView; } }
		protected override void OnXViewTextChanged()
		{
			base.OnXViewTextChanged();
			UpdateControlPadding();
		}
		protected override void OnXViewFontChanged()
		{
			base.OnXViewFontChanged();
			UpdateControlPadding();
		}

		protected override void OnXViewPropertyChanged(string propertyName)
		{
			if (propertyName == "Checked")
			{
				OnXViewCheckedChanged();
				return;
			}
			base.OnXViewPropertyChanged(propertyName);
		}

		protected virtual void OnXViewCheckedChanged()
		{
			// The flag is raised while the control is written, so the CheckedChange event this
			// write raises is ignored and not copied back into the model.
			_loading = true;
			_checkbox.Checked = _xCheckboxView.Checked;
			_loading = false;
		}

		void _checkbox_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			// Skips events caused by OnXViewCheckedChanged, so only user toggles reach the model.
			if (_loading)
				return;
			_xCheckboxView.Checked = _checkbox.Checked;
		}

		private void UpdateControlPadding()
		{
			// When there is text, leave a space between the checkbox artwork and the text.
			// When there is no text, keep only a small right padding.
			var hasText = !string.IsNullOrEmpty(_xCheckboxView.Text);
			var newLeft = _savePaddingLeft;
			// Worked example with _textSpacing 20: with text, the right padding is 20*2/3 = 13
			// (integer division); without text it is 4.
			var newRight = hasText ? _textSpacing * 2 / 3 : _textSpacing / 5;

			if (Utils.ApiLessThan(17))
			{
				// Below API 17 the text needs extra indentation next to the checkbox artwork.
				if (hasText)
					newLeft += _textSpacing / 2;
			}
			_checkbox.SetPadding(newLeft, _checkbox.PaddingTop, newRight, _checkbox.PaddingBottom);
		}

		private CheckBox _checkbox;
		private int _savePaddingLeft;
		private int _textSpacing;
		private bool _loading;
	}
}

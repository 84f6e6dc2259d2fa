/*
 * Wraps an Android RadioButton for an XRadioButtonView and keeps Checked in sync in both
 * directions. The _loading flag ignores the change event raised by model-driven writes. The
 * constructor runs each property handler once so the control starts out matching the model.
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
	public class AndroidRadioButtonView : AndroidBaseView, INativeRadioButtonView
	{
		public AndroidRadioButtonView(Context context, XRadioButtonView xRadioButtonView)
			: base(context, xRadioButtonView)
		{
			_radioButton = new RadioButton(context);
			_radioButton.Focusable = true;
			// The initial state is set before the CheckedChange handler is attached, so this first
			// assignment cannot write back to the model.
			_radioButton.Checked = _xRadioButtonView.Checked;
			_radioButton.CheckedChange += _radioButton_CheckedChange;

			AddView(_radioButton);
			ContentControl = _radioButton;

			OnXViewTextChanged();
			OnXViewFontChanged();
			OnXViewBackColorChanged();
			OnXViewForeColorChanged();
			OnXViewCheckedChanged();
		}

		protected XRadioButtonView _xRadioButtonView { get { return (XRadioButtonView)XView; } }
		protected override void OnXViewFontChanged()
		{
			if (_radioButton == null)
				return;		// Avoiding crash when the native control is still being constructed.
			base.OnXViewFontChanged();

			// The right padding equals the font size truncated to an integer; for example, 14.6
			// gives 14 px.
			int space = (int)(this.XView.FontSize);
			_radioButton.SetPadding(_radioButton.PaddingLeft, _radioButton.PaddingTop, space, _radioButton.PaddingBottom);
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
			// Writes only when the values differ, so a no-op update raises no CheckedChange event.
			if (_radioButton.Checked != _xRadioButtonView.Checked)
			{
				_loading = true;
				_radioButton.Checked = _xRadioButtonView.Checked;
				_loading = false;
			}
		}

		void _radioButton_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			if (_loading)
				return;
			_xRadioButtonView.Checked = _radioButton.Checked;
		}

		private RadioButton _radioButton;
		private bool _loading;
	}
}

/*
 * A radio button view whose Checked state is a stored property. A change of that property goes
 * through OnPropertyChanged to OnCheckedChanged before the base handler runs. The platform
 * counterpart is created on first access to NativeView and then reused.
 */
using System;
using XLib.Native.Views;

namespace XLib.Views
{
	public class XRadioButtonView : XView
	{
		INativeRadioButtonView? _nativeRadioButtonView;
		private EventHandler<EventArgs>? CheckedChanged;

		/// <summary>
		/// This overload passes a null name to the two-argument constructor.
		/// </summary>
		public XRadioButtonView(string text) : this(null, text)
		{
		}

		public XRadioButtonView(string name, string text) : base(name)
		{
			Text = text;
		}

		/// <summary>
		/// Created once on first access and cached for later calls.
		/// </summary>
		public override INativeView NativeView
		{
			get
			{
				if (_nativeRadioButtonView == null)
				{
					_nativeRadioButtonView = XPlatform.NativeViews.CreateRadioButtonView(this);
				}
				return _nativeRadioButtonView;
			}
		}

		public bool Checked
		{
			get => BoolProperty("Checked", false);
			set => SetProperty("Checked", value);
		}

		protected override void OnPropertyChanged(string propertyName)
		{
			if (propertyName == "Checked")
			{
				OnCheckedChanged();
			}

			base.OnPropertyChanged(propertyName);
		}

		protected virtual void OnCheckedChanged()
		{
			CheckedChanged?.Invoke(this, EventArgs.Empty);
		}

	}
}

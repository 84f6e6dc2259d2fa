/*
 * Checkbox backed by a native control created on first NativeView access. The Checked state lives
 * in the property store, and every "Checked" property change raises CheckedChanged before the base
 * class handles the change.
 */
using XLib.Drawing;
using System;
using XLib.Native.Views;

namespace XLib.Views
{
    public class XCheckboxView : XView
    {
        private INativeCheckboxView _nativeCheckboxView;

        public event EventHandler<EventArgs> CheckedChanged;

        public XCheckboxView()
            : this(null, "")
        {
        }

        public XCheckboxView(string text)
            : this(null, text)
        {
        }

        public XCheckboxView(string name, string text)
            : base(name)
        {
            Text = text;
        }

        public override INativeView NativeView
        {
            get
            {
                if (_nativeCheckboxView == null)
                    _nativeCheckboxView = XPlatform.NativeViews.CreateCheckboxView(this);
                return _nativeCheckboxView;
            }
        }

        public bool Checked
        {
            // Reads false until a value has been stored.
            get { return BoolProperty("Checked", false); }
            set { SetProperty("Checked", value); }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            // The event fires before the base handler runs.
            if (propertyName == "Checked")
                OnCheckedChanged();
            base.OnPropertyChanged(propertyName);
        }

        protected virtual void OnCheckedChanged()
        {
            // Without subscribers nothing happens; subclasses can override to react without
            // subscribing.
            if (CheckedChanged != null)
                CheckedChanged(this, EventArgs.Empty);
        }
    }
}

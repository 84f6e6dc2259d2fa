using System;
using XLib;
using XLib.Native.Views;

namespace XLib.Views
{
    /// <summary>
    /// Provides native OS message box support.  A message box does not provide
    /// a native UI for the app for interacting with the messages.  Messages can be 
    /// notifications and an Ok button or a Yes/No dialog.
    /// </summary>
    public class XMessageBox
    {
        public XMessageBox()
        {
            this.Text = "Alert!";
            this.Caption = XPlatform.AppLongName;
            this.Buttons = XMessageBoxButtons.Ok;
            this.CustomButtons = null;
            // -1 means no custom button acts as accept or cancel, because a 0-based index never
            // equals -1.
            this.CustomAcceptButtonIndex = -1;
            this.CustomCancelButtonIndex = -1;
        }

        public string Text { get; set; }
        public XView DialogView { get; set; }
        public string Caption { get; set; }
        public XMessageBoxButtons Buttons { get; set; }
        public string[] CustomButtons { get; set; }


        public int CustomAcceptButtonIndex { get; set; }

        public int CustomCancelButtonIndex { get; set; }

        public int CustomButtonClickedIndex { get; internal set; }


        public INativeMessageBox NativeMessageBox
        {
            get
            {
                // The native message box must only be created and fetched on the UI thread.
                XLog.AssertOnUIThread();
                if (_nativeMessageBox == null)
                    _nativeMessageBox = XPlatform.NativeViews.CreateNativeMessageBox(this);
                return _nativeMessageBox;
            }
        }

        public void Show()
        {
            // Show can be called from any thread; the native box is created and shown on the UI
            // thread.
            XObject.RunOnUIThread(() =>
            {
                if (XLog.Assert(this.NativeMessageBox != null, "Platform does not support a Native Message Box."))
                {
                    this.NativeMessageBox.Show();
                }
                else
                {
                    // When no native box can be created, the message box reports a cancel, so
                    // callers waiting for a result still get one.
                    OnCancelClicked();
                }
            });
        }

        public void Show(string text)
        {
            this.Text = text;
            this.Show();
        }

        public void Show(string text, string caption)
        {
            this.Text = text;
            this.Caption = caption;
            this.Show();
        }

        public void Show(string text, string caption, XMessageBoxButtons buttons)
        {
            this.Text = text;
            this.Caption = caption;
            this.Buttons = buttons;
            this.Show();
        }

        public void Close()
        {
            // Close reads NativeMessageBox, which asserts that it is running on the UI thread.
            this.NativeMessageBox.Close();
        }

        /// <summary>
        /// Called when the Ok button has been clicked on the native message box.
        /// </summary>
        public virtual void OnOkClicked()
        {
            this.OkClicked?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> OkClicked;

        /// <summary>
        /// Called when the Cancel button has been clicked on the native message box.
        /// </summary>
        public virtual void OnCancelClicked()
        {
            this.CancelClicked?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<EventArgs> CancelClicked;


        /// <summary>
        /// Called when a custom button has been clicked on the native message box.
        /// </summary>
        /// <param name="buttonIndex">0-based index of button in the CustomButtons array that was clicked</param>
        public virtual void OnCustomButtonClicked(int buttonIndex)
        {
            bool doClose = false;
            // A box that holds a DialogView stays open after an ordinary custom button; only the
            // accept and cancel buttons close it.
            if (this.DialogView == null)
            {
                // no dialog, close this message box
                doClose = true;
            }
            // The index is stored before CustomButtonClicked fires, so handlers can read it.
            CustomButtonClickedIndex = buttonIndex;
            this.CustomButtonClicked?.Invoke(this, EventArgs.Empty);

            if (buttonIndex == this.CustomAcceptButtonIndex)
            {
                // treat accept button as Ok
                doClose = true;
                // The accept button raises OkClicked directly rather than through OnOkClicked, so
                // overrides of OnOkClicked are not called.
                this.OkClicked?.Invoke(this, EventArgs.Empty);
            }
            else if (buttonIndex == this.CustomCancelButtonIndex)
            {
                // treat cancel button as Cancel
                doClose = true;
                this.CancelClicked?.Invoke(this, EventArgs.Empty);
            }

            if (doClose)
                Close();
        }

        public event EventHandler<EventArgs> CustomButtonClicked;


        private INativeMessageBox _nativeMessageBox;
    }
}

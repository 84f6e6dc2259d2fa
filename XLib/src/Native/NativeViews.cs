namespace XLib.Native
{
    using Native.Views;
    using System.Drawing;
    using XLib.Views;

    public abstract class NativeViews
    {
        /// <summary>
        /// Send a general message to the user. Just did something successfully with no error.
        /// <para>Notification is the lowest level of message. From lowest to highest: notification, message, warning, error and alert</para>
        /// <para>Native implementation is optional and shows nothing by default.</para>
        /// </summary>
        /// <param name="message"></param>
        public abstract void NotificationMessage(string message);
        /// <summary>
        /// The default logs an error and returns null when the platform has no message box.
        /// </summary>
        public virtual INativeMessageBox CreateNativeMessageBox(XMessageBox xMessageBox)
        {
            XLog.Error("Message Box is not implemented on this platform.");
            return null;
        }
        /// <summary>
        /// Called by the application to indicate it's main view.
        /// <para>For Android this method will call Activity.SetContentView.</para>
        /// </summary>
        public abstract XView AppView { set; }
        /// <summary>
        /// Defaults match a 96 DPI desktop display at scale 1. Platforms are expected to overwrite
        /// them in Init.
        /// </summary>
        public float XDpi = 96f;
        public float YDpi = 96f;
        public float DevicePixelScaling = 1f;
        /// <summary>
        /// Defaults to empty string, which uses system default.
        /// </summary>
        public string DefaultFontName = "";
        public float DefaultFontSize = 12f;
        public float DefaultNativeFontSize = 12f;
        public Color DefaultTextColor = Color.FromArgb(76, 76, 76);
        public Color DefaultBackColor = Color.WhiteSmoke;
        /// <summary>
        /// The distance from the touch-down point before a touch counts as a drag. Units follow the
        /// platform's touch coordinates.
        /// </summary>
        public int DragStartThreshold = 10;
        /// <summary>
        /// Initialises the views plugin.
        /// <para>It is important that this is called after the application's UI framework is initialised (e.g. on Android after app context set).</para>
        /// </summary>
        public abstract void Init();
        public abstract XUserInterfaceIdiom UserInterfaceIdiom { get; }
        public abstract XOrientation DeviceOrientation { get; }
        public abstract INativeLayoutView CreateLayoutView(XLayoutView xLayoutView);
        public abstract INativeTextView CreateTextView(XTextView xTextView);
        public abstract INativeTextEditView CreateTextEditView(XTextEditView xTextEditView);
        public abstract INativeButtonView CreateButtonView(XButtonView xButtonView);
        public abstract INativeCheckboxView CreateCheckboxView(XCheckboxView xCheckboxView);
        public abstract INativeRadioButtonView CreateRadioButtonView(XRadioButtonView xRadioButtonView);
        public abstract INativeCustomView CreateCustomView(XCustomView xCustomView);
    }
}

namespace XLib.Native.Tweaks
{
    using System.Drawing;
    using XLib.Drawing;

    /// <summary>
    /// Per-platform behaviour switches. Each platform reads only its own section.
    /// </summary>
    public class PlatformTweaks
    {
        public PlatformTweaksAndroid Android = new PlatformTweaksAndroid();
        public PlatformTweaksWinForms WinForms = new PlatformTweaksWinForms();
    }

    public class PlatformTweaksAndroid
    {
        /// <summary>
        /// Set to true to make Android buttons show text in all caps.
        /// <para>This is old 2.2 style, e.g. for Samsung I9000s.</para>
        /// <para>Defaults to false, for new style 4.0 buttons.</para>
        /// </summary>
        public bool ButtonAllCaps;

        /// <summary>
        /// Android text edit fires key pressed events for entering text.
        /// <para>In addition AutocompleteCharAdded, AutocompleteCharDeleted and PasteAdded events are fired for auto-complete and text paste.</para>
        /// <para>Set this to true to raise KeyPressed events in response to AutocompleteCharAdded, AutocompleteCharDeleted and PasteAdded.</para>
        /// </summary>
        public bool RaiseKeyPressEventsOnTextEditAutocompleteAndPaste;

        /// <summary>
        /// Requires the back action twice before the app exits.
        /// </summary>
        public bool NavigateBackTwiceToExit;
    }

    public class PlatformTweaksWinForms
    {
        /// <summary>
        /// If true the WinForms main window position and size are saved to XPlatform.AppSettings and set to the same value when restarted.
        /// </summary>
        public bool SaveAndRestoreMainWindowPosition = true;

        /// <summary>
        /// None means no extra debug key is mapped to back navigation.
        /// </summary>
        public XKeys DebugNavigateBackKeys = XKeys.None;
        /// <summary>
        /// Window client sizes in pixels used to simulate portrait and landscape devices on the
        /// desktop.
        /// </summary>
        public Size PortraitClientSize = new Size(432, 717);
        public Size LandscapeClientSize = new Size(800, 500);

        /// <summary>
        /// true makes <see cref="XKeys.Escape"/> behave the same as back key on Android.
        /// </summary>
        public bool UseEscapeKeyToNavigateBack = true;

        /// <summary>
        /// Custom dialog sizes for each orientation on the desktop.
        /// </summary>
        public Size CustomDialogPortraitSize = new Size(500, 800);
        public Size CustomDialogLandscapeSize = new Size(800, 500);
    }
}

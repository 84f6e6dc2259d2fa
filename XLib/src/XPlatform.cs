using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using XLib.Drawing;
using XLib.Native;
using XLib.Native.Tweaks;
using XLib.Views;

namespace XLib
{
    public static class XPlatform
    {
        static XApplication _appInstance = null;

        public static event XVoidMethod OnApplicationChanged;

        public static readonly bool IsDebugBuild = false;

        /// <summary>
        /// When a views layer is given, Init has to run on the UI thread so that the captured
        /// SynchronizationContext is the UI one; console apps skip this check. The application is
        /// cleared through the field rather than the Application setter, so no AppView sync and no
        /// OnApplicationChanged happen here.
        /// </summary>
        public static void Init (NativePlatform nativePlatform, NativeViews nativeViews = null)
        {
            if (nativeViews != null) {
                XLog.AssertNotNull (System.Threading.SynchronizationContext.Current,
                                    "SynchronizationContext.Current is null: XPlatform.Init() was not called on the main/UI thread!");
            }
            XObject.SetUISynchronizationContext (System.Threading.SynchronizationContext.Current);

            _appInstance = null;

            Tweaks = new PlatformTweaks ();
            Native = nativePlatform;
            NativeViews = nativeViews;
            FileSystem = nativePlatform.NativeFileSystem;

            IsConsoleApp = (nativeViews == null);

            // Only a views layer has a user interface idiom, and it is read after nativeViews.Init
            // has run.
            if (nativeViews != null) {
                nativeViews.Init ();
                UserInterfaceIdiom = nativeViews.UserInterfaceIdiom;
            }
        }

        public static bool IsConsoleApp { get; private set; }

        public static event XVoidMethod DevicePause;
        public static event XVoidMethod DeviceResume;
        public static event XVoidMethod DeviceDestroy;
        public static event XVoidMethod UserInterfaceIdiomChanged;

        /// <summary>
        /// Exceptions from handlers are logged rather than rethrown, so the caller continues. A
        /// throwing handler does end the invocation, though, so handlers after it in the list do
        /// not run for that notification.
        /// </summary>
        public static void NotifyDevicePause ()
        {
            try {
                DevicePause?.Invoke ();
            }
            catch (Exception ex) {
                XLog.Error (ex);
            }
        }

        public static void NotifyDeviceResume ()
        {
            try {
                DeviceResume?.Invoke ();
            }
            catch (Exception ex) {
                XLog.Error (ex);
            }
        }

        public static void NotifyDeviceDestroy ()
        {
            try {
                DeviceDestroy?.Invoke ();
            }
            catch (Exception ex) {
                XLog.Error (ex);
            }
        }

        public static NativePlatform Native { get; private set; }
        public static NativeViews NativeViews { get; private set; }
        public static NativeFileSystem FileSystem { get; private set; }

        public static XApplication Application {
            get { return _appInstance; }
            // Assigning the same instance does nothing. Otherwise the AppViewChanged handler moves
            // from the old application to the new one, NativeViews.AppView is synced at once, and
            // OnApplicationChanged fires. Assigning null clears the native app view.
            set {
                if (_appInstance == value)
                    return;

                if (_appInstance != null) {
                    _appInstance.AppViewChanged -= _appInstance_AppViewChanged;
                }

                _appInstance = value;

                if (_appInstance != null) {
                    _appInstance.AppViewChanged += _appInstance_AppViewChanged;
                }

                _appInstance_AppViewChanged ();

                if (OnApplicationChanged != null)
                    OnApplicationChanged ();
            }
        }

        public static Assembly EntryAssembly { get; set; }

        /// <summary>
        /// Mirrors the current application's view into the native views layer, or sets it to null
        /// when there is no application. Console apps have no views layer, so then it does nothing.
        /// </summary>
        static void _appInstance_AppViewChanged ()
        {
            if (NativeViews != null) {
                if (_appInstance != null) {
                    NativeViews.AppView = _appInstance.AppView;
                }
                else {
                    NativeViews.AppView = null;
                }
            }
        }

        /// <summary>
        /// When an application is set, a null name from it becomes "" rather than falling back to
        /// the assembly attributes. The fallback applies only when no application is set.
        /// </summary>
        public static string AppShortName {
            get {
                if (Application != null)
                    return Application.AppShortName ?? "";
                return AssemblyShortName;
            }
        }
        /// <summary>
        /// Reads the attribute from XApplication.ApplicationAssembly, or from EntryAssembly when
        /// that is null. When both are null, the helper returns "".
        /// </summary>
        public static string AssemblyShortName {
            get {
                return XUtils.GetAssemblyAppShortName (XApplication.ApplicationAssembly
                                                       ?? EntryAssembly);
            }
        }

        public static string AppLongName {
            get {
                if (Application != null)
                    return Application.AppLongName ?? "";
                return AssemblyLongName;
            }
        }
        public static string AssemblyLongName {
            get {
                return XUtils.GetAssemblyAppLongName (XApplication.ApplicationAssembly
                                                      ?? EntryAssembly);
            }
        }

        public static string AppCompanyName {
            get {
                if (Application != null)
                    return Application.CompanyName ?? "";
                return AssemblyCompanyName;
            }
        }
        public static string AssemblyCompanyName {
            get {
                return XUtils.GetAssemblyCompanyName (XApplication.ApplicationAssembly
                                                      ?? EntryAssembly);
            }
        }
        public static string AppCopyright {
            get {
                if (Application != null)
                    return Application.Copyright ?? "";
                return AssemblyCopyright;
            }
        }
        public static string AssemblyCopyright {
            get {
                return XUtils.GetAssemblyCopyright (XApplication.ApplicationAssembly
                                                    ?? EntryAssembly);
            }
        }

        public static string AppVersion {
            get {
                if (Application != null)
                    return Application.AppVersion ?? "";
                return AssemblyAppVersion;
            }
        }
        public static string AssemblyAppVersion {
            get {
                return XUtils.GetAssemblyAppVersion (XApplication.ApplicationAssembly
                                                     ?? EntryAssembly);
            }
        }

        // set to customize how ISettings are created/loaded/saved
        public static string AppSettingsAppShortName = null;
        public static string AppSettingsCompanyName = null;

        /// <summary>
        /// The AppSettings* fields override the names used for settings. For example, with
        /// AppSettingsCompanyName left null, the company name comes from AppCompanyName.
        /// </summary>
        public static ISettings AppSettings (bool autoCommitChanges = true)
        {
            return Native.AppSettings (autoCommitChanges,
                                       AppSettingsAppShortName ?? AppShortName,
                                       AppSettingsCompanyName ?? AppCompanyName);
        }

        public static XFontMetrics GetFontMetrics (XFont font)
        {
            return Native.GetFontMetrics (font);
        }

        public static System.Drawing.Size MeasureText (XFont xfont, string text, int availableWidth = 1610612733, bool wordWrap = true)
        {
            return Native.MeasureText (xfont, text, availableWidth, wordWrap);
        }

        public static XGraphicsPath NewGraphicsPath ()
        {
            return Native.NewGraphicsPath ();
        }

        public static XBitmap NewBitmap ()
        {
            return Native.NewBitmap ();
        }

        /// <summary>
        /// Needs NativeViews, which Init leaves null in console apps; the same holds for
        /// DeviceOrientation and NotificationMessage.
        /// </summary>
        public static string DefaultFontName {
            get { return NativeViews.DefaultFontName; }
        }

        public static float DefaultFontSize {
            get { return NativeViews.DefaultFontSize; }
        }

        /// <summary>
        /// The backing field is nullable, so the first assignment always differs from null and
        /// raises UserInterfaceIdiomChanged. Later assignments raise it only when the idiom
        /// actually changes.
        /// </summary>
        static XUserInterfaceIdiom? _userInterfaceIdiom = null;
        public static XUserInterfaceIdiom UserInterfaceIdiom {
            set {
                if (_userInterfaceIdiom != value) {
                    _userInterfaceIdiom = value;
                    UserInterfaceIdiomChanged?.Invoke ();
                }
            }
        }

        public static XOrientation DeviceOrientation {
            get { return NativeViews.DeviceOrientation; }
        }

        public static bool IsNetworkAvailable ()
        {
            return Native.IsNetworkAvailable ();
        }

        /// <summary>
        /// Native is checked for null, so logging works before Init. Without a views layer (a
        /// console app, or before Init), the message is also written to the console.
        /// </summary>
        public static void LogMessage (XLogLevel logLevel, string message)
        {
            if (Native != null)
                Native.LogMessage (logLevel, message);

            if (NativeViews == null)
                Console.WriteLine (message);
        }

        public static bool IsWindows {
            get { return Native.PlatformOS == "Windows"; }
        }

        /// <summary>
        /// Both the Android and AndroidEmulator OS names count as Android.
        /// </summary>
        public static bool IsAndroid {
            get { return Native.PlatformOS == "Android" || Native.PlatformOS == "AndroidEmulator"; }
        }

        public static string DeviceId {
            get { return Native.DeviceId; }
        }

        public static void NotificationMessage (string message)
        {
            NativeViews.NotificationMessage (message);
        }

        public static bool HasPermission (XPermission permission)
        {
            return Native.HasPermission (permission);
        }

        /// <summary>
        /// Wraps the single permission in an array for the native multi-permission request, and
        /// passes the optional callback through unchanged.
        /// </summary>
        public static void RequestPermission (XPermission permission, Action<XPermission[], bool> onRequestFinished = null)
        {
            Native.RequestPermissions (new XPermission[] { permission }, onRequestFinished);
        }

        public static PlatformTweaks Tweaks { get; private set; }

        /// <summary>
        /// Caches each assembly's manifest resource names after the first lookup, so later lookups
        /// in that assembly skip the reflection call.
        /// </summary>
        static Dictionary<Assembly, string[]> _resourcesByAssembly = new Dictionary<Assembly, string[]> ();

        static string[] AssemblyResourceList (Assembly assembly)
        {
            // On failure the error is logged and an empty list is returned. Nothing is cached in
            // that case, so the next call tries again.
            try {
                string[] resources;
                if (!_resourcesByAssembly.TryGetValue (assembly, out resources)) {
                    _resourcesByAssembly[assembly] = resources
                        = assembly.GetManifestResourceNames ();
                }
                return resources;
            }
            catch (Exception ex) {
                XLog.Error (ex, "Failed to load resource list");
                return new string[0];
            }
        }

        public static Stream GetEmbeddedResourceStream (Assembly assembly, string resourceFileName)
        {
            try {
                // Manifest resource names use dots between folders, so a path such as
                // Images\logo.png becomes Images.logo.png before matching.
                resourceFileName = resourceFileName.Replace ('\\', '.');

                // Matching is by suffix and ignores case, so the caller does not need to supply
                // the namespace prefix.
                var resources = AssemblyResourceList (assembly)
                    .Where (x => x.EndsWith (resourceFileName, StringComparison.InvariantCultureIgnoreCase))
                    .ToArray ();

                string resource = null;

                if (resources.Count () != 0) {
                    if (resources.Count () == 1) {
                        resource = resources[0];
                    }
                    else {
                        // When several names match, the first one whose suffix starts at a dot
                        // wins: for logo.png, App.Images.logo.png is chosen over
                        // App.Images.biglogo.png. If no match starts at a dot, the ambiguity is
                        // logged and null is returned.
                        foreach (var res in resources) {
                            if (res.EndsWith ("." + resourceFileName, StringComparison.InvariantCultureIgnoreCase)) {
                                resource = res;
                                break;
                            }
                        }
                        if (resource == null) {
                            XLog.Error ("Multiple resources ending with '{0}' found: {1}{2}",
                                          resourceFileName,
                                          Environment.NewLine,
                                          string.Join (Environment.NewLine, resources));
                        }
                    }
                }

                // No match, or an ambiguity that cannot be resolved, gives null rather than an
                // exception. Other failures, including a null file name, are logged and also give
                // null.
                if (resource == null) {
                    return null;
                }

                return assembly.GetManifestResourceStream (resource);
            }
            catch (Exception ex) {
                XLog.Error (ex, "Failed to load resource '{0}'", resourceFileName);
                return null;
            }
        }
    }
}

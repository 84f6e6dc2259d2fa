/*
 * Holds the application's names and its top view, and raises AppViewChanged when a different view
 * is assigned; building any instance also stores its runtime type's assembly in a static property.
 */
using System.Reflection;

using XLib.Views;

namespace XLib
{
    /// <summary>
    /// The application: its names and its top view. XPlatform.Application shows AppView through
    /// NativeViews and follows AppViewChanged.
    /// </summary>
    public class XApplication : XObject
    {
        public static Assembly ApplicationAssembly { get; set; }

        public XApplication ()
        {
            // GetType returns the derived class, so a subclass records its own assembly rather
            // than XLib's.
            ApplicationAssembly = GetType ().Assembly;
        }

        public event XVoidMethod AppViewChanged;

        XView _appView;
        public XView AppView {
            get { return _appView; }
            set {
                // Assigning the view already held raises nothing.
                if (_appView == value)
                    return;
                _appView = value;
                AppViewChanged?.Invoke ();
            }
        }

        public string AppShortName { get; set; }
        public string AppLongName { get; set; }
        public string CompanyName { get; set; }
        public string Copyright { get; set; }
        public string AppVersion { get; set; }
    }
}

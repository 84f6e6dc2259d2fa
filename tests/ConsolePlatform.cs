/*
 * Gives the tests a NativePlatform with no device behind it. Init installs a new instance
 * process-wide through XPlatform.Init and returns it, so a test can inspect the Logged list that
 * LogMessage appends to. The other members return fixed values: null, false, an empty size, an
 * empty id or the name Console.
 */
using System.Collections.Generic;
using System.Drawing;

using XLib;
using XLib.Drawing;
using XLib.Native;

namespace XLib.Tests
{
    /// <summary>
    /// A console-mode platform for the tests: it keeps what is logged; everything else is unused.
    /// </summary>
    class ConsolePlatform : NativePlatform
    {
        /// <summary>
        /// Keeps level and message in call order, and tests compare it with expected sequences;
        /// this class never clears it.
        /// </summary>
        public readonly List<(XLogLevel Level, string Message)> Logged = new List<(XLogLevel, string)> ();

        public static ConsolePlatform Init ()
        {
            var platform = new ConsolePlatform ();
            // Each Init installs a fresh instance, so a test sees only what was logged after its
            // own call.
            XPlatform.Init (platform);
            return platform;
        }

        public override NativeFileSystem NativeFileSystem => null;
        public override string PlatformOS => "Console";
        public override string DeviceId => "";
        public override ISettings AppSettings (bool autoCommitChanges, string appShortName, string appCompanyName) => null;
        public override XFontMetrics GetFontMetrics (XFont xfont) => null;
        public override Size MeasureText (XFont xfont, string text, int availableWidth, bool wordWrap) => Size.Empty;
        public override XGraphicsPath NewGraphicsPath () => null;
        public override bool IsNetworkAvailable () => false;
        public override void LogMessage (XLogLevel logLevel, string message) => Logged.Add ((logLevel, message));
    }
}

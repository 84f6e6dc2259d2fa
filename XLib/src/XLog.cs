/*
 * Sends formatted messages and assertion failures to XPlatform.LogMessage at a chosen level; each
 * public method ends in that one call, and Format builds the text without throwing.
 */
using System;

namespace XLib
{
    /// <summary>
    /// Logging and assertions. Every message goes out through XPlatform.LogMessage at its level;
    /// the asserts return the condition they test, so callers can write
    /// <c>if (!XLog.Assert (x)) return;</c>.
    /// </summary>
    public static class XLog
    {
        /// <summary>
        /// Gives an empty string for a null format, and the format unchanged when there are no args
        /// or string.Format rejects it, e.g. "{x}" with one arg stays "{x}".
        /// </summary>
        static string Format (string format, object[] args)
        {
            if (format == null)
                return "";
            if (args == null || args.Length == 0)
                return format;
            try {
                return string.Format (format, args);
            }
            catch (FormatException) {
                return format;
            }
        }

        public static void Error (string format, params object[] args)
        {
            XPlatform.LogMessage (XLogLevel.Error, Format (format, args));
        }

        public static void Error (Exception ex, string format = null, params object[] args)
        {
            var message = Format (format, args);
            if (ex != null)
                message = (message.Length > 0 ? message + ": " : "") + ex;
            XPlatform.LogMessage (XLogLevel.Error, message);
        }

        public static void Warning (string format, params object[] args)
        {
            XPlatform.LogMessage (XLogLevel.Warning, Format (format, args));
        }

        /// <summary>
        /// The message skips Format, so braces in it are kept as written.
        /// </summary>
        public static void InternalError (string message)
        {
            XPlatform.LogMessage (XLogLevel.InternalError, message);
        }

        public static void NotSupported (object source, string what)
        {
            // Source is written through its ToString, and the level is Error, not a level of its
            // own.
            XPlatform.LogMessage (XLogLevel.Error, string.Format ("{0}: {1} is not supported", source, what));
        }

        public static bool Assert (bool condition, string format = null, params object[] args)
        {
            if (!condition)
                XPlatform.LogMessage (XLogLevel.Error, "Assertion failed" + (format != null ? ": " + Format (format, args) : ""));
            return condition;
        }

        public static bool AssertNotNull (object value, string name)
        {
            // For name "view" a null value logs "Assertion failed: view is null".
            return Assert (value != null, "{0} is null", name);
        }

        public static bool AssertArgumentNotNull (object value, string name)
        {
            return Assert (value != null, "argument {0} is null", name);
        }

        public static bool AssertOnUIThread ()
        {
            return Assert (XObject.OnUIThread, "not on the UI thread");
        }
    }
}

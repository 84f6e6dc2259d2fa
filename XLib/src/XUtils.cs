/*
 * Extension and helper methods with no shared state. They cover writing and reading fixed-width
 * ISO-style date and time text, zero padding of integers, conversion between colors and hue,
 * saturation and lightness, and color blending. They also place content inside a container by one
 * of nine alignments, read app metadata from assembly attributes, and apply a byte-wise XOR to
 * Base64 text. ToIsoDateTime writes the layout that FromIsoDateTime reads, and AlignContent
 * positions the result of ScaleToFitRectangle.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;


namespace XLib
{
    using XLib.Drawing;
    using XLib.Views;

    public static class XUtils
    {
        /// <summary>
        /// Converting to UTC first means a Local value and a Utc value for the same instant give
        /// the same ticks. ToUniversalTime treats an Unspecified value as local time.
        /// </summary>
        public static long UtcTicks (this DateTime dt)
        {
            return dt.ToUniversalTime ().Ticks;
        }

        /// <summary>
        /// Counts whole days since the start of DateTime's range. Integer division drops the time
        /// of day, and Kind is ignored.
        /// </summary>
        public static long SerialDate (this DateTime dt)
        {
            return dt.Ticks / TimeSpan.TicksPerDay;
        }

        public static string ToHMSString (this DateTime dt)
        {
            return dt.ToString ("HH:mm:ss");
        }

        /// <summary>
        /// Pads the year to four digits and the month and day to two each. A null or empty
        /// separator joins the three parts with nothing between them.
        /// </summary>
        public static string ToYMD (this DateTime dt, string separator = "-")
        {
            var sb = new StringBuilder ();
            sb.Append (FormatInt (dt.Year, 4));
            if (!string.IsNullOrEmpty (separator))
                sb.Append (separator);
            sb.Append (FormatInt (dt.Month, 2));
            if (!string.IsNullOrEmpty (separator))
                sb.Append (separator);
            sb.Append (FormatInt (dt.Day, 2));
            return sb.ToString ();
        }

        /// <summary>
        /// Produces fixed-width output that FromIsoDateTime can read back. Milliseconds appear only
        /// when they are non-zero, and the trailing Z only for Utc values, so Local and Unspecified
        /// values carry no offset.
        /// </summary>
        public static string ToIsoDateTime (this DateTime dt, bool includeTime = true, bool includeMillis = true)
        {
            var sb = new StringBuilder ();
            sb.Append (FormatInt (dt.Year, 4));
            sb.Append ("-");
            sb.Append (FormatInt (dt.Month, 2));
            sb.Append ("-");
            sb.Append (FormatInt (dt.Day, 2));
            if (includeTime) {
                sb.Append ("T");
                sb.Append (FormatInt (dt.Hour, 2));
                sb.Append (":");
                sb.Append (FormatInt (dt.Minute, 2));
                sb.Append (":");
                sb.Append (FormatInt (dt.Second, 2));
                if (includeMillis && dt.Millisecond > 0) {
                    sb.Append (".");
                    sb.Append (FormatInt (dt.Millisecond, 3));
                }
                if (dt.Kind == DateTimeKind.Utc) {
                    sb.Append ("Z");
                }
            }
            return sb.ToString ();
        }

        public static string ToIsoDate (this DateTime dt)
        {
            return dt.ToIsoDateTime (false, true);
        }

        /// <summary>
        /// Reads each field at a fixed position without checking the separators: the year at 0–3,
        /// the month at 5–6 and the day at 8–9. When a T is present, it also reads the hour, minute
        /// and second at 11, 14 and 17. Any bad field is logged and gives DateTime.MinValue.
        /// </summary>
        public static DateTime FromIsoDateTime (string datetime)
        {
            if (string.IsNullOrEmpty (datetime) || datetime.Length < 10) {
                XLog.Error ("Invalid date/time string: '{0}'", datetime);
                return DateTime.MinValue;
            }
            if (!int.TryParse (datetime.Substring (0, 4), out var Y)
                || !int.TryParse (datetime.Substring (5, 2), out var M)
                || !int.TryParse (datetime.Substring (8, 2), out var D)) {
                XLog.Error ("Invalid date/time string: '{0}'", datetime);
                return DateTime.MinValue;
            }
            // The day is checked against its month, so "2021-02-30" is refused like other bad input.
            if (Y < 1 || Y > 9999 || M < 1 || M > 12 || D < 1 || D > DateTime.DaysInMonth (Y, M)) {
                XLog.Error ("Invalid date/time string: '{0}'", datetime);
                return DateTime.MinValue;
            }
            var cd = datetime.ToLowerInvariant ();
            int h = 0, m = 0, s = 0, ms = 0;
            // The T test runs on the lower-cased copy, so a T or t anywhere turns on time parsing,
            // which then needs at least 19 characters.
            if (cd.Contains ("t")) {
                if (datetime.Length < 19
                    || !int.TryParse (datetime.Substring (11, 2), out h)
                    || !int.TryParse (datetime.Substring (14, 2), out m)
                    || !int.TryParse (datetime.Substring (17, 2), out s)
                    || h < 0 || h > 23 || m < 0 || m > 59 || s < 0 || s > 59) {
                    XLog.Error ("Invalid date/time string: '{0}'", datetime);
                    return DateTime.MinValue;
                }
                // Only the first three fraction digits are read, and only when the string is long
                // enough to hold them. A shorter fraction such as .5 near the end leaves
                // milliseconds at 0.
                if (cd.Contains (".") && datetime.Length >= 23) {
                    if (!int.TryParse (datetime.Substring (20, 3), out ms)) {
                        XLog.Error ("Invalid date/time string: '{0}'", datetime);
                        return DateTime.MinValue;
                    }
                }
            }
            // A Z anywhere, in either case, makes the result Utc; otherwise it is Local, never
            // Unspecified.
            var kind = cd.Contains ("z") ? DateTimeKind.Utc : DateTimeKind.Local;
            return new DateTime (Y, M, D, h, m, s, ms, kind);
        }

        /// <summary>
        /// Cuts the text at the first T or t, so any time part and Z are dropped. The result is
        /// midnight in Local time.
        /// </summary>
        public static DateTime FromIsoDate (string datetime)
        {
            return FromIsoDateTime (datetime.Split ('t', 'T') [0]);
        }

        public static string InnermostMessage (this Exception ex)
        {
            var current = ex;
            // Follows the InnerException links to the last exception in the chain and returns its
            // message. With no inner exception, the result is ex.Message.
            while (current.InnerException != null) {
                current = current.InnerException;
            }
            return current.Message;
        }

        /// <summary>
        /// Prefixes nine zeros and keeps the rightmost widthZeroPadded characters, so FormatInt(7,
        /// 3) gives 007. Negative numbers are padded with spaces instead: FormatInt(-5, 4) gives
        /// two spaces then -5. A number already at least as wide is returned unchanged; for
        /// example, FormatInt(12345, 4) gives 12345.
        /// </summary>
        public static string FormatInt (int number, int widthZeroPadded)
        {
            var num = number.ToString ();
            var len = num.Length;
            if (widthZeroPadded > len) {
                if (number < 0) {
                    num = "         " + number;
                }
                else {
                    num = "000000000" + number;
                }
                num = num.Substring (num.Length - widthZeroPadded);
            }
            return num;
        }

        public static void ToHSB (this System.Drawing.Color c, out float h, out float s, out float b)
        {
            // A hue of exactly 360 is folded to 0, keeping hue in [0, 360). Brightness here is
            // GetBrightness, the (max+min)/2 lightness that ColorFromHSB inverts.
            h = c.GetHue ();
            if (h == 360.0f) {
                h = 0;
            }
            s = c.GetSaturation ();
            b = c.GetBrightness ();
        }

        /**
         * Beware of rounding errors when saving HSB separately from RBG and then converting back
         */

        public static System.Drawing.Color ColorFromHSB (float h, float s, float b)
        {
            XLog.Assert (!(0 > h || 360 < h));
            XLog.Assert (!(0 > s || 1 < s));
            XLog.Assert (!(0 > b || 1 < b));

            // Zero saturation gives a gray whose three channels all equal b scaled to 0–255.
            if (0 == s) {
                return System.Drawing.Color.FromArgb (Convert.ToInt32 (b * 255), Convert.ToInt32 (b * 255), Convert.ToInt32 (b * 255));
            }

            float fMax, fMid, fMin;
            int iSextant, iMax, iMid, iMin;

            // These are the HSL bounds, the brightest and darkest channel as fractions. For
            // example, b = 0.5 and s = 1 give fMax 1 and fMin 0.
            if (0.5 < b) {
                fMax = b - (b * s) + s;
                fMin = b + (b * s) - s;
            }
            else {
                fMax = b + (b * s);
                fMin = b - (b * s);
            }

            // The sextant, 0 to 5, decides which channel is largest and which is smallest. A hue
            // of 360 gives 6, which the default case treats like sextant 0.
            iSextant = (int)Math.Floor (h / 60f);

            // Hues of 300 and above are shifted below zero so that sextant 5 is measured from 360.
            // For example, h = 330 becomes -0.5 after division and gives (255, 0, 128).
            if (300 <= h) {
                h -= 360;
            }
            // Turns h into the middle channel's offset within its sextant pair. For h = 30 the
            // offset is 0.5, so fMid = 0.5 and the result is (255, 128, 0); for h = 90 it is -0.5,
            // giving (128, 255, 0). Convert.ToInt32 rounds half to even, so 127.5 becomes 128.
            h /= 60;
            h -= 2 * (float)Math.Floor ((iSextant + 1) % 6 / (float)2);

            if (0 == iSextant % 2) {
                fMid = h * (fMax - fMin) + fMin;
            }
            else {
                fMid = fMin - h * (fMax - fMin);
            }

            iMax = Convert.ToInt32 (fMax * 255);
            iMid = Convert.ToInt32 (fMid * 255);
            iMin = Convert.ToInt32 (fMin * 255);

            switch (iSextant) {
                case 1:
                    return System.Drawing.Color.FromArgb (iMid, iMax, iMin);
                case 2:
                    return System.Drawing.Color.FromArgb (iMin, iMax, iMid);
                case 3:
                    return System.Drawing.Color.FromArgb (iMin, iMid, iMax);
                case 4:
                    return System.Drawing.Color.FromArgb (iMid, iMin, iMax);
                case 5:
                    return System.Drawing.Color.FromArgb (iMax, iMin, iMid);
                default:
                    return System.Drawing.Color.FromArgb (iMax, iMid, iMin);
            }
        }

        /// <summary>
        /// Weights red 2, green 3 and blue 1, then divides by 6 using integer division. White gives
        /// 255, and pure blue gives 42.
        /// </summary>
        public static int Luminance (this System.Drawing.Color c)
        {
            return ((c.R + c.R + c.B + c.G + c.G) + c.G) / 6;
        }

        /// <summary>
        /// percentage is a fraction, not a percent: 0.25 moves each channel, alpha included, a
        /// quarter of the way toward white.
        /// </summary>
        public static System.Drawing.Color Lighten (System.Drawing.Color c, double percentage)
        {
            return XUtils.Interpolate (c, System.Drawing.Color.White, percentage);
        }

        public static System.Drawing.Color Darken (System.Drawing.Color c, double percentage)
        {
            return XUtils.Interpolate (c, System.Drawing.Color.Black, percentage);
        }

        /// <summary>
        /// Blends all four channels, alpha included. Fractions outside 0–1 extrapolate, and a
        /// channel that leaves 0–255 makes Color.FromArgb throw.
        /// </summary>
        public static System.Drawing.Color Interpolate (System.Drawing.Color startColor, System.Drawing.Color endColor, double percentage)
        {
            var startR = startColor.R;
            var startG = startColor.G;
            var startB = startColor.B;
            var startA = startColor.A;

            var endR = endColor.R;
            var endG = endColor.G;
            var endB = endColor.B;
            var endA = endColor.A;

            int r = Interpolate (startR, endR, percentage);
            int g = Interpolate (startG, endG, percentage);
            int b = Interpolate (startB, endB, percentage);
            int a = Interpolate (startA, endA, percentage);

            return System.Drawing.Color.FromArgb (a, r, g, b);
        }

        /// <summary>
        /// The cast truncates toward zero, so halfway from 0 to 255 gives 127.
        /// </summary>
        public static int Interpolate (int i1, int i2, double percentage)
        {
            return (int)Interpolate ((double)i1, (double)i2, percentage);
        }

        public static double Interpolate (double d1, double d2, double percentage)
        {
            var diff = (d2 - d1) * percentage;
            return d1 + diff;
        }

        #region Rectangle Methods

        /// <summary>
        /// Changes the caller's rectangle through ref: a negative width or height is clamped to 0,
        /// and the position is left alone.
        /// </summary>
        public static void EnsureNonNegativeSize (this ref System.Drawing.Rectangle rect)
        {
            if (rect.Width < 0)
                rect.Width = 0;
            if (rect.Height < 0)
                rect.Height = 0;
        }

        public static bool HasUnconstrainedWidth (this System.Drawing.Rectangle rect)
        {
            return XObject.IsUnconstrained (rect.Width);
        }

        public static bool HasUnconstrainedHeight (this System.Drawing.Rectangle rect)
        {
            return XObject.IsUnconstrained (rect.Height);
        }

        /// <summary>
        /// A square does not count as portrait.
        /// </summary>
        public static bool IsPortrait (this System.Drawing.Rectangle rect)
        {
            return rect.Height > rect.Width;
        }

        #endregion

        #region XContentAlignment Methods

        /// <summary>
        /// Each predicate tests one row or one column of the nine alignments, so exactly one of
        /// IsTop, IsVerticalMiddle and IsBottom holds for any of the nine values.
        /// </summary>
        public static bool IsTop (this XContentAlignment align)
        {
            return align == XContentAlignment.TopLeft || align == XContentAlignment.TopCenter || align == XContentAlignment.TopRight;
        }

        public static bool IsVerticalMiddle (this XContentAlignment align)
        {
            return align == XContentAlignment.MiddleLeft || align == XContentAlignment.MiddleCenter || align == XContentAlignment.MiddleRight;
        }

        public static bool IsBottom (this XContentAlignment align)
        {
            return align == XContentAlignment.BottomLeft || align == XContentAlignment.BottomCenter || align == XContentAlignment.BottomRight;
        }

        public static bool IsLeft (this XContentAlignment align)
        {
            return align == XContentAlignment.TopLeft || align == XContentAlignment.MiddleLeft || align == XContentAlignment.BottomLeft;
        }

        public static bool IsHorizontalMiddle (this XContentAlignment align)
        {
            return align == XContentAlignment.TopCenter || align == XContentAlignment.MiddleCenter || align == XContentAlignment.BottomCenter;
        }

        public static bool IsRight (this XContentAlignment align)
        {
            return align == XContentAlignment.TopRight || align == XContentAlignment.MiddleRight || align == XContentAlignment.BottomRight;
        }

        /// <summary>
        /// Halves the spare space by integer division. Content larger than the container gets a
        /// negative offset and overhangs both sides, with the halves differing by one when the
        /// difference is odd.
        /// </summary>
        public static System.Drawing.Rectangle CenterRectangle (System.Drawing.Rectangle containerRect, System.Drawing.Size contentSize)
        {
            var x = (containerRect.Width - contentSize.Width) / 2;
            var y = (containerRect.Height - contentSize.Height) / 2;
            return new System.Drawing.Rectangle (
                containerRect.X + x,
                containerRect.Y + y,
                contentSize.Width,
                contentSize.Height);
        }
        
        /// <summary>
        /// Using one scale for both axes keeps the aspect ratio. A 50×50 content in a 200×100
        /// container scales by min(4, 2) = 2 to 100×100, which AlignContent then places.
        /// </summary>
        public static System.Drawing.Rectangle ScaleToFitRectangle (
            System.Drawing.Rectangle containerRect, System.Drawing.Size originalContentSize,
            XContentAlignment alignment)
        {
            var scale =
                Math.Min (
                    (float)containerRect.Width / (float)originalContentSize.Width,
                    (float)containerRect.Height / (float)originalContentSize.Height);

            // Scale it properly
            var w = (int)(originalContentSize.Width * scale);
            var h = (int)(originalContentSize.Height * scale);

            return AlignContent (containerRect, new System.Drawing.Size(w,h), alignment);
        }

        public static System.Drawing.Rectangle AlignContent (
            System.Drawing.Rectangle containerRect, System.Drawing.Size contentSize,
            XContentAlignment alignment)
        {
            return AlignContent (containerRect, new System.Drawing.Rectangle(
                0,0,contentSize.Width,contentSize.Height), alignment);
        }
        
        /// <summary>
        /// Only the content's width and height are used; its X and Y are ignored. Centering halves
        /// the spare space by integer division, so a width of 30 in a container at X 10 with width
        /// 100 lands at X 45.
        /// </summary>
        public static System.Drawing.Rectangle AlignContent (
            System.Drawing.Rectangle containerRect, System.Drawing.Rectangle contentRect,
            XContentAlignment alignment)
        {
            int x, y;
            if (XUtils.IsLeft (alignment)) {
                x = containerRect.X;
            }
            else if (IsRight (alignment)) {
                x = containerRect.Right - contentRect.Width;
            }
            else {
                x = containerRect.X + (containerRect.Width - contentRect.Width) / 2;
            }

            if (XUtils.IsTop (alignment)) {
                y = containerRect.Y;
            }
            else if (IsBottom (alignment)) {
                y = containerRect.Bottom - contentRect.Height;
            }
            else {
                y = containerRect.Y + (containerRect.Height - contentRect.Height) / 2;
            }

            return new System.Drawing.Rectangle (x, y, contentRect.Width, contentRect.Height);
        }
        
        #endregion

        /// <summary>
        /// A null assembly fails the assertion and gives "", and so does an assembly without the
        /// attribute.
        /// </summary>
        public static string GetAssemblyAppShortName (Assembly asm)
        {
            if (!XLog.AssertNotNull (asm, "asm")) {
                return "";
            }
            var product = asm.GetCustomAttribute<AssemblyProductAttribute> ();
            if (product != null) {
                return product.Product;
            }
            return "";
        }

        public static string GetAssemblyAppLongName (Assembly asm)
        {
            if (!XLog.AssertNotNull (asm, "asm")) {
                return "";
            }
            // The description wins over the title whenever its attribute exists, even if its text
            // is empty.
            var desc = asm.GetCustomAttribute<AssemblyDescriptionAttribute> ();
            if (desc != null) {
                return desc.Description;
            }
            var title = asm.GetCustomAttribute<AssemblyTitleAttribute> ();
            if (title != null) {
                return title.Title;
            }
            return "";
        }

        public static string GetAssemblyCompanyName (Assembly asm)
        {
            if (!XLog.AssertNotNull (asm, "asm")) {
                return "";
            }
            var company = asm.GetCustomAttribute<AssemblyCompanyAttribute> ();
            if (company != null) {
                return company.Company;
            }
            return "";
        }

        public static string GetAssemblyCopyright (Assembly asm)
        {
            if (!XLog.AssertNotNull (asm, "asm")) {
                return "";
            }
            var copyright = asm.GetCustomAttribute<AssemblyCopyrightAttribute> ();
            if (copyright != null) {
                return copyright.Copyright;
            }
            return "";
        }

        public static string GetAssemblyAppVersion (Assembly asm)
        {
            if (!XLog.AssertNotNull (asm, "asm")) {
                return "";
            }
            var fileVersion = asm.GetCustomAttribute<AssemblyFileVersionAttribute> ();
            if (fileVersion == null) {
                return "";
            }
            // Missing parts count as 0, so "2" reads as 2.0.
            var ver = (fileVersion.Version + ".0.0").Split ('.');
            string appVersion = ver[0] + "." + ver[1];
            if (ver[2] != "0") {
                appVersion = appVersion + "." + ver[2];
            }
            return appVersion;
        }

        /// <summary>
        /// XORs each decoded byte with the low eight bits of seed and re-encodes the result, so
        /// applying it twice with the same seed gives back the input. Text that is not valid Base64
        /// makes Convert.FromBase64String throw.
        /// </summary>
        public static string XorBase64String (string base64String, int seed)
        {
            if (string.IsNullOrEmpty (base64String)) {
                return "";
            }
            var bytes = Convert.FromBase64String (base64String);
            var enc = new byte[bytes.Length];
            for (int i = 0; i < bytes.Length; i++) {
                var b = (byte)(bytes[i] ^ seed);
                enc[i] = b;
            }
            return Convert.ToBase64String (enc);
        }
    }
}

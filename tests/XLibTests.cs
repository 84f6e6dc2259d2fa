/*
 * Unit tests for core library pieces that need no device: XObject property storage, change
 * notification and binding, platform events, dictionary XML round trips, XUtils helpers, file and
 * log output, embedded resources and the device table. Tests that log or touch files first call
 * ConsolePlatform.Init, which installs a fresh platform and returns it so that logged messages can
 * be checked. Process-wide state that a test changes, such as XPlatform events, Console.Out and
 * the current directory, is put back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml.Serialization;

using Gartario;
using XLib.Drawing;
using XLib.IO;
using Xunit;

namespace XLib.Tests
{
    public class XLibTests
    {
        /// <summary>
        /// The smallest XObject subclass. Count stores through Get and Set, and the value can be
        /// read back under the name Count, as the indexer check shows.
        /// </summary>
        class Model : XObject
        {
            public int Count { get { return Get<int> (); } set { Set (value); } }
        }

        [Fact]
        public void XObjectPropertyNotifiesOnlyOnChange ()
        {
            var model = new Model ();
            var changed = new List<string> ();
            model.PropertyChanged += (s, e) => changed.Add (e.PropertyName);

            model.Count = 3;
            // Setting the same value again raises no second PropertyChanged, so the list holds one
            // name.
            model.Count = 3;

            Assert.Equal (3, model.Count);
            Assert.Equal (new[] { "Count" }, changed);
            // The indexer reads the stored value by property name.
            Assert.Equal (3, model["Count"]);
        }

        class UIModel : Model
        {
            /// <summary>
            /// Asks XObject to raise PropertyChanged on the UI thread.
            /// </summary>
            protected override bool NotifyPropertyChangesOnUIThread { get { return true; } }
        }

        [Fact]
        public void UIThreadNotificationsRunInlineWithoutAUIContext ()
        {
            var model = new UIModel ();
            var changed = new List<string> ();
            model.PropertyChanged += (s, e) => changed.Add (e.PropertyName);

            // A thread with no SynchronizationContext, in a console app that has none either.
            var thread = new System.Threading.Thread (() => {
                ConsolePlatform.Init ();
                model.Count = 3;
            });
            thread.Start ();
            // Join waits for the set, and the handler has already run by then even with no UI
            // context, so changed can be read after it.
            thread.Join ();

            Assert.Equal (new[] { "Count" }, changed);
        }

        [Fact]
        public void DevicePauseAndIdiomChangeReachSubscribers ()
        {
            int pauses = 0, idiomChanges = 0;
            XVoidMethod pause = () => pauses++, idiom = () => idiomChanges++;
            XPlatform.DevicePause += pause;
            XPlatform.UserInterfaceIdiomChanged += idiom;
            try {
                XPlatform.NotifyDevicePause ();
                XPlatform.UserInterfaceIdiom = XUserInterfaceIdiom.Phone;
                // Setting Phone may or may not raise the event, depending on the idiom before it,
                // so the count restarts here. Only the change to Tablet counts; the repeated
                // Tablet adds nothing.
                idiomChanges = 0;
                XPlatform.UserInterfaceIdiom = XUserInterfaceIdiom.Tablet;
                XPlatform.UserInterfaceIdiom = XUserInterfaceIdiom.Tablet;
            }
            finally {
                // XPlatform events are static, so the handlers are removed in finally or they
                // would fire in later tests.
                XPlatform.DevicePause -= pause;
                XPlatform.UserInterfaceIdiomChanged -= idiom;
            }

            Assert.Equal (1, pauses);
            Assert.Equal (1, idiomChanges);
        }

        [Fact]
        public void BindingCopiesBothWays ()
        {
            var source = new Model { Count = 1 };
            var target = new Model ();

            // Copies the source value into the target at once, and from then on each change in
            // either object goes to the other.
            target.BindToSource ("Count", source, "Count");
            Assert.Equal (1, target.Count);

            source.Count = 2;
            Assert.Equal (2, target.Count);

            target.Count = 5;
            Assert.Equal (5, source.Count);
        }

        [Fact]
        public void XObservableNotifiesOnlyOnChange ()
        {
            var observable = new XObservable<string> ("a");
            int changes = 0;
            observable.Changed += (s, e) => changes++;

            // Set returns whether the value changed; the repeat returns false and raises no event.
            Assert.True (observable.Set ("b"));
            Assert.False (observable.Set ("b"));
            Assert.Equal ("b", observable.Value);
            Assert.Equal (1, changes);
        }

        [Fact]
        public void XPropertyStoresOnTheObject ()
        {
            // 7 is what Get returns for an object that has nothing stored under Level.
            var property = new XProperty<int> ("Level", 7);
            var model = new Model ();

            Assert.Equal (7, property.Get (model));
            Assert.True (property.Set (model, 9));
            Assert.Equal (9, property.Get (model));
            // The value goes into the object's own store and can be read by name through
            // GetProperty.
            Assert.Equal (9, model.GetProperty ("Level"));
        }

        [Fact]
        public void SerializableDictionaryXmlRoundTrip ()
        {
            var dictionary = new XSerializableDictionary<string, int> { ["one"] = 1, ["two"] = 2 };
            var serializer = new XmlSerializer (typeof (XSerializableDictionary<string, int>));
            var writer = new StringWriter ();
            serializer.Serialize (writer, dictionary);

            var read = (XSerializableDictionary<string, int>)serializer.Deserialize (new StringReader (writer.ToString ()));

            // Both sides are sorted by key, so the check does not depend on the dictionary's
            // enumeration order.
            Assert.Equal (dictionary.OrderBy (x => x.Key), read.OrderBy (x => x.Key));
        }

        [Fact]
        public void SerializableDictionaryReadsAnEmptyElementHoldingWhitespace ()
        {
            var serializer = new XmlSerializer (typeof (XSerializableDictionary<string, int>));
            // An element that holds only whitespace, rather than a self-closing one, must still
            // read as an empty dictionary.
            var reader = System.Xml.XmlReader.Create (new StringReader ("<dictionary>\n  </dictionary>"));

            Assert.Empty ((XSerializableDictionary<string, int>)serializer.Deserialize (reader));
        }

        [Fact]
        public void IsoDateTimeRoundTripAndBadString ()
        {
            var platform = ConsolePlatform.Init ();
            // Kind Utc makes the text end in Z and lets the read value be compared, Kind included.
            var time = new DateTime (2024, 2, 29, 13, 5, 9, 42, DateTimeKind.Utc);

            var text = time.ToIsoDateTime ();
            var read = XUtils.FromIsoDateTime (text);

            // Milliseconds are padded to three digits, so 42 becomes .042.
            Assert.Equal ("2024-02-29T13:05:09.042Z", text);
            Assert.Equal (time, read);
            Assert.Equal (DateTimeKind.Utc, read.Kind);
            // A bad string gives DateTime.MinValue and logs an error that names the string, rather
            // than throwing.
            Assert.Equal (DateTime.MinValue, XUtils.FromIsoDateTime ("2024-1x-01"));
            Assert.Contains (platform.Logged, x => x.Level == XLogLevel.Error && x.Message.Contains ("2024-1x-01"));
            // A day its month lacks, year zero and hour 25 are bad strings too.
            foreach (var bad in new[] { "2021-02-30", "0000-01-01", "2021-01-01T25:00:00" }) {
                Assert.Equal (DateTime.MinValue, XUtils.FromIsoDateTime (bad));
                Assert.Contains (platform.Logged, x => x.Level == XLogLevel.Error && x.Message.Contains (bad));
            }
        }

        [Fact]
        public void AssemblyAppVersionReadsShortAndMissingFileVersions ()
        {
            ConsolePlatform.Init ();
            // Assemblies built at run time: one with no AssemblyFileVersion attribute, and one
            // whose file version is the single part "2".
            var none = AssemblyBuilder.DefineDynamicAssembly (new AssemblyName ("NoFileVersion"), AssemblyBuilderAccess.Run);
            var shortVersion = AssemblyBuilder.DefineDynamicAssembly (new AssemblyName ("ShortFileVersion"), AssemblyBuilderAccess.Run,
                new[] { new CustomAttributeBuilder (typeof (AssemblyFileVersionAttribute).GetConstructor (new[] { typeof (string) }), new object[] { "2" }) });

            Assert.Equal ("", XUtils.GetAssemblyAppVersion (none));
            // A missing version reads as empty text, and a one-part version is widened to
            // major.minor, so "2" becomes "2.0".
            Assert.Equal ("2.0", XUtils.GetAssemblyAppVersion (shortVersion));
        }

        [Fact]
        public void HsbToColourAndBack ()
        {
            var colour = Color.FromArgb (40, 160, 90);
            // Converts to hue, saturation and brightness; converting back must give the same ARGB
            // value.
            colour.ToHSB (out var h, out var s, out var b);

            var back = XUtils.ColorFromHSB (h, s, b);

            Assert.Equal (colour.ToArgb (), back.ToArgb ());
            // Hue 0, full saturation and half brightness give pure red.
            Assert.Equal (Color.FromArgb (255, 0, 0).ToArgb (), XUtils.ColorFromHSB (0, 1, 0.5f).ToArgb ());
        }

        [Fact]
        public void AlignmentAndScaleToFitRectangles ()
        {
            var container = new Rectangle (10, 20, 100, 50);

            Assert.Equal (new Rectangle (10, 20, 30, 10), XUtils.AlignContent (container, new Size (30, 10), XContentAlignment.TopLeft));
            // Centred: x = 10 + (100 - 30) / 2 = 45 and y = 20 + (50 - 10) / 2 = 40.
            Assert.Equal (new Rectangle (45, 40, 30, 10), XUtils.AlignContent (container, new Size (30, 10), XContentAlignment.MiddleCenter));
            // Bottom right: x = 10 + 100 - 30 = 80 and y = 20 + 50 - 10 = 60.
            Assert.Equal (new Rectangle (80, 60, 30, 10), XUtils.AlignContent (container, new Size (30, 10), XContentAlignment.BottomRight));
            // 20x20 scales by 2.5 to fill the height, then centres in the width.
            Assert.Equal (new Rectangle (35, 20, 50, 50), XUtils.ScaleToFitRectangle (container, new Size (20, 20), XContentAlignment.MiddleCenter));
        }

        [Fact]
        public void FormatIntPadsButNeverTruncates ()
        {
            // 7 is padded with zeros to width 3, while -5 is padded with spaces to width 4. A
            // number wider than the width, such as 12345 with width 2, is kept whole.
            Assert.Equal ("007", XUtils.FormatInt (7, 3));
            Assert.Equal ("  -5", XUtils.FormatInt (-5, 4));
            Assert.Equal ("12345", XUtils.FormatInt (12345, 2));
        }

        [Fact]
        public void XorBase64StringTwiceGivesTheInput ()
        {
            var input = Convert.ToBase64String (new byte[] { 1, 2, 3, 250 });

            // XOR with the same key undoes itself, so applying it twice gives back the original
            // base64 text.
            var once = XUtils.XorBase64String (input, 0x5a);

            Assert.NotEqual (input, once);
            Assert.Equal (input, XUtils.XorBase64String (once, 0x5a));
        }

        [Fact]
        public void XFileWritesThenReadsLinesAndMissingFileGivesNull ()
        {
            ConsolePlatform.Init ();
            // A unique folder under the temp path keeps runs apart. Its sub folder does not exist
            // yet, so WriteAllText has to create it.
            var folder = Path.Combine (Path.GetTempPath (), "xlib-tests-" + Guid.NewGuid ().ToString ("N"));
            var path = Path.Combine (folder, "sub", "lines.txt");
            var current = Directory.GetCurrentDirectory ();
            try {
                XFile.WriteAllText (path, "first\nsecond\n");
                // append: true adds to the end, and the earlier text ends in a newline, so third
                // becomes a line of its own.
                XFile.WriteAllText (path, "third", append: true);

                Assert.Equal (new[] { "first", "second", "third" }, XFile.ReadAllTextLines (path));
                // A missing file gives null, not an empty array or an exception.
                Assert.Null (XFile.ReadAllTextLines (Path.Combine (folder, "missing.txt")));

                // A bare file name is written in the current folder.
                Directory.SetCurrentDirectory (folder);
                XFile.WriteAllText ("bare.txt", "here");
                Assert.Equal (new[] { "here" }, XFile.ReadAllTextLines (Path.Combine (folder, "bare.txt")));
            }
            finally {
                // The current directory is process-wide and points into the folder about to be
                // deleted, so it is restored first.
                Directory.SetCurrentDirectory (current);
                Directory.Delete (folder, true);
            }
        }

        [Fact]
        public void XLogReachesPlatformLog ()
        {
            var platform = ConsolePlatform.Init ();
            var console = new StringWriter ();
            var previous = Console.Out;
            // Console.Out is swapped so that the check below can see what XLog also writes to the
            // console.
            Console.SetOut (console);
            try {
                XLog.Warning ("low {0}", 3);
                // A failed Assert returns false and logs an error: the formatted message after
                // "Assertion failed: ".
                Assert.False (XLog.Assert (false, "broken {0}", "rule"));
                // AssertNotNull on a value that is not null returns true and logs nothing, so
                // Logged holds only the warning and the failed assertion.
                Assert.True (XLog.AssertNotNull ("x", "x"));
            }
            finally {
                Console.SetOut (previous);
            }

            Assert.Equal (new[] { (XLogLevel.Warning, "low 3"), (XLogLevel.Error, "Assertion failed: broken rule") }, platform.Logged);
            Assert.Contains ("low 3", console.ToString ());
        }

        [Fact]
        public void EmbeddedResourceFoundAndAmbiguousSuffixRefused ()
        {
            var platform = ConsolePlatform.Init ();
            var assembly = typeof (XLibTests).Assembly;

            // The lookup matches by name ending, so this backslash path finds its one resource.
            using (var reader = new StreamReader (XPlatform.GetEmbeddedResourceStream (assembly, "Res\\one.txt")))
                Assert.Equal ("one", reader.ReadLine ());
            // More than one resource name ends in ne.txt, so the lookup returns null and logs the
            // ambiguity instead of picking one.
            Assert.Null (XPlatform.GetEmbeddedResourceStream (assembly, "ne.txt"));
            Assert.Contains (platform.Logged, x => x.Message.StartsWith ("Multiple resources ending with 'ne.txt'"));
        }

        [Fact]
        public void AndroidDeviceIdsIsACopy ()
        {
            AndroidDevices.Devices["device-a"] = new AndroidDevices ();
            try {
                // DeviceIds gives out a new list, so adding to it leaves the devices table
                // unchanged.
                var ids = AndroidDevices.DeviceIds;
                ids.Add ("device-b");

                Assert.Contains ("device-a", ids);
                Assert.DoesNotContain ("device-b", AndroidDevices.DeviceIds);
            }
            finally {
                AndroidDevices.Devices.Remove ("device-a");
            }
        }
    }
}

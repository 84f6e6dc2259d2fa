/*
 * Tests for the XLib ads views on Android. Each test builds its app through Start, drives the host
 * (RunLooper, Tap, SetScreenSize) and then reads back what the Android and Google Mobile Ads
 * classes recorded: the banner AdView inside each AndroidAdsView, the AdRequest it was last given,
 * log lines, started intents and draw operations. AdView tells its listener about a loaded ad
 * through a post to the main looper, so a test must run the looper before checking layout that
 * depends on the ad. Static switches shared by all tests, GoogleApiAvailability.ServicesMissing
 * and XAdsView.IsInEEAConfigUrl, are set inside try blocks and restored in finally.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using Android.Gms.Ads;
using Android.Gms.Common;
using Android.Host;
using Android.OS;
using Android.Views;
using XLib.Extras.Ads;
using XLib.Views;
using XLibAndroid.Extras.Ads;
using XLibAndroid.Native;
using AndroidBackendTests;
using Xunit;

namespace XLib.Tests.Ads
{
    /// <summary>
    /// Ads (004) on the Android and Google Mobile Ads stand-ins, each app started as an Android app
    /// starts it: XLib set up in the activity's OnCreate on the host's main thread.
    /// </summary>
    public class AdsTests
    {
        // An XAdsView starts its EEA lookup on a pool thread; one still running when another
        // test turns the network on must not reach the outside address.
        static AdsTests ()
        {
            // A static constructor runs once, before the first test in this class. This sets the
            // default lookup address to a loopback one, so a lookup still running from an earlier
            // test fails locally instead of going out.
            XAdsView.IsInEEAConfigUrl = "http://127.0.0.1:9/getconfig/pubvendors";
        }

        // The shared app start (tests/Android) on a 480x800 phone at density 1.5: 533 dp high, so
        // a smart banner is 50 dp = 75 px high and the screen's 480 px wide.
        static AndroidApp Start (Func<XView> makeAppView, bool registerAds = true, int width = 480, int height = 800, bool network = false)
        {
            // Clears stored settings before each app starts, so values saved by an earlier test,
            // such as the stored IsInEEA answer, cannot change what this app sees.
            AndroidHost.ClearSharedPreferences ();
            return new AndroidApp (() => {
                // Clearing CreateAdsViewMethod inside the factory, which runs during OnCreate,
                // means only this call's registerAds decides whether AndroidAdsView is used. The
                // registerAds: false case depends on that.
                XAdsView.CreateAdsViewMethod = null;
                if (registerAds)
                    AndroidAdsView.RegisterViewType ();
                return makeAppView ();
            }, width, height, network: network);
        }

        /// <summary>
        /// Puts the views in a vertical XLinearLayoutView so that several ads views, or an ads view
        /// with other content, can form one app view.
        /// </summary>
        static XLinearLayoutView Column (params XView[] views)
        {
            var column = new XLinearLayoutView ();
            foreach (var view in views)
                column.Add (view);
            return column;
        }

        /// <summary>
        /// AndroidAdsView holds the banner as its first child. With no child, as before InitAds or
        /// when Play services are missing, this returns null rather than throwing.
        /// </summary>
        static AdView Banner (XAdsView view)
        {
            var native = (AndroidAdsView)view.NativeView;
            return native.ChildCount == 0 ? null : (AdView)native.GetChildAt (0);
        }

        /// <summary>
        /// Class.FromType gives a new class object each time, but AdRequest keys extras by class
        /// name, so the lookup still matches. A null result means the request carries no npa
        /// extras, which is the personalised case.
        /// </summary>
        static Bundle NpaExtras (AdView banner)
        {
            return banner.Request.GetNetworkExtrasBundle (Java.Lang.Class.FromType (typeof (Google.Ads.Mediation.Admob.AdMobAdapter)));
        }

        [Fact]
        public void RegisteredAdsViewIsAndroidElseStubWithoutService ()
        {
            XAdsView registered = null, unregistered = null;
            using (var app = Start (() => registered = new XAdsView ())) {
                Assert.IsType<AndroidAdsView> (registered.NativeView);
                Assert.True (registered.AdsServiceAvailable);
            }
            using (var app = Start (() => Column (unregistered = new XAdsView ()), registerAds: false)) {
                Assert.IsType<NativeAdsViewStub> (unregistered.NativeView);
                Assert.False (unregistered.AdsServiceAvailable);
            }

            // CreateAdsView fails on a platform that is not Android: the view falls back to the stub.
            XAdsView failed = null;
            using (var app = Start (() => new XLinearLayoutView ())) {
                // Initialising XPlatform again after the app has started swaps in ConsolePlatform,
                // so the next XAdsView is built there.
                XPlatform.Init (new ConsolePlatform (), new AndroidNativeViews (app.Activity));
                failed = new XAdsView ();
                Assert.IsType<NativeAdsViewStub> (failed.NativeView);
                Assert.False (failed.AdsServiceAvailable);
            }
        }

        [Fact]
        public void InitAdsLoadsTargetedRequestWithNpaWhenNotPersonalised ()
        {
            // Four views cover the npa decision. Consent given means no npa, even if the view may
            // be inside the EEA. Outside the EEA there is no npa unless consent was refused.
            // Inside the EEA without consent, npa is "1". Consent refused gives npa "1" even
            // outside the EEA.
            XAdsView male = null, female = null, eeaNoConsent = null, refused = null;
            using (var app = Start (() => Column (
                male = new XAdsView { AdUnitId = "unit-m", AdsTargetMaleOnly = true, PersonalisedAdsConsentGiven = true },
                female = new XAdsView { AdUnitId = "unit-f", AdsTargetFemaleOnly = true },
                eeaNoConsent = new XAdsView { AdUnitId = "unit-e" },
                refused = new XAdsView { AdUnitId = "unit-r", PersonalisedAdsConsentGiven = false }))) {
                // No network and nothing stored, so the EEA lookup leaves IsInEEA null: male is
                // inside the EEA as far as it knows, but has consent.
                female.IsInEEA = false;
                eeaNoConsent.IsInEEA = true;
                refused.IsInEEA = false;
                foreach (var view in new[] { male, female, eeaNoConsent, refused })
                    view.InitAds ();
                // Runs the callbacks that InitAds and LoadAd posted, so each banner has loaded
                // before it is inspected.
                app.Host.RunLooper ();

                Assert.Equal ("unit-m", Banner (male).AdUnitId);
                Assert.Equal (AdRequest.GenderMale, Banner (male).Request.Gender);
                Assert.Null (NpaExtras (Banner (male)));
                Assert.Equal (AdRequest.GenderFemale, Banner (female).Request.Gender);
                Assert.Null (NpaExtras (Banner (female)));
                Assert.Equal (AdRequest.GenderUnknown, Banner (eeaNoConsent).Request.Gender);
                Assert.Equal ("1", NpaExtras (Banner (eeaNoConsent)).GetString ("npa"));
                Assert.Equal ("1", NpaExtras (Banner (refused)).GetString ("npa"));

                // Keeps the current banner and request, so the reference checks below prove that a
                // second InitAds makes no new AdView and no new request. The only trace it leaves
                // is a log line.
                var banner = Banner (refused);
                var request = banner.Request;
                refused.InitAds ();
                app.Host.RunLooper ();
                Assert.Same (banner, Banner (refused));
                Assert.Same (request, banner.Request);
                Assert.Contains (app.Host.LogLines, line => line.Contains ("AdsView already initialised."));
            }

            XAdsView noServices = null;
            // Once ServicesMissing is set, GoogleApiAvailability reports ServiceMissing. InitAds
            // then adds no banner, and Banner returns null.
            GoogleApiAvailability.ServicesMissing = true;
            try {
                using (var app = Start (() => Column (noServices = new XAdsView { AdUnitId = "unit-n" }))) {
                    noServices.InitAds ();
                    app.Host.RunLooper ();
                    Assert.False (noServices.AdsServiceAvailable);
                    Assert.Null (Banner (noServices));
                }
            }
            finally {
                GoogleApiAvailability.ServicesMissing = false;
            }
        }

        [Fact]
        public void TestDeviceIdsReachTheRequestAsTheAdsApiHashesThem ()
        {
            XAdsView hashed = null, raw = null;
            using (var app = Start (() => Column (hashed = new XAdsView { AdUnitId = "unit-h" }, raw = new XAdsView { AdUnitId = "unit-r" }))) {
                // Convert.ToHexString gives upper-case hex, which is the same form
                // AdRequest.IsTestDevice builds from the Android id. The raw id never matches that
                // hash.
                hashed.TestDeviceIds.Add (Convert.ToHexString (System.Security.Cryptography.MD5.HashData (Encoding.UTF8.GetBytes (app.Host.AndroidId))));
                raw.TestDeviceIds.Add (app.Host.AndroidId);
                hashed.InitAds ();
                raw.InitAds ();
                // No RunLooper is needed here, because LoadAd stores the request at once and only
                // the listener call is posted.
                Assert.True (Banner (hashed).Request.IsTestDevice (app.Activity));
                Assert.False (Banner (raw).Request.IsTestDevice (app.Activity));
            }
        }

        [Fact]
        public void LoadedAdLaysOutAtBannerSizeAndVisibilityPausesAndResumes ()
        {
            XAdsView ads = null;
            using (var app = Start (() => Column (ads = new XAdsView { AdUnitId = "unit" }, new XTextView ("game")))) {
                ads.InitAds ();
                var banner = Banner (ads);
                // The banner has no size until the posted OnAdLoaded runs and layout follows.
                Assert.Equal (0, banner.Width);

                app.Host.RunLooper ();
                Assert.Equal (new Size (480, 75), new Size (banner.Width, banner.Height));
                Assert.Equal (75, ads.ViewRect.Height);

                // Hiding the ads view pauses the AdView, and showing it again resumes it.
                ads.Visible = false;
                Assert.True (banner.IsPaused);
                ads.Visible = true;
                Assert.False (banner.IsPaused);
            }
        }

        [Fact]
        public void EeaLookupAsksLocalServerOnceAndStoresTheAnswer ()
        {
            int requests = 0;
            // Binding to port 0 lets the system pick a free port. The listener is stopped straight
            // away so that HttpListener can take that port.
            var free = new TcpListener (IPAddress.Loopback, 0);
            free.Start ();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop ();
            var server = new HttpListener ();
            server.Prefixes.Add ("http://127.0.0.1:" + port + "/");
            server.Start ();
            // The server thread counts each request and always answers that the request is in the
            // EEA or unknown. server.Stop in the finally block makes GetContext throw
            // HttpListenerException, which ends the loop. IsBackground keeps the thread from
            // holding the process open.
            new Thread (() => {
                try {
                    while (true) {
                        var context = server.GetContext ();
                        Interlocked.Increment (ref requests);
                        byte[] body = Encoding.UTF8.GetBytes ("{\"is_request_in_eea_or_unknown\":true}");
                        context.Response.OutputStream.Write (body, 0, body.Length);
                        context.Response.Close ();
                    }
                }
                catch (HttpListenerException) {
                }
            }) { IsBackground = true }.Start ();
            // The saved value is the loopback address from the static constructor, and it is put
            // back in finally.
            string defaultUrl = XAdsView.IsInEEAConfigUrl;
            XAdsView.IsInEEAConfigUrl = "http://127.0.0.1:" + port + "/getconfig/pubvendors";
            try {
                XAdsView offline = null;
                // Records the pool's completed count first, so the wait below only passes once a
                // work item has finished after this app started.
                long completed = ThreadPool.CompletedWorkItemCount;
                using (var app = Start (() => offline = new XAdsView ())) {
                    // The lookup runs on a pool thread: wait until it has.
                    Assert.True (SpinWait.SpinUntil (() => ThreadPool.PendingWorkItemCount == 0 && ThreadPool.CompletedWorkItemCount > completed, 10000));
                    // With the network off, the lookup ends without an answer and the local server
                    // gets no request.
                    Assert.Null (offline.IsInEEA);
                    Assert.Equal (0, requests);
                }

                // Online, with the view built in OnCreate and asking before the app view is shown:
                // the answer is stored in the app's own settings.
                XAdsView asking = null;
                // The wait runs inside the factory, that is, in OnCreate. It proves that the
                // request goes out before the app view is returned.
                using (var app = Start (() => {
                    asking = new XAdsView ();
                    Assert.True (SpinWait.SpinUntil (() => requests == 1, 10000));
                    return asking;
                }, network: true)) {
                    Assert.True (SpinWait.SpinUntil (() => asking.IsInEEA != null, 10000));
                    Assert.True (asking.IsInEEA);
                    // The answer is stored as an int, 1 for true. A missing key would read as the
                    // -1 default.
                    Assert.Equal (1, XPlatform.AppSettings ().GetInt ("IsInEEA", -1));

                    // A second view gets its answer from the stored setting: the request count
                    // stays at 1.
                    var later = new XAdsView ();
                    Assert.True (SpinWait.SpinUntil (() => later.IsInEEA != null, 10000));
                    Assert.True (later.IsInEEA);
                    Assert.Equal (1, requests);
                }
            }
            finally {
                XAdsView.IsInEEAConfigUrl = defaultUrl;
                server.Stop ();
            }
        }

        [Fact]
        public void AdsAppViewShowsAdsAboveMainViewAndPassesStyling ()
        {
            XAdsAppView appView = null;
            XTextView main = null;
            using (var app = Start (() => {
                appView = new XAdsAppView ();
                appView.MainView = main = new XTextView ("game");
                return appView;
            })) {
                var ads = appView.AdsView;
                Assert.True (appView.CanShowAds);
                // The ads view sits at the top, full width and 75 px high, and the main view
                // starts below it.
                Assert.Equal (new Rectangle (0, 0, 480, 75), ads.ViewRect);
                Assert.True (main.ViewRect.Top >= 75);

                // Hiding ads only makes the native view Invisible. The ads are not initialised, so
                // Initialsed stays false.
                appView.ShowAds = false;
                Assert.Equal (ViewStates.Invisible, AndroidApp.Native (ads).Visibility);
                Assert.False (ads.Initialsed);

                appView.ShowAds = true;
                app.Host.RunLooper ();
                var request = Banner (ads).Request;
                Assert.Equal (ViewStates.Visible, AndroidApp.Native (ads).Visibility);
                Assert.NotNull (request);

                // Toggling ShowAds after the ads are initialised keeps the same request. No
                // "already initialised" warning is logged, so the app view does not call InitAds a
                // second time.
                appView.ShowAds = false;
                appView.ShowAds = true;
                app.Host.RunLooper ();
                Assert.Same (request, Banner (ads).Request);
                Assert.DoesNotContain (app.Host.LogLines, line => line.Contains ("AdsView already initialised."));

                appView.AdsViewBackColor = Color.Navy;
                appView.AdsViewBorderColor = Color.Gold;
                appView.AdsViewBorderThickness = 3;
                // A border thickness of 3 gives a thickness with one non-zero side.
                Assert.Equal (new XLib.Drawing.XThickness (0, 0, 0, 3), ads.Borders);
                app.Host.RunLooper ();
                // The navy fill starts at the top of the screen. The gold border is drawn lower
                // than the 75 px banner.
                var drawn = app.Host.Draw ().Operations;
                Assert.Contains (drawn, op => op.Paint.Color.ToArgb () == Color.Navy.ToArgb () && op.AbsoluteRect.Top == 0);
                Assert.Contains (drawn, op => op.Paint.Color.ToArgb () == Color.Gold.ToArgb () && op.AbsoluteRect.Top > 75);
            }
        }

        [Fact]
        public void ConsentViewButtonsRaiseEventsAndShowSelectionLinkAndOrientation ()
        {
            XAdsConsentView consent = null;
            using (var app = Start (() => consent = new XAdsConsentView ())) {
                string clicked = "";
                // Each handler appends its own tag, and the buttons are tapped in a fixed order,
                // so the joined string shows that each button raised its own event exactly once.
                consent.AgreeButtonClicked += () => clicked += "agree,";
                consent.RejectButtonClicked += () => clicked += "reject,";
                consent.PayButtonClicked += () => clicked += "pay,";
                consent.CloseButtonClicked += () => clicked += "close,";
                Func<string, XView> named = name => AndroidApp.Find (consent, v => v.Name == name);
                var agree = named ("btnLayoutYES");
                var reject = named ("btnLayoutNO");
                foreach (var name in new[] { "btnLayoutYES", "btnLayoutNO", "btnLayoutPAY", "CloseButton" })
                    app.Tap (named (name));
                Assert.Equal ("agree,reject,pay,close,", clicked);

                var date = new DateTime (2024, 3, 5);
                // An agreed selection shows the text with the long date, while NotRequired hides
                // it.
                consent.SetUserSelectionInfo (AdsConsent.ConfirmedAgreed, date);
                var selection = AndroidApp.Find (consent, v => v is XTextView && v.Text != null && v.Text.StartsWith ("You selected"));
                Assert.Equal ("You selected 'Yes, I agree' on " + date.ToLongDateString (), selection.Text);
                Assert.Equal (ViewStates.Visible, AndroidApp.Native (selection).Visibility);
                consent.SetUserSelectionInfo (AdsConsent.NotRequired, date);
                Assert.Equal (ViewStates.Invisible, AndroidApp.Native (selection).Visibility);

                // The privacy link stays Invisible until a URL is set. Tapping it then starts an
                // ActionView intent with that URL.
                var link = AndroidApp.Find (consent, v => v.Text == "Learn more by reading our Privacy Policy.");
                Assert.Equal (ViewStates.Invisible, AndroidApp.Native (link).Visibility);
                consent.PrivacyPolicyUrl = "https://example.com/privacy";
                app.Host.RunLooper ();
                Assert.Equal (ViewStates.Visible, AndroidApp.Native (link).Visibility);
                app.Tap (link);
                var intent = app.Host.StartedIntents.Last ();
                Assert.Equal (Android.Content.Intent.ActionView, intent.Action);
                Assert.Equal ("https://example.com/privacy", intent.Data.ToString ());

                Func<XView, Point> at = view => AndroidApp.ScreenRect (view).Location;
                // On the 480x800 portrait screen, the agree and reject buttons are stacked with
                // reject below. After switching to 800x480 and running the looper, they sit side
                // by side with agree to the right.
                Assert.Equal (at (agree).X, at (reject).X);
                Assert.True (at (reject).Y > at (agree).Y);
                app.Host.SetScreenSize (800, 480);
                app.Host.RunLooper ();
                Assert.Equal (at (agree).Y, at (reject).Y);
                Assert.True (at (agree).X > at (reject).X);
            }
        }
    }
}

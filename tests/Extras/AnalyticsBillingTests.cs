/*
 * Drives the analytics and in-app billing layers through an Android app started the way an
 * activity starts one, with the library's OnCreate hooks run inside the app's creation callback.
 * StartBilling registers the product ids and subscribes to BillingEvent before the app starts, and
 * then attaches billing. Asynchronous results arrive only when a test pumps the host looper with
 * RunLooper, and raised events collect in _events. XAnalytics, XInAppBilling and BillingClient
 * keep static state, and xUnit calls Dispose after each test to unsubscribe and reset their
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Host;
using Firebase.Analytics;
using PlayBilling;
using XLib.Extras.Analytics;
using XLib.Extras.InAppBilling;
using XLib.Views;
using XLibAndroid.Extras.InAppBilling;
using XLibAndroidFirebase;
using AndroidBackendTests;
using Xunit;

namespace XLib.Tests.Extras
{
    /// <summary>
    /// Analytics (005) and in-app billing (006) on their stand-ins, attached as an app attaches
    /// them: in its activity's OnCreate, on the host's main thread.
    /// </summary>
    public class AnalyticsBillingTests : IDisposable
    {
        /// <summary>
        /// Order matters: tests compare AvailableItems ids with this array through Assert.Equal,
        /// which checks the sequence in order.
        /// </summary>
        static readonly string[] Products = { "gold", "silver" };

        /// <summary>
        /// xUnit makes a new instance for each test, so this list starts empty every time.
        /// </summary>
        readonly List<XInAppBillingEventArgs> _events = new List<XInAppBillingEventArgs> ();

        // The shared app start (tests/Android); onCreate is the app's own step in OnCreate.
        static AndroidApp Start (Action<Activity> onCreate)
        {
            // Runs the app's own OnCreate step and then returns an empty linear layout as the
            // content, since these tests need no views.
            return new AndroidApp (() => {
                onCreate (AndroidHost.Current.Activity);
                return new XLinearLayoutView ();
            });
        }

        AndroidApp StartBilling (Action<Activity> afterAttach = null)
        {
            // Runs before the app starts, so the product ids are in place when OnCreate attaches
            // billing.
            XInAppBilling.Init (null, Products);
            // Subscribing before the start lets a test see events raised while billing connects;
            // Dispose removes this handler.
            XInAppBilling.BillingEvent += OnBillingEvent;
            return Start (activity => {
                AndroidInAppBilling.OnCreate (activity);
                // Still inside the creation step, right after attaching, so a test can observe the
                // state at that moment.
                afterAttach?.Invoke (activity);
            });
        }

        void OnBillingEvent (object sender, XInAppBillingEventArgs e)
        {
            _events.Add (e);
        }

        static string[] Ids (List<XInAppBillingItem> items)
        {
            // Turns the items into an array of ProductId values, so that Assert.Equal can compare
            // them in order with a string array.
            return items.Select (i => i.ProductId).ToArray ();
        }

        // XAnalytics, XInAppBilling and the store are static: put back what a test set.
        public void Dispose ()
        {
            XAnalytics.NativeAnalytics = null;
            XInAppBilling.BillingEvent -= OnBillingEvent;
            XInAppBilling.NativeInAppBilling = null;
            XInAppBilling.ProductIds.Clear ();
            XInAppBilling.AvailableItems = new List<XInAppBillingItem> ();
            XInAppBilling.PurchasedItems = new List<XInAppBillingItem> ();
            XInAppBilling.IabStatus = XInAppBillingStatus.Uninitialised;
            XInAppBilling.AvailableItemsStatus = XInAppBillingStatus.Uninitialised;
            XInAppBilling.PurchasedItemsStatus = XInAppBillingStatus.Uninitialised;
            // Tests change IsServiceAvailable and MarkPurchased on BillingClient, so it is reset
            // to keep them out of the next test.
            BillingClient.Reset ();
        }

        [Fact]
        public void AnalyticsReachFirebaseOnlyAfterOnCreate ()
        {
            using (var app = Start (activity => {
                // Set before AndroidFirebaseAnalytics is attached, so this screen must not reach
                // Firebase, which the null check below asserts.
                XAnalytics.SetCurrentScreen ("Splash");
                AndroidFirebaseAnalytics.OnCreate (activity);
            })) {
                var firebase = FirebaseAnalytics.GetInstance (app.Activity);
                Assert.Null (firebase.GetCurrentScreen (app.Activity));

                XAnalytics.SetCurrentScreen ("Game");
                Assert.Equal ("Game", firebase.GetCurrentScreen (app.Activity));
                // Neither the early call nor the later one recorded an error in the app.
                Assert.Empty (app.Errors);
            }
        }

        [Fact]
        public void AttachingConnectsOrFailsWithoutService ()
        {
            // Filled in inside OnCreate just after attaching, to show that the connection has
            // started but not yet finished at that point.
            var atAttach = XInAppBillingStatus.Uninitialised;
            using (var app = StartBilling (activity => atAttach = XInAppBilling.IabStatus)) {
                Assert.Equal (XInAppBillingStatus.Initialising, atAttach);
                // By the time the using body runs, the connection has reached Initialised without
                // a RunLooper call.
                Assert.Equal (XInAppBillingStatus.Initialised, XInAppBilling.IabStatus);
            }

            // Set after the first app is disposed, so only the second start runs without the
            // service and ends in Failed.
            BillingClient.IsServiceAvailable = false;
            using (var app = StartBilling ())
                Assert.Equal (XInAppBillingStatus.Failed, XInAppBilling.IabStatus);
        }

        [Fact]
        public void RefreshWithNothingBoughtLeavesIsPurchasedFalse ()
        {
            using (var app = StartBilling ()) {
                XInAppBilling.RefreshInventoryAsync ();
                // The refresh result comes through the looper, so nothing is raised before
                // RunLooper.
                Assert.Empty (_events);
                app.Host.RunLooper ();

                Assert.Equal (Products, Ids (XInAppBilling.AvailableItems));
                Assert.Empty (XInAppBilling.PurchasedItems);
                Assert.Equal (XInAppBillingStatus.Initialised, XInAppBilling.AvailableItemsStatus);
                Assert.Equal (XInAppBillingStatus.Initialised, XInAppBilling.PurchasedItemsStatus);
                Assert.False (XInAppBilling.IsPurchased ("gold"));
                // One refresh raises exactly one event, and it carries no error.
                Assert.False (_events.Single ().HasErrorMessage);
            }
        }

        [Fact]
        public void RefreshAfterStoreMarksPurchaseMakesOnlyItPurchased ()
        {
            using (var app = StartBilling ()) {
                // Marked after attaching and before the refresh, so the refreshed inventory
                // includes it.
                BillingClient.MarkPurchased ("gold");
                XInAppBilling.RefreshInventoryAsync ();
                app.Host.RunLooper ();

                Assert.True (XInAppBilling.IsPurchased ("gold"));
                Assert.False (XInAppBilling.IsPurchased ("silver"));
                Assert.Equal (new[] { "gold" }, Ids (XInAppBilling.PurchasedItems));
                Assert.False (_events.Single ().HasErrorMessage);
            }
        }

        [Fact]
        public void UnpaidPurchaseRaisesErrorAndBuysNothing ()
        {
            using (var app = StartBilling ()) {
                XInAppBilling.RefreshInventoryAsync ();
                app.Host.RunLooper ();
                // Kept to check that a failed purchase leaves this very list object in place
                // rather than replacing it.
                var purchased = XInAppBilling.PurchasedItems;
                // Drops the refresh event so that Single below sees only the purchase's event.
                _events.Clear ();

                // Nothing is ever paid here, so the purchase ends in an error event.
                XInAppBilling.BeginPurchaseAsync ("gold");
                app.Host.RunLooper ();

                Assert.True (_events.Single ().HasErrorMessage);
                Assert.Same (purchased, XInAppBilling.PurchasedItems);
                Assert.Empty (purchased);
                Assert.False (XInAppBilling.IsPurchased ("gold"));
            }
        }

        [Fact]
        public void DeviceResumeRefreshesOnceInitialised ()
        {
            // Android resumes the activity right after OnCreate, while billing is still connecting.
            using (var app = StartBilling (activity => XPlatform.NotifyDeviceResume ())) {
                // The resume during OnCreate came while billing was still connecting, so it
                // started no refresh and left AvailableItemsStatus Uninitialised.
                Assert.Empty (_events);
                Assert.Equal (XInAppBillingStatus.Uninitialised, XInAppBilling.AvailableItemsStatus);

                // A resume after the connection is up does refresh, and RunLooper completes it
                // with one event.
                XPlatform.NotifyDeviceResume ();
                app.Host.RunLooper ();

                Assert.Equal (Products, Ids (XInAppBilling.AvailableItems));
                Assert.Equal (XInAppBillingStatus.Initialised, XInAppBilling.PurchasedItemsStatus);
                Assert.Single (_events);
            }
        }
    }
}

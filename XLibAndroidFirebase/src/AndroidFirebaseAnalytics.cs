/*
 * Connects the app's analytics layer to Firebase Analytics on Android and starts Crashlytics crash
 * reporting. OnCreate builds an instance and installs it as XAnalytics.NativeAnalytics;
 * SetCurrentScreen then reports screens through the stored activity and Firebase instance. Errors
 * are logged, never thrown.
 */
using System;
using Android.App;
using System.Diagnostics;
using Android.OS;
using Firebase.Analytics;
using Android.Runtime;
// On .NET, System.Diagnostics also has an Activity; this file means Android's.
using Activity = Android.App.Activity;

namespace XLibAndroidFirebase
{
	public class AndroidFirebaseAnalytics : XLib.Extras.Analytics.INativeAnalytics
	{
		Activity _activity;

		public static void OnCreate(Activity activity, bool enableAnalyticsInDebugBuilds = false)
		{
			// Debug builds stay without analytics and crash reporting unless asked for.
			if (XLib.XPlatform.IsDebugBuild && !enableAnalyticsInDebugBuilds)
				return;
			try
			{
				XLib.Extras.Analytics.XAnalytics.NativeAnalytics = new XLibAndroidFirebase.AndroidFirebaseAnalytics(activity);
			}
			catch (Exception ae)
			{
				XLib.XLog.Error(ae);
			}
		}

		FirebaseAnalytics _firebaseAnalytics;

		public AndroidFirebaseAnalytics(Activity activity)
		{
			try
			{
				_activity = activity;

				// If this throws, _firebaseAnalytics stays null and SetCurrentScreen quietly does
				// nothing.
				_firebaseAnalytics = FirebaseAnalytics.GetInstance(activity);

				// Runs after the Firebase instance is stored, so a Fabric failure still leaves
				// screen reporting working.
				Fabric.Fabric.With(activity, new Fabric.Kit[] { new Crashlytics.Crashlytics() });
				Crashlytics.Crashlytics.HandleManagedExceptions(true);
			}
			catch (Exception ae)
			{
				XLib.XLog.Error(ae);
			}
		}

		public void SetCurrentScreen(string screenName)
		{
            if (_firebaseAnalytics == null)
                return;
			try
			{
				// The screen name is attributed to the activity passed at construction.
				_firebaseAnalytics.SetCurrentScreen(_activity, screenName, null);
			}
			catch (Exception ae)
			{
				XLib.XLog.Error(ae);
			}
		}
	}
}

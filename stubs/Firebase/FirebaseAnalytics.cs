// A stand-in for the Firebase Analytics service (Firebase.Analytics.FirebaseAnalytics): it sends
// nothing anywhere and only keeps, per activity, the screen it was last told, for the host to read.
using System.Collections.Generic;
using Android.App;
using Android.Content;

namespace Firebase.Analytics
{
	public class FirebaseAnalytics
	{
		static readonly Dictionary<Context, FirebaseAnalytics> _instances = new Dictionary<Context, FirebaseAnalytics> ();

		readonly Dictionary<Activity, string> _currentScreens = new Dictionary<Activity, string> ();

		FirebaseAnalytics ()
		{
		}

		/// <summary>
		/// One instance per context: the same context always gets the same instance.
		/// </summary>
		public static FirebaseAnalytics GetInstance (Context context)
		{
			lock (_instances) {
				FirebaseAnalytics instance;
				if (!_instances.TryGetValue (context, out instance)) {
					instance = new FirebaseAnalytics ();
					_instances[context] = instance;
				}
				return instance;
			}
		}

		public void SetCurrentScreen (Activity activity, string screenName, string screenClassOverride)
		{
			lock (_currentScreens)
				_currentScreens[activity] = screenName;
		}

		/// <summary>
		/// The screen last set for the activity, or null when none was.
		/// </summary>
		public string GetCurrentScreen (Activity activity)
		{
			lock (_currentScreens) {
				string screenName;
				return _currentScreens.TryGetValue (activity, out screenName) ? screenName : null;
			}
		}
	}
}

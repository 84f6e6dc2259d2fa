// Stand-in for the Android platform (Xamarin.Android API): Settings.Secure, read from the host.
namespace Android.Provider
{
	public static class Settings
	{
		public static class Secure
		{
			public const string AndroidId = "android_id";

			public static string GetString (Android.Content.ContentResolver resolver, string name)
			{
				if (resolver == null)
					throw new System.ArgumentNullException (nameof (resolver));
				return name == AndroidId ? Android.Host.HostState.AndroidId : null;
			}
		}
	}
}

/*
 * Passes the current screen name on to the platform analytics implementation assigned to
 * NativeAnalytics. If none is assigned, the call is dropped silently.
 */
namespace XLib.Extras.Analytics
{
    /// <summary>
    /// <para>See https://developers.google.com/analytics/devguides/platform/resources</para>
    /// <para>See https://developers.google.com/android/reference/com/google/android/gms/analytics/HitBuilders</para>
    /// <para>See https://developers.google.com/android/reference/com/google/android/gms/analytics/HitBuilders.ScreenViewBuilder</para>
    /// <para>Settings in XLib.Android.Analytics.Embedded Android module.</para>
    /// </summary>
    public static class XAnalytics
    {
        /// <summary>
        /// Stays null until assigned, and screen reports made before then are ignored.
        /// </summary>
        public static INativeAnalytics NativeAnalytics;

        static XAnalytics()
        {
        }

        public static void SetCurrentScreen(string screenName)
        {
            if (NativeAnalytics != null)
            {
                NativeAnalytics.SetCurrentScreen(screenName);
            }
        }
    }
}

// Stand-in for the Android platform (Xamarin.Android API): Android.Media.
namespace Android.Media
{
	/// <summary>Empty: there so that the backend's `using Android.Media;` resolves.</summary>
	internal static class NamespaceMarker
	{
	}
}

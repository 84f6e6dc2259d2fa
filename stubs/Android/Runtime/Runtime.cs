// Stand-in for the Android platform (Xamarin.Android API): Android.Runtime.
namespace Android.Runtime
{
	/// <summary>Empty: there so that the backend's `using Android.Runtime;` resolves.</summary>
	internal static class NamespaceMarker
	{
	}
}

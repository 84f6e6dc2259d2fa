// Stand-in for the Android platform (Xamarin.Android API): Toast, recorded by the host when shown.
using Android.Content;
using Android.Views;

namespace Android.Widget
{
	public enum ToastLength
	{
		Short = 0
	}

	public class Toast : Java.Lang.Object
	{
		string _text;

		Toast (string text, ToastLength duration)
		{
			_text = text;
			Duration = duration;
		}

		public static Toast MakeText (Context context, string text, ToastLength duration)
		{
			return new Toast (text, duration);
		}

		public ToastLength Duration { get; set; }

		public void Show ()
		{
			Android.Host.HostState.Toasts.Add (_text);
		}
	}
}

// Stand-in for the Android platform (Xamarin.Android API): Toast, recorded by the host when shown.
using Android.Content;
using Android.Views;

namespace Android.Widget
{
	public enum ToastLength
	{
		Short = 0, Long = 1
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

		public static Toast MakeText (Context context, Java.Lang.ICharSequence text, ToastLength duration)
		{
			return new Toast (text != null ? text.ToString () : null, duration);
		}

		public static Toast MakeText (Context context, int resId, ToastLength duration)
		{
			return new Toast (context.Resources.GetString (resId), duration);
		}

		public ToastLength Duration { get; set; }
		public GravityFlags Gravity { get; private set; }

		public void SetText (string text) { _text = text; }

		public void SetGravity (GravityFlags gravity, int xOffset, int yOffset)
		{
			Gravity = gravity;
		}

		public void Show ()
		{
			Android.Host.HostState.Toasts.Add (_text);
		}

		public void Cancel ()
		{
		}
	}
}

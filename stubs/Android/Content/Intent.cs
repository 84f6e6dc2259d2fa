// Stand-in for the Android platform (Xamarin.Android API): Intent.
using System;
using Android.OS;

namespace Android.Content
{
	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionChooser = "android.intent.action.CHOOSER";

		public Intent ()
		{
		}

		public Intent (string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string Type { get; set; }
		public ComponentName Component { get; set; }

		/// <summary>An app for the intent: explicit component, a chooser, or a scheme the host has an app for.</summary>
		public ComponentName ResolveActivity (Android.Content.PM.PackageManager pm)
		{
			if (Component != null)
				return Component;
			if (Action == ActionChooser)
				return new ComponentName ("android", "com.android.internal.app.ChooserActivity");
			// No installed apps are queried, unlike Android: a scheme in the host's list, or a
			// send with any type, yields an invented component.
			var scheme = Data != null ? Data.Scheme : null;
			if (scheme != null && Android.Host.HostState.ResolvableSchemes.Contains (scheme.ToLowerInvariant ()))
				return new ComponentName ("app.for." + scheme.ToLowerInvariant (), "ViewActivity");
			if (Action == ActionSend && Type != null)
				return new ComponentName ("app.for.send", "SendActivity");
			return null;
		}

		public override string ToString ()
		{
			return "Intent { act=" + Action + (Data != null ? " dat=" + Data : "") + (Component != null ? " cmp=" + Component.ClassName : "") + " }";
		}
	}
}

// Stand-in for the Android platform (Xamarin.Android API): Intent.
using System;
using Android.OS;

namespace Android.Content
{
	[Flags]
	public enum ActivityFlags
	{
		NoHistory = 0x40000000, NewTask = 0x10000000, ClearTop = 0x04000000, ClearTask = 0x00008000,
		NewDocument = 0x00080000, MultipleTask = 0x08000000, ClearWhenTaskReset = 0x00080000
	}

	public class Intent : Java.Lang.Object
	{
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraIntent = "android.intent.extra.INTENT";
		public const string ExtraTitle = "android.intent.extra.TITLE";

		Bundle _extras;

		public Intent ()
		{
		}

		public Intent (string action)
		{
			Action = action;
		}

		public Intent (string action, Android.Net.Uri uri)
		{
			Action = action;
			Data = uri;
		}

		public Intent (Context packageContext, Type type)
		{
			Component = new ComponentName (packageContext.PackageName, type.FullName);
		}

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string DataString { get { return Data != null ? Data.ToString () : null; } }
		public string Type { get; set; }
		public string Package { get; private set; }
		public ComponentName Component { get; set; }
		public ActivityFlags Flags { get; set; }
		public Bundle Extras { get { return _extras; } }

		public Intent SetData (Android.Net.Uri data) { Data = data; return this; }
		public Intent SetAction (string action) { Action = action; return this; }
		public Intent SetType (string type) { Type = type; return this; }
		public Intent SetPackage (string packageName) { Package = packageName; return this; }
		public Intent SetFlags (ActivityFlags flags) { Flags = flags; return this; }
		public Intent AddFlags (ActivityFlags flags) { Flags |= flags; return this; }

		Bundle EnsureExtras () { return _extras ?? (_extras = new Bundle ()); }
		public Intent PutExtra (string name, string value) { EnsureExtras ().PutString (name, value); return this; }
		public Intent PutExtra (string name, int value) { EnsureExtras ().PutInt (name, value); return this; }
		public Intent PutExtra (string name, bool value) { EnsureExtras ().PutBoolean (name, value); return this; }
		public string GetStringExtra (string name) { return _extras != null ? _extras.GetString (name) : null; }
		public int GetIntExtra (string name, int defaultValue) { return _extras != null ? _extras.GetInt (name, defaultValue) : defaultValue; }
		public bool GetBooleanExtra (string name, bool defaultValue) { return _extras != null ? _extras.GetBoolean (name, defaultValue) : defaultValue; }

		public static Intent CreateChooser (Intent target, string title)
		{
			var chooser = new Intent (ActionChooser);
			chooser.ChooserTarget = target;
			chooser.PutExtra (ExtraTitle, title);
			return chooser;
		}

		internal Intent ChooserTarget;

		/// <summary>An app for the intent: explicit component, a chooser, or a scheme the host has an app for.</summary>
		public ComponentName ResolveActivity (Android.Content.PM.PackageManager pm)
		{
			if (Component != null)
				return Component;
			if (Action == ActionChooser)
				return new ComponentName ("android", "com.android.internal.app.ChooserActivity");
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

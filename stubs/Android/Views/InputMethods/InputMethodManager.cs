// Stand-in for the Android platform (Xamarin.Android API): the input method service, keeping
// whether the soft keyboard is shown for the host to read.
using System;
using Android.OS;

namespace Android.Views.InputMethods
{
	[Flags]
	public enum ImeAction
	{
		ImeNull = 0, Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7,
		ImeMaskAction = 255, ImeFlagNoFullscreen = 33554432, ImeFlagNavigatePrevious = 67108864,
		ImeFlagNavigateNext = 134217728, ImeFlagNoExtractUi = 268435456, ImeFlagNoAccessoryAction = 536870912,
		ImeFlagNoEnterAction = 1073741824
	}

	[Flags]
	public enum HideSoftInputFlags
	{
		None = 0, ImplicitOnly = 1, NotAlways = 2
	}

	[Flags]
	public enum ShowFlags
	{
		Implicit = 1, Forced = 2
	}

	public class InputMethodManager : Java.Lang.Object
	{
		internal InputMethodManager ()
		{
		}

		internal bool SoftInputShown;

		/// <summary>Shows the keyboard for a focused text editor.</summary>
		public bool ShowSoftInput (View view, ShowFlags flags)
		{
			if (view == null || !view.IsFocused || !view.OnCheckIsTextEditor () || view.WindowToken == null)
				return false;
			SoftInputShown = true;
			return true;
		}

		public bool HideSoftInputFromWindow (IBinder windowToken, HideSoftInputFlags flags)
		{
			if (windowToken == null || !SoftInputShown)
				return false;
			SoftInputShown = false;
			return true;
		}

		public void ToggleSoftInput (ShowFlags showFlags, HideSoftInputFlags hideFlags)
		{
			SoftInputShown = !SoftInputShown;
		}

		public bool IsActive (View view)
		{
			return view != null && view.IsFocused && view.OnCheckIsTextEditor ();
		}
	}
}

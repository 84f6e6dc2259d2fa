// Stand-in for the Android platform (Xamarin.Android API): the input method service, keeping
// whether the soft keyboard is shown for the host to read.
using System;
using Android.OS;

namespace Android.Views.InputMethods
{
	[Flags]
	public enum ImeAction
	{
		Unspecified = 0, Done = 6, ImeMaskAction = 255
	}

	[Flags]
	public enum HideSoftInputFlags
	{
	}

	[Flags]
	public enum ShowFlags
	{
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
	}
}

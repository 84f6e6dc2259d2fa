/*
 * A native view with no inner control; the constructor only attaches the base view's default click
 * listeners to the view itself.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Media;

using XLib;
using XLib.Native;
using XLib.Native.Views;
using XLib.Views;
using XLibAndroid;

namespace XLibAndroid.Native.Views
{
	public class AndroidCustomView : AndroidBaseView, INativeCustomView
	{
		public AndroidCustomView(Context context, XCustomView xCustomView)
			: base(context, xCustomView)
		{
			AddDefaultClickListeners(this);
		}
	}
}

using System;

using Android.Content;

namespace XLibAndroid.Controls
{
	/// <summary>
	/// A dialog dismiss listener that runs an Action.
	/// </summary>
	public class OnDismissListener : Java.Lang.Object, IDialogInterfaceOnDismissListener
	{
		Action _onDismiss;

		public OnDismissListener (Action onDismiss)
		{
			_onDismiss = onDismiss;
		}

		public void OnDismiss (IDialogInterface dialog)
		{
			_onDismiss ();
		}
	}
}

// Stand-in for the Android platform (Xamarin.Android API): the dialog interfaces and click arguments.
using System;

namespace Android.Content
{
	public interface IDialogInterface
	{
	}

	public interface IDialogInterfaceOnDismissListener
	{
		void OnDismiss (IDialogInterface dialog);
	}

	public enum DialogButtonType
	{
		Positive = -1, Negative = -2, Neutral = -3
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs (int which)
		{
			Which = which;
		}

		public int Which { get; private set; }
	}
}

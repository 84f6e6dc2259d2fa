/*
 * Shows an XMessageBox as an Android dialog and reports the user's choice back to it. Show picks
 * one of four builders from whether there is a DialogView and how many custom buttons there are.
 * Each builder stores its dialog in _dialog, installs a dismiss listener and clears
 * _raisedButtonClickedEvent just before showing. Button handlers set that flag when they report a
 * result, so the dismiss listener reports a fallback result only when the dialog closes without a
 * button press, for example on back or an outside tap. Close dismisses and releases whichever
 * dialog is current.
 */
using System;
using System.Drawing;
using Android.Content;
using Android.App;
using Android.Views;

using XLib;
using XLib.Views;
using XLib.Native.Views;
using XLibAndroid.Controls;

namespace XLibAndroid.Native.Views
{
	public class AndroidMessageBox : INativeMessageBox
	{
		private Context _context;
		private XMessageBox _xMessageBox;
		/// <summary>
		/// True once a result has been reported for the current showing, so the dismiss listener
		/// does not report a second one; reset to false just before every show.
		/// </summary>
		private bool _raisedButtonClickedEvent;

		/// <summary>
		/// This box's own dialog, so Close dismisses only the dialog that this box showed.
		/// </summary>
		private Dialog _dialog;

		public AndroidMessageBox (Context context, XMessageBox xMessageBox)
		{
			_context = context;
			_xMessageBox = xMessageBox;
			_dialog = null;
		}
		
		#region INativeMessageBox implementation

		/*
		 * 
		 *  Message Box Designs 
		 * ----------------------
		 * 
		 * 
		 * 1. DialogView == null && CustomButtons == null
		 * --------------------------------------------
		 * 
		 * 				AlertDialog.Builder
		 * 					.SetTitle(Caption)
		 * 					.SetMessage(Text)
		 * 					.SetPositiveButton(.., (sender, e) => {...})
		 * 					.SetNegativeButton(.., (sender, e) => {...}
		 * 					.Show()
		 * 
		 * 
		 * 2. DialogView == null && CustomButtons.Length <= 3
		 * -----------------------------------------------------
		 * 
		 * 				AlertDialog.Builder
		 * 					.SetTitle(Caption)
		 * 					.SetMessage(Text)
		 * 					.SetPositiveButton(buttons[acceptButton], 
		 * 							(sender, e) => OnCustomButtonClicked(acceptButton))
		 * 					.SetNegativeButton(buttons[cancelButton], 
		 * 							(Sender, e) => OnCustomButtonClicked(cancelButton))
		 * 					.SetNeutralButton(buttons[nutralButton], 
		 * 							(sender, e) => OnCustomButtonClicked(neutralButton))
		 * 					.Show()
		 * 
		 * 
		 * 
		 * 3. DialogView != null && CustomButtons == null
		 * -----------------------------------------------
		 * 
		 * 				UserView v;
		 * 				AlertDialog.Builder
		 * 					.Title = Caption
		 * 					.SetView(v)  // v.Dock set to fill if DialogView.FillParent == true
		 * 					.SetPositiveButton(.., (sender, e) => {...})
		 * 					.SetNegativeButton(.., (sender, e) => {...}
		 * 					.Show()
		 * 
		 * 
		 * 4. DialogView != null && CustomButtons.Length > 1
		 * --------------------------------------------------
		 * 
		 * 			+--------------[DialogView]--------------+
		 * 			|	Message																|
		 * 			|																						|
		 * 			| +---------+-------------+------------+ |
		 * 			| | Button1 | Button2 ... | ButtonN    | |
	   *       | +---------+-------------+------------+ |
	   *       +--------------------------------------+
	   */
		public void Show()
		{
			// Case 1: no DialogView and no custom buttons gives a plain AlertDialog with the text
			// and standard buttons.
			if (_xMessageBox.DialogView == null && (_xMessageBox.CustomButtons == null || _xMessageBox.CustomButtons.Length == 0))
			{
				ShowSimpleMessageBox ();
			}
			// Case 2: Two or three custom buttons
			else if ((_xMessageBox.DialogView == null) &&
				(_xMessageBox.CustomButtons != null) &&
		          ((_xMessageBox.CustomButtons.Length == 2) || (_xMessageBox.CustomButtons.Length == 3)) &&
		          (_xMessageBox.CustomAcceptButtonIndex != -1) && (_xMessageBox.CustomCancelButtonIndex != -1))
			{
				ShowCustomButtonMessageBox ();
			}
			// Case 3 - no custom buttons
			else if ((_xMessageBox.CustomButtons == null) || (_xMessageBox.CustomButtons.Length == 0))
			{
				// Reached only with a DialogView, because case 1 has already taken every box that
				// has neither a DialogView nor custom buttons.
				ShowDialogViewWithStandardButtons();
			}
			// Case 4
			else
			{
				// Everything left has custom buttons: either a DialogView with any count, or no
				// DialogView with one or more than three buttons or an unset accept or cancel
				// index. For example, four custom buttons with no DialogView show the message text
				// above a button bar.
				ShowDialogViewWithCustomButtons();
			}
		}

		/// <summary>
		/// Dismisses and disposes the dialog, then clears _dialog, so a second Close does nothing;
		/// errors are logged.
		/// </summary>
		public void Close()
		{
			try
			{
				if (_dialog != null)
				{
					_dialog.Dismiss ();
					_dialog.Dispose ();
					_dialog = null;
				}
			}
			catch (Exception ex)
			{
				XLog.Error (ex);
			}
		}

		#endregion

		#region Button Click Event Handlers

		/// <summary>
		/// Case 1. Buttons maps to Android's built-in OK, Cancel, Yes and No strings, and -1 means
		/// no such button. Any other Buttons value is logged and shown as a single OK.
		/// </summary>
		private void ShowSimpleMessageBox ()
		{
			// Create a standard AlertDialog 
			Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder (_context);
			builder.SetMessage (_xMessageBox.Text);
			builder.SetTitle (_xMessageBox.Caption);

			int positiveButton = -1, negativeButton = -1;

			if (_xMessageBox.Buttons == XMessageBoxButtons.Ok)
			{
				positiveButton = Android.Resource.String.Ok;
			} 
			else if (_xMessageBox.Buttons == XMessageBoxButtons.OkCancel)
			{
				positiveButton = Android.Resource.String.Ok;
				negativeButton = Android.Resource.String.Cancel;
			} 
			else if (_xMessageBox.Buttons == XMessageBoxButtons.YesNo)
			{
				positiveButton = Android.Resource.String.Yes;
				negativeButton = Android.Resource.String.No;
			} 
			else
			{
                XLog.Warning("AndroidMessageBox does not support {0} buttons option.", _xMessageBox.Buttons);
				positiveButton = Android.Resource.String.Ok;
			}

			if (positiveButton != -1)
			{
				builder.SetPositiveButton (positiveButton, (s, e) =>
					{ OnPositiveButtonClicked (); });
			}

			if (negativeButton != -1)
			{
				builder.SetNegativeButton (negativeButton, (s, e) => 
					{ OnNegativeButtonClicked (); });
			}
				
			_dialog = builder.Create ();

			// After a button press the flag is already set and nothing more is reported; any other
			// dismissal reports Cancel once.
			_dialog.SetOnDismissListener (new OnDismissListener (() =>
					{
						if (!_raisedButtonClickedEvent)
						{
							_raisedButtonClickedEvent = true;
							_xMessageBox.OnCancelClicked ();
							_dialog = null;
						}
					}));

			// Reset right before showing so that a reused instance starts each showing without a
			// reported result.
			_raisedButtonClickedEvent = false;
			_dialog.Show ();
		}

		/// <summary>
		/// Case 2: the accept and cancel indices pick the positive and negative custom buttons, and
		/// their handlers report those indices rather than OK or Cancel.
		/// </summary>
		private void ShowCustomButtonMessageBox ()
		{
			// Create a standard AlertDialog 
			Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder (_context);
			builder.SetMessage (_xMessageBox.Text);
			builder.SetTitle (_xMessageBox.Caption);

			string[] buttons = _xMessageBox.CustomButtons;

			var positiveButton = _xMessageBox.CustomAcceptButtonIndex;
			var negativeButton = _xMessageBox.CustomCancelButtonIndex;

			builder.SetPositiveButton (buttons [positiveButton], 
				(s, e) => {OnPositiveButtonClicked(positiveButton); });

			builder.SetNegativeButton(buttons[negativeButton], 
				(s, e) => { OnNegativeButtonClicked(negativeButton); });

			if (buttons.Length == 3)
			{
				// Get the first button not used by the accept/cancel style buttons
				int neutralButton = 0;

				// The neutral button is the lowest of 0, 1 and 2 not already used, and two checks
				// are needed because both others may sit below it. Accept 1 and cancel 0 step it
				// from 0 to 1 to 2, while accept 2 and cancel 0 stop it at 1.
				if (neutralButton == positiveButton || neutralButton == negativeButton) 
					neutralButton++;
				if (neutralButton == positiveButton || neutralButton == negativeButton) 
					neutralButton++;

				builder.SetNeutralButton (buttons [neutralButton], 
					(s, e) => { OnCustomButtonClicked (neutralButton); });
			}

			_dialog = builder.Create ();

			// Handles the case where the user taps away from the dialog,
			// thus aborting out of the dialog

			_dialog.SetOnDismissListener (new OnDismissListener (() =>
				{
					if (!_raisedButtonClickedEvent)
					{
						_raisedButtonClickedEvent = true;
						// Any dismissal without a button press counts as the custom cancel button.
						_xMessageBox.OnCustomButtonClicked (_xMessageBox.CustomCancelButtonIndex);
						_dialog = null;
					}
				}));

			_raisedButtonClickedEvent = false;
			_dialog.Show ();
		}

		/// <summary>
		/// Builds a two-row table: row 0 holds the dialog view (or the message text), row 1 holds a
		/// button bar. Each button reports its cell index less the leading spacer, if any.
		/// </summary>
		private void ShowDialogViewWithCustomButtons ()
		{
			// Row 0 of this outer table is the content and row 1 the button bar built below.
			XTableLayoutView mainContentView = new XTableLayoutView ();

			// Looks nicer for a white background in Browser Style Dialogs
			mainContentView.BackColor = Color.White;

			if (_xMessageBox.DialogView != null)
			{
				// You can only add a view to one parent - make sure to remove it from existing parent
				if (_xMessageBox.DialogView.Parent != null)
				{
					_xMessageBox.DialogView.Parent.Remove (_xMessageBox.DialogView);
				}
				mainContentView.SetCellView (0, 0, _xMessageBox.DialogView);
				mainContentView.FillParent = _xMessageBox.DialogView.FillParent;
			}
			else
			{
				mainContentView.SetCellView (0, 0, new XTextView(_xMessageBox.Text));
			}

			var buttons = new System.Collections.Generic.List<string> ();
			// Subtracted from each button's list position to give the index that button reports.
			int indexOffset = 0;
			// Spacer
			if (_xMessageBox.Buttons == XMessageBoxButtons.None)
			{
				// With None, a leading spacer pushes the custom buttons to the right; the
				// reported index leaves it out.
				buttons.Add (null);
				indexOffset = 1;
				buttons.AddRange (_xMessageBox.CustomButtons);
			} 
			else
			{
				// No offset applies here: custom buttons report their own index, and built-in
				// buttons report their position after the spacer.
				buttons.AddRange (_xMessageBox.CustomButtons);
				// Spacer
				buttons.Add (null);

				// Built-in buttons follow the custom buttons and one spacer. With 2 custom
				// buttons, OkCancel puts Cancel at 3 and OK at 4. These indices overwrite the
				// message box's accept and cancel indices.
				var builtInButtonIndex = buttons.Count;

				// Buttons values other than Ok, OkCancel and YesNo add no built-in buttons,
				// leaving only the custom buttons and the trailing spacer.
				if (_xMessageBox.Buttons == XMessageBoxButtons.Ok)
				{
					buttons.Add ("OK");
					_xMessageBox.CustomAcceptButtonIndex = builtInButtonIndex;
				} 
				else if (_xMessageBox.Buttons == XMessageBoxButtons.OkCancel)
				{
					buttons.Add ("Cancel");
					_xMessageBox.CustomCancelButtonIndex = builtInButtonIndex++;
					buttons.Add ("OK");
					_xMessageBox.CustomAcceptButtonIndex = builtInButtonIndex++;
				} 
				else if (_xMessageBox.Buttons == XMessageBoxButtons.YesNo)
				{
					buttons.Add ("Yes");
					_xMessageBox.CustomAcceptButtonIndex = builtInButtonIndex++;
					buttons.Add ("No");
					_xMessageBox.CustomCancelButtonIndex = builtInButtonIndex++;
				}
			}

			var buttonBar = new XTableLayoutView ();
			buttonBar.WidthFillParent = true;

			// One column per list entry: null entries become empty spacer cells, and the rest
			// become buttons tagged with the index they report.
			for (int i = 0; i < buttons.Count; i++)
			{
				var button = buttons [i];

				if (button == null)
				{
					buttonBar.SetCellView (0, i, new XTextView());
					buttonBar.SetColumnWidth (i, -2f);
				}
				else
				{
					XButtonView btn = new XButtonView ();
					btn.SetProperty ("Tag", i - indexOffset);
					btn.Text = button;

					btn.Click += (s, e) =>
						{
							try
							{
								// Only the accept and cancel indices close the dialog; other
								// buttons report their index and leave it open. The flag is set
								// either way, so a later dismissal of that dialog reports nothing
								// more.
								var index = ((XButtonView)s).IntProperty ("Tag");
								_raisedButtonClickedEvent = true;
								_xMessageBox.OnCustomButtonClicked (index);

								if (index == _xMessageBox.CustomCancelButtonIndex || 
									index == _xMessageBox.CustomAcceptButtonIndex)
								{
									Close ();
								}
							}
							catch (Exception ex)
							{
								XLog.Error (ex);
							}
						};

					buttonBar.SetCellView (0, i, btn);
					buttonBar.SetColumnWidth (i, -1f);
				}
			}

			buttonBar.BackColor = Color.WhiteSmoke;
			mainContentView.SetCellView (1, 0, buttonBar);
			mainContentView.SetRowHeight (0, -2f);
			mainContentView.SetRowHeight (1, -1f);
			mainContentView.SetCellAlignment (0, 0, XTableCellAlignment.FillCell);
			mainContentView.SetCellAlignment (1, 0, XTableCellAlignment.FillCell);

			XViewHostControl dialogViewControl = new XViewHostControl (_context);
			dialogViewControl.XView = mainContentView;

			Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder (_context);
			builder.SetView (dialogViewControl);
			_dialog = builder.Create ();
			if (string.IsNullOrEmpty (_xMessageBox.Caption))
			{
				// The NoTitle window feature hides the title area when there is no caption. It must
				// be requested before the dialog is shown.
				_dialog.RequestWindowFeature ((int)WindowFeatures.NoTitle);
			}
			else
			{
				_dialog.SetTitle (_xMessageBox.Caption);
			}

			// On a dismissal without a button press, an Ok box with an accept index reports
			// accept, otherwise the cancel index is reported when set, and otherwise plain Cancel.
			// Nothing is reported once _dialog has been cleared.
			_dialog.SetOnDismissListener (new OnDismissListener (() =>
				{
					if (!_raisedButtonClickedEvent && (_dialog != null))
					{
						if (_xMessageBox.Buttons == XMessageBoxButtons.Ok && _xMessageBox.CustomAcceptButtonIndex != -1)
						{
							_raisedButtonClickedEvent = true;
							_xMessageBox.OnCustomButtonClicked (_xMessageBox.CustomAcceptButtonIndex);
						} 
						else if (_xMessageBox.CustomCancelButtonIndex != -1)
						{
							_raisedButtonClickedEvent = true;
							_xMessageBox.OnCustomButtonClicked (_xMessageBox.CustomCancelButtonIndex);
						} 
						else
						{
							_raisedButtonClickedEvent = true;
							_xMessageBox.OnCancelClicked ();
						}
						_dialog = null;
					}
				}));

			_raisedButtonClickedEvent = false;
			// ShowDialog also sizes the window after showing it.
			ShowDialog ();
		}

		/// <summary>
		/// Case 3: the DialogView, or the message text when there is none, shown above Android's
		/// standard buttons.
		/// </summary>
		private void ShowDialogViewWithStandardButtons ()
		{
			XView view = _xMessageBox.DialogView;

			if (view == null)
			{
				view = new XTextView (_xMessageBox.Text);
			} 
			else if (view.Parent != null)
			{
				// A view can have only one parent, so it is detached from its current one before
				// being hosted.
				view.Parent.Remove (view);
			}

			if (view.BackColor == Color.Transparent)
			{
				view.BackColor = Color.White;
			}

			Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder (_context);

			XViewHostControl viewHost = new XViewHostControl (_context);
			viewHost.XView = view;

			builder.SetView (viewHost);

			// Only Ok, OkCancel and YesNo add buttons; any other value leaves the dialog with no
			// buttons.
			if (_xMessageBox.Buttons == XMessageBoxButtons.Ok)
			{
				builder.SetPositiveButton (Android.Resource.String.Ok, (s, e) =>
					{ OnPositiveButtonClicked (); });
			} 
			else if (_xMessageBox.Buttons == XMessageBoxButtons.OkCancel)
			{
				builder.SetPositiveButton (Android.Resource.String.Ok, (s, e) =>
					{ OnPositiveButtonClicked (); });
				builder.SetNegativeButton (Android.Resource.String.Cancel, (s, e) =>
					{ OnNegativeButtonClicked (); });
			}
			else if (_xMessageBox.Buttons == XMessageBoxButtons.YesNo)
			{
				builder.SetPositiveButton (Android.Resource.String.Yes, (s, e) =>
					{ OnPositiveButtonClicked (); });
				builder.SetNegativeButton (Android.Resource.String.No, (s, e) =>
					{ OnNegativeButtonClicked (); });
			}

			_dialog = builder.Create ();
			if (string.IsNullOrEmpty (_xMessageBox.Caption))
			{
				_dialog.RequestWindowFeature ((int)WindowFeatures.NoTitle);
			}
			else
			{
				_dialog.SetTitle (_xMessageBox.Caption);
			}

			// A dismissal without a button press reports OK for an Ok-only box and Cancel for
			// every other setting.
			_dialog.SetOnDismissListener (new OnDismissListener (() =>
				{
					if (!_raisedButtonClickedEvent && (_dialog != null))
					{
						_raisedButtonClickedEvent = true;
						if (_xMessageBox.Buttons == XMessageBoxButtons.Ok)
						{
							_xMessageBox.OnOkClicked ();
						} 
						else
						{
							_xMessageBox.OnCancelClicked ();
						}
						_dialog = null;
					}
				}));

			_raisedButtonClickedEvent = false;
			ShowDialog ();
		}

		/* 
		 * 
		 * Android AlertDialog will only accept Yes/No, Ok/Cancel, Ok as button options
		 * 
		 */
		private void OnPositiveButtonClicked (int customAcceptButtonIndex = -1)
		{
			try
			{
				_raisedButtonClickedEvent = true;
				if (customAcceptButtonIndex == -1)
				{
					_xMessageBox.OnOkClicked ();
				} 
				else
				{
					_xMessageBox.OnCustomButtonClicked (customAcceptButtonIndex);
				}
				_dialog = null;
			}
			catch (Exception ex)
			{
				XLog.Error (ex);
			}
		}

		/// <summary>
		/// Mirrors the positive handler: -1 reports Cancel, and any other value reports that custom
		/// index.
		/// </summary>
		private void OnNegativeButtonClicked (int customNegativeButtonIndex = -1)
		{
			try
			{
				_raisedButtonClickedEvent = true;
				if (customNegativeButtonIndex == -1)
				{
					_xMessageBox.OnCancelClicked ();
				} 
				else
				{
					_xMessageBox.OnCustomButtonClicked (customNegativeButtonIndex);
				}
				_dialog = null;
			}
			catch (Exception ex)
			{
				XLog.Error (ex);
			}
		}

		/// <summary>
		/// Called by the neutral custom button in case 2; it reports the index and clears _dialog.
		/// </summary>
		private void OnCustomButtonClicked (int customButtonIndex)
		{
			try
			{
				_raisedButtonClickedEvent = true;
				_xMessageBox.OnCustomButtonClicked (customButtonIndex);
				_dialog = null;
			}
			catch (Exception ex)
			{
				XLog.Error (ex);
			}
		}

		#endregion

		private void ShowDialog ()
		{
			// Present the dialog first, then size it
			_dialog.Show ();

			// Works on a copy of the current window attributes. It uses MatchParent both ways when
			// the DialogView asks to fill its parent, and WrapContent otherwise, including when
			// there is no DialogView.
			var lp = new WindowManagerLayoutParams ();
			lp.CopyFrom (_dialog.Window.Attributes);

			if (_xMessageBox.DialogView != null && _xMessageBox.DialogView.FillParent)
			{
				lp.Width = ViewGroup.LayoutParams.MatchParent;
				lp.Height = ViewGroup.LayoutParams.MatchParent;
			}
			else
			{
				lp.Width = ViewGroup.LayoutParams.WrapContent;
				lp.Height = ViewGroup.LayoutParams.WrapContent;
			}

			// Assigning the attributes back is what applies the new size to the shown window.
			_dialog.Window.Attributes = lp;
		}
	}
}

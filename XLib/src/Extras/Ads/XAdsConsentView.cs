/*
 * Ad-personalisation consent panel built as a three-row table: caption, scrolling information
 * text, and a block of buttons. The agree, reject and pay buttons are small table layouts with
 * bold main text in cell [0,0] and optional smaller text in [1,0]. The close button is an
 * XCustomButton. Clicks anywhere inside a button reach OnUIEvent, which raises the matching public
 * event. The owner decides what the choice means and may report it back through
 * SetUserSelectionInfo. When the size changes, the spacing and button arrangement are redone if
 * the device orientation has changed: one column in portrait, a 2×2 grid in landscape.
 */
using System;
using XLib;
using XLib.Drawing;
using XLib.Views;

namespace XLib.Extras.Ads
{
	public class XAdsConsentView : XTableLayoutView
    {
		public event XVoidMethod AgreeButtonClicked;
		public event XVoidMethod RejectButtonClicked;
		public event XVoidMethod PayButtonClicked;
		public event XVoidMethod CloseButtonClicked;

		private XLinearLayoutView _infoTextLayout;
		private XTextView _txtCaption;
		private XTextView _txtPrivacyPolicyLink;
		private XTextView _txtDateOfUserSelection;
		private XTableLayoutView _buttonsLayout;
		private XView _btnAgree, _btnReject, _btnPay, _btnClose;

		/// <summary>
		/// Read by the constructor before the caption view exists. Setting CaptionText later also
		/// updates the shown caption.
		/// </summary>
		private string _captionText = "Privacy and Data Protection";
		private string _privacyPolicyUrl;
		private AdsConsent _adsConsent;
		/// <summary>
		/// MinValue means no date is known, so none is shown.
		/// </summary>
		private DateTime _dateOfUserSelection = DateTime.MinValue;

		/// <summary>
		/// Caption, info text and buttons must exist before the public setters run, because those
		/// setters write straight into these views.
		/// </summary>
		public XAdsConsentView()
        {
			int margin = 15;
			int nextRow = 0;

			_txtCaption = CaptionTextView(CaptionText);
			SetCellView(nextRow, 0, _txtCaption);
			nextRow++;

			_infoTextLayout = new XLinearLayoutView();
			_infoTextLayout.VerticalScrolling = true;
			_infoTextLayout.Padding = new XThickness(margin, margin, margin, 5);

			AddInfoText("We care about your privacy and data security.");
			AddInfoText("We keep this app cheap by showing ads. Our partners will collect data and use a unique identifier on your device to help show you ads that are more relevant to your interests.");
			// The policy line stays hidden until PrivacyPolicyUrl is set to a non-empty value.
			_txtPrivacyPolicyLink = AddUrlText("Learn more by reading our Privacy Policy.");
			_txtPrivacyPolicyLink.Visible = false;
			AddInfoText("Can we continue to use your data to tailor ads for you?", true);
			AddInfoText("You can change your choice at any time in the app settings.");
			_txtDateOfUserSelection = AddInfoText("");
			_txtDateOfUserSelection.Visible = false; // only visible after user clicks button option

			// Runs after all info lines are added, because it only sets margins on the children
			// present at that moment.
			UpdateInfoTextSpacing();
			SetRowHeight(nextRow, -2);
			SetCellView(nextRow, 0, _infoTextLayout);
			nextRow++;

			_btnAgree = NewButton("YES", "Yes, I agree", null, true);
			_btnReject = NewButton("NO", "No, thank you", "I understand that I will still see ads, but they may not be as relevant to my interests.");
			_btnPay = NewButton("PAY", "No, thank you", "I want to pay for the ad-free version.");
			_btnClose = NewCloseButton("OK");

			_buttonsLayout = new XTableLayoutView("_buttonsLayout");
			_buttonsLayout.Padding = new XThickness(margin, 5, margin, 5);
			LayoutButtons();

			SetCellView(nextRow, 0, _buttonsLayout);
			nextRow++;
		}

		public string CaptionText
		{
			get { return _captionText; }
			set 
			{
				_captionText = value;
				_txtCaption.Text = _captionText;
			}
		}

		/// <summary>
		/// Setting null or empty hides the policy line again.
		/// </summary>
		public string PrivacyPolicyUrl
		{
			get { return _privacyPolicyUrl; }
			set 
			{
				_privacyPolicyUrl = value;
				_txtPrivacyPolicyLink.Visible = !string.IsNullOrEmpty(_privacyPolicyUrl);
			}
		}

		/// <summary>
		/// The caller supplies the stored consent and its date; only confirmed agree or reject
		/// produce visible text.
		/// </summary>
		public void SetUserSelectionInfo(AdsConsent adsConsent, DateTime dateOfUserSelection)
		{
			_adsConsent = adsConsent;
			_dateOfUserSelection = dateOfUserSelection;
			UpdateUserSelectionInfo();
		}

		private void UpdateUserSelectionInfo()
		{
			string text = null;
			if (_adsConsent == AdsConsent.ConfirmedAgreed)
			{
				text = $"You selected '{GetButtonMainText(_btnAgree)}'";
			}
			else if (_adsConsent == AdsConsent.ConfirmedRejected)
			{
				text = $"You selected '{GetButtonMainText(_btnReject)}'";
			}

			if (text != null && _dateOfUserSelection != DateTime.MinValue)
			{
				text += $" on {_dateOfUserSelection.ToLongDateString()}";
			}

			_txtDateOfUserSelection.Text = text;
			_txtDateOfUserSelection.Visible = text != null;
		}

		public bool PayButtonVisble
		{
			set { _btnPay.Visible = value; }
		}

		public string PayButtonMainText
		{
			set { SetButtonMainText(_btnPay, value); }
		}

		public string PayButtonExtraText
		{
			set { SetButtonExtraText(_btnPay, value); }
		}

		public bool CloseButtonVisible
		{
			set { _btnClose.Visible = value; }
		}

		private void UpdateInfoTextSpacing()
		{
			XOrientation orientation = XPlatform.DeviceOrientation;

			// Portrait adds 5 above and below each info line; landscape removes the gaps to save
			// height.
			int vMargin = orientation == XOrientation.Vertical ? 5 : 0;
			XThickness margins = new XThickness(0, vMargin, 0, vMargin);
			foreach (XView infoTextView in _infoTextLayout.ChildViews)
			{
				infoTextView.Margins = margins;
			}
		}

		/// <summary>
		/// Orientation the buttons are currently laid out for. It is null before the first layout,
		/// so the constructor's call always builds the layout.
		/// </summary>
		private XOrientation? LayoutOrientation;
		private void LayoutButtons()
		{
			// Skips the rebuild when orientation is unchanged, since OnSizeChanged calls this on
			// every resize.
			if (LayoutOrientation == XPlatform.DeviceOrientation)
			{
				return;
			}
			// The clear and re-add happen between SuspendLayout and ResumeLayout.
			SuspendLayout();
			_buttonsLayout.Clear();

			LayoutOrientation = XPlatform.DeviceOrientation;
			if (LayoutOrientation == XOrientation.Vertical)
			{
				// buttons go down screen (portrait)
				_buttonsLayout.SetCellView(0, 0, _btnAgree);
				_buttonsLayout.SetCellView(1, 0, _btnReject);
				_buttonsLayout.SetCellView(2, 0, _btnPay);
				_buttonsLayout.SetCellView(3, 0, _btnClose);
				_buttonsLayout.SetCellAlignment(3, 0, XTableCellAlignment.MiddleCenter); // center the Close button
				// Weights {1, 0} give the single column all the width.
				_buttonsLayout.SetColumnWidths(new float[] { 1, 0 }); // allocate all remaining space to left column
			}
			else
			{
				// buttons go across screen (landscape)
				_buttonsLayout.SetCellView(0, 0, _btnReject);
				_buttonsLayout.SetCellView(0, 1, _btnAgree);
				_buttonsLayout.SetCellView(1, 0, _btnPay);
				_buttonsLayout.SetCellView(1, 1, _btnClose);
				_buttonsLayout.SetCellAlignment(1, 1, XTableCellAlignment.MiddleCenter); // center the Close button
				_buttonsLayout.SetColumnWidths(new float[] { 1, 1 });
			}
			ResumeLayout();
		}

		/// <summary>
		/// Base handling runs first, then spacing and button layout follow the current orientation.
		/// </summary>
		public override void OnSizeChanged()
		{
			base.OnSizeChanged();
			UpdateInfoTextSpacing();
			LayoutButtons();
		}

		#region TextViews

		private XTextView CaptionTextView(string text)
		{
			return new XTextView(text)
			{
				ForeColor = System.Drawing.Color.Black,
				BackColor = System.Drawing.Color.LightGray,
				TextAlign = XContentAlignment.MiddleCenter,
				PaddingAll = 10,
			};
		}

		private XTextView AddInfoText(string text, bool bold = false)
		{
			XTextView textView = InfoText(text, bold);
			_infoTextLayout.Add(textView);
			return textView;
		}

		/// <summary>
		/// Blue text whose click tries to open PrivacyPolicyUrl.
		/// </summary>
		private XTextView AddUrlText(string text)
		{
			XTextView textView = InfoText(text);
			textView.ForeColor = System.Drawing.Color.Blue;
			textView.Click += (s, e) => { OpenPrivacyPolicyPage(); };
			_infoTextLayout.Add(textView);
			return textView;
		}

		private XTextView InfoText(string text, bool bold = false)
		{
			XTextView textView = new XTextView(text);
			textView.ForeColor = System.Drawing.Color.Black;
			textView.Font.Bold = bold;
			textView.WidthFillParent = true; // make textview fit full width of _infoText so that text will wrap following /n characters
			textView.TextAlign = XContentAlignment.MiddleCenter;
			// On Android non-bold info lines are reduced to 80% size; bold lines keep full size.
			if (XPlatform.IsAndroid && !bold)
			{
				textView.FontSize *= 0.8f;
			}
			return textView;
		}

		/// <summary>
		/// Returns early, with an assert failure, when the URL is null or the platform cannot open
		/// it. Errors thrown while opening are logged and not passed on.
		/// </summary>
		private void OpenPrivacyPolicyPage()
		{
			if (!XLog.AssertNotNull(PrivacyPolicyUrl, "PrivacyPolicyUrl"))
			{
				return;
			}
			if (!XLog.Assert(XPlatform.Native.SupportsOpenWithDefaultApp(PrivacyPolicyUrl), "Platform does not support open of PrivacyPolicyUrl '{0}'", PrivacyPolicyUrl))
			{
				return;
			}
			try
			{
				XPlatform.Native.OpenWithDefaultApp(PrivacyPolicyUrl);
			}
			catch (Exception ex)
			{
				XLog.Error(ex);
			}
		}
		#endregion

		#region Button Views

		/// <summary>
		/// The id is stored on the layout and used in child view names, e.g. "txtMainYES".
		/// </summary>
		private XView NewButton(string id, string mainText, string extraText = null, bool highlightButton = false)
		{
			XTableLayoutView layout = new XTableLayoutView("btnLayout" + id);
			layout["id"] = id;

			layout.BordersAll = 1;
			layout.BorderColor = System.Drawing.Color.LightGray;
			layout.BorderCornerRadius = 10;
			layout.PaddingAll = 10;
			layout.MarginsAll = 5;

			// The highlight style, white text on dark green, applies here because this is the
			// first call for the layout.
			SetButtonMainText(layout, mainText, highlightButton);
			if (extraText != null)
			{
				SetButtonExtraText(layout, extraText);
			}
			return layout;
		}

		private XView NewCloseButton(string mainText)
		{
			return new XCustomButton("CloseButton", mainText)
			{
				Padding = new XThickness(20, 6),
				MarginsAll = 5,
			};
		}

		/// <summary>
		/// The first call creates the bold centred text in [0,0] and applies any highlight. Later
		/// calls only replace the text, so highlightButton is ignored then.
		/// </summary>
		private void SetButtonMainText(XView btn, string mainText, bool highlightButton = false)
		{
			// is it a TextView or an XTableLayout with TextViews in cell [0,0] and [1,0]

			XTableLayoutView btnLayout = btn as XTableLayoutView;
			if (!XLog.AssertNotNull(btnLayout, "btnLayout"))
			{
				return;
			}

			XTextView txtView = btnLayout.GetCellView(0, 0) as XTextView;
			if (txtView == null)
			{
				// add main text to [0,0]
				txtView = new XTextView(mainText);
				txtView.Name = "txtMain" + btnLayout["id"];
				txtView.Font.Bold = true;
				txtView.TextAlign = XContentAlignment.MiddleCenter;
				btnLayout.SetCellView(0, 0, txtView);

				if (highlightButton)
				{
					txtView.ForeColor = System.Drawing.Color.White;
					btnLayout.BackColor = System.Drawing.Color.DarkGreen;
				}
			}
			else
			{
				// update main text in [0,0]
				txtView.Text = mainText;
			}
		}

		/// <summary>
		/// Null or empty text removes the [1,0] view. Otherwise it creates an 80%-size centred text
		/// view, or updates the one already there.
		/// </summary>
		void SetButtonExtraText(XView btn, string extraText)
		{
			// btn must be XTableLayoutView, otherwise it's just the main text with default small text size
			XTableLayoutView btnLayout = btn as XTableLayoutView;
			if (!XLog.AssertNotNull(btnLayout, "btnLayout"))
			{
				return;
			}

			if (string.IsNullOrEmpty(extraText))
			{
				btnLayout.SetCellView(1, 0, null);
				return;
			}

			XTextView txtView = btnLayout.GetCellView(1, 0) as XTextView;
			if (txtView == null)
			{
				// add extra text to [1,0]
				txtView = new XTextView(extraText);
				txtView.Name = "txtExtra" + btnLayout["id"];
				txtView.FontSize *= 0.8f; // make small
				txtView.TextAlign = XContentAlignment.MiddleCenter;
				btnLayout.SetCellView(1, 0, txtView);
			}
			else
			{
				// update extra text in [1,0]
				txtView.Text = extraText;
			}
		}

		/// <summary>
		/// Returns null when btn is not a table layout or cell [0,0] is empty.
		/// </summary>
		string GetButtonMainText(XView btn)
		{
			XTableLayoutView btnLayout = btn as XTableLayoutView;
			if (!XLog.AssertNotNull(btnLayout, "btnLayout"))
			{
				return null;
			}
			XView mainTextView = btnLayout.GetCellView(0, 0); // must be a TextView
			return mainTextView?.Text;
		}
		#endregion

		/// <summary>
		/// Buttons are tested in order and the first whose hierarchy holds the clicked view wins.
		/// Every event, clicks included, is still passed to the base class.
		/// </summary>
		protected override void OnUIEvent(XViewUIEventArgs e)
		{
			if (e.EventType == XViewUIEventType.Click)
			{
				if (_btnAgree.ViewHierachyContains(e.OriginatingView))
				{
					OnAgreeButtonClicked();
				}
				else if (_btnReject.ViewHierachyContains(e.OriginatingView))
				{
					OnRejectButtonClicked();
				}
				else if (_btnPay.ViewHierachyContains(e.OriginatingView))
				{
					OnPayButtonClicked();
				}
				else if (_btnClose.ViewHierachyContains(e.OriginatingView))
				{
					OnCloseButtonClicked();
				}
			}
			base.OnUIEvent(e);
		}

		#region Events

		/// <summary>
		/// Raises the event only if someone subscribed; each of these four raisers works the same
		/// way.
		/// </summary>
		protected void OnAgreeButtonClicked()
		{
			AgreeButtonClicked?.Invoke();
		}

		protected void OnRejectButtonClicked()
		{
			RejectButtonClicked?.Invoke();
		}

		protected void OnPayButtonClicked()
		{
			PayButtonClicked?.Invoke();
		}

		protected void OnCloseButtonClicked()
		{
			CloseButtonClicked?.Invoke();
		}
		#endregion
	}
}

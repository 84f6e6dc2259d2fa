/*
 * Tracks app launches and the last prompt, persisted under "RateThisApp" in app settings, to
 * decide when to ask the user to rate the app. Each construction restores the saved state and
 * counts as one run. ShowDialog records the prompt, saves, and shows a three-button message box.
 * The button handler may suppress future prompts, may open the market page, and then raises
 * DialogClosed.
 */
using System;
using XLib.Drawing;
using XLib.Views;

namespace XLib.Dialogs
{
    public class XRateThisAppDialog : XObject
    {
        #region Constructors
        /// <summary>
        /// These defaults apply only to values that Restore does not load.
        /// </summary>
        public XRateThisAppDialog()
        {
            Caption = "Please rate this app";
            Text = string.Format("Thankyou for using {0}.\n\nPlease take a moment to rate it...", XPlatform.AppLongName);

            DontShowAgain = false;
            RunCount = 0;
            LastShownRunCount = 0;
            LastShownDate = DateTime.Today;

            Restore();
        }
        #endregion

        #region Public Properties
        public static readonly XProperty<bool> DontShowAgainProperty = new XProperty<bool>("DontShowAgain");
        public bool DontShowAgain
        {
            get { return DontShowAgainProperty.Get(this, false); }
            private set { DontShowAgainProperty.Set(this, value); }
        }

        public static readonly XProperty<int> RunCountProperty = new XProperty<int>("RunCount");
        public int RunCount
        {
            get { return RunCountProperty.Get(this, 0); }
            set { RunCountProperty.Set(this, value); }
        }

        public static readonly XProperty<int> LastShownRunCountProperty = new XProperty<int>("LastShownRunCount");
        public int LastShownRunCount
        {
            get { return LastShownRunCountProperty.Get(this, 0); }
            set { LastShownRunCountProperty.Set(this, value); }
        }

        public static readonly XProperty<DateTime> LastShownDateProperty = new XProperty<DateTime>("LastShownDate");
        public DateTime LastShownDate
        {
            get { return LastShownDateProperty.Get(this, DateTime.Today); }
            set { LastShownDateProperty.Set(this, value); }
        }

        public static bool CanViewAppMarketPage
        {
            // Requires platform support and an available network.
            get { return XPlatform.Native.SupportsViewAppMarketPage && XPlatform.IsNetworkAvailable(); }
        }

        public bool ShouldShowDialog
        {
            get
            {
                if (DontShowAgain)
                    return false;

                // Both intervals must have passed. For example, RunCount 12 with LastShownRunCount
                // 7 gives 5 runs, which meets the default of 5.
                if ((RunCount - LastShownRunCount) < RunCountInterval)
                    return false;

                // The difference in serial day numbers is cast to an int, giving the number of
                // days since the last prompt.
                if ((int)(XUtils.SerialDate(DateTime.Today) - XUtils.SerialDate(LastShownDate)) < RunDaysInterval)
                    return false;

                return true;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Settings failures are silently ignored.
        /// </summary>
        public void Save()
        {
            try
            {
                var settings = XPlatform.AppSettings(true);
                SaveInstanceState(settings, "RateThisApp");
            }
            catch
            {
            }
        }

        private void Restore()
        {
            try
            {
                var settings = XPlatform.AppSettings(true);
                RestoreInstanceState(settings, "RateThisApp");
                // Inside the try, so a failed restore also skips counting this run.
                RunCount++;
            }
            catch
            {
            }
        }

        public void ShowDialog()
        {
            // The message box is created once and reused; later calls only refresh the caption and
            // text.
            if (_rateThisAppDialog == null) {
                _rateThisAppDialog = new XMessageBox();
                _rateThisAppDialog.CustomButtonClicked += _rateThisAppDialog_CustomButtonClicked;
                _rateThisAppDialog.CustomButtons = _rateThisAppButtons;
                // Accept maps to "Rate now" and cancel maps to "Later".
                _rateThisAppDialog.CustomAcceptButtonIndex = ShowDialogButtonIndex;
                _rateThisAppDialog.CustomCancelButtonIndex = CloseDialogButtonIndex;
            }
            _rateThisAppDialog.Caption = Caption;
            _rateThisAppDialog.Text = Text;

            // The prompt is recorded before it is shown, so both intervals restart whatever the
            // user chooses.
            PostponeShowDialog();

            _rateThisAppDialog.Show();
        }

        public void PostponeShowDialog()
        {
            LastShownRunCount = RunCount;
            LastShownDate = DateTime.Today;
            Save();
        }
        #endregion

        #region Event Handlers
        public event EventHandler<EventArgs> DialogClosed;
        #endregion

        #region Private Methods
        /// <summary>
        /// Order must match the index constants: 0 Later, 1 Already done, 2 Rate now.
        /// </summary>
        private static string[] _rateThisAppButtons = new string[] { "Later", "Already done", "Rate now" };

        private void _rateThisAppDialog_CustomButtonClicked(object sender, EventArgs e)
        {
            try
            {
                if (_rateThisAppDialog.CustomButtonClickedIndex == DontShowAgainButtonIndex) {
                    DontShowAgain = true;
                    Save();
                }
                else if (_rateThisAppDialog.CustomButtonClickedIndex == ShowDialogButtonIndex) {
                    // "Rate now" also suppresses future prompts before opening the market page.
                    DontShowAgain = true;
                    Save();
                    XPlatform.Native.ViewAppMarketPage();
                }
                else {
                    // "Later" only saves; the intervals were already reset by PostponeShowDialog.
                    Save();
                }
                if (DialogClosed != null)
                    DialogClosed(this, EventArgs.Empty);
            }
            catch (Exception exc)
            {
                XLog.Error(exc);
            }
        }

        /// <summary>
        /// Minimum runs and minimum days between prompts.
        /// </summary>
        public int RunCountInterval = 5;
        public int RunDaysInterval = 5;
        public string Caption;
        public string Text;

        private const int CloseDialogButtonIndex = 0;
        private const int DontShowAgainButtonIndex = 1;
        private const int ShowDialogButtonIndex = 2;

        XMessageBox _rateThisAppDialog;
        #endregion
    }
}

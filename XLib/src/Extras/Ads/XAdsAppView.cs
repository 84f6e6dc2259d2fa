namespace XLib.Extras.Ads
{
    using System;
    using System.Drawing;
    using XLib.Drawing;
    using XLib.Views;

    /// <summary>
    /// An ads view that uses a third-party on-line advertising service.
    /// <para>Like Google AdMob.</para>
    /// <para>This is a wrapper around platform specific ads APIs.</para>
    /// <para>Using ads this way allows the app to remove ads with an IAP (In App Purchase).</para>
    /// </summary>
    public class XAdsAppView : XTableLayoutView
    {
        public static bool ShowAdsInDebugBuild = true;

        private static readonly XProperty<bool> ShowAdsProperty = new XProperty<bool>("ShowAds", true);

        private XAdsView _adsView;

        private XView _mainView;
        private Color _adsViewBackColor = Color.Black;
        private Color _adsViewBorderColor = Color.Black;
        private int _adsViewBorderThickness = 1;
        private bool _adsAtTop = true;

        /// <summary>
        /// A two-row table. One row holds the ads view and the other holds the main view.
        /// </summary>
        public XAdsAppView(string name = "AdsAppView")
            : base(name)
        {
            FillParent = true;
            SetCellView(0, 0, null);
            SetCellView(1, 0, null);

            try
            {
                this._adsView = new XAdsView();
                // If the ads view cannot be created, the app keeps working without ads. CanShowAds
                // stays false and _adsView is null.
                this.CanShowAds = this._adsView.AdsServiceAvailable;
                this._adsView.WidthFillParent = true;
            }
            catch (Exception ex)
            {
                this._adsView = null;
                this.CanShowAds = false;
                XLog.Error(ex);
            }
        }

        private void UpdateAdsLayout()
        {
            SuspendLayout();

            // Needs to be cleared before adding, as well as after removing.
            SetCellView(0, 0, null);
            SetCellView(1, 0, null);

            if (this._adsAtTop)
            {
                // Row heights are sentinel values: -1 is given to the ads row and -2 to the
                // main-view row, whichever position each takes.
                SetRowHeight(0, -1);
                SetRowHeight(1, -2);
                SetCellView(0, 0, this._adsView);
                SetCellView(1, 0, _mainView);
            }
            else
            {
                SetRowHeight(0, -2);
                SetRowHeight(1, -1);
                SetCellView(0, 0, _mainView);
                SetCellView(1, 0, this._adsView);
            }

            ResumeLayout();
        }

        public bool CanShowAds { get; private set; }

        /// <summary>
        /// Normally the app should show ads, and <see cref="X.InAppBilling"/> can be used to offer an optional purchase to disable ads.
        /// </summary>
        public bool ShowAds
        {
            get
            {
                return ShowAdsProperty.Get(this);
            }

            set
            {
                // UpdateAdsView runs only when the value actually changes. The default of true
                // alone never calls InitAds.
                if (ShowAdsProperty.Set(this, value))
                {
                    UpdateAdsView();
                }
            }
        }

        /// <summary>
        /// You need to call <see cref="InitAds"/> at least once on each platform manually to maintain close control over timing.
        /// <para>Normally you would call <see cref="InitAds"/> on startup if <see cref="ShowAds"/> is true, but you may need to wait to ensure streaming media does not begin on application startup.</para>
        /// <para>Configuration properties should be done before calling <see cref="InitAds"/>, but platform behaviour can vary.</para>
        /// </summary>
        public XAdsView AdsView
        {
            get
            {
                return this._adsView;
            }
        }

        /// <summary>
        /// Setter only. The value is kept so it can be reapplied, and is pushed right away if the
        /// ads view exists.
        /// </summary>
        public Color AdsViewBackColor
        {
            set
            {
                this._adsViewBackColor = value;
                if (this._adsView != null)
                {
                    this._adsView.BackColor = this._adsViewBackColor;
                }
            }
        }

        public Color AdsViewBorderColor
        {
            set
            {
                this._adsViewBorderColor = value;
                if (this._adsView != null)
                {
                    this._adsView.BorderColor = this._adsViewBorderColor;
                }
            }
        }

        public int AdsViewBorderThickness
        {
            set
            {
                this._adsViewBorderThickness = value;
                if (this._adsView != null)
                {
                    // Border only along the bottom edge, whatever the ads position.
                    this._adsView.Borders = new XThickness(0, 0, 0, _adsViewBorderThickness);
                }
            }
        }

        /// <summary>
        /// The main part of the app's UI, to be displayed above or below AdsView.
        /// </summary>
        public XView MainView
        {
            set
            {
                this._mainView = value;
                // Every assignment rebuilds the whole layout.
                this.UpdateAdsLayout();
            }
        }

        private void UpdateAdsView()
        {
            if (this._adsView == null)
            {
                return;
            }

            try
            {
                // Ads need both platform support and the user setting. A purchase can turn ShowAds
                // off to hide the banner without tearing it down.
                if (this.CanShowAds && ShowAds)
                {
                    // InitAds runs at most once. Later toggles only change visibility.
                    if (!this._adsView.Initialsed)
                    {
                        this._adsView.InitAds();
                    }
                    this._adsView.Visible = true;
                }
                else
                {
                    this._adsView.Visible = false;
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed so ad problems cannot break the app UI.
                XLog.Error(ex, "Failed to create Ads View");
            }
        }
    }
}

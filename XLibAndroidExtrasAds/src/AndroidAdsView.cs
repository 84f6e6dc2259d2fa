/*
 * Hosts a Google Mobile Ads banner inside an XLib view so the platform-neutral XAdsView can show
 * ads on Android. RegisterViewType installs a factory, and the constructor records whether Google
 * Play Services is usable. InitAds builds the banner the first time it runs, then assembles a
 * request from gender targeting, test devices and consent settings, and loads it. The banner is
 * paused or resumed with the XLib view's visibility. A change of content rectangle rebuilds the
 * banner and reloads the stored request, and a listener requests layout once an ad arrives.
 */
using System;
using System.Drawing;

using Android.Gms.Common;
using Android.Gms.Ads;
using Android.Content;
using Android.OS;

using XLib;
using XLib.Extras.Ads;
using XLib.Views;
using XLibAndroid.Native;
using XLibAndroid.Native.Views;

namespace XLibAndroid.Extras.Ads
{
    public class AndroidAdsView : AndroidBaseView, INativeAdsView 
    { 
        public static void RegisterViewType()
        {
            // Points XAdsView's factory hook at CreateAdsView, so XAdsView instances created
            // afterwards get this Android implementation.
            XAdsView.CreateAdsViewMethod = new CreateAdsViewMethod(CreateAdsView);
        }

        public static INativeAdsView CreateAdsView(XAdsView xAdsView)
        {
            try
            {   
                // Any failure is logged and null is returned instead of throwing, including a
                // native platform that is not an AndroidPlatform.
                return new AndroidAdsView(((AndroidPlatform)XPlatform.Native).Context, xAdsView);
            }
            catch (Exception error)
            {
                XLog.Error(error);
                return null;
            }
        }

		private AdView _adView;
        /// <summary>
        /// Records the content rectangle the current banner was built for, so OnContentRectChanged
        /// can tell when a rebuild is due.
        /// </summary>
        private Rectangle _contentRect = Rectangle.Empty;
		private bool _isGooglePlayServicesAvailable;
		private AdRequest _adRequest;

        public AndroidAdsView(Context context, XAdsView xAdsView)
            : base(context, xAdsView)
        {
            RemoveDefaultClickListeners(this);
            xAdsView.BackColor = XUtils.Darken(Color.DimGray, 0.45);

            int available = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(context);
			// Only Success counts; any other result code leaves ads disabled, and InitAds then
			// returns early.
			_isGooglePlayServicesAvailable = available == ConnectionResult.Success;
			if (!_isGooglePlayServicesAvailable)
			{
				XLog.Warning("*** Google Play Services is Not Available ***");
			}
		}

        protected XAdsView _xAdsView { get { return (XAdsView)XView; } }

        private void InitAdView()
        {
            // An existing banner is detached and destroyed before its replacement is made; errors
            // here are logged and creation is still attempted.
            if (_adView != null)
            {
                try
                {
                    RemoveView(_adView);
                    _adView.Destroy();
                    _adView = null;
                    ContentControl = null;
                }
                catch (Exception error)
                {
                    XLog.Error(error);
                }
            }

            try
            {
                _adView = new AdView(Context);
                _adView.LayoutParameters = new Android.Views.ViewGroup.LayoutParams(Android.Views.ViewGroup.LayoutParams.MatchParent, Android.Views.ViewGroup.LayoutParams.WrapContent);
                // The smart banner takes the parent's width, and its height wraps the loaded ad.
                _adView.AdSize = AdSize.SmartBanner;
                _adView.AdListener = new MyAdListener(this);

                _adView.AdUnitId = _xAdsView.AdUnitId;

                AddView(_adView);
                ContentControl = _adView;
                _contentRect = _xAdsView.ContentRect;
            }
            catch (Exception error)
            {
                XLog.Error(error);
            }

            // Brings the new banner's paused or resumed state into line with the view's current
            // visibility.
            OnXViewVisibleChanged();
        }

        public bool AdsServiceAvailable
		{
			get { return _isGooglePlayServicesAvailable; }
		}

        public void InitAds()
        {
			if (!XLog.Assert(_isGooglePlayServicesAvailable, "Google Play Services must be available to show ads"))
			{
				return;
			}

			if (_adView == null)
			{
				InitAdView();
				// InitAdView catches its own errors, so a null banner here means creation failed.
				if (_adView == null)
				{
					return;
				}
			}

			AdRequest.Builder builder = new AdRequest.Builder();
			if (_xAdsView.AdsTargetMaleOnly)
			{
				builder.SetGender(AdRequest.GenderMale);
			}
			else if (_xAdsView.AdsTargetFemaleOnly)
			{
				builder.SetGender(AdRequest.GenderFemale);
			}

			foreach (string testDeviceId in _xAdsView.TestDeviceIds)
			{
				builder.AddTestDevice(testDeviceId);
			}

			bool personalisedAds;
			// Outside the EEA, a consent value of null or true allows personalised ads, and only
			// an explicit false opts out. When the user is in the EEA or this is unknown, only an
			// explicit true allows them.
			if (_xAdsView.IsInEEA == false)
			{
				personalisedAds = _xAdsView.PersonalisedAdsConsentGiven != false;
			}
			else
			{
				personalisedAds = _xAdsView.PersonalisedAdsConsentGiven == true;
			}

			if (!personalisedAds)
			{
				Bundle extras = new Bundle();
				// The npa extra, passed through the AdMob adapter's network extras, requests
				// non-personalised ads.
				extras.PutString("npa", "1");
                Java.Lang.Class adMobExtrasClass = Java.Lang.Class.FromType(typeof(Google.Ads.Mediation.Admob.AdMobAdapter));
				builder.AddNetworkExtrasBundle(adMobExtrasClass, extras);
			}

			_adRequest = builder.Build();
            _adRequest.IsTestDevice(_adView.Context);
			_adView.LoadAd(_adRequest);
        }

		public class MyAdListener : AdListener
		{
			private AndroidAdsView _androidAdsView;
			public MyAdListener(AndroidAdsView androidAdsView)
			{
				_androidAdsView = androidAdsView;
			}

			public override void OnAdLoaded()
			{
				// Once an ad has loaded, the XLib view is asked to lay out again.
				_androidAdsView.XView.RequiresLayout();
			}
		}

        public override Size GetPreferredContentSize(Size availableSize)
        {
            base.GetPreferredContentSize(availableSize);

			// Preferred size is constant, no matter the parent's size
            var adSize = new AdSize(AdSize.FullWidth, AdSize.AutoHeight);
			// The returned size is in device pixels for this context's display.
			return new Size(adSize.GetWidthInPixels(Context), adSize.GetHeightInPixels(Context));
        }

        protected override void OnXViewVisibleChanged()
        {
			if (_adView != null)
			{
                try
                {
                    if (_xAdsView.Visible)
                    {
                        // Pause and Resume errors are logged, and the base handler still runs.
                        _adView.Resume();
                    }
                    else
                    {
                        _adView.Pause();
                    }
                }
                catch (Exception error)
                {
                    XLog.Error(error);
                }
			}
            base.OnXViewVisibleChanged();
	    }

        public override void OnContentRectChanged()
        {
            // Rebuilds only when the rectangle differs from the one recorded at the last build. It
            // reloads the request stored by InitAds rather than building a new one.
            if (_adView != null && _xAdsView != null && _contentRect != _xAdsView.ContentRect)
            {
                InitAdView();
                _adView.LoadAd(_adRequest);
            }
			base.OnContentRectChanged();
        }
    }
}

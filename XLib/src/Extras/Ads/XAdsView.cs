using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using XLib.Native.Views;
using XLib.Views;

namespace XLib.Extras.Ads
{
	/// <summary>
	/// Banner ad host. The native ad view is created on first use, and the result of the EEA lookup
	/// is stored in app settings so the network is asked only once.
	/// </summary>
	public class XAdsView : XView
	{
		/// <summary>
		/// When this is unset, or when it throws or returns null, the NativeView getter falls back
		/// to NativeAdsViewStub.
		/// </summary>
		public static CreateAdsViewMethod CreateAdsViewMethod;

		/// <summary>
		/// The address asked by the EEA lookup.
		/// </summary>
		public static string IsInEEAConfigUrl = "https://adservice.google.com/getconfig/pubvendors";

		public string AdUnitId = "";                 // you must set this
		public bool AdsTargetMaleOnly = false;
		public bool AdsTargetFemaleOnly = false;
		public List<string> TestDeviceIds = new List<string>();
		public bool ForceTestAdsInDebugMode = true;  // if true, will show test ads whenever in debug mode, i.e. during dev

		/// <summary>
		/// Null means consent has not been decided.
		/// </summary>
		public bool? PersonalisedAdsConsentGiven;
		private INativeAdsView _nativeAdsView;
		private bool _adsInitialised = false;  // flag indicates whether we have done an InitAd() since launching app

		public XAdsView()
		{
			Enabled = false;
			PaddingAll = 0;
			WidthFillParent = true;
			LoadIsInEEA();
		}

		public override INativeView NativeView
		{
			get
			{
				// we don't really want to create a native view in the constructor, and we don't want
				// to have to use the new (X)Init() methods, so we just create it when the NativeView
				// property is asked for (via XPlatform.CreateNativeView)
				if (_nativeAdsView==null)
				{
					// create format-specific view, or stub
					if (CreateAdsViewMethod!=null)
					{
						try
						{
							_nativeAdsView = CreateAdsViewMethod(this);
						}
						catch (Exception ex)
						{
							XLog.Error(ex);
						}
					}
					if (_nativeAdsView==null)
					{
						_nativeAdsView = new NativeAdsViewStub(this);
					}
				}
				return _nativeAdsView;
			}
		}

		public INativeAdsView NativeAdsView
		{
			get { return this.NativeView as INativeAdsView; }
		}

		public bool AdsServiceAvailable
		{
			get
			{
				return this.NativeAdsView.AdsServiceAvailable;
			}
		}

		public bool? IsInEEA
		{
			get { return GetProperty<bool?>("IsInEEA"); }
			set { SetProperty("IsInEEA", value); }
		}

		public bool Initialsed
		{
			get { return _adsInitialised; }
		}

		/// <summary>
		/// A guard makes this run only once per instance. The flag is set before the native call,
		/// so a failing InitAds is never retried.
		/// </summary>
		public void InitAds()
		{
			// call this method when you're ready to turn on showing of this XAdsView

			if (_adsInitialised)
			{
				XLog.Warning("AdsView already initialised.");
				return;
			}

			try
			{
				_adsInitialised = true;
				NativeAdsView.InitAds();
			}
			catch (Exception ex)
			{
				XLog.Error(ex);
			}
		}

		/// <summary>
		/// Order of lookup: a stored 0 or 1 wins. With no network, the method returns and leaves
		/// IsInEEA null. Otherwise it asks the ad config service and stores the answer. Any other
		/// stored value counts as unknown.
		/// </summary>
		private void LoadIsInEEA()
		{
			// this async method requires network access, so we don't want to run this on the UI thread!
			if (OnUIThread)
			{
				PostToBackgroundThread(LoadIsInEEA);
				return;
			}

			try
			{
				ISettings settings = XPlatform.AppSettings(true);
				int result = settings.GetInt("IsInEEA", -1);

				// is the store value a valid finding?
				if (result==0)
				{
					IsInEEA = false;
					return;
				}
				if (result==1)
				{
					IsInEEA = true;
					return;
				}

				// no previous result in store, so we need to ask server whether EEA
				if (!XPlatform.IsNetworkAvailable())
				{
					// no network, postpone the request
					return;
				}
				using (HttpClient httpClient = new HttpClient())
				{
					httpClient.Timeout = TimeSpan.FromSeconds(30);
					Task<string> getXml = httpClient.GetStringAsync(IsInEEAConfigUrl);
					// This wait blocks, which is why the method re-posts itself to a background
					// thread when called on the UI thread.
					getXml.Wait();
					string xml = getXml.Result;
					// A simple substring test. Any response that does not contain both strings is
					// stored as 0, meaning not in the EEA.
					if (xml.Contains("is_request_in_eea_or_unknown") && xml.Contains("true"))
					{
						settings.SetInt("IsInEEA", 1);
						IsInEEA = true;
					}
					else
					{
						settings.SetInt("IsInEEA", 0);
						IsInEEA = false;
					}
				}
			}
			catch (Exception ex)
			{
				XLog.Error(ex);
			}
		}
	}
}

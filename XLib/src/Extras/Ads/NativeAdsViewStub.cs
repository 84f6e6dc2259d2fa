/*
 * Gives an ads view that reports no ads service and whose ad initialisation does nothing.
 */
namespace XLib.Extras.Ads
{
    using XLib;
    using XLib.Native.Views;

    public class NativeAdsViewStub : NativeViewStub, INativeAdsView
    {
        public NativeAdsViewStub(XAdsView xAdsView)
            : base(xAdsView)
        {
        }
        public void InitAds()
        {
        }
        public bool AdsServiceAvailable
        {
            get
            {
                // Always false, so any caller that checks availability before showing ads will not
                // show them.
                return false;
            }
        }
    }
}

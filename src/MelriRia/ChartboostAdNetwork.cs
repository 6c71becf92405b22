using ChartboostSDK;

namespace MelriRia
{
    // Chartboost's full-screen ad here is its "more apps" page, the one AppEnvironment caches at
    // launch. It is cached again after every call, so a later call can show it.
    public class ChartboostAdNetwork : AdNetwork {

        void Awake() {
            this.adNetworkId = AdManager.AdNetworkId.Chartboost;
        }

        public override void ShowInterstitial(string placement)
        {
            InterstitialManager.sharedManager().reportInterstitialCalled(player, placement, InterstitialManager.InterstitialSource.CHARTBOOST);
            base.ShowInterstitial(placement);
            InterstitialDisplayStatus displayStatus = this.interstitialsStatusDictionary[placement];
            if (Chartboost.hasMoreApps(CBLocation.Default))
            {
                Chartboost.showMoreApps(CBLocation.Default);
                displayStatus.interstitialDisplayed = true;
                InterstitialManager.sharedManager().reportInterstitialShown(player, placement, InterstitialManager.InterstitialSource.CHARTBOOST);
                this.onInterstitialShow(this.adNetworkId, placement);
            }
            else
            {
                displayStatus.interstitialLoadFailed = true;
                this.onInterstitialLoadFailed(this.adNetworkId, placement);
            }
            Chartboost.cacheMoreApps(CBLocation.Default);
        }
    }
}

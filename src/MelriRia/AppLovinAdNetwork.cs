/*
 * Shows AppLovin's preloaded interstitial for a placement. It reports the call, and any showing,
 * to InterstitialManager, and marks the outcome on the status entry that the base class makes.
 */
namespace MelriRia
{
    public class AppLovinAdNetwork : AdNetwork {

        void Awake() {
            this.adNetworkId = AdManager.AdNetworkId.AppLovin;
        }

        public override void ShowInterstitial(string placement)
        {
            InterstitialManager.sharedManager().reportInterstitialCalled(player, placement, InterstitialManager.InterstitialSource.APPLOVIN);
            // Must run before the lookup below, because it creates the placement's status entry
            // that the indexer reads.
            base.ShowInterstitial(placement);
            InterstitialDisplayStatus displayStatus = this.interstitialsStatusDictionary[placement];
            if (AppLovin.HasPreloadedInterstitial())
            {
                // The callback captures displayStatus, so if a later call replaces the placement's
                // entry, this call's flags still land on its own status.
                AppLovin.ShowInterstitial(delegate {
                    displayStatus.interstitialDisplayed = true;
                    InterstitialManager.sharedManager().reportInterstitialShown(player, placement, InterstitialManager.InterstitialSource.APPLOVIN);
                    this.onInterstitialShow(this.adNetworkId, placement);
                });
            }
            else
            {
                // No ad to show counts as a failed load.
                displayStatus.interstitialLoadFailed = true;
                this.onInterstitialLoadFailed(this.adNetworkId, placement);
            }
        }
    }
}

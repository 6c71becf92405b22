/*
 * Shows Unity Ads interstitials for a placement and relays the outcome to the base ad network
 * state and to InterstitialManager.
 */
using UnityEngine;
using UnityEngine.Advertisements;

namespace MelriRia
{
    public class UnityAdsAdNetwork : AdNetwork {

        public UnityAdsAdNetwork()
        {
        }

        void Awake() {
            this.adNetworkId = AdManager.AdNetworkId.UnityAds;
        }

        void Start() {
        }

        void Update() {
        }
        
        public override void ShowInterstitial(string placement)
        {
            // Reported before the readiness check, so a call counts even when no ad can be shown.
            InterstitialManager.sharedManager().reportInterstitialCalled(player, placement, InterstitialManager.InterstitialSource.UNITYADS);
            base.ShowInterstitial(placement);
            // When no ad is ready nothing else happens: there is no failure callback and no status
            // change.
            if (Advertisement.isReady())
            {
                ShowOptions options = new ShowOptions();
                options.pause = true;
                options.resultCallback = result => {
                    InterstitialDisplayStatus displayStatus;
                    displayStatus = this.interstitialsStatusDictionary[placement];
                    Debug.Log(result.ToString());
                    // Skipped matches no case, so a skipped ad leaves the placement's status
                    // untouched and fires no callback.
                    switch (result) {
                        case ShowResult.Failed:
                            displayStatus.interstitialLoadFailed = true;
                            this.onInterstitialLoadFailed(this.adNetworkId, placement);
                            break;
                        case ShowResult.Finished:
                            displayStatus.interstitialDisplayed = true;
                            InterstitialManager.sharedManager().reportInterstitialShown(player, placement, InterstitialManager.InterstitialSource.UNITYADS);
                            this.onInterstitialShow(this.adNetworkId, placement);
                            break;
                    }
                };
                // The null first argument shows the ad with no zone name.
                Advertisement.Show(null, options);
            }
        }
    }
}

/*
 * Two flags: whether an interstitial was shown and whether its load failed.
 */
namespace MelriRia
{
    public class InterstitialDisplayStatus {
        public bool interstitialDisplayed;
        public bool interstitialLoadFailed;
    }
}

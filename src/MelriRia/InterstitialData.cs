/*
 * One interstitial ad's image and ad URLs, placement and target app id.
 */
namespace MelriRia
{
    public class InterstitialData {
        public string ImageURL;
        public string AdURL;
        public string placement;
        public string to_app_id;
    }
}

/*
 * A lazily created shared instance turns each ad event into one report call. The interstitial
 * methods attach the placement and the source enum name. The sliding-ad methods attach either
 * nothing or a duration. report wraps those parameters in Reporter's standard report for the
 * player and hands the result to AnalyticsManager under the event's tag.
 */
using System.Collections.Generic;

namespace MelriRia
{
    // Reports the ads' progress to the game server through AnalyticsManager: the standard report
    // with the placement and the network that served it (or the sliding ad's duration).
    public class InterstitialManager {
        /// <summary>
        /// ToString sends these member names verbatim as the source value, so renaming one changes
        /// what reports carry.
        /// </summary>
        public enum InterstitialSource
        {
            MELRIRIA,
            CHARTBOOST,
            APPLOVIN,
            UNITYADS,
            ADMOB
        }

        /// <summary>
        /// These are the keys of the report parameter dictionary, so changing them changes the keys
        /// analytics receives.
        /// </summary>
        const string PLACEMENT_KEY = "placement";
        const string SOURCE_KEY = "source";
        const string DURATION_KEY = "duration_sec";

        private static InterstitialManager instance;

        /// <summary>
        /// The instance is created on the first call. The class has no other fields, so every
        /// caller shares the same stateless instance.
        /// </summary>
        public static InterstitialManager sharedManager() {
            if (instance == null) {
                instance = new InterstitialManager();
            }
            return instance;
        }

        public void reportInterstitialCalled(IPlayer player, string placement, InterstitialSource source) {
            report(Reporter.INTERSTITIAL_CALLED_EVENT_TAG, player, makeInterstitialParameters(placement, source));
        }

        public void reportInterstitialShown(IPlayer player, string placement, InterstitialSource source) {
            report(Reporter.INTERSTITIAL_SHOWN_EVENT_TAG, player, makeInterstitialParameters(placement, source));
        }

        public void reportSlidingAdCalled(IPlayer player) {
            report(Reporter.SLIDING_OFFER_CALLED_EVENT_TAG, player, new Dictionary<string, string>());
        }

        public void reportSlidingAdShown(IPlayer player, int durationSec) {
            // The duration goes into the report as a decimal string, so 30 becomes "30".
            report(Reporter.SLIDING_OFFER_SHOWN_EVENT_TAG, player, new Dictionary<string, string>() {
                { DURATION_KEY, durationSec.ToString() }
            });
        }

        public void reportSlidingAdClicked(IPlayer player) {
            report(Reporter.SLIDING_OFFER_CLICKED_EVENT_TAG, player, new Dictionary<string, string>());
        }

        /// <summary>
        /// A null placement is stored as a null value, because Dictionary rejects only null keys.
        /// </summary>
        Dictionary<string, string> makeInterstitialParameters(string placement, InterstitialSource source) {
            return new Dictionary<string, string>() {
                { PLACEMENT_KEY, placement },
                { SOURCE_KEY, source.ToString() }
            };
        }

        void report(string eventTag, IPlayer player, Dictionary<string, string> parameters) {
            AnalyticsManager.sharedManager().reportEvent(eventTag, Reporter.makeStandardReportWithParameters(player, parameters));
        }
    }
}

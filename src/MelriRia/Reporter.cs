/*
 * Builds the key/value payloads the game sends to its server. makeStandardReport collects player
 * balance, level and device id together with app, platform, OS, device and advertising
 * identifiers; makeSpinReport and makeStandardReportWithParameters extend that base.
 * getStandardServerRequest fills a ServerRequest with a smaller, differently named set of identity
 * fields, which getStandardServerRequestWithParameters extends with caller fields. Every method
 * reads the player, so a null player throws a NullReferenceException.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelriRia
{
    public class Reporter {
        const string BALANCE_KEY = "balance";
        const string DEVICE_ID_KEY = "device_id";
        const string PLATFORM_KEY = "platform";
        const string LEVEL_KEY = "level";
        const string APP_ID_KEY = "app_id";
        const string APP_VERSION_KEY = "app_version";

    // <spin>
        const string WIN_AMOUNT_KEY = "win_amount";
        /// <summary>
        /// Spin keys are added only by makeSpinReport, after the standard keys.
        /// </summary>
        const string TOTAL_BET_KEY = "total_bet";
        const string LINES_KEY = "lines";
        const string ODDS_ID_KEY = "odds_id";
    // </spin>

    // <standard>
        const string OS_VERSION_KEY = "os_version";
        /// <summary>
        /// Filled from Unity SystemInfo in makeStandardReport; the advertising and vendor ids come
        /// from GameConfig instead.
        /// </summary>
        const string DEVICE_MODEL_KEY = "device_model";
        const string DEVICE_UNIQUE_ID_KEY = "device_unique_id";
        const string STAGE_NAME_KEY = "stage_name";
        const string ADVERTISING_ID_KEY = "advertising_id";
        const string VENDOR_ID_KEY = "vendor_id";
    // </standard>
        

        public const string SPIN_EVENT_TAG = "SPIN";
        public const string NO_MORE_COINS_EVENT_TAG = "NO_MORE_COINS";
        public const string BONUS_EVENT_TAG = "BONUS";
        public const string SCATTER_EVENT_TAG = "SCATTER";
        public const string BIG_WIN_EVENT_TAG = "BIG_WIN";
        public const string JACKPOT_EVENT_TAG = "JACKPOT";
        public const string LEVEL_UP_EVENT_TAG = "LEVEL_UP";
        public const string FLYING_SACK_EVENT_TAG = "FLYING_SACK";
        public const string MORE_GAMES_OPENED_EVENT_TAG = "MORE_GAMES_OPENED";
        public const string MORE_GAMES_EVENT_TAG = "MORE_GAMES";
        public const string SESSION_START_EVENT_TAG = "SESSION_START";
        public const string PURCHASE_EVENT = "PURCHASE";
        public const string DOWNLOAD_FAILED = "DOWNLOAD_FAILED";
        public const string INTERSTITIAL_CALLED_EVENT_TAG = "INTERSTITIAL_CALLED";
        public const string INTERSTITIAL_SHOWN_EVENT_TAG = "INTERSTITIAL_SHOWN";
        public const string INTERSTITIAL_CLICKED_EVENT_TAG = "INTERSTITIAL_CLICKED";
        public const string SLIDING_OFFER_SHOWN_EVENT_TAG = "SLIDING_OFFER_SHOWN";
        public const string SLIDING_OFFER_CALLED_EVENT_TAG = "SLIDING_OFFER_CALLED";
        public const string SLIDING_OFFER_CLICKED_EVENT_TAG = "SLIDING_OFFER_CLICKED";
        public const string FACEBOOK_LOGIN_EVENT_TAG = "FACEBOOK_LOGIN";
        public const string FACEBOOK_LOGOUT_EVENT_TAG = "FACEBOOK_LOGOUT";

        public static Dictionary<string, string> makeSpinReport(IPlayer player, ISpinResult spin, int lines, long total_bet, string odds_id) {
            Dictionary<string, string> report = makeStandardReport(player);
            // Dictionary.Add throws on a duplicate key; these four keys differ from every standard
            // key, so the spin report cannot collide.
            report.Add(WIN_AMOUNT_KEY, spin.winAmount.ToString());
            report.Add(TOTAL_BET_KEY, total_bet.ToString());
            report.Add(LINES_KEY, lines.ToString());
            // odds_id may be null, which a Dictionary value accepts.
            report.Add(ODDS_ID_KEY, odds_id);

            return report;
        }

        public static Dictionary<string, string> makeStandardReport(IPlayer player) {
            Dictionary<string, string> report = new Dictionary<string,string>();
            
            // Numbers go in as plain ToString text, so every value in the report is a string.
            report.Add(BALANCE_KEY, player.getBalance().ToString());
            report.Add(DEVICE_ID_KEY, player.getDeviceId());

            string platform = Tools.getPlatformName();
            report.Add(PLATFORM_KEY, platform);

            // level
            report.Add(LEVEL_KEY, player.getLevel().ToString());
            // app_id
            report.Add(APP_ID_KEY, GameConfig.data.APP_ID);
            // app_version
            report.Add(APP_VERSION_KEY, GameConfig.data.APP_VERSION);

            // os_version
            report.Add(OS_VERSION_KEY, SystemInfo.operatingSystem);
            // device_model
            report.Add(DEVICE_MODEL_KEY, SystemInfo.deviceModel);
            // device_unique_id
            report.Add(DEVICE_UNIQUE_ID_KEY, SystemInfo.deviceUniqueIdentifier);
            // stage_name is present only when AppEnvironment.instance tests true, so consumers
            // must not expect it in every report.
            if (AppEnvironment.instance) {
                // stage_name
                report.Add(STAGE_NAME_KEY, AppEnvironment.instance.getStageName());
            }
            // advertising_id
            report.Add(ADVERTISING_ID_KEY, GameConfig.getAdvertisingIdentifier());
            // vendor_id
            report.Add(VENDOR_ID_KEY, GameConfig.getVendorIdentifier());

            return report;
        }

        public static Dictionary<string, string> makeStandardReportWithParameters(IPlayer player, Dictionary<string, string> parameters) {
            Dictionary<string, string> report = makeStandardReport(player);
            foreach (string key in parameters.Keys) {
                // Standard keys win: for parameters {level: 9, Message: m} the report keeps the
                // player's own level and gains Message.
                if (!report.ContainsKey(key)) {
                    report.Add(key, parameters[key]);
                }
            }
            return report;
        }

        public static ServerRequest getStandardServerRequest(IPlayer player) {
            ServerRequest request = ServerRequest.createRequest();
            // Field names here differ from the report keys (deviceId against device_id, appid
            // against app_id), so a consumer must read the spelling that matches each shape.
            request.addField("deviceId", player.getDeviceId());
            request.addField("platform", Tools.getPlatformName());
            request.addField("model", SystemInfo.deviceModel);
            request.addField("appid", GameConfig.data.APP_ID);
            request.addField("uniquedeviceid", SystemInfo.deviceUniqueIdentifier);
            // Adds the Facebook id, which the report dictionaries do not carry;
            // FacebookManager.instance must exist when this runs.
            request.addField("fbid", FacebookManager.instance.getFacebookId());
            request.addField("appversion", GameConfig.data.APP_VERSION);

            return request;
        }

        public static ServerRequest getStandardServerRequestWithParameters(IPlayer player, Dictionary<string, string> parameters) {
            ServerRequest request = getStandardServerRequest(player);
            // Caller fields follow the standard fields, as fetchInterstitial's placement does.
            request.addFields(parameters);

            return request;
        }
    }
}

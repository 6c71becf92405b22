/*
 * The data getter parses the asset on first access and caches the result in _data. The private
 * constructor copies the top-level string fields, keeps the ad unit id object whole for later
 * lookups by placement, and builds one StageConfiguration per stage entry. getStageConfiguration
 * then searches those entries by name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelriRia {
	/// <summary>
	/// The game's settings, read once from the GameConfig text asset (JSON) in Resources.
	/// </summary>
	public class GameConfig {
		private static GameConfig _data;

		public static GameConfig data {
			get {
				if (_data == null) {
					// Parsing happens only on the first access; every later read returns the same
					// cached instance.
					_data = new GameConfig(new JSONObject(Resources.Load<TextAsset>("GameConfig").text));
				}
				return _data;
			}
		}

		public string APP_ID;
		public string APP_VERSION;
		// The lobby's resource folder
		public string FIRST_STAGE;
		public string FLURRY_API_KEY;
		public string UNITY_ADS_GAME_ID;
		public string APPSFLYER_DEV_KEY;
		public string FB_APP_ID;
		public List<StageConfiguration> STAGE_CONFIGURATIONS = new List<StageConfiguration>();
		private JSONObject adMobAdUnitIds;

		private GameConfig(JSONObject json) {
			APP_ID = json.GetField("APP_ID").str;
			APP_VERSION = json.GetField("APP_VERSION").str;
			FIRST_STAGE = json.GetField("FIRST_STAGE").str;
			FLURRY_API_KEY = json.GetField("FLURRY_API_KEY").str;
			UNITY_ADS_GAME_ID = json.GetField("UNITY_ADS_GAME_ID").str;
			APPSFLYER_DEV_KEY = json.GetField("APPSFLYER_DEV_KEY").str;
			FB_APP_ID = json.GetField("FB_APP_ID").str;
			adMobAdUnitIds = json.GetField("ADMOB_AD_UNIT_IDS");
			// Stages keep the order of the JSON list. version and requiredLevel arrive as JSON
			// numbers, and the int cast truncates them, so 2.9 would give 2.
			foreach (JSONObject stage in json.GetField("STAGE_CONFIGURATIONS").list) {
				StageConfiguration config = new StageConfiguration();
				config.name = stage.GetField("name").str;
				config.version = (int)stage.GetField("version").n;
				config.requiredLevel = (int)stage.GetField("requiredLevel").n;
				STAGE_CONFIGURATIONS.Add(config);
			}
		}

		public static string getAdvertisingIdentifier() {
			// No advertising id service on this platform
			return string.Empty;
		}

		public static string getVendorIdentifier() {
			return SystemInfo.deviceUniqueIdentifier;
		}

		public string getAdMobAdUnitId(string placement) {
			JSONObject unitId = adMobAdUnitIds.GetField(placement);
			// The ternary uses JSONObject's conversion to bool, so a placement without its own
			// entry falls back to the "default" entry.
			return unitId ? unitId.str : adMobAdUnitIds.GetField("default").str;
		}

		public StageConfiguration getStageConfiguration(string stageName) {
			// Find compares names exactly and returns null when no stage has this name.
			return STAGE_CONFIGURATIONS.Find(config => config.name == stageName);
		}
	}
}

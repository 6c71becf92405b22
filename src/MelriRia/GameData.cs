/*
 * load reads each field from PlayerPrefs and falls back to the INITIAL_ constants, zero or false
 * when a key is absent. save writes the fields back and flushes them. Longs and the collect date
 * are stored as invariant-culture strings because PlayerPrefs has only int, float and string
 * setters, and getLong parses them back the same way. A missing device id makes load create one
 * and save at once, so the id persists from the first run.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace MelriRia {
	/// <summary>
	/// The player's saved state, kept in PlayerPrefs. The first run starts from the initial values
	/// and a new device id, which is kept from then on.
	/// </summary>
	public class GameData {
		public static string JACKPOT_ENTRY_TAG = "jackpot";
		public static long INITIAL_BALANCE = 10000;
		public static long INITIAL_SCORE = 0;
		public static int INITIAL_LEVEL = 1;

		private const string BALANCE_TAG = "balance";
		private const string SCORE_TAG = "score";
		private const string LEVEL_TAG = "level";
		private const string LAST_BET_TAG = "lastBet";
		private const string HAS_SEEN_BONUS_TAG = "hasSeenBonus";
		private const string NEXT_COLLECT_DATE_TAG = "nextCollectDate";
		private const string DEVICE_ID_TAG = "deviceId";

		public long balance;
		public long score;
		public int level;
		public int lastBet;
		public long jackpot;
		public bool hasSeenBonus;
		public DateTime nextCollectDate;
		public string deviceId;

		public void load() {
			balance = getLong(BALANCE_TAG, INITIAL_BALANCE);
			score = getLong(SCORE_TAG, INITIAL_SCORE);
			// GetInt alone would return 0 for an absent key, so hasKey is what allows the non-zero
			// default of level 1.
			level = hasKey(LEVEL_TAG) ? PlayerPrefs.GetInt(LEVEL_TAG) : INITIAL_LEVEL;
			lastBet = hasKey(LAST_BET_TAG) ? PlayerPrefs.GetInt(LAST_BET_TAG) : 0;
			jackpot = getLong(JACKPOT_ENTRY_TAG, 0);
			// Any stored value other than 1 reads as false.
			hasSeenBonus = hasKey(HAS_SEEN_BONUS_TAG) && PlayerPrefs.GetInt(HAS_SEEN_BONUS_TAG) == 1;
			// The first bonus can be collected at once
			nextCollectDate = hasKey(NEXT_COLLECT_DATE_TAG)
				? DateTime.FromBinary(getLong(NEXT_COLLECT_DATE_TAG, 0))
				: DateTime.Now;
			// Format "N" gives 32 hex digits without hyphens. The save call also writes every
			// other loaded field, which on a first run holds the defaults.
			if (hasKey(DEVICE_ID_TAG)) {
				deviceId = PlayerPrefs.GetString(DEVICE_ID_TAG);
			}
			else {
				deviceId = Guid.NewGuid().ToString("N");
				save();
			}
		}

		public void save() {
			PlayerPrefs.SetString(BALANCE_TAG, balance.ToString(CultureInfo.InvariantCulture));
			PlayerPrefs.SetString(SCORE_TAG, score.ToString(CultureInfo.InvariantCulture));
			PlayerPrefs.SetInt(LEVEL_TAG, level);
			PlayerPrefs.SetInt(LAST_BET_TAG, lastBet);
			PlayerPrefs.SetInt(HAS_SEEN_BONUS_TAG, hasSeenBonus ? 1 : 0);
			// ToBinary keeps the DateTime Kind, and FromBinary in load restores it, so a local
			// DateTime.Now reads back as local time.
			PlayerPrefs.SetString(NEXT_COLLECT_DATE_TAG, nextCollectDate.ToBinary().ToString(CultureInfo.InvariantCulture));
			PlayerPrefs.SetString(DEVICE_ID_TAG, deviceId);
			PlayerPrefs.Save();
		}

		public bool hasKey(string key) {
			return PlayerPrefs.HasKey(key);
		}

		private long getLong(string key, long defaultValue) {
			// A stored string that is not an invariant-culture integer makes long.Parse throw.
			return hasKey(key) ? long.Parse(PlayerPrefs.GetString(key), CultureInfo.InvariantCulture) : defaultValue;
		}
	}
}

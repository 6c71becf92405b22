using System;
using UnityEngine;

namespace MelriRia {
	/// <summary>
	/// The collect bonus timer: once a second it tells its listeners the time left until the next
	/// bonus, or that the bonus can be collected.
	/// </summary>
	public class CollectComponent : MonoBehaviour {
		private const float BONUS_HOURS_INTERVAL = 3f;
		private const int BASE_BONUS = 500;
		private const int BONUS_PER_LEVEL = 100;

		public event Action<string, bool> onCollectChange;

		private DateTime nextCollectDate = DateTime.Now;
		// Starts full, so the first frame already reports the state
		private float secondsSinceChange = 1f;

		void Update() {
			secondsSinceChange += Time.deltaTime;
			if (secondsSinceChange < 1f) {
				return;
			}
			secondsSinceChange = 0f;
			if (onCollectChange != null) {
				onCollectChange(getTimeLeftString(), canCollect());
			}
		}

		public void setNextCollectDate(DateTime nextCollectDate) {
			this.nextCollectDate = nextCollectDate;
		}

		public DateTime makeNextCollectDate() {
			return DateTime.Now.AddHours(getInitialBonusHoursInterval());
		}

		public bool canCollect() {
			return nextCollectDate <= DateTime.Now;
		}

		public int getCollectBonus(int level) {
			return BASE_BONUS + BONUS_PER_LEVEL * level;
		}

		public float getInitialBonusHoursInterval() {
			return BONUS_HOURS_INTERVAL;
		}

		private string getTimeLeftString() {
			if (canCollect()) {
				return string.Empty;
			}
			TimeSpan timeLeft = nextCollectDate - DateTime.Now;
			return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)timeLeft.TotalHours, timeLeft.Minutes, timeLeft.Seconds);
		}
	}
}

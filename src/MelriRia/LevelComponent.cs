using System;

namespace MelriRia {
	public class LevelComponent {
		private const double FIRST_LEVEL_SCORE = 1000;
		private const double LEVEL_GROWTH = 1.25;

		/// <summary>
		/// The score needed to leave a level; each level needs a quarter more than the one before.
		/// </summary>
		public static double getLevelUpNeededScore(int level) {
			return Math.Round(FIRST_LEVEL_SCORE * Math.Pow(LEVEL_GROWTH, Math.Max(0, level - 1)));
		}
	}
}

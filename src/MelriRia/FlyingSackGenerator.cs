using System.Collections.Generic;

namespace MelriRia {
	/// <summary>
	/// Draws the amount of the flying sack of a spin, 0 when no sack flies.
	/// </summary>
	public class FlyingSackGenerator {
		// sackOdds maps each amount to its weight; noSackOdds adds to the weight of drawing no sack
		public int GenerateSackWin(Dictionary<int, int> sackOdds, int noSackOdds) {
			int total = noSackOdds;
			foreach (int odd in sackOdds.Values) {
				total += odd;
			}
			int randomNum = UnityEngine.Random.Range(0, total);
			if (randomNum < noSackOdds) {
				return 0;
			}
			randomNum -= noSackOdds;
			foreach (KeyValuePair<int, int> odd in sackOdds) {
				if (randomNum < odd.Value) {
					return odd.Key;
				}
				randomNum -= odd.Value;
			}
			return 0;
		}
	}
}

using System.Collections.Generic;

namespace MelriRia {
	/// <summary>
	/// The odds a machine's spins are drawn with.
	/// </summary>
	public class MachineData {
		// One entry per reel, left to right
		public List<OddsData> reelOdds = new List<OddsData>();
		// Flying sack amount (before the bet multiplier) to its weight; 0 is the weight of no sack
		public Dictionary<int, int> sackOdds = new Dictionary<int, int>();
	}
}

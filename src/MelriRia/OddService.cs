using System.Collections.Generic;

namespace MelriRia {
	/// <summary>
	/// Hands out the machine's odds: the symbol weights of each reel and the flying sack weights.
	/// </summary>
	public class OddService {
		private MachineData machineData;

		public OddService(MachineData machineData) {
			this.machineData = machineData;
		}

		public List<OddsData> getCurrentOdds() {
			return machineData.reelOdds;
		}

		public Dictionary<int, int> getSackOdds() {
			return machineData.sackOdds;
		}
	}
}

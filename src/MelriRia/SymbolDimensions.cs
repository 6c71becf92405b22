using System.Collections.Generic;

namespace MelriRia {
	/// <summary>
	/// The size of a symbol in reel cells, and the weight of picking this size.
	/// </summary>
	public class SymbolDimensions {
		public string itemId;
		public int width = 1;
		public int height = 1;
		public int odds;
		public bool isLimitedToSpecificReels;
		public List<int> specificReelsList = new List<int>();
	}
}

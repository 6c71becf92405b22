using System.Collections.Generic;

namespace MelriRia {
	/// <summary>
	/// The weights of the symbols on one reel; a symbol without a weight is never drawn.
	/// </summary>
	public class OddsData {
		// The names are the item ids of the symbols, the values their symbol indices
		public enum SYMBOLS {
			SYMBOL_0, SYMBOL_1, SYMBOL_2, SYMBOL_3, SYMBOL_4, SYMBOL_5, SYMBOL_6, SYMBOL_7, SYMBOL_8, SYMBOL_9,
			WILD,
			SCATTER,
			BONUS,
			JACKPOT
		}

		public Dictionary<SYMBOLS, int> odds = new Dictionary<SYMBOLS, int>();

		public OddsData() {
		}

		public OddsData(OddsData other) {
			odds = new Dictionary<SYMBOLS, int>(other.odds);
		}

		public void setOddForSymbol(SYMBOLS symbol, int odd) {
			odds[symbol] = odd;
		}
	}
}

using System;

namespace MelriRia {
	/// <summary>
	/// The symbols a spin stops on, as item ids and as symbol indices, indexed [column][row], and
	/// the flying sack amount before the bet multiplier.
	/// </summary>
	public class ResultSet {
		public int flyingSackWinAmountBeforeMult;
		public int[][] actualSymbols;
		public string[][] actualSymbolsItemIds;
		private HeightConfiguration heightConfiguration;

		public ResultSet(HeightConfiguration heightConfiguration) {
			this.heightConfiguration = heightConfiguration;
		}

		public void setActualAndVisibleSymbols(string[][] symbols) {
			actualSymbolsItemIds = new string[symbols.Length][];
			actualSymbols = new int[symbols.Length][];
			for (int i = 0; i < symbols.Length; i++) {
				actualSymbolsItemIds[i] = (string[])symbols[i].Clone();
				actualSymbols[i] = Array.ConvertAll(symbols[i], itemId => (int)Enum.Parse<OddsData.SYMBOLS>(itemId));
			}
		}

		public ResultSet Clone() {
			ResultSet clone = new ResultSet(heightConfiguration);
			clone.flyingSackWinAmountBeforeMult = flyingSackWinAmountBeforeMult;
			clone.setActualAndVisibleSymbols(actualSymbolsItemIds);
			return clone;
		}
	}
}

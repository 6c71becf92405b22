using System;
using System.Collections.Generic;

namespace MelriRia {
	/// <summary>
	/// Fills a grid of reels with item ids drawn by each reel's weights. A symbol larger than one
	/// cell is drawn only where it fits, and its id fills every cell it covers.
	/// </summary>
	public class SymbolsGenerator {
		// The result is indexed [column][row]
		public string[][] generate(int columns, int rows, List<OddsData> odds, HeightConfiguration heightConfiguration) {
			string[][] symbols = new string[columns][];
			for (int column = 0; column < columns; column++) {
				symbols[column] = new string[rows];
			}
			for (int column = 0; column < columns; column++) {
				for (int row = 0; row < rows; row++) {
					if (symbols[column][row] != null) {
						continue;
					}
					SymbolDimensions dimensions = drawSymbol(symbols, column, row, odds[column], heightConfiguration);
					for (int i = 0; i < dimensions.width; i++) {
						for (int j = 0; j < dimensions.height; j++) {
							symbols[column + i][row + j] = dimensions.itemId;
						}
					}
				}
			}
			return symbols;
		}

		private SymbolDimensions drawSymbol(string[][] symbols, int column, int row, OddsData reelOdds, HeightConfiguration heightConfiguration) {
			List<SymbolDimensions> fitting = new List<SymbolDimensions>();
			List<int> weights = new List<int>();
			int total = 0;
			foreach (KeyValuePair<OddsData.SYMBOLS, int> odd in reelOdds.odds) {
				SymbolDimensions dimensions = heightConfiguration.getSymbolDimensionByItemId(odd.Key.ToString());
				if (odd.Value > 0 && fits(symbols, column, row, dimensions)) {
					fitting.Add(dimensions);
					weights.Add(odd.Value);
					total += odd.Value;
				}
			}
			int randomNum = UnityEngine.Random.Range(0, total);
			for (int i = 0; i < fitting.Count; i++) {
				randomNum -= weights[i];
				if (randomNum < 0) {
					return fitting[i];
				}
			}
			throw new InvalidOperationException("No symbol of reel " + column + " fits at row " + row);
		}

		// Cells of later columns are taken only by symbols that also take this column, so the cells
		// below in this column tell whether the symbol fits.
		private static bool fits(string[][] symbols, int column, int row, SymbolDimensions dimensions) {
			if (column + dimensions.width > symbols.Length || row + dimensions.height > symbols[column].Length) {
				return false;
			}
			for (int j = 0; j < dimensions.height; j++) {
				if (symbols[column][row + j] != null) {
					return false;
				}
			}
			return true;
		}
	}
}

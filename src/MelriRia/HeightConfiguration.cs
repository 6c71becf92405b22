using System;
using System.Collections.Generic;

namespace MelriRia {
	/// <summary>
	/// The sizes of a machine's symbols; a symbol that is not listed takes one cell.
	/// </summary>
	public class HeightConfiguration {
		public List<SymbolDimensions> symbolDimensions = new List<SymbolDimensions>();

		// A new list each time, so callers may remove from it
		public List<SymbolDimensions> getFullSymbolDimensionList() {
			return new List<SymbolDimensions>(symbolDimensions);
		}

		// The height of each symbol, by symbol index
		public int[] getSizesInArray() {
			int[] sizes = new int[Enum.GetValues(typeof(OddsData.SYMBOLS)).Length];
			for (int i = 0; i < sizes.Length; i++) {
				sizes[i] = getSymbolDimensionByItemId(((OddsData.SYMBOLS)i).ToString()).height;
			}
			return sizes;
		}

		public SymbolDimensions getSymbolDimensionByItemId(string itemId) {
			SymbolDimensions dimensions = symbolDimensions.Find(a => a.itemId == itemId);
			if (dimensions == null) {
				dimensions = new SymbolDimensions();
				dimensions.itemId = itemId;
			}
			return dimensions;
		}
	}
}

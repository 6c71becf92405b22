namespace MelriRia {
	/// <summary>
	/// Draws the result of each spin from the machine's odds. While the machine asks for it (and its
	/// settings enable sticky wilds) the wilds of the last result stay where they were.
	/// </summary>
	public class SpinService {
		protected MachineSettings machineSettings;
		protected OddService oddService;
		protected SymbolsGenerator symbolsGenerator;
		public bool stickWilds;
		protected ResultSet lastResult;

		public SpinService(MachineSettings machineSettings, MachineData machineData) {
			this.machineSettings = machineSettings;
			this.oddService = new OddService(machineData);
			this.symbolsGenerator = new SymbolsGenerator();
		}

		public virtual ResultSet getResultSet(int columns, int rows) {
			ResultSet resultSet = drawResultSet(columns, rows);
			if (machineSettings.ENABLE_STICKY_WILDS && stickWilds && lastResult != null) {
				for (int i = 0; i < lastResult.actualSymbols.Length; i++) {
					for (int j = 0; j < lastResult.actualSymbols[i].Length; j++) {
						if (lastResult.actualSymbols[i][j] == (int)OddsData.SYMBOLS.WILD) {
							resultSet.actualSymbols[i][j] = (int)OddsData.SYMBOLS.WILD;
							resultSet.actualSymbolsItemIds[i][j] = OddsData.SYMBOLS.WILD.ToString();
						}
					}
				}
			}
			lastResult = resultSet.Clone();
			return resultSet;
		}

		protected ResultSet drawResultSet(int columns, int rows) {
			string[][] symbols = symbolsGenerator.generate(columns, rows, oddService.getCurrentOdds(), machineSettings.HEIGHT_CONFIGURATION);
			ResultSet resultSet = new ResultSet(machineSettings.HEIGHT_CONFIGURATION);
			resultSet.flyingSackWinAmountBeforeMult = new FlyingSackGenerator().GenerateSackWin(oddService.getSackOdds(), 0);
			resultSet.setActualAndVisibleSymbols(symbols);
			return resultSet;
		}
	}
}

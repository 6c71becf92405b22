namespace MelriRia.Bonuses
{
	public static class BonusResultsGeneratorFactory
	{
		public enum BonusResultsGeneratorType
		{
			UnlimitedLengthWithInventory
		}

		// The bonus casts the generator to the type it asked for
		public static object GetResultsGenerator(BonusResultsGeneratorType type)
		{
			return new UnlimitedLengthWithInventoryBonusResultsGenerator();
		}
	}
}

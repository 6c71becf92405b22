namespace MelriRia.Bonuses
{
	/// <summary>
	/// One preset result of a bonus pick.
	/// </summary>
	public class BonusResultEntry
	{
		public BonusEntryType EntryType;
		public double EntryValue;

		public BonusResultEntry(BonusEntryType entryType, double entryValue)
		{
			EntryType = entryType;
			EntryValue = entryValue;
		}
	}
}

namespace MelriRia.Bonuses
{
	/// <summary>
	/// A result entry holds an amount (NumberValue) or a value of an enumeration (EnumValue).
	/// </summary>
	public enum BonusEntryType
	{
		NumberValue,
		EnumValue
	}
}

/// <summary>
/// The tier of a big win, from the smallest to the largest.
/// </summary>
public enum BIG_WIN_TYPE {
	BIG,
	HUGE,
	MEGA
}

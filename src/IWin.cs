/// <summary>
/// A win the machine shows after a spin: what kind it is and how many coins it pays.
/// </summary>
public interface IWin {
	WIN_TYPE getWinType();
	long getWinAmount();
}

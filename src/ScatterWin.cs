/// <summary>
/// Scatter win record; the type is fixed to SCATTER and the int amount is held as long.
/// </summary>
public class ScatterWin : IWin
{
	private WIN_TYPE type;
	private long score;
	
	public ScatterWin(int winAmount){
		type = WIN_TYPE.SCATTER;
		score = winAmount;
	}
	
	// Misc methods
	public WIN_TYPE getWinType(){
		return type;
	}
	
	public long getWinAmount(){
		return score;
	}
}

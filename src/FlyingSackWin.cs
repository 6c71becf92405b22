/// <summary>
/// Flying-sack win record; the type is fixed and the int amount widens to long.
/// </summary>
public class FlyingSackWin : IWin
{
	private long score;

	public FlyingSackWin(int winAmount){
		score = winAmount;
	}
	
	// Misc methods
	public WIN_TYPE getWinType(){
		return WIN_TYPE.FLYING_SACK;
	}

	public long getWinAmount(){
		return score;
	}

}

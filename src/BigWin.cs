/// <summary>
/// Win record for a big win; the constructor fixes the type to BIG_WIN and stores the amount and
/// tier, which the getters return unchanged.
/// </summary>
public class BigWin : IWin {
	#region Variables
	private WIN_TYPE type;
	private long _score;
	private BIG_WIN_TYPE _winType;
	#endregion
	public BigWin( long winAmount, BIG_WIN_TYPE bigWinType ){
		type = WIN_TYPE.BIG_WIN;
		_score = winAmount;
		_winType = bigWinType;
	}

	public BIG_WIN_TYPE getBigWinType() {
		return this._winType;
	}

	// Util methods
	public WIN_TYPE getWinType(){
		return type;
	}
	public long getWinAmount(){
		return _score;
	}
}

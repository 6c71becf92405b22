/// <summary>
/// Bonus win record fixed to type BONUS that stores the total amount apart from its base score and
/// multiplier; the constructor does not derive one from the others.
/// </summary>
public class BonusWin : IWin {

	private WIN_TYPE type;
	private long totalWinAmount;
	private int base_score;
	private int score_multipler;

	public BonusWin(long winAmount, int score, int multiplyer)
	{
		this.type = WIN_TYPE.BONUS;
		this.totalWinAmount = winAmount;
		this.base_score = score;
		this.score_multipler = multiplyer;
	}

	public int getBonusScore(){
		return base_score;
	}

	public int getBonusMultiplyer(){
		return score_multipler;
	}

	public WIN_TYPE getWinType() {
		return type;
	}

	public long getWinAmount() {
		return totalWinAmount;
	}

}

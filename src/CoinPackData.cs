/// <summary>
/// Holds a coin pack's store tag, dollar price, and paid and free coin counts in settable
/// properties.
/// </summary>
public class CoinPackData {
	private string _coinPackTag;
	private double _dollars;
	private int _coins, _freeCoins;
	
	
	public CoinPackData(string coinPackTag, double dollars, int coins, int freeCoins)
	{
		this.coinPackTag = coinPackTag;
		this.dollars = dollars;
		this.coins = coins;
		this.freeCoins = freeCoins;
	}
	
	public string coinPackTag {
		get { return _coinPackTag; }
		set { _coinPackTag = value; }
	}
	
	public double dollars {
		get { return _dollars; }
		set { _dollars = value; }
	}
	
	public int coins {
		get { return _coins; }
		set { _coins = value; }
	}
	
	public int freeCoins {
		get { return _freeCoins; }
		set { _freeCoins = value; }
	}
	
	/// <summary>
	/// Sums both counts, so 100 coins with 20 free gives 120.
	/// </summary>
	public int totalCoins{
		get { return freeCoins + coins; }
	}
	
	public override string ToString ()
	{
		// Prints the price with two decimals, so 1.5 dollars shows as 1.50$; free coins are left
		// out.
		return coinPackTag + " -- " + dollars.ToString("F2") + "$ -- " + coins + " coins";
	}
}

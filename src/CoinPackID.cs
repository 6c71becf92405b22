/*
 * A component storing a coin pack ID, settable only through setCoinPackID.
 */
using UnityEngine;

public class CoinPackID : MonoBehaviour{
	private string _coinPackID;
	
	public string coinPackID{
		get 
		{
			return _coinPackID;
		}
		private set
		{
			_coinPackID = value;
		}
	}
	
	public void setCoinPackID(string coinPackID)
	{
		this.coinPackID = coinPackID;
	}
}

/*
 * Holds the coin store catalogue. Six packs are built locally with fixed prices and coin amounts.
 * LoadDailySale then asks the server for a sale image, a default pack and new coin amounts. The
 * reply overwrites coins and freeCoins in place on the existing pack objects, so the product ids
 * and prices set in the constructor stay as they are. Callers read coinPacks, salePromoImageURL
 * and defaultCoinPack after the completion callback runs.
 */
using UnityEngine;
using MelriRia;
using System.Collections.Generic;

public class CoinStoreService
{
    public delegate void OnCompletion();

    public List<CoinPackData> coinPacks { get; private set; }
    public string salePromoImageURL { get; private set; }
    public string defaultCoinPack { get; private set; }


	public CoinStoreService ()
	{	
        // Order matters here: LoadDailySale maps the JSON key coinpackN to list index N-1, so the
        // first entry added is coinpack1.
        coinPacks = new List<CoinPackData>();
        coinPacks.Add(new CoinPackData(string.Format("com.lanvirel.{0}.coinpack1", GameConfig.data.APP_ID), 99.99, 500000, 3500000));
        coinPacks.Add(new CoinPackData(string.Format("com.lanvirel.{0}.coinpack2", GameConfig.data.APP_ID), 49.99, 250000, 1250000));
        coinPacks.Add(new CoinPackData(string.Format("com.lanvirel.{0}.coinpack3", GameConfig.data.APP_ID), 19.99, 100000, 400000));
        coinPacks.Add(new CoinPackData(string.Format("com.lanvirel.{0}.coinpack4", GameConfig.data.APP_ID), 9.99, 50000, 150000));
        coinPacks.Add(new CoinPackData(string.Format("com.lanvirel.{0}.coinpack5", GameConfig.data.APP_ID), 4.99, 25000, 50000));
        coinPacks.Add(new CoinPackData(string.Format("com.lanvirel.{0}.coinpack6", GameConfig.data.APP_ID), 0.99, 5000, 5000));

        salePromoImageURL = null;
	}

    public void LoadDailySale(Player player, OnCompletion onCompletion)
    {
        ServerRequest req = Reporter.getStandardServerRequest(player);
        req.sendRequest("getcoinstore.php", (WWW response) =>
        {
            Debug.Log("getcoinstore:" + response.text);
            JSONObject jsonResult = new JSONObject(response.text);
            if(jsonResult)
			{
                JSONObject URLField = jsonResult.GetField("saleImage");
                if (URLField)
				    salePromoImageURL = URLField.str;
                JSONObject defaultCoinPackField = jsonResult.GetField("defaultPack");
                if (defaultCoinPackField)
                    defaultCoinPack = defaultCoinPackField.str;
                
                JSONObject coinpacksField = jsonResult.GetField("coinpacks");
                if (coinpacksField)
                {
                    // The loop runs from 1 to Count, so the keys coinpack1 to coinpack6 line up
                    // with indices 0 to 5. Server entries beyond the local pack count are ignored.
                    for(int i=1;i<=coinPacks.Count;i++)
                    {
                        JSONObject coinpackField = coinpacksField.GetField("coinpack" + i);
                        if (coinpackField)
                        {
                            JSONObject coinsField = coinpackField.GetField("coins");
                            JSONObject freecoinsField = coinpackField.GetField("freecoins");
                            if (coinsField)
                            {
                                // A pack is updated only when both coins and freecoins are
                                // present. For example, a reply giving coinpack4 coins 60000 but
                                // no freecoins leaves pack 4 at 50000 and 150000.
                                if(freecoinsField)
                                {
                                    coinPacks[i - 1].coins = Mathf.RoundToInt(coinsField.n);
                                    coinPacks[i - 1].freeCoins = Mathf.RoundToInt(freecoinsField.n);
                                }
                            }
                        }
                    }
                    // The callback runs only when the reply parses and has a coinpacks field;
                    // otherwise onCompletion is not called.
                    onCompletion();
                }
			}                    
        });
       
    }

}

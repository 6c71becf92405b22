/*
 * Asks the server whether the player has a special gift and, if so, stores its coins, levels and
 * message as a SpecialGift. Callers run checkForSpecialGift, wait for its callback, then read
 * HasSpecialGift and GetSpecialGift. Until a gift arrives, GetSpecialGift returns an empty gift
 * with 0 coins and 0 levels.
 */
using System;
using UnityEngine;

namespace MelriRia
{
	/// <summary>
	/// Coins and Levels are fixed at construction; only Message has a setter.
	/// </summary>
	public class SpecialGift
	{
		private int coins;
        private int levels;
        private string message;
			
		public SpecialGift(int coins, int levels, string message)
		{
			this.coins= coins;
            this.levels = levels;
            this.message = message;
		}
			
		public int Coins
		{
			get { return coins; }
		}

        public int Levels
        {
            get { return levels; }
        }

        public string Message
        {
            set { message = value; }
            get { return message; }
        }
			
	}	
	public class SpecialGiftService
	{
		private bool isSpecialGift;
		private SpecialGift specialGift;

		public SpecialGiftService ()
		{
			isSpecialGift = false;
			// This placeholder keeps GetSpecialGift from returning null before the server reports
			// a gift.
			specialGift=new SpecialGift(0,0,string.Empty);
		}

        public void checkForSpecialGift(Player player,Action onResponseFromServer)
		{		
             ServerRequest req = Reporter.getStandardServerRequest(player);
             req.sendRequest("specialgift.php",(WWW response) =>
             {
                 Debug.Log("specialgift:"+response.text);
                 JSONObject jsonResult = new JSONObject(response.text);
                 if(jsonResult)
                 {
                     JSONObject coinsField = jsonResult.GetField("coinsgift");
                     JSONObject levelsField = jsonResult.GetField("levelsgift");
                     JSONObject messageField = jsonResult.GetField("gifttext");
                     JSONObject isGiftField = jsonResult.GetField("isgift");

                     // The isgift field decides the outcome. When it is false, the flag is cleared
                     // but the previous SpecialGift object stays in place.
                     if (isGiftField.b)
                     {
                         int coins = 0;
                         int levels = 0;
                         if (coinsField)
                         {
                             // Amounts arrive as strings and are parsed with int.Parse; for
                             // example, "500" gives 500 coins.
                             coins = Mathf.RoundToInt(int.Parse(coinsField.str));
                             Debug.Log(string.Format("coins : {0}", coins));
                         }
                         if (levelsField)
                         {
                             levels = Mathf.RoundToInt(int.Parse(levelsField.str));
                             Debug.Log(string.Format("levels : {0}", levels));
                         }
                         string message = messageField.str;

                         specialGift = new SpecialGift(coins, levels, message);
                         isSpecialGift = true;
                     }
                     else
                     {
                         isSpecialGift = false;
                     }

                     // The callback runs whether or not there is a gift, but only when the reply
                     // parses as JSON.
                     if (onResponseFromServer != null)
                         onResponseFromServer();
                 }
             });		
		}			   
			   			
			   			
		public bool HasSpecialGift ()
		{
			return isSpecialGift;
		}
			   			
		public SpecialGift GetSpecialGift ()
		{
			return specialGift;
		}
	}
 }

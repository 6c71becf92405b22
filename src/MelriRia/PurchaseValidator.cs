/*
 * Asks the game server to confirm a coin pack purchase and reports the answer through one of two
 * callbacks. It posts the player's standard report fields together with the pack tag, total coin
 * count (paid plus free), dollar price and receipt to validatepurchase.php. It then reads a
 * boolean validpurchase field from the JSON reply.
 */
using System;
using MelriRia;
using System.Collections.Generic;
using UnityEngine;

namespace MelriRia
{
	public class PurchaseValidator
	{
		public PurchaseValidator (){}
		
		public static void validatePurchase(Player player, CoinPackData pack, string reciept, Action onValidPurchase, Action onInvalidPurchase)
		{
			Dictionary<string,string> reportParameters = Reporter.makeStandardReport(player);
			Dictionary<string,string> additionalParameters = new Dictionary<string,string>() 
																{  {"packID",pack.coinPackTag}, 
																   {"coins",pack.totalCoins.ToString()},
																   {"dollars",pack.dollars.ToString()},
																   {"reciept",reciept} };
			
			ServerRequest request = ServerRequest.createRequest();
			request.addFields(reportParameters);
			request.addFields(additionalParameters); 
			
			request.sendRequest("validatepurchase.php",
			                    (WWW completedRequest)=>
			                    {
									Debug.Log("validatepurchase: " + completedRequest.text);
									
									JSONObject jsonObject = new JSONObject(completedRequest.text);
									
									// Neither callback runs when the parsed reply or its
									// validpurchase field tests false, or when the request fails,
									// because no failure handler is passed to sendRequest.
									if(jsonObject)
									{
										JSONObject validPurchaseObject = jsonObject.GetField("validpurchase");
										
										if(validPurchaseObject)
										{
											if(validPurchaseObject.b)
											{
												if(onValidPurchase != null)
												{
													onValidPurchase();												}
											}
											else if(onInvalidPurchase != null)
											{
												onInvalidPurchase();	
											}
										}
									}
			                    });
		}
	}
}

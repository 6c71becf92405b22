/*
 * Wraps the Unibill purchasing API in a lazily created singleton that shows alert dialogs for
 * store problems and passes completed purchases to a caller's callback. The constructor subscribes
 * the private handlers to Unibiller's events and starts initialisation. onBillerReady later caches
 * the item list and marks the store ready, and Buy needs that before it starts a purchase. Buy
 * stores the caller's callback in a shared field, which onPurchaseComplete invokes when Unibiller
 * reports success.
 */
using UnityEngine;

using MelriRia;

public class BillingManager{

	private static BillingManager instance;
	
	/// <summary>
	/// True from the time an initialisation or refresh is started until onBillerReady fires; Wake
	/// reads it so it never starts a second refresh on top of a pending one.
	/// </summary>
	private bool isBillerReadyToLoad;
	private PurchasableItem[] purchaseableItems;
	private bool billerIsReady = false;
	/// <summary>
	/// Holds only the callback from the latest Buy call, so a second Buy before the first completes
	/// replaces the earlier caller's callback.
	/// </summary>
	private OnPurchaseComplete onPurchaseCompleteCallback;
	
	private static readonly string PLEASE_CHECK_STORE_SETTINGS = "Please check store settings";
	private static readonly string PLEASE_CHECK_INTERNET_CONNECTION = "Please check your \ninternet connection";
	private static readonly string STORE_NOT_READY = "Store is not ready please wait";
	
	public BillingManager() {


		Unibiller.onBillerReady += this.onBillerReady;
		Unibiller.onTransactionsRestored += this.onTransactionRestore;
		Unibiller.onPurchaseCancelled += this.onPurchaseCancel;
		Unibiller.onPurchaseFailed += this.onPurchaseFail;
		Unibiller.onPurchaseCompleteEvent += this.onPurchaseComplete;

		isBillerReadyToLoad = true;
		Unibiller.Initialise();
	}
	
	public static BillingManager sharedManager()
	{
		if(instance == null)
		{
			instance = new BillingManager();
		}
		
		return instance;
	}
	
	/// <summary>
	/// A refresh starts only when no earlier load is pending and the biller reports NeedsRefresh;
	/// onBillerReady clears the pending flag again.
	/// </summary>
	public void Wake()
	{
		if(!isBillerReadyToLoad)
		{
			if(Unibiller.NeedsRefresh())
			{
				isBillerReadyToLoad = true;
				Unibiller.Refreash();
			}
		}
	}
	
	
	public void Buy(PurchasableItem item, OnPurchaseComplete onPurchaseComplete)
	{
		// Any recorded Unibiller error blocks the purchase, and only the first error chooses the
		// alert text. The readiness check runs only when there are no errors.
		if(0 < Unibiller.Errors.Length)
		{
			DialogManager.sharedManager()
				.displayAlert(DialogManager.PURCHASE_ALERT, 
			              	  getPurchaseError(Unibiller.Errors[0]), 
				       	      "OK", 
				              GameConfig.data.FIRST_STAGE);
			return;
		}
		else if(!billerIsReady)
		{
			DialogManager.sharedManager().displayAlert(
				DialogManager.PURCHASE_ALERT, 
			              	  STORE_NOT_READY,
			              	  "OK", 
			              	  GameConfig.data.FIRST_STAGE);
			return;
		}
		
		
		onPurchaseCompleteCallback = onPurchaseComplete;
		Unibiller.initiatePurchase(item);
	}

	private string getPurchaseError(UnibillError error)
	{
		string errorMessage	= string.Empty;
		// BILLING_UNAVAILABLE and the other setup or purchase failures ask the user to check store
		// settings, and NONE says the store is not ready. CONNECTION_FAILED and any value not
		// listed fall through to the internet-connection message.
		switch(error)
		{
			case UnibillError.BILLING_UNAVAILABLE:
			case UnibillError.IAP_SETUP_INCOMPLETE:
			case UnibillError.MISSING_PURCHASABLE_ITEM_SPECIFIER:
			case UnibillError.UNEXPECTED_PURCHASABLE_ITEM_RETRIEVED:
			case UnibillError.UNITY_PURCHASING_UNAVAILABLE:
			case UnibillError.BLOCKING_PROCESSING_IN_PROGRESS:
			case UnibillError.UNEXPECTED_PURCHASE_FAILURE:
			case UnibillError.PURCHASE_ATTEMPT_FAILED:
			case UnibillError.PURCHASE_ATTEMPT_FAILED_NO_REASON:
				errorMessage = PLEASE_CHECK_STORE_SETTINGS;
				break;
				
			case UnibillError.CONNECTION_FAILED:
			default:
				errorMessage = PLEASE_CHECK_INTERNET_CONNECTION;
				break;
				
			case UnibillError.NONE:
				errorMessage = STORE_NOT_READY;
				break;
		}
		
		return errorMessage;
	}

	public PurchasableItem[] getItems()
	{
		return purchaseableItems;
	}
	
	public bool isBillerReady()
	{
		return billerIsReady;
	}
	
	public PurchasableItem getItemByTag(string itemTag)
	{
		return Unibiller.GetPurchasableItemById(itemTag);
	}
	
	private void onBillerReady(UnibillState state)
	{
		isBillerReadyToLoad = false;
		Debug.Log("onBillerReady:" + state);
		if (state == UnibillState.SUCCESS || state == UnibillState.SUCCESS_WITH_ERRORS)
		{
        	foreach (UnibillError error in Unibiller.Errors)
			{
           		Debug.Log("Biller Error:" +  error.ToString());
			}
        }
        else
        {
        	Debug.Log("Biller Error");
        }
   	
       	// We will want to do anything that makes use of Unibill's inventory (e.g. the store) after this event has fired.
       	purchaseableItems = Unibiller.AllPurchasableItems;
		if (purchaseableItems.Length == 0)
		{
			Debug.LogError("no purchaseable items!");
		}
		
		// Readiness is set for every state, including the failure branch and an empty item list,
		// so from then on Buy is held back only by Unibiller.Errors.
		billerIsReady = true;
	}
	
	private void onTransactionRestore(bool success)
	{
		Debug.Log("Transactions restored.");
	}
	
	private void onPurchaseComplete(PurchaseEvent e)
	{
		Debug.Log("Purchase OK: " + e.PurchasedItem.Id);
		Debug.Log ("Receipt: " + e.Receipt);
		Debug.Log (string.Format("{0} has now been purchased {1} times.", e.PurchasedItem.name, Unibiller.GetPurchaseCount(e.PurchasedItem)));
		
		onPurchaseCompleteCallback(e.PurchasedItem, e.Receipt);
	}
	
	private void onPurchaseCancel(PurchasableItem item)
	{
		Debug.Log ("Purchase cancelled: " + item.Id);
	}
	
	private void onPurchaseFail(PurchasableItem item)
	{
		Debug.Log ("Purchase failed: " + item.Id);
		
		// Shows an alert only when Unibiller has recorded an error; otherwise the failure is only
		// logged.
		if (0 < Unibiller.Errors.Length)
		{
			DialogManager.sharedManager()
										.displayAlert(DialogManager.PURCHASE_ALERT, 
											       	  getPurchaseError(Unibiller.Errors[0]), 
											       	  "OK", 
											       	  GameConfig.data.FIRST_STAGE); 
		}
	}

	//delegate

	public delegate void OnPurchaseComplete(PurchasableItem purchasedItem, string receipt);
}

/*
 * Drives SpecialGiftService, CoinStoreService, BillingManager and PurchaseValidator against the
 * test server. The purchase alert dialog prefab is registered so that alerts can appear.
 */
using System.Collections.Generic;
using MelriRia;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest {
	public StoreTests() {
		StartServer();
		Scenes.ResourceManager();
		Scenes.DialogPrefab(DialogManager.PURCHASE_ALERT, false);
	}

	[Fact]
	public void SpecialGiftGivesItsCoinsAndLevelsOrNone() {
		SpecialGiftService gifts = new SpecialGiftService();
		bool answered = false;
		gifts.checkForSpecialGift(new Player(), () => answered = true);
		RunUntil(() => answered);
		Assert.True(gifts.HasSpecialGift());
		// The server's default answer holds a gift of 25000 coins and 1 level. An answer with
		// isgift false leaves none.
		Assert.Equal((25000, 1), (gifts.GetSpecialGift().Coins, gifts.GetSpecialGift().Levels));

		server.SetAnswer("specialgift.php", "{\"isgift\": false}");
		answered = false;
		gifts.checkForSpecialGift(new Player(), () => answered = true);
		RunUntil(() => answered);
		Assert.False(gifts.HasSpecialGift());
	}

	[Fact]
	public void CoinStoreUpdatesThePacksTheAnswerNames() {
		// The answer names only coinpack2, yet the store keeps all six packs and updates the
		// second.
		server.SetAnswer("getcoinstore.php", "{\"saleImage\": \"http://game-server.example/images/sale.png\", \"defaultPack\": \"pack2\","
			+ " \"coinpacks\": {\"coinpack2\": {\"coins\": 260000, \"freecoins\": 1300000}}}");
		CoinStoreService store = new CoinStoreService();
		bool loaded = false;
		store.LoadDailySale(new Player(), () => loaded = true);
		RunUntil(() => loaded);

		Assert.Equal("http://game-server.example/images/sale.png", store.salePromoImageURL);
		Assert.Equal("pack2", store.defaultCoinPack);
		Assert.Equal(6, store.coinPacks.Count);
		// Its total is coins plus free coins: 260000 + 1300000 = 1560000. The first pack, not
		// named in the answer, is expected at 3500000 free coins.
		Assert.Equal(1560000, store.coinPacks[1].totalCoins);
		Assert.Equal(3500000, store.coinPacks[0].freeCoins);
	}

	[Fact]
	public void BuyingBeforeTheStoreIsReadyShowsTheAlert() {
		BillingManager billing = BillingManager.sharedManager();
		// The purchase is made in the frame the manager is created, before the biller is ready, so
		// the alert shows instead.
		billing.Buy(billing.getItemByTag("pack"), (item, receipt) => { });
		EngineHost.Frame();

		Dialog alert = Object.FindObjectOfType(typeof(Dialog)) as Dialog;
		Assert.Equal("Store is not ready please wait", alert.messageText.text);
		alert.button1.SimulateClick();
		EngineHost.Frame();
		Assert.True(Object.FindObjectOfType(typeof(Dialog)) == null);
	}

	[Fact]
	public void UnpaidPurchaseFailsWithTheStoreSettingsAlertAndAPaidOneCallsBack() {
		BillingManager billing = BillingManager.sharedManager();
		EngineHost.Frame();
		Assert.True(billing.isBillerReady());
		PurchasableItem bought = null;
		string boughtReceipt = null;

		// A purchase set up to succeed calls back at once with the item and the receipt. The next
		// one, not set up, gives no callback and shows an alert.
		Unibiller.SucceedNextPurchaseForTest("receipt-1");
		billing.Buy(billing.getItemByTag("pack1"), (item, receipt) => (bought, boughtReceipt) = (item, receipt));
		Assert.Equal(("pack1", "receipt-1"), (bought.Id, boughtReceipt));

		bought = null;
		billing.Buy(billing.getItemByTag("pack2"), (item, receipt) => bought = item);
		EngineHost.Frame();
		Assert.Null(bought);
		Dialog alert = Object.FindObjectOfType(typeof(Dialog)) as Dialog;
		Assert.Equal("Please check store settings", alert.messageText.text);
	}

	[Fact]
	public void PurchaseValidatorCallsTheCallbackOfTheServersAnswer() {
		CoinPackData pack = new CoinStoreService().coinPacks[0];
		string result = null;
		// The default validation answer reaches the invalid callback. The form sends the pack tag
		// as packID and the receipt under the key reciept.
		PurchaseValidator.validatePurchase(new Player(), pack, "receipt-1", () => result = "valid", () => result = "invalid");
		RunUntil(() => result != null);
		Assert.Equal("invalid", result);
		Dictionary<string, string> form = LastForm("validatepurchase.php");
		Assert.Equal((pack.coinPackTag, "receipt-1"), (form["packID"], form["reciept"]));

		// An answer with validpurchase true reaches the valid callback.
		server.SetAnswer("validatepurchase.php", "{\"validpurchase\": true}");
		result = null;
		PurchaseValidator.validatePurchase(new Player(), pack, "receipt-2", () => result = "valid", () => result = "invalid");
		RunUntil(() => result != null);
		Assert.Equal("valid", result);
	}
}

// Stand-in for the Unibill in-app purchase plug-in: a ready biller whose purchases fail (unpaid) unless a test says otherwise.
using System;
using System.Collections.Generic;

public enum UnibillState
{
    SUCCESS,
    SUCCESS_WITH_ERRORS
}

public enum UnibillError
{
    NONE,
    BILLING_UNAVAILABLE,
    IAP_SETUP_INCOMPLETE,
    MISSING_PURCHASABLE_ITEM_SPECIFIER,
    UNEXPECTED_PURCHASABLE_ITEM_RETRIEVED,
    UNITY_PURCHASING_UNAVAILABLE,
    BLOCKING_PROCESSING_IN_PROGRESS,
    UNEXPECTED_PURCHASE_FAILURE,
    PURCHASE_ATTEMPT_FAILED,
    PURCHASE_ATTEMPT_FAILED_NO_REASON,
    CONNECTION_FAILED
}

public class PurchasableItem
{
    public string Id { get; private set; }
    public string name { get; private set; }

    internal PurchasableItem(string id)
    {
        Id = id;
        name = id;
    }
}

public class PurchaseEvent
{
    public PurchasableItem PurchasedItem { get; private set; }
    public string Receipt { get; private set; }

    internal PurchaseEvent(PurchasableItem item, string receipt)
    {
        PurchasedItem = item;
        Receipt = receipt;
    }
}

public class Unibiller
{
    public static event Action<UnibillState> onBillerReady;
    /// <summary>
    /// Neither this event nor onPurchaseCancelled is ever raised in this stub, which has no restore
    /// call and no cancel path.
    /// </summary>
    public static event Action<bool> onTransactionsRestored;
    public static event Action<PurchasableItem> onPurchaseCancelled;
    public static event Action<PurchasableItem> onPurchaseFailed;
    public static event Action<PurchaseEvent> onPurchaseCompleteEvent;

    private static bool ready;
    private static string nextReceipt;
    private static readonly List<PurchasableItem> items = new List<PurchasableItem>();
    private static readonly Dictionary<string, int> purchaseCounts = new Dictionary<string, int>();

    // What went wrong last: an unpaid purchase attempt fails
    public static UnibillError[] Errors { get; private set; } = new UnibillError[0];

    public static PurchasableItem[] AllPurchasableItems { get { return items.ToArray(); } }

    // The store answers on the next frame, as a device's store does some time after the request
    public static void Initialise()
    {
        Errors = new UnibillError[0];
        new UnityEngine.GameObject("Unibill").AddComponent<StoreConnection>();
    }

    private class StoreConnection : UnityEngine.MonoBehaviour
    {
        void Update()
        {
            ready = true;
            if (onBillerReady != null)
                onBillerReady(UnibillState.SUCCESS);
            Destroy(gameObject);
        }
    }

    public static bool NeedsRefresh()
    {
        return !ready;
    }

    public static void Refreash()
    {
        Initialise();
    }

    public static PurchasableItem GetPurchasableItemById(string unibillPurchasableId)
    {
        PurchasableItem item = items.Find(i => i.Id == unibillPurchasableId);
        if (item == null)
        {
            item = new PurchasableItem(unibillPurchasableId);
            items.Add(item);
        }
        return item;
    }

    public static int GetPurchaseCount(PurchasableItem item)
    {
        int count;
        purchaseCounts.TryGetValue(item.Id, out count);
        return count;
    }

    /// <summary>
    /// Completes or fails inside this call, with no store dialog, whereas a device's store answers
    /// later, once the user confirms or cancels.
    /// </summary>
    public static void initiatePurchase(PurchasableItem purchasable)
    {
        string receipt = nextReceipt;
        nextReceipt = null;
        if (receipt == null)
        {
            Errors = new[] { UnibillError.PURCHASE_ATTEMPT_FAILED };
            if (onPurchaseFailed != null)
                onPurchaseFailed(purchasable);
            return;
        }
        purchaseCounts[purchasable.Id] = GetPurchaseCount(purchasable) + 1;
        if (onPurchaseCompleteEvent != null)
            onPurchaseCompleteEvent(new PurchaseEvent(purchasable, receipt));
    }

    public static void SucceedNextPurchaseForTest(string receipt)
    {
        nextReceipt = receipt;
    }

    public static void ResetForTest()
    {
        onBillerReady = null;
        onTransactionsRestored = null;
        onPurchaseCancelled = null;
        onPurchaseFailed = null;
        onPurchaseCompleteEvent = null;
        Errors = new UnibillError[0];
        ready = false;
        nextReceipt = null;
        items.Clear();
        purchaseCounts.Clear();
    }
}

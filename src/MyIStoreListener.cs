/*
 * Handles Unity IAP callbacks. On init it stores the controller and extensions on IAP, then
 * notifies every purchase button. On success or failure it removes the progress display, and on
 * success it also refreshes the skin and skill choice screens and logs analytics. In both cases it
 * notifies and clears the pending IAP.purchaseEventReceivcer. Every purchase is reported as
 * Complete.
 */
using UnityEngine.Purchasing;
using UnityEngine;

public class MyIStoreListener : IStoreListener
{
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        IAP.storeController = controller;
        IAP.storeExtensionProvider = extensions;

        // Buttons are notified only after the controller is stored, so they can read it.
        CallInitializedCallback();
    }

    public static void CallInitializedCallback()
    {
        // Needs GameObjectCache.instance already set, and each entry must carry a PurchaseButton.
        var buttons = GameObjectCache.instance.purchaseButtons;
        if (buttons != null)
        {
            for (int i = 0, iEnd = buttons.Length; i < iEnd; i++)
                buttons[i].GetComponent<PurchaseButton>().OnIAPInitialized();
        }
    }

    /// <summary>
    /// On failure IAP.storeController stays unset and the buttons are never notified.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Util.UI.DetachProgress();

        if (AnimalChoice.instance != null)
            AnimalChoice.instance.CheckSkinPurchase();

        if (SkillChoice.instance != null)
            SkillChoice.instance.CheckSkillPurchase();

        // The receiver is cleared after use, so a later callback cannot reach it again. With no
        // receiver set, only the screens refresh.
        if (IAP.purchaseEventReceivcer != null)
        {
            Util.Analytics.Purchase(IAP.purchaseEventReceivcer.purchaseType);
            IAP.purchaseEventReceivcer.OnPurchased();
            IAP.purchaseEventReceivcer = null;
        }

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Util.UI.DetachProgress();

        string msg = string.Empty;

        // Only duplicate and cancelled purchases get their own message, and every other reason
        // shows the unknown one.
        switch (failureReason)
        {
            case PurchaseFailureReason.DuplicateTransaction:
                msg = StringConstants.GetUserString("PurchaseFailDuplicate");
                break;
            case PurchaseFailureReason.UserCancelled:
                msg = StringConstants.GetUserString("PurchaseFailCancel");
                break;
            case PurchaseFailureReason.ProductUnavailable:
            case PurchaseFailureReason.ExistingPurchasePending:
            case PurchaseFailureReason.PaymentDeclined:
            default:
                msg = StringConstants.GetUserString("PurchaseFailUnknown");
                break;
        }

        Util.UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, msg);

        if (IAP.purchaseEventReceivcer != null)
        {
            IAP.purchaseEventReceivcer.OnPurchaseFailed();
            IAP.purchaseEventReceivcer = null;
        }
    }
}

/*
 * Sells and checks in-app products through Unity IAP. Start registers every product id as
 * non-consumable, once per run. The static storeController and storeExtensionProvider outlive
 * scene loads, and a null value in them means the store is not ready. Purchase keeps the waiting
 * button in a static field so MyIStoreListener can find it.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Rallaren;

public class IAP : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the static points at the IAP that woke last.
	/// </summary>
	public static IAP instance;

	public const string noAdsId = "no_ads";
	public const string tigerSkinId = "tiger_skins";
	public const string wolfSkinId = "wolf_skins";
	public const string bearSkinId = "bear_skins";
	public const string levelJumpId = "level_jump";
	public const string madness = "skill_madness";
	public const string ambition = "skill_ambition";
	public const string gluttony = "skill_gluttony";
	public const string fastAttack = "skill_fast_attack";
	public const string bloodsucking = "skill_bloodsucking";
	public const string violent = "skill_violent";
	public const string suicideBomb = "skill_suicide_bomb";

	/// <summary>
	/// Static, so a reloaded menu finds a store that is already set up and Start skips the setup.
	/// </summary>
	public static IStoreController storeController;
	public static IExtensionProvider storeExtensionProvider;
	/// <summary>
	/// The button waiting for the current purchase's outcome; every Purchase call replaces it.
	/// </summary>
	public static PurchaseButton purchaseEventReceivcer;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		// The store is set up once a run; the menu comes back after every game.
		if (storeController != null)
		{
			MyIStoreListener.CallInitializedCallback();
			return;
		}

		// Every product is non-consumable, so ownership is read back later from receipts in
		// IsPurchasedProduct.
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		builder.AddProduct(noAdsId, ProductType.NonConsumable);
		builder.AddProduct(tigerSkinId, ProductType.NonConsumable);
		builder.AddProduct(wolfSkinId, ProductType.NonConsumable);
		builder.AddProduct(bearSkinId, ProductType.NonConsumable);
		builder.AddProduct(levelJumpId, ProductType.NonConsumable);
		builder.AddProduct(madness, ProductType.NonConsumable);
		builder.AddProduct(ambition, ProductType.NonConsumable);
		builder.AddProduct(gluttony, ProductType.NonConsumable);
		builder.AddProduct(fastAttack, ProductType.NonConsumable);
		builder.AddProduct(bloodsucking, ProductType.NonConsumable);
		builder.AddProduct(violent, ProductType.NonConsumable);
		builder.AddProduct(suicideBomb, ProductType.NonConsumable);
		UnityPurchasing.Initialize(new MyIStoreListener(), builder);
	}

	// Skills that are not sold give an id the store does not have.
	public static string GetSkillPurchaseId(SkillType type)
	{
		switch (type)
		{
			case SkillType.Madness:
				return madness;
			case SkillType.Ambition:
				return ambition;
			case SkillType.Gluttony:
				return gluttony;
			case SkillType.FastAttack:
				return fastAttack;
			case SkillType.Bloodsucking:
				return bloodsucking;
			case SkillType.Violent:
				return violent;
			case SkillType.SuicideBomb:
				return suicideBomb;
		}
		return string.Empty;
	}

	/// <summary>
	/// An id missing from the catalogue gives a null product and so returns false. Before the store
	/// is ready, every id reads as not purchased.
	/// </summary>
	public bool IsPurchasedProduct(string id)
	{
		if (storeController == null)
			return false;

		Product product = storeController.products.WithID(id);
		return product != null && product.hasReceipt;
	}

	// MyIStoreListener takes the progress overlay down and tells the button how it went.
	public void Purchase(string id, PurchaseButton receiver)
	{
		// With no store, the purchase fails at once with a message box, and the button is not
		// stored.
		if (storeController == null)
		{
			Util.UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, StringConstants.GetUserString("PurchaseFailUnknown"));
			return;
		}

		purchaseEventReceivcer = receiver;
		Util.UI.AttachProgress(GameObjectCache.instance.mainCanvas);
		storeController.InitiatePurchase(id);
	}

	// Restored products come back through MyIStoreListener.ProcessPurchase.
	public void RestorePurchases()
	{
		// While the store is not ready this does nothing and shows no overlay.
		if (storeExtensionProvider == null)
			return;

		Util.UI.AttachProgress(GameObjectCache.instance.mainCanvas);
		// Uses the Apple store extension. The callback only takes the overlay down, whatever the
		// result.
		storeExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
		{
			Util.UI.DetachProgress();
		});
	}
}

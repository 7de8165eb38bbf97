/*
 * Drives a shop button for one in-app product. The button looks up its product id from
 * purchaseType and asks IAP to buy it. When IAP reports the product as owned, either at
 * initialisation or after a purchase, the button dims and stops taking clicks.
 */
using UnityEngine;
using UnityEngine.UI;
using Rallaren;

public class PurchaseButton : MonoBehaviour
{
	public PurchaseType purchaseType;
	public Image buttonDimmedImage, priceDimmedImage, comfirmImage;
	public UnityEngine.UI.Button button;


	#region MonoBehaviourPun Override
	void Start()
	{
		// Outside that case the owned state is only shown once OnIAPInitialized is called.
		if(GameScene.instance != null) // 인게임 상점에서 시작하는경우
			OnIAPInitialized();
	}
	#endregion

	public void OnIAPInitialized()
	{
		if(IAP.instance.IsPurchasedProduct(GetPurchaseId()))
		{
			ShowComfirm();
		}
	}


	public void OnClicked()
	{
		AudioManager2.instance.OnClickedButton();

		IAP.instance.Purchase(GetPurchaseId(), this);
	}


	public void OnPurchased()
	{
		ShowComfirm();
	}


	/// <summary>
	/// A failed purchase leaves the button as it was, so the user can try again.
	/// </summary>
	public void OnPurchaseFailed()
	{
		//NOP
	}


	/// <summary>
	/// Dims the button and price and shows the confirm mark. Turning off interactable keeps an
	/// owned product from being bought twice.
	/// </summary>
	void ShowComfirm()
	{
		buttonDimmedImage.enabled = true;
		priceDimmedImage.enabled = true;
		comfirmImage.enabled = true;
		button.interactable = false;
	}


	string GetPurchaseId()
	{
		switch(purchaseType)
		{
			case PurchaseType.NoAds:
				return IAP.noAdsId;

			case PurchaseType.TigerSkin:
				return IAP.tigerSkinId;

			case PurchaseType.WolfSkin:
				return IAP.wolfSkinId;

			case PurchaseType.BearSkin:
				return IAP.bearSkinId;

			case PurchaseType.LevelJump:
				return IAP.levelJumpId;

			case PurchaseType.Madness:
				return IAP.madness;

			case PurchaseType.Ambition:
				return IAP.ambition;

			case PurchaseType.Gluttony:
				return IAP.gluttony;
			case PurchaseType.FastAttack:
				return IAP.fastAttack;

			case PurchaseType.Bloodsucking:
				return IAP.bloodsucking;

			case PurchaseType.Violent:
				return IAP.violent;

			case PurchaseType.SuicideBomb:
				return IAP.suicideBomb;
		}

		// A type without a case gives an empty id.
		return string.Empty;
	}
}

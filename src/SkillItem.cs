/*
 * Shows one selectable skill in the skill list, with localized name and description and a lock
 * overlay. The skill is unlocked when it is free, when the skill ticket value is 1, or when IAP
 * reports its product as bought. Its select button passes the skill type to the open SkillChoice.
 */
using UnityEngine;
using UnityEngine.UI;
using Rallaren;

public partial class SkillItem : MonoBehaviour 
{
	public SkillType skillType;
	public Text skillName;
	public Text skillDesc;
	public Image lockImage;
	public Image skillIconImage;
	public Text freeSkillText;
	public Text skillUnlockText;
	public GameObject selectButtonObject;

	public bool isFreeSkill;


	#region MonoBehaviourPun Override
	void Start()
	{
		LocalizeUI();

		int skillTicket = PlayerPrefs.GetInt(StringConstants.SkillTicket, 0);
		// Note this tests for a ticket of exactly 1. SkillChoice accepts any nonzero ticket when a
		// skill is picked.
		if(isFreeSkill == true || skillTicket == 1)
		{
			Unlock();
			return;
		}

		CheckSkillPurchase();
	}
	#endregion


	public Sprite GetSkillIcon()
	{
		return skillIconImage.sprite;
	}


	public void Unlock()
	{
		lockImage.enabled = false;
		selectButtonObject.SetActive(true);
	}


	public void CheckSkillPurchase()
	{
		// Only ever unlocks. Calling it again after a purchase, as SkillChoice.CheckSkillPurchase
		// does, never locks the item again.
		if(IAP.instance != null && IAP.instance.IsPurchasedProduct(IAP.GetSkillPurchaseId(skillType)))
		{
			Unlock();
		}
	}


	public void OnClickedSelectBtn()
	{
		AudioManager2.instance.OnClickedButton();

		if(SkillChoice.instance != null)
			SkillChoice.instance.OnSelectedSkill(skillType);
	}


	public void LocalizeUI()
	{
		skillName.text = StringConstants.GetUserString(skillType.ToString());
		// The description key is the skill's enum name plus "Desc". Only one of the free-skill and
		// unlock labels is filled, depending on isFreeSkill.
		skillDesc.text = StringConstants.GetUserString(string.Concat(skillType.ToString(), "Desc"));

		if(isFreeSkill == true)
			freeSkillText.text = StringConstants.GetUserString("sc_basicSkill");
		else
			skillUnlockText.text = StringConstants.GetUserString("sc_skillUnlock");
	}
}

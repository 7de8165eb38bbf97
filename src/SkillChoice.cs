/*
 * Runs the skill-loadout popup reached from animal choice. Start unlocks the usable slots and the
 * skills unlocked by kill points, then restores the last loadout saved in PlayerPrefs. SkillItem
 * buttons call OnSelectedSkill to fill the first empty slot, and remove buttons clear a slot. Next
 * passes the chosen skills to GameScene, saves all three slots and destroys the popup. The static
 * instance is set in Awake so SkillItems can reach it.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Rallaren;

public partial class SkillChoice : MonoBehaviour
{
	public static SkillChoice instance;

	public Image[] skillIconImages;
	public Image[] slotLockImages;
	public Text[] skillNameTexts;
	public SkillItem[] skillItems;
	public GameObject[] removeButtons;
	public Scrollbar scrollBar;
	public ScrollRect scrollRect;

	//로컬라이징
	public Text titleText;
	public Text slotText;
	public Text descText;
	public Text nextButtonText;


	public PlayerAnimalType animalType;
	public int skinIndex;

	bool isStarting;
	int skillTicket;
	/// <summary>
	/// SkillType.NumOfSkill marks an empty slot. There are always three entries, even when only one
	/// slot is usable.
	/// </summary>
	SkillType[] slotSkills = new SkillType[] { SkillType.NumOfSkill, SkillType.NumOfSkill, SkillType.NumOfSkill };
	Util.PopupScaler scaler = new Util.PopupScaler();
	List<SkillType> unlockSkillsByStore = new List<SkillType>();


	#region MonoBehaviourPun Override
	void Awake()
	{
		instance = this;
	}
	#endregion

	void Start ()
	{
		LocalizeUI();

		skillTicket = PlayerPrefs.GetInt(StringConstants.SkillTicket, 0);

		isStarting = true;

		scrollBar.enabled = false;
		scrollRect.enabled = false;

		// Scrolling stays off until the grow animation finishes and the callback turns it back on.
		scaler.Start(transform, 0.0f, transform.localScale.x, delegate() 
		{
			scrollBar.enabled = true;
			scrollRect.enabled = true;
		});

		// Only one slot is usable for the default skin. Any skinIndex above 0 opens all three.
		int validSlotCount = 1;
		if(skinIndex > 0)
			validSlotCount = 3;

		for(int i = 0; i < validSlotCount; i++)
		{
			slotLockImages[i].enabled = false;
		}

		int[] storeSkillList = Util.Get.UnlockItemsByKillPoint(StringConstants.UnlockSkills);
		if(storeSkillList != null)
		{
			for(int i = 0; i < storeSkillList.Length; i++)
			{
				SkillIndexTypeForStore skillIndex = (SkillIndexTypeForStore)storeSkillList[i];
				// Converts by enum name, so each SkillIndexTypeForStore name must also exist in
				// SkillType or Enum.Parse throws.
				SkillType skillType = (SkillType)System.Enum.Parse(typeof(SkillType), skillIndex.ToString());
				skillItems[(int)skillType].Unlock();
				unlockSkillsByStore.Add(skillType);
			}
		}

		string slotSkillStr = PlayerPrefs.GetString(StringConstants.SlotSkills);
		if(slotSkillStr.Length <= 0)
		{
			for(int i = 0; i < removeButtons.Length; i++)
				removeButtons[i].SetActive(false);
        }
		else
		{
			// The saved form ends in a comma, so the last piece is empty and is skipped below.
			string[] skillList = slotSkillStr.Split (',');
			int slotIndex = 0;
			for(int i = 0; i < skillList.Length; i++)
			{
				string skillString = skillList[i];
				if(skillString.Length <= 0 || skillString == ",")
					continue;

				int skillOrder = int.Parse(skillString);
				SkillType selectSkill = (SkillType)skillOrder;

				// Empty entries clear the slot at their position. Saved skills instead go through
				// OnSelectedSkill, which puts them in the first slot with no name, so the order is
				// compacted. Example: "2,N,4," (N being the NumOfSkill value) restores 2 into slot
				// 0, clears slot 1, then 4 lands in slot 1. A skill that fails the unlock check is
				// dropped.
				if(selectSkill == SkillType.NumOfSkill)
					OnRemoveSkill(slotIndex);
				else
					OnSelectedSkill(selectSkill);
				
				slotIndex++;
			}
		}

		isStarting = false;
	}


	void Update()
	{
		scaler.Update();
	}


	public void OnSelectedSkill(SkillType type)
	{
		if(IAP.instance == null)
		{
			Debug.LogError("IAP.instance == null");
			return;
		}

		// A skill can be chosen when a skill ticket is held, it is free, it was unlocked by kill
		// points, or it was bought.
		if(skillTicket == 0
			&& skillItems[(int)type].isFreeSkill == false
			&& unlockSkillsByStore.Exists(x => x == type) == false
			&& IAP.instance.IsPurchasedProduct(IAP.GetSkillPurchaseId(type)) == false)
		{
			return;
		}

		// Picking a skill that is already in a slot does nothing.
		for(int i = 0; i < slotSkills.Length; i++)
		{
			if(slotSkills[i] == type)	return;
		}

		int validSlotCount = 1;
		if(skinIndex > 0)
			validSlotCount = 3;

		// A slot counts as free when its name text is empty. If every usable slot is full, the
		// choice is ignored.
		for(int i = 0; i < validSlotCount; i++)
		{
			Text text = skillNameTexts[i];
			if(text.text.Length <= 0)
			{
				text.text = StringConstants.GetUserString(type.ToString());
				skillIconImages[i].sprite = GetSkillIcon(type);
				skillIconImages[i].color = Color.white;
				removeButtons[i].SetActive(true);
				slotSkills[i] = type;
				break;
			}
		}
	}


	public void OnRemoveSkill(int slotIndex)
	{
		if(isStarting == false)
			AudioManager2.instance.OnClickedButton();

		skillNameTexts[slotIndex].text = string.Empty;
		skillIconImages[slotIndex].sprite = null;
		skillIconImages[slotIndex].color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		removeButtons[slotIndex].SetActive(false);
		slotSkills[slotIndex] = SkillType.NumOfSkill;
	}


	Sprite GetSkillIcon(SkillType type)
	{
		return skillItems[(int)type].GetSkillIcon();
	}


	public void OnClickedNextBtn()
	{
		AudioManager2.instance.OnClickedButton();

		int[] skillArray = null;
		int selectSkillCount = 0;

		for(int i = 0; i < slotSkills.Length; i++)
		{
			if(slotSkills[i] != SkillType.NumOfSkill)
				selectSkillCount++;
		}

		if(selectSkillCount > 0)
		{
			int skillListIndex = 0;
			// Gathers the chosen skills in slot order without gaps. With slots {2, empty, 4} this
			// gives [2, 4]. With no selection skillArray stays null.
			skillArray = new int[selectSkillCount];
			for(int i = 0; i < slotSkills.Length; i++)
			{
				if(slotSkills[i] != SkillType.NumOfSkill)
					skillArray[skillListIndex++] = (int)slotSkills[i];
			}
		}

		GameScene.instance.OnSkillChoice(animalType, skinIndex, skillArray);
		StringBuilder sb = new StringBuilder();
		for(int i = 0; i < slotSkills.Length; i++)
			sb.Append((int)slotSkills[i]).Append(',');
		
		PlayerPrefs.SetString(StringConstants.SlotSkills, sb.ToString());
		Destroy(gameObject);
	}


	public void OnClickedCloseBtn()
	{
		AudioManager2.instance.OnClickedButton();
		Destroy(gameObject);
		// Closing goes back to animal choice instead of starting the game.
		GameScene.instance.PopupAnimalChoice();	
	}


	public void CheckSkillPurchase()
	{
		int itemCount = skillItems.Length;
		for(int i = 0; i < itemCount; i++)
		{
			skillItems[i].CheckSkillPurchase();
		}
	}


	public void LocalizeUI()
	{
		titleText.text = StringConstants.GetUserString("sc_title");
		slotText.text = StringConstants.GetUserString("sc_slot");
		descText.text = StringConstants.GetUserString("sc_desc");
		nextButtonText.text = StringConstants.GetUserString("sc_next");
	}
}

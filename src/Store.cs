/*
 * Drives the store popup. On Start it localizes the labels, shows the current kill point, and
 * disables the button, lock and price of each skin or skill slot already unlocked, either through
 * the kill-point record from Util.Get.UnlockItemsByKillPoint or through an IAP purchase. A click
 * on a locked slot checks the cached kill point against the price in Rallaren.Constants and asks
 * for confirmation. On yes, it appends the slot index to a comma-separated PlayerPrefs string,
 * refreshes the point text and unlocks the slot. Skins and skills each use four parallel arrays
 * indexed by slot number.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class Store : MonoBehaviour
{
    #region Fields
    /// <summary>
    /// The four skin arrays, like the four skill arrays below, are parallel: index i in each
    /// belongs to slot i. Each array needs an entry for every index that gets unlocked.
    /// </summary>
    public UnityEngine.UI.Button[] buttons;
    public Image[] lockImages;
    public Text[] priceTexts;
    public Image[] priceImages;
    public Text[] skinNameTexts;
    public UnityEngine.UI.Button[] skillButtons;
    public Image[] skillLockImages;
    public Text[] skillPriceTexts;
    public Image[] skillPriceImages;
    public Text[] skillNameTexts;

    public Text killPointText;

    public Text titleText;
    public Text tigerSkinsText;
    public Text wolfSkinsText;
    public Text bearSkinsText;
    public Text skillsText;

    /// <summary>
    /// Cached by SetKillPointText; the price checks read this copy, not a fresh value.
    /// </summary>
    private int killPoint;

    private Util.PopupScaler scaler = new Util.PopupScaler();
    #endregion


    #region Unity Event Functions
    private void Start()
    {
        scaler.Start(transform, 0, transform.localScale.x, null);

        LocalizeUI();

        // 죽음 포인트 = 킬 스코어.
        SetKillPointText();

        // All unlock, 킬 스코어 이상으로 죽음 포인트 사용해서 열 수 있는 스킨 및 스킬.
        int[] unlockSkins = Util.Get.UnlockItemsByKillPoint(StringConstants.UnlockSkins);
        // A null result means there are no kill-point unlocks, and it is skipped; each listed
        // index unlocks one slot.
        if (unlockSkins != null)
        {
            for (int i = 0; i < unlockSkins.Length; i++)
            {
                int index = unlockSkins[i];
                UnlockSkinSlot(index);
            }
        }

        // 구매한 타이거 스킨.
        if (IAP.instance.IsPurchasedProduct(IAP.tigerSkinId))
        {
            // Each purchased skin pack unlocks three fixed slots. A slot already unlocked by kill
            // point is just disabled again, with no further effect.
            UnlockSkinSlot((int)Rallaren.SkinIndexType.TigerRedOni);
            UnlockSkinSlot((int)Rallaren.SkinIndexType.TigerKoreanEagle);
            UnlockSkinSlot((int)Rallaren.SkinIndexType.TigerGuardian);
        }

        // 구매한 늑대 스킨.
        if (IAP.instance.IsPurchasedProduct(IAP.wolfSkinId))
        {
            UnlockSkinSlot((int)Rallaren.SkinIndexType.WolfKorea);
            UnlockSkinSlot((int)Rallaren.SkinIndexType.WolfFrostKing);
            UnlockSkinSlot((int)Rallaren.SkinIndexType.WolfMyWorld);
        }

        // 구매한 곰 스킨.
        if (IAP.instance.IsPurchasedProduct(IAP.bearSkinId))
        {
            UnlockSkinSlot((int)Rallaren.SkinIndexType.BearOptimus);
            UnlockSkinSlot((int)Rallaren.SkinIndexType.BearMel);
            UnlockSkinSlot((int)Rallaren.SkinIndexType.BearGoldSuper);
        }

        // 구매한 스킬.
        int[] unlockSkills = Util.Get.UnlockItemsByKillPoint(StringConstants.UnlockSkills);
        if (unlockSkills != null)
        {
            for (int i = 0; i < unlockSkills.Length; i++)
            {
                int index = unlockSkills[i];
                UnlockSkillSlot(index);
            }
        }

        // 구매한 스킬.
        if (IAP.instance.IsPurchasedProduct(IAP.madness))
        {
            // Each purchased skill product unlocks exactly one slot.
            UnlockSkillSlot((int)Rallaren.SkillIndexTypeForStore.Madness);
        }
        if (IAP.instance.IsPurchasedProduct(IAP.gluttony))
        {
            UnlockSkillSlot((int)Rallaren.SkillIndexTypeForStore.Gluttony);
        }
        if (IAP.instance.IsPurchasedProduct(IAP.ambition))
        {
            UnlockSkillSlot((int)Rallaren.SkillIndexTypeForStore.Ambition);
        }
        if (IAP.instance.IsPurchasedProduct(IAP.fastAttack))
        {
            UnlockSkillSlot((int)Rallaren.SkillIndexTypeForStore.FastAttack);
        }
        if (IAP.instance.IsPurchasedProduct(IAP.bloodsucking))
        {
            UnlockSkillSlot((int)Rallaren.SkillIndexTypeForStore.Bloodsucking);
        }
        if (IAP.instance.IsPurchasedProduct(IAP.violent))
        {
            UnlockSkillSlot((int)Rallaren.SkillIndexTypeForStore.Violent);
        }
        if (IAP.instance.IsPurchasedProduct(IAP.suicideBomb))
        {
            UnlockSkillSlot((int)Rallaren.SkillIndexTypeForStore.SuicideBomb);
        }
    }

    private void Update()
    {
        scaler.Update();
    }
    #endregion

    #region Other Functions
    /// <summary>
    /// Refreshes both the cached killPoint and its label. The label is formatted with the invariant
    /// culture, so the output does not depend on the device culture.
    /// </summary>
    private void SetKillPointText()
    {
        killPoint = Util.Get.CurrentKillPoint();
        killPointText.text = killPoint.ToString(StringConstants.ScoreFormat, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Disabling the Button component stops it from handling clicks, and disabling the images and
    /// text hides the lock and price, so an unlocked slot can no longer start a purchase.
    /// </summary>
    private void UnlockSkinSlot(int index)
    {
        buttons[index].enabled = false;
        lockImages[index].enabled = false;
        priceTexts[index].enabled = false;
        priceImages[index].enabled = false;
    }

    private void UnlockSkillSlot(int index)
    {
        skillButtons[index].enabled = false;
        skillLockImages[index].enabled = false;
        skillPriceTexts[index].enabled = false;
        skillPriceImages[index].enabled = false;
    }
    #endregion

    #region Click Events
    public void OnClickedSkinButton(int index)
    {
        AudioManager2.instance.OnClickedButton();

        // Uses the cached killPoint; below the price, only a message is shown and nothing is
        // saved.
        if (killPoint < Rallaren.Constants.skinUnlockPayPoint)
        {
            Util.UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, StringConstants.GetUserString("PointNotEnough"));
            return;
        }

        // The skin's label is the localized string keyed by the enum member's name, inserted into
        // the confirmation text by string.Format.
        Rallaren.SkinIndexType type = (Rallaren.SkinIndexType)index;
        string msg = StringConstants.GetUserString("UnlockSkinByPoint");
        msg = string.Format(msg, StringConstants.GetUserString(type.ToString()));
        Util.UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, msg, delegate ()
        {
            // On confirm, the index is appended with a trailing comma, so unlocking 4 after 1
            // turns "1," into "1,4,". The cancel callback below does nothing.
            string unlockSkins = PlayerPrefs.GetString(StringConstants.UnlockSkins);
            unlockSkins += index.ToString() + ",";
            PlayerPrefs.SetString(StringConstants.UnlockSkins, unlockSkins);

            // The point label is re-read from Util.Get.CurrentKillPoint after the record is
            // written; this method subtracts no points itself.
            SetKillPointText();
            UnlockSkinSlot(index);
        }, delegate ()
        {
        });
    }

    public void OnClickedSkillButton(int index)
    {
        AudioManager2.instance.OnClickedButton();

        if (killPoint < Rallaren.Constants.skillUnlockPayPoint)
        {
            Util.UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, StringConstants.GetUserString("PointNotEnough"));
            return;
        }

        Rallaren.SkillIndexTypeForStore type = (Rallaren.SkillIndexTypeForStore)index;
        string msg = StringConstants.GetUserString("UnlockSkillByPoint");
        msg = string.Format(msg, StringConstants.GetUserString(type.ToString()));
        Util.UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, msg, delegate ()
        {
            // Uses the same comma-terminated record format as skins, under the skills key.
            string unlockSkills = PlayerPrefs.GetString(StringConstants.UnlockSkills);
            unlockSkills += index.ToString() + ",";
            PlayerPrefs.SetString(StringConstants.UnlockSkills, unlockSkills);

            SetKillPointText();
            UnlockSkillSlot(index);
        }, delegate ()
        {
        });
    }

    public void OnClickedCloseBtn()
    {
        AudioManager2.instance.OnClickedButton();
        // Removes the dim overlay before destroying this popup.
        Util.UI.DetachDimmed();
        Destroy(gameObject);
    }
    #endregion

    #region UI Event
    public void LocalizeUI()
    {
        // Loops up to each enum's MaxValue, so skinNameTexts and skillNameTexts need at least that
        // many entries; each label key is the enum member's name.
        for (int i = 0; i < (int)Rallaren.SkinIndexType.MaxValue; i++)
        {
            skinNameTexts[i].text = StringConstants.GetUserString(((Rallaren.SkinIndexType)i).ToString());
        }

        for (int i = 0; i < (int)Rallaren.SkillIndexTypeForStore.MaxValue; i++)
        {
            skillNameTexts[i].text = StringConstants.GetUserString(((Rallaren.SkillIndexTypeForStore)i).ToString());
        }

        titleText.text = StringConstants.GetUserString("s_store");
        tigerSkinsText.text = StringConstants.GetUserString("s_tiger");
        wolfSkinsText.text = StringConstants.GetUserString("s_wolf");
        bearSkinsText.text = StringConstants.GetUserString("s_bear");
        skillsText.text = StringConstants.GetUserString("s_skill");
    }
    #endregion
}

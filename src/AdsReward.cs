/*
 * Runs a popup where the player watches a rewarded ad to unlock a skin ticket or a skill ticket,
 * each kept as a PlayerPrefs flag set to 1. Start scales the popup in through PopupScaler, and
 * Update keeps that scaler running. Start then writes the localized labels and marks each ticket
 * already flagged as applied. Clicking a flagged ticket shows a message box instead of an ad.
 * Otherwise the ad callback sets the flag and marks the ticket applied.
 */
using UnityEngine;
using UnityEngine.UI;
using Util;

public class AdsReward : MonoBehaviour
{
    public Text titleText;
    public Text descText;

    public Text skinTicketText;
    public Text skillTicketText;

    public Image skinTicketApplyImage;
    public Text skinTicketApplyText;

    public Image skillTicketApplyImage;
    public Text skillTicketApplyText;

    /// <summary>
    /// Tint given to a ticket's image once that ticket is applied.
    /// </summary>
    public Color applyColor;

    PopupScaler scaler = new PopupScaler();

    // Use this for initialization
    void Start()
    {
        scaler.Start(transform, 0.0f, transform.localScale.x, null);
        // Must run before the flag checks, because LocalizeUI resets both apply labels to
        // unapplied and would otherwise overwrite the applied text.
        LocalizeUI();

        // A missing key reads as 0, and only the value 1 counts as applied.
        int skinTicket = PlayerPrefs.GetInt(StringConstants.SkinTicket, 0);
        if (skinTicket == 1)
            SetApplySkinTicket();

        int skillTicket = PlayerPrefs.GetInt(StringConstants.SkillTicket, 0);
        if (skillTicket == 1)
            SetApplySkillTicket();
    }

    void SetApplySkinTicket()
    {
        skinTicketApplyImage.color = applyColor;
        skinTicketApplyText.text = StringConstants.GetUserString("a_apply");
    }

    void SetApplySkillTicket()
    {
        skillTicketApplyImage.color = applyColor;
        skillTicketApplyText.text = StringConstants.GetUserString("a_apply");
    }

    // Update is called once per frame
    void Update()
    {
        scaler.Update();
    }

    public void OnClickedSkinTicket()
    {
        AudioManager2.instance.OnClickedButton();

        int skinTicket = PlayerPrefs.GetInt(StringConstants.SkinTicket, 0);
        if (skinTicket == 1)
        {
            UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, StringConstants.GetUserString("AlreadySkinTicket"), null, null, string.Empty);
            return;
        }

        // The flag is saved only inside this callback, so the reward depends on the helper
        // invoking it.
        UnityAdsHelper.instance.ShowRewardedAd(() =>
        {
            PlayerPrefs.SetInt(StringConstants.SkinTicket, 1);
            SetApplySkinTicket();
        }, true);
    }

    public void OnClickedSkillTicket()
    {
        AudioManager2.instance.OnClickedButton();

        int skillTicket = PlayerPrefs.GetInt(StringConstants.SkillTicket, 0);
        if (skillTicket == 1)
        {
            UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, StringConstants.GetUserString("AlreadySkillTicket"), null, null, string.Empty);
            return;
        }

        UnityAdsHelper.instance.ShowRewardedAd(() =>
        {
            PlayerPrefs.SetInt(StringConstants.SkillTicket, 1);
            SetApplySkillTicket();
        }, true);
    }

    /// <summary>
    /// Removes the dimmed background before destroying the popup.
    /// </summary>
    public void OnClickedCloseBtn()
    {
        AudioManager2.instance.OnClickedButton();
        // 배경 딤 숨기기
        UI.DetachDimmed();
        // 팝업창 삭제
        Destroy(gameObject);
    }

    public void LocalizeUI()
    {
        titleText.text = StringConstants.GetUserString("a_adsReward");
        descText.text = StringConstants.GetUserString("a_desc");
        skinTicketText.text = StringConstants.GetUserString("a_skinTicket");
        skillTicketText.text = StringConstants.GetUserString("a_skillTicket");

        skinTicketApplyText.text = StringConstants.GetUserString("a_unapplied");
        skillTicketApplyText.text = StringConstants.GetUserString("a_unapplied");
    }
}

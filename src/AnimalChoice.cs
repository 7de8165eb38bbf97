/*
 * Runs the animal and skin selection popup, with one column each for tiger, wolf and bear. Each
 * column has a toggle group of skin slots, and a slot unlocks by becoming interactable and hiding
 * its lock image. Start localizes the texts and hooks a click sound to every slot. It then applies
 * three independent unlock sources: store purchases, kill-point unlocks and a saved skin ticket. A
 * choice button reads the selected slot's label, maps it back to a skin index, hands the animal
 * and index to GameScene and destroys the popup. The close button exits the game instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Util;

public class AnimalChoice : MonoBehaviour
{
    public static AnimalChoice instance;

    public ToggleGroup tigerToggleGroup;
    /// <summary>
    /// Slot 0 is the basic skin and slots 1 to 3 are the rare skins; the lock image at the same
    /// index belongs to the same slot.
    /// </summary>
    public Toggle[] tigerSkinSlotToggles;
    public Image[] tigerSkinLockImages;

    public ToggleGroup wolfToggleGroup;
    public Toggle[] wolfSkinSlotToggles;
    public Image[] wolfSkinLockImages;

    public ToggleGroup bearToggleGroup;
    public Toggle[] bearSkinSlotToggles;
    public Image[] bearSkinLockImages;


    public Text titleText;
    public Text tigerText;
    public Text wolfText;
    public Text bearText;
    public Text[] skinTexts;
    public Text tigerBasicText;
    public Text wolfBasicText;
    public Text bearBasicText;
    public Text[] rareSkinTexts;
    public Text[] skinUnlockTexts;
    public Text[] choiceTexts;

    /// <summary>
    /// Name of the child under each skin toggle whose Text holds the displayed skin name;
    /// GetSkinNameIn finds it with Transform.Find.
    /// </summary>
    private readonly string label = @"Label";

    private PopupScaler scaler = new PopupScaler();

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // The scaler gets 0 and the authored X scale, and Update advances it every frame.
        scaler.Start(transform, 0.0f, transform.localScale.x);

        LocalizeUI();
        AddRadioCallBack(tigerSkinSlotToggles);
        AddRadioCallBack(wolfSkinSlotToggles);
        AddRadioCallBack(bearSkinSlotToggles);

        // The three checks only ever unlock and never relock, so their order does not matter and a
        // skin unlocked by any source stays unlocked.
        CheckSkinPurchase();
        CheckSkinUnlockByKillPoint();
        CheckSkinUnlockByTicket();
    }


    private void Update()
    {
        scaler.Update();
    }


    /// <summary>
    /// The listener receives the toggle's new value; within a group, selecting a slot also switches
    /// the old one off, and OnClickedRadio ignores that off call so the sound plays once.
    /// </summary>
    void AddRadioCallBack(Toggle[] toggles)
    {
        int toggleCount = toggles.Length;
        for(int i = 0; i < toggleCount; i++)
            toggles[i].onValueChanged.AddListener(OnClickedRadio);
    }

    /// <summary>
    /// A purchased product unlocks every slot of that animal at once, the basic slot included.
    /// </summary>
    public void CheckSkinPurchase()
    {
        if (IAP.instance.IsPurchasedProduct(IAP.tigerSkinId))
            UnlockSkins(tigerSkinSlotToggles, tigerSkinLockImages);
        if (IAP.instance.IsPurchasedProduct(IAP.wolfSkinId))
            UnlockSkins(wolfSkinSlotToggles, wolfSkinLockImages);
        if (IAP.instance.IsPurchasedProduct(IAP.bearSkinId))
            UnlockSkins(bearSkinSlotToggles, bearSkinLockImages);
    }

    public void CheckSkinUnlockByKillPoint()
    {
        // Returns SkinIndexType values, or null when there is nothing to unlock. For example, an
        // array holding WolfRed unlocks only wolf slot 2 and its lock. Values outside the nine
        // cases fall through the switch and are ignored.
        int[] unlockSkinIndices = Get.UnlockItemsByKillPoint(StringConstants.UnlockSkins);
        if (unlockSkinIndices == null)
            return;

        for (int i = 0; i < unlockSkinIndices.Length; i++)
        {
            int index = unlockSkinIndices[i];
            switch ((Rallaren.SkinIndexType)index)
            {
                case Rallaren.SkinIndexType.TigerAlbino:
                    UnlockSkin(tigerSkinSlotToggles[1], tigerSkinLockImages[1]);
                    break;
                case Rallaren.SkinIndexType.TigerWhite:
                    UnlockSkin(tigerSkinSlotToggles[2], tigerSkinLockImages[2]);
                    break;
                case Rallaren.SkinIndexType.TigerMagic:
                    UnlockSkin(tigerSkinSlotToggles[3], tigerSkinLockImages[3]);
                    break;

                case Rallaren.SkinIndexType.WolfAlbino:
                    UnlockSkin(wolfSkinSlotToggles[1], wolfSkinLockImages[1]);
                    break;
                case Rallaren.SkinIndexType.WolfRed:
                    UnlockSkin(wolfSkinSlotToggles[2], wolfSkinLockImages[2]);
                    break;
                case Rallaren.SkinIndexType.WolfBlack:
                    UnlockSkin(wolfSkinSlotToggles[3], wolfSkinLockImages[3]);
                    break;

                case Rallaren.SkinIndexType.BearPanda:
                    UnlockSkin(bearSkinSlotToggles[1], bearSkinLockImages[1]);
                    break;
                case Rallaren.SkinIndexType.BearPolar:
                    UnlockSkin(bearSkinSlotToggles[2], bearSkinLockImages[2]);
                    break;
                case Rallaren.SkinIndexType.BearBlack:
                    UnlockSkin(bearSkinSlotToggles[3], bearSkinLockImages[3]);
                    break;
            }
        }
    }

    public void CheckSkinUnlockByTicket()
    {
        // The saved int defaults to 0; only the exact value 1 unlocks all three animals.
        int skinTicket = PlayerPrefs.GetInt(StringConstants.SkinTicket, 0);
        if(skinTicket == 1)
        {
            UnlockSkins(tigerSkinSlotToggles, tigerSkinLockImages);
            UnlockSkins(wolfSkinSlotToggles, wolfSkinLockImages);
            UnlockSkins(bearSkinSlotToggles, bearSkinLockImages);
        }
    }

    /// <summary>
    /// Toggles and lock images are walked separately, so the two arrays may differ in length; no
    /// toggle is switched on here.
    /// </summary>
    void UnlockSkins(Toggle[] skinSlotToggles, Image[] skinLockImages)
    {
        int slotCount = skinSlotToggles.Length;
        for (int i = 0; i < slotCount; i++)
        {
            Toggle t = skinSlotToggles[i];
            t.interactable = true;
        }

        int lockCount = skinLockImages.Length;
        for (int i = 0; i < lockCount; i++)
        {
            Image img = skinLockImages[i];
            img.enabled = false;
        }
    }

    void UnlockSkin(Toggle skinSlotToggle, Image skinLockImage)
    {
        skinSlotToggle.interactable = true;
        skinLockImage.enabled = false;
    }

    public void OnClickedTiger()
    {
        // The index stays 0, the basic skin, when the label is not a rare name or no toggle is on,
        // because TryGetValue writes 0 on a miss.
        int skinIndex = 0;
        // Keys are localized at click time with the same keys LocalizeUI uses for the rare skin
        // texts, so a label in the current language maps back: the TigerWhite name gives 2.
        Dictionary<string, int> skinNameToIndexDic = new Dictionary<string, int>()
        {
            { StringConstants.GetUserString(@"TigerAlbino"), 1 },
            { StringConstants.GetUserString(@"TigerWhite"), 2 },
            { StringConstants.GetUserString(@"TigerMagic"), 3 },
        };
        string skinName = GetSkinNameIn(tigerToggleGroup);
        skinNameToIndexDic.TryGetValue(skinName, out skinIndex);

        // The choice is handed over before Destroy; Destroy is deferred to the end of the frame,
        // so the sound call after it still runs.
        GameScene.instance.OnAnimalChoice(Rallaren.PlayerAnimalType.Tiger, skinIndex);
        Destroy(this.gameObject);
        AudioManager2.instance.OnClickedButton();
    }

    public void OnClickedWolf()
    {
        int skinIndex = 0;
        Dictionary<string, int> skinNameToIndexDic = new Dictionary<string, int>()
        {
            { StringConstants.GetUserString(@"WolfAlbino"), 1 },
            { StringConstants.GetUserString(@"WolfRed"), 2 },
            { StringConstants.GetUserString(@"WolfBlack"), 3 },
        };
        string skinName = GetSkinNameIn(wolfToggleGroup);
        skinNameToIndexDic.TryGetValue(skinName, out skinIndex);

        GameScene.instance.OnAnimalChoice(Rallaren.PlayerAnimalType.Wolf, skinIndex);
        Destroy(this.gameObject);
        AudioManager2.instance.OnClickedButton();
    }

    public void OnClickedBear()
    {
        int skinIndex = 0;
        Dictionary<string, int> skinNameToIndexDic = new Dictionary<string, int>()
        {
            { StringConstants.GetUserString(@"BearPanda"), 1 },
            { StringConstants.GetUserString(@"BearPolar"), 2 },
            { StringConstants.GetUserString(@"BearBlack"), 3 },
        };
        string skinName = GetSkinNameIn(bearToggleGroup);
        skinNameToIndexDic.TryGetValue(skinName, out skinIndex);

        GameScene.instance.OnAnimalChoice(Rallaren.PlayerAnimalType.Bear, skinIndex);
        Destroy(this.gameObject);
        AudioManager2.instance.OnClickedButton();
    }


    /// <summary>
    /// ActiveToggles yields only toggles that are on. The first one's Label text is returned, or an
    /// empty string if none is on, which callers treat as the basic skin.
    /// </summary>
    public string GetSkinNameIn(ToggleGroup group)
    {      
        string skinName = string.Empty;
        var toggles = group.ActiveToggles();
        foreach (var t in toggles)
        {
            if(t.isOn)
            {
                skinName = t.transform.Find(label).GetComponent<Text>().text;
                break;
            }
        }

        return skinName;
    }

    public void OnClickedRadio(bool isOn)
    {
        if(isOn)
            AudioManager2.instance.OnClickedRadio();
    }

    public void OnClickedCloseBtn()
    {
        AudioManager2.instance.OnClickedButton();
        GameScene.instance.ExitGame(false);
        Destroy(this.gameObject);
    }


    public void LocalizeUI()
    {
        titleText.text = StringConstants.GetUserString(@"ac_title");
        tigerText.text = StringConstants.GetUserString(@"ac_tiger");
        wolfText.text = StringConstants.GetUserString(@"ac_wolf");
        bearText.text = StringConstants.GetUserString(@"ac_bear");
        string skinStr = StringConstants.GetUserString(@"ac_skin");
        for (int i = 0, len = skinTexts.Length; i < len; i++)
        {
            skinTexts[i].text = skinStr;
        }
        tigerBasicText.text = StringConstants.GetUserString(@"ac_tigerBasic");
        wolfBasicText.text = StringConstants.GetUserString(@"ac_wolfBasic");
        bearBasicText.text = StringConstants.GetUserString(@"ac_bearBasic");
        // Element i receives the localized name of SkinIndexType value i, so rareSkinTexts must
        // follow that enum's order.
        for(int i = 0, len = rareSkinTexts.Length; i < len; i++)
        {
            Rallaren.SkinIndexType type = (Rallaren.SkinIndexType)i;
            rareSkinTexts[i].text = StringConstants.GetUserString(type.ToString());
        }
        string unlockSkinStr = StringConstants.GetUserString(@"ac_skinUnlock");
        for (int i = 0, len = skinUnlockTexts.Length; i < len; i++)
        {
            skinUnlockTexts[i].text = unlockSkinStr;
        }
        string choiceStr = StringConstants.GetUserString(@"ac_choice");
        for (int i = 0, len = choiceTexts.Length; i < len; i++)
        {
            choiceTexts[i].text = choiceStr;
        }
    }
}

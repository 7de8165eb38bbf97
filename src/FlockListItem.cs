/*
 * One row of the flock list. SetItem copies a FlockInfo into the row: name, private icon, a level
 * label and skin icon per member, and up to three skill icons per member. Unused member slots have
 * their images hidden, and joining is disabled once the flock is full.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class FlockListItem : MonoBehaviour
{
    public Text flockNameText;
    public Image privateImage;
    public Text[] levelTexts;
    public Image[] speechImages;
    public Image[] actorImages;
    public UnityEngine.UI.Button joinButton;
    public Image buttonDimmed;
    public Image[] skillTypeIcons;

    public Text buttonText;

    [HideInInspector]
    public int flockSerial;
    [HideInInspector]
    public bool isPrivate;

	void Start ()
    {
        LocalizeUI();
	}

    public void SetItem(FlockInfo flockInfo, Rallaren.PlayerAnimalType animalType)
    {
        flockSerial = flockInfo.serial;
        flockNameText.text = flockInfo.name;
        isPrivate = flockInfo.isPrivate;
        privateImage.enabled = isPrivate;

        int speechImageCount = speechImages.Length;
        int memberCount = flockInfo.memberLevels.Length;
        // Slots beyond the member count hide their speech image; with 2 members, only slots 0 and
        // 1 get labels such as "Lv 5".
        for (int i = 0; i < speechImageCount; i++)
        {
            if(i < memberCount)
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("Lv ").Append(flockInfo.memberLevels[i].ToString());
                levelTexts[i].text = builder.ToString();
            }
            else
            {
                speechImages[i].enabled = false;
            }
        }

        int actorImageCount = actorImages.Length;
        int skinIndexCount = flockInfo.memberSkinIndices.Length;
        for (int i = 0; i < actorImageCount; i++)
        {
            if (i < skinIndexCount)
            {               
                // Icon paths use the single animalType passed in, not a type per member.
                actorImages[i].sprite = Resources.Load<Sprite>(GetSkinIconPath(animalType, flockInfo.memberSkinIndices[i]));
            }
            else
            {
                actorImages[i].enabled = false;
            }
        }

        int skillTypeStringCount = flockInfo.memberSkillTypes.Length;
        for (int i = 0; i < skillTypeStringCount; i++)
        {
            // Each entry is a comma-separated list of SkillType numbers for member i. Empty pieces
            // from doubled or trailing commas are skipped, and icons fill from slot i*3. Example:
            // member 1 with "4,,7" fills icons 3 and 4.
            string[] skillTypes = flockInfo.memberSkillTypes[i].Split(',');
            int iconCounter = 0;
            int skillTypesLength = skillTypes.Length;
            for (int j = 0; j < skillTypesLength; j++)
            {
                string str = skillTypes[j];
                if (str.Length <= 0 || str == ",")
                    continue;

                // int.Parse throws on any piece that is not a number.
                Rallaren.SkillType type = (Rallaren.SkillType)int.Parse(str);
                Image icon = skillTypeIcons[(i * 3) + iconCounter];
                icon.sprite = ResourceStorage.instance.GetSkillIcon(type);
                icon.enabled = true;

                iconCounter += 1;
            }
        }

        // At or above maxPlayerFlockMemberCount, the join button is disabled and dimmed, and
        // nothing here re-enables it.
        if (memberCount >= Rallaren.Constants.maxPlayerFlockMemberCount)
        {
            joinButton.interactable = false;
            buttonDimmed.enabled = true;
        }
    }

    public string GetSkinIconPath(Rallaren.PlayerAnimalType animalType, int skinIndex)
    {
        switch (animalType)
        {
            case Rallaren.PlayerAnimalType.Tiger:
                return StringConstants.TigerSkinPath[skinIndex];
            case Rallaren.PlayerAnimalType.Wolf:
                return StringConstants.WolfSkinPath[skinIndex];
            case Rallaren.PlayerAnimalType.Bear:
                return StringConstants.BearSkinPath[skinIndex];
            default:
                return string.Empty;
        }
    }

    public void LocalizeUI()
    {
        buttonText.text = StringConstants.GetUserString(@"fc_join");
    }
}

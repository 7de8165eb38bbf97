/*
 * Drives a floating display over one player. Each frame it turns itself to match the main camera's
 * rotation, and other code calls its setters to show name, flock, level, health, stamina,
 * experience and skill icons. Health and stamina keep their last current and maximum values in
 * fields, so a change to either one can redraw the bar ratio. Awake caches the camera, the chat
 * prefab and its pose, and the level text's starting color, so it must run before SetLevel or
 * PopupChat are used.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public partial class PlayerHud : MonoBehaviour
{
    public Text nameText;
    public Text flockNameText;
    public Text levelText;
    public Text hpText;

    public Image skillIcon1;
    public Image skillIcon2;
    public Image skillIcon3;

    public UIProgressBar hpBar;
    public UIProgressBar staminaBar;
    public UIProgressBar expBar;
    
    public Image flockMasterStarImage;

    public PlayerInfo playerInfo;

    /// <summary>
    /// These cached values let SetHp and SetMaxHp, and likewise the stamina pair, each compute the
    /// fill ratio from the other half's latest value.
    /// </summary>
    private int maxHp;
    private int hp;
    private int maxStamina;
    private int stamina;
    
    private Transform faceCameraTrans;
    private Transform trans;

    private GameObject chatPrefab;
    private Vector3 chatPosition;
    private Quaternion chatRotation;

    /// <summary>
    /// Restored whenever the level is not colored red or green.
    /// </summary>
    private Color levelTextOrgColor;

    void Awake()
    {
        faceCameraTrans = GameObjectCache.instance.mainCamera.transform;
        trans = transform;
        chatPrefab = (GameObject) Resources.Load(StringConstants.UiChat);
        chatPosition = chatPrefab.transform.position;
        chatRotation = chatPrefab.transform.rotation;
        levelTextOrgColor = levelText.color;
    }
    
    void LateUpdate()
    {
        // Taking both forward and up from the camera's rotation makes the display parallel to the
        // view instead of aiming at the camera's position. Running in LateUpdate uses the rotation
        // as it stands after this frame's Update calls.
        var rot = faceCameraTrans.rotation;
        trans.LookAt( trans.position + rot * Vector3.forward,
                        rot * Vector3.up );
    }

    public void SetName(string name)
    {
        nameText.text = name;
    }

    public void SetNameColor(Color color)
    {
        nameText.color = color;
    }

    public void SetFlockName(string flockName)
    {
        flockNameText.text = flockName;
    }

    public void SetFlockNameColor(Color color)
    {
        flockNameText.color = color;
    }

    public void SetSkillIcon(SyncListInt skillTypes)
    {
        int len = skillTypes.Count;

        // One skill goes to the middle icon, two fill the first two icons, and three fill all
        // icons. Any other count changes nothing, and icons enabled earlier stay enabled.
        if (len == 1)
        {
            skillIcon2.sprite = ResourceStorage.instance.GetSkillIcon((Rallaren.SkillType) skillTypes[0]);
            skillIcon2.enabled = true;
        }
        else if (len == 2)
        {
            skillIcon1.sprite = ResourceStorage.instance.GetSkillIcon((Rallaren.SkillType) skillTypes[0]);
            skillIcon1.enabled = true;
            skillIcon2.sprite = ResourceStorage.instance.GetSkillIcon((Rallaren.SkillType) skillTypes[1]);
            skillIcon2.enabled = true;
        }
        else if (len == 3)
        {
            skillIcon1.sprite = ResourceStorage.instance.GetSkillIcon((Rallaren.SkillType) skillTypes[0]);
            skillIcon1.enabled = true;
            skillIcon2.sprite = ResourceStorage.instance.GetSkillIcon((Rallaren.SkillType) skillTypes[1]);
            skillIcon2.enabled = true;
            skillIcon3.sprite = ResourceStorage.instance.GetSkillIcon((Rallaren.SkillType) skillTypes[2]);
            skillIcon3.enabled = true;
        }
    }

    public void SetLevel(int level)
    {
        levelText.text = level.ToString();

        // Color is applied only when a local player exists and this player is outside the local
        // player's flock. For example, if the gap constant were 5, a level 20 player seen by a
        // level 14 player has a gap of 6 and shows red, while a gap of -6 shows green.
        if (PlayerInfo.local != null && !Util.Check.IsMyFlockMember(playerInfo.gameObject))
        {
            int localLevel = PlayerInfo.local.level;

            int levelGap = level - localLevel;

            if (levelGap > Rallaren.Constants.attackablePlayerLevelGap)
            {
                levelText.color = Color.red;
            }
            else if (levelGap < Rallaren.Constants.attackablePlayerLevelGap * -1)
            {
                levelText.color = Color.green;
            }
            else
            {
                levelText.color = levelTextOrgColor;
            }
        }
        else
        {
            levelText.color = levelTextOrgColor;
        }
    }

    public void SetMaxHp(int maxHp_)
    {
        maxHp = maxHp_;
        UpdateHpText();
        hpBar.fillAmount = (float)hp / (float)maxHp;
    }

    public int GetMaxHp()
    {
        return maxHp;
    }

    public void SetHp(int hp_)
    {
        hp = hp_;
        UpdateHpText();
        hpBar.fillAmount = (float)hp / (float)maxHp;
    }

    private void UpdateHpText()
    {
        // At full health only the maximum is shown, such as "100". Otherwise current and maximum
        // are joined by the slash constant.
        if (maxHp == hp)
        {
            hpText.text = maxHp.ToString();
        }
        else
        {
            var str = new System.Text.StringBuilder();
            str.Append(hp.ToString()).Append(StringConstants.Slash).Append(maxHp.ToString());
            hpText.text = str.ToString();
        }
    }

    public void SetMaxStamina(int maxStamina_)
    {
        maxStamina = maxStamina_;
        staminaBar.fillAmount = (float)stamina / (float)maxStamina;
    }

    public void SetStamina(int stamina_)
    {
        stamina = stamina_;
        staminaBar.fillAmount = (float)stamina / (float)maxStamina;
    }

    public void SetExpGaugeRatio(float ratio)
    {
        expBar.fillAmount = ratio;
    }

    public void EnableFlockMasterStar()
    {
        flockMasterStarImage.enabled = true;
    }

    public void DisableFlockMasterStar()
    {
        flockMasterStarImage.enabled = false;
    }

    public void PopupChat(int chatIndex)
    {
        // Any existing bubble is returned to the pool at once, so at most one chat bubble is shown
        // at a time.
        var chat = GetComponentInChildren<Chat>();
        if (chat != null)
        {
            Lean.Pool.LeanPool.Despawn(chat.gameObject, 0f);
        }

        // Spawns at the prefab's stored pose with this display as parent.
        var popup = Lean.Pool.LeanPool.Spawn(chatPrefab, chatPosition, chatRotation, trans);
        var popupScript = popup.GetComponent<Chat>();

        // The message is looked up by key, so index 3 reads "chat_3".
        popupScript.SetContent(StringConstants.GetUserString("chat_" + chatIndex.ToString()));

        AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Player_Chat, trans.position);
    }
}

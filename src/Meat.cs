/*
 * Runs a networked meat pickup that players eat for experience or levels. The server sets its
 * serial, size and lifetime in InitOnServer and shrinks it in Eat. Clients mirror size and
 * lifetime through SyncVar hooks that refresh the HUD. The first size update after Awake or
 * OnDisable also sets the level label, body scale, HUD scale and direct-eat colours. OnDisable
 * clears all state and, on clients, removes the object from the meat cache.
 */
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using Rallaren;
using Util;

public class Meat : NetworkBehaviour
{
    public NpcHud hud;
    public Transform hudRootTrans;
    public MeshRenderer meatRenderer;
    [SyncVar]
    public int serial = 0;
    [SyncVar]
    public int maxMeatSize = 0;
    [SyncVar(hook = "OnMeatSizeChanged")]
    private int meatSize = 0;
    private int lifeTime = 0;
    [SyncVar]
    public bool isGoldenMeat = false;
    public bool NetworkisGoldenMeat { get { return isGoldenMeat; } set { isGoldenMeat = value; } }
    private Transform trans = null;
    private float orgHudRootScale = 0f;
    private float orgScale = 0f;
    public bool isDirectMeat = false;
    private Actionable actionable = null;

    void Awake()
    {
        this.trans = this.transform;
        this.orgHudRootScale = this.hudRootTrans.localScale.x;
        this.orgScale = this.trans.localScale.x;
        this.actionable = this.GetComponent<Actionable>();
        // An empty level text is the sign that the one-time setup in OnMeatSizeChanged has not yet
        // run.
        hud.levelText.text = string.Empty;
    }

    void OnDisable()
    {
        if (isClient == true)
        {
            // On clients, GameScene is told of the destruction only when the meat was eaten down
            // or its lifetime ran out.
            if (meatSize <= 1 || lifeTime <= 1)
            {
                GameScene.instance.OnDestroyObject(this.gameObject);
            }
        }

        // Resetting every field and clearing the level text means the next size update redoes the
        // full visual setup.
        this.serial = 0;
        this.maxMeatSize = 0;
        this.meatSize = 0;
        this.lifeTime = 0;
        this.isDirectMeat = false;
        this.isGoldenMeat = false;
        this.trans.localScale = Vector3.one;
        if (isClient == true)
        {
            GameObjectCache.instance.RemoveObject(ObjectListType.Meat, this.gameObject);
            hud.levelText.text = string.Empty;
        }
    }

    public void InitOnServer(int maxMeatSize_)
    {
        // A new piece starts full, with meatSize equal to maxMeatSize.
        this.serial = SerialGenerator.Get().Next();
        this.maxMeatSize = maxMeatSize_;
        this.meatSize = this.maxMeatSize;
        this.lifeTime = (int)Constants.itemLifeTime;
    }

    public void ApplyBodyScale()
    {
        // Each size step past 1 adds meatScaleFactor of the original scale. With orgScale 1,
        // factor 0.1 and maxMeatSize 5, scale is 1 + 0.1 × 4 = 1.4. Size 1 keeps the original
        // scale.
        float scale = orgScale + (orgScale * Constants.meatScaleFactor) * (maxMeatSize - 1);
        this.trans.localScale = new Vector3(scale, scale, scale);
    }

    public bool Eat(PlayerInfo playerInfo, bool isDirect)
    {
        if (playerInfo == null) return false;
        // A dead player eats nothing, but the result still reports whether meat remains.
        if (playerInfo.IsDead() == true) return (meatSize > 0);

        int eatAmount = Constants.meatEatAmountFactor;
        if (isDirect == true)
        {
            eatAmount = meatSize;
        }
        else
        {
            // The level bonus is truncated to whole tenths. Level 25 gives (int)2.5 = 2 extra
            // factors, so 3 × meatEatAmountFactor in total, before Gluttony and before clamping to
            // what is left.
            eatAmount += (int)(playerInfo.level * 0.1f) * Constants.meatEatAmountFactor;
            if (Check.IsContainSkill(playerInfo, SkillType.Gluttony) == true)
            {
                eatAmount += (int)(eatAmount * Constants.gluttonyEatAddRate);
            }

            if (meatSize < eatAmount) eatAmount = meatSize;
        }

        this.meatSize = meatSize - eatAmount;
        // Golden meat turns the eaten amount straight into levels. Other meat gives meatBasicExp
        // for each unit.
        if (isGoldenMeat == true)
        {
            playerInfo.SetLevel(playerInfo.level + eatAmount);
        }
        else
        {
            playerInfo.AddExp(Constants.meatBasicExp * eatAmount);
        }

        return (meatSize > 0);
    }

    public void OnLifeTimeElapsed(int remainTime)
    {
        this.lifeTime = remainTime;
    }

    #region - NetworkBehaviour -
    public override void OnStartClient()
    {
        // Applies the spawn-time values once by hand, so the HUD matches them before any later
        // change.
        OnMeatSizeChanged(meatSize);
        OnLifeTimeChanged(lifeTime);

        GameObjectCache.instance.AddObject(ObjectListType.Meat, this.gameObject);

        ForceSendTransformMessage msg = new ForceSendTransformMessage();
        msg.animal = this.gameObject;
        MyNetworkManager.instance.client.Send((short)GameMsgType.ForceSendTransformMessage, msg);
    }
    #endregion

    #region - Getter & Setter -
    public void OnMeatSizeChanged(int changed)
    {
        this.meatSize = changed;
        hud.SetName(GetMeatSizeString(meatSize));

        // Runs only on the first update, so the level label and colours stay as first set while
        // the name keeps changing.
        if (hud.levelText.text.Length <= 0)
        {
            hud.SetLevel(maxMeatSize);
            ApplyBodyScale();
            ResetHudRootScale();
            if (isGoldenMeat)
            {
                isDirectMeat = true;
            }
            else
            {
                if (PlayerInfo.local != null)
                {
                    // Example: with a rate of 0.5 and local level 15, the floor is 7. Meat of max
                    // size 7 can be eaten whole, but size 8 cannot.
                    if (maxMeatSize <= Mathf.FloorToInt(PlayerInfo.local.level * Constants.meatDirectEatLevelRate))
                    {
                        isDirectMeat = true;
                    }
                    else
                    {
                        isDirectMeat = false;
                    }
                }
                else
                {
                    isDirectMeat = false;
                }
            }

            SetDirectMeatVisual(isDirectMeat);
        }
    }
    
    private string GetMeatSizeString(int meatSize)
    {
        StringBuilder sb = new StringBuilder();
        if (meatSize >= 10)
        {
            // Sizes of 10 or more show as kilograms with one decimal, so 25 gives 2.5. Smaller
            // sizes are multiplied by 100 and show as grams, so 7 gives 700.
            sb.Append((meatSize * 0.1f).ToString(dp)).Append(StringConstants.Kg);
            return sb.ToString();
        }

        sb.Append((meatSize * 100).ToString()).Append(StringConstants.G);
        return sb.ToString();
    }

    public void OnLifeTimeChanged(int changed)
    {
        lifeTime = changed;

        // The max is set once to the item lifetime, so the bar shows the remaining lifetime.
        if (hud.maxHp <= 0)
        {
            hud.SetMaxHp((int)Rallaren.Constants.itemLifeTime);
        }

        hud.SetHp(lifeTime);
    }

    public void ResetHudRootScale()
    {
        float scale = orgScale + (orgScale * Constants.meatScaleFactor) * (maxMeatSize - 1);
        // The ratio passed is 1 + meatScaleFactor × (maxMeatSize − 1), the same growth as
        // ApplyBodyScale.
        Calc.HudRootScale(this.hudRootTrans, orgHudRootScale, scale / orgScale);
    }

    private static string dp = "N1";
    private void SetDirectMeatVisual(bool isDirect)
    {
        // Golden direct meat gets a gold tint on the ring, the name and the mesh. Ordinary direct
        // meat gets a magenta ring and name with a black mesh. Other meat goes back to the
        // original ring colour and a white name.
        if (isDirect == true)
        {
            if (isGoldenMeat == true)
            {
                Color color = new Color(0.8448f, 0.6911f, 0.1985f);
                this.actionable.circleMeshRenderer.material.color = color;
                this.hud.SetNameColor(color);
                this.meatRenderer.material.color = color;
            }
            else
            {
                this.actionable.circleMeshRenderer.material.color = Color.magenta;
                this.hud.SetNameColor(Color.magenta);
                this.meatRenderer.material.color = Color.black;
            }
        }
        else
        {
            this.actionable.circleMeshRenderer.material.color = this.actionable.originCircleColor;
            this.hud.SetNameColor(Color.white);
            this.meatRenderer.material.color = Color.black;
        }
    }
    #endregion
}

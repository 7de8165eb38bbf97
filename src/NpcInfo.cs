/*
 * Holds the networked state of an NPC animal and keeps its look and HUD in step with that state.
 * The server fills the synced fields in InitOnServer and lowers hp in Damage. When hp reaches
 * zero, Damage reports the death to the flock, the game mode and the mover. Every hit also sends
 * an RPC so clients show damage text, a hit effect and a sound. On clients, the SyncVar hooks and
 * OnStartClient apply level, hp, skin and magic state to the HUD, body scale and materials.
 * OnDisable puts the fields back to their defaults.
 */
using UnityEngine;
using UnityEngine.Networking;
using Rallaren;
using Util;
using Norritec.UltimateTextDamage;

public partial class NpcInfo : NetworkBehaviour {
    public SkinnedMeshRenderer skinMeshRenderer;                        ///< skin mesh renderer
    public Transform magicTransform;                                    ///< 마법 트랜스폼
    public NpcMove npcMove;                                             ///< move
    public NpcHud hud;                                                  ///< hud
    public CharacterController charController;                          ///< character controller
    public NpcFlockType flockType = NpcFlockType.animal;
    public Transform hudRootTrans;
    public MeshRenderer circleRenderer;
    public Canvas hudCanvas;
    public GameObject meshRoot;

    [SyncVar]
    public NpcAnimalType animalType = NpcAnimalType.Rabbit;             ///< 종류
    [SyncVar]
    public int serial = 0;                                              ///< 시리얼
    [SyncVar(hook = "OnLevelChanged")]
    public int level = 0;                                               ///< 레벨
    [SyncVar(hook = "OnHpChanged")]
    public int hp = 0;                                                  ///< HP
    [SyncVar(hook = "OnSkinIndexChanged")]
    public int skinIndex = 0;                                           ///< 스킨'인덱스'
    [SyncVar(hook = "OnIsMagicNpc")]
    public bool isMagicNpc = false;                                     ///< 마법
    
    public NpcFlock flock = null;                                       ///< Npc 무리
    /// <summary>
    /// Set in Awake and used in place of transform throughout, so it must be set before
    /// InitOnServer or any hook runs.
    /// </summary>
    private Transform trans = null;                                     ///< this.transform 캐쉬
    /// <summary>
    /// The HUD root's x scale read in Awake. ResetHudRootScale scales from this base, so later
    /// changes do not compound.
    /// </summary>
    private float orgHudRootScale = 0f;                                 ///< 원래 HudRootTrans의 스케일
    private GameObject goldenRabbitAuraEffect = null;
    /// <summary>
    /// Offset from the pivot to half the controller height. A y of zero or less means it has not
    /// been computed yet.
    /// </summary>
    private Vector3 halfHeight;
    /// <summary>
    /// The current scale relative to the level-1 body scale, minus one. For example, a level-1
    /// scale of 1.0 and a current scale of 1.5 give 0.5 on each axis.
    /// </summary>
    private Vector3 deltaScale;
    
    private void Awake() {
        trans = transform;
        orgHudRootScale = hudRootTrans.localScale.x;

        // The server and bots draw no HUD, so its whole root is turned off.
        if(StartGameServer.isServer || StartGameBot.isBot) {            // 서버일 경우 hud표시를 안한다.
            hudRootTrans.gameObject.SetActive(false);
        }
    }
    private void OnEnable() {
        // Removes a golden-rabbit aura left from an earlier use before the object runs again.
        if(goldenRabbitAuraEffect != null) {
            ResourceStorage.instance.DettachEffect(goldenRabbitAuraEffect);
            goldenRabbitAuraEffect = null;
        }
    }
    private void OnDisable() {
        animalType = NpcAnimalType.Rabbit;
        serial = 0;
        level = 0;
        hp = 0;
        skinIndex = 0;
        isMagicNpc = false;
        flock = null;

        // Zeroing these makes CalcEffectVariables measure again on next use, because body scale
        // depends on level.
        halfHeight = Vector3.zero;
        deltaScale = Vector3.zero;

        if(magicTransform != null) {
            magicTransform.gameObject.SetActive(false);
        }

        // Only clients register in OnStartClient, so only they remove the object here.
        if(isClient) {
            GameObjectCache.instance.RemoveObject(ObjectListType.Npc, gameObject);
        }
    }
    /// Npc 생성후 서버에서 초기화 해준다.
    public void InitOnServer(NpcAnimalType animalType_, int level_, NpcFlock flock_, int skinIndex_, bool isMagicNpc_) {
        isMagicNpc = isMagicNpc_;
        flock = flock_;

        animalType = animalType_;
        // Each initialisation takes a new serial from the shared generator.
        serial = SerialGenerator.Get().Next();

        level = level_;

        int magicLevel = 0;
        // A magic NPC in an animal flock gets the hp of a higher level, level +
        // magicNpcHpIncreaseLevel. OnLevelChanged uses the same sum for the HUD's max hp, while
        // body scale uses the plain level.
        if(isMagicNpc && flockType == NpcFlockType.animal) {
            magicLevel = Constants.magicNpcHpIncreaseLevel;
        } 
        hp = Helper.GetNpcStatusByLevelAsInt(animalType, StatusType.Hp, level + magicLevel);

        skinIndex = skinIndex_;
        
        ApplyBodyScale();
    }
    /// 몸집 크기를 적용한다.
    public void ApplyBodyScale() {
        float bodyScale = Helper.GetNpcStatusByLevelAsFloat(animalType, StatusType.BodyScale, level);
        trans.localScale = new Vector3(bodyScale, bodyScale, bodyScale);
    }
    /// 데미지를 입힌다.
    public void Damage(int attackPower, PlayerInfo attackerInfo) {
        // Hp is clamped at zero so IsDead and the HUD never see a negative value.
        hp = hp - attackPower;
        if(hp <= 0) {
            hp = 0;
            flock.OnNpcDead(this);

            // Meat starts at the NPC's level. Each bonus multiplies it and truncates to an int,
            // and both can apply. For example, level 7 times a rate of 1.5 gives 10.
            int meatRatio = level;

            if(Check.IsAttackNpc(animalType)) {
                meatRatio = (int)(meatRatio * Constants.attackNpcBounsMeatDropRate);
            }
            if(isMagicNpc) {
                meatRatio = (int)(meatRatio * Constants.magicNpcBounsMeatDropRate);
            }
            
            // The last argument is true only for a rabbit wearing the golden skin index.
            Get.GameModeOnServer().OnAnimalDead(
                trans.position, 
                meatRatio,
                animalType == NpcAnimalType.Rabbit && skinIndex == Constants.goldenRabbitSkinIndex);

            npcMove.OnDead();
        }
        // With no attacker, the RPC passes PlayerAnimalType.None and skin 0 to choose the hit
        // effect.
        if(attackerInfo == null) {
            CallRpcOnDamage(attackPower, PlayerAnimalType.None, 0);
        } else {
            CallRpcOnDamage(attackPower, attackerInfo.animalType, attackerInfo.skinIndex);
        }
    }
    [ClientRpc]
    public void RpcOnDamage(int damage, PlayerAnimalType attackerType, int attackerSkinIndex) {
        UltimateTextDamageManager.instance.Add(damage.ToString(), hud.transform, "default");                // damage key 
        
        // Sets halfHeight and deltaScale, which the next call uses to place and size the effect.
        CalcEffectVariables();

        var attackEffect = ResourceStorage.instance.GetAttackEffect(attackerType, attackerSkinIndex);
        ResourceStorage.instance.PlayEffect(attackEffect, trans.position + halfHeight, Quaternion.identity, deltaScale, ResourceStorage.EffectType.Attack); // hit effect
        AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Hit, trans.position);        // hit sound
    }
    public void CallRpcOnDamage(int damage, PlayerAnimalType attackerType, int attackerSkinIndex) {
        SendRpcByName("RpcOnDamage", damage, attackerType, attackerSkinIndex);
    }
    public bool IsDead() {
        return (hp <= 0);
    }
    public override void OnStartClient() {
        // Runs each hook with the values received at spawn so the HUD, scale and materials match
        // them. Level comes before hp so the max hp is set before the current hp.
        OnLevelChanged(level);
        OnHpChanged(hp);
        OnSkinIndexChanged(skinIndex);
        OnIsMagicNpc(isMagicNpc);
        SettingShadow();
        
        GameObjectCache.instance.AddObject(ObjectListType.Npc, gameObject);
    }
    private void OnLevelChanged(int changedLevel) {
        // The hook stores the new value in the field itself before using it.
        level = changedLevel;
        hud.SetLevel(level);
        
        int magicLevel = 0;
        if(isMagicNpc && flockType == NpcFlockType.animal) {
            magicLevel = Constants.magicNpcHpIncreaseLevel;
        }
        // Same level sum as InitOnServer, so the bar's maximum matches the hp the server started
        // with.
        hud.SetMaxHp(Helper.GetNpcStatusByLevelAsInt(animalType, StatusType.Hp, level + magicLevel));

        ApplyBodyScale();
        // The HUD root is rescaled after the body so it follows the new level's size.
        ResetHudRootScale();
    }
    private void OnHpChanged(int changedHp) {
        hp = changedHp;
        hud.SetHp(hp);
    }
    /// skin index가 바뀐경우 스킨도 바꿔준다.
    private void OnSkinIndexChanged(int changedSkinIndex) {
        skinIndex = changedSkinIndex;
        // A missing renderer skips only the material; the name and aura logic below still run.
        if(skinMeshRenderer != null) {
            skinMeshRenderer.material = ResourceStorage.instance.GetNpcSkin(animalType, skinIndex);
        }
        if(animalType == NpcAnimalType.Rabbit) {
            if(skinIndex == Constants.goldenRabbitSkinIndex) {
                hud.SetName("Golden Rabbit");
                // The aura handle is kept so OnEnable can detach it later.
                goldenRabbitAuraEffect = ResourceStorage.instance.AttachEffect(ResourceStorage.instance.goldenRabbitAuraEffect, gameObject, ResourceStorage.EffectType.Etc);
            } else {
                hud.SetName("Rabbit");
            }
        }
    }
    /// MagicNpc 가 바뀌면 그에맞은 머터리얼로 적용한다.
    private void OnIsMagicNpc(bool changedMagicNpc) {
        isMagicNpc = changedMagicNpc;

        // Without a magic transform, the name colour is left unchanged as well.
        if(magicTransform == null) {
            return;
        }
        if(isMagicNpc == false) {
            magicTransform.gameObject.SetActive(false);
            hud.SetNameColor(Color.white);
        } else {
            magicTransform.gameObject.SetActive(true);
            hud.SetNameColor(Color.green);
        }
    }
    [ClientRpc]
    public void RpcOnMeatPopupTiming() {
        CalcEffectVariables();
        ResourceStorage.instance.PlayEffect(ResourceStorage.instance.meatPopupStartEffect, transform.position + halfHeight, Quaternion.identity, deltaScale, ResourceStorage.EffectType.Meat);
    }
    public void CallRpcOnMeatPopupTiming() {
        SendRpcByName("RpcOnMeatPopupTiming");
    }
    /// 그림자 설정
    public void SettingShadow() {
        // With no stored preference, High is assumed, so shadows are on.
        int curQuality = PlayerPrefs.GetInt(StringConstants.GraphicsQuality, (int)GraphicsQualityType.High);
        // High and Medium cast shadows; every other value turns them off.
        if(curQuality == (int)GraphicsQualityType.High || curQuality == (int)GraphicsQualityType.Medium) {
            skinMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
        } else {
            skinMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        }
    }
    /// 이펙트 위치와 스케일 처리를 위한 계산
    private void CalcEffectVariables() {
        // Measured once per use, using the scale at the time of the first hit or meat popup. For
        // example, a height of 2 at scale 1.5 gives a y of 1.5.
        if(halfHeight.y <= 0f) {
            halfHeight = new Vector3(0f,
                (charController.height * trans.localScale.x) * 0.5f, 0f);

            float bodyScale = Helper.GetNpcStatusByLevelAsFloat(animalType, StatusType.BodyScale, 1);
            // The current x scale divided by the level-1 body scale, minus one. For example, 1.2 /
            // 1.0 - 1 gives 0.2.
            float deltaScaleValue = (trans.localScale.x / bodyScale) - 1f;
            deltaScale = new Vector3(deltaScaleValue, deltaScaleValue, deltaScaleValue);
        }
    }
    /// 원래 레벨에 따른 HudRootScale로 리셋시킨다.
    public void ResetHudRootScale() {
        float bodyScale = Helper.GetNpcStatusByLevelAsFloat(animalType, StatusType.BodyScale, level);
        float orgBodyScale = Helper.GetNpcStatusByLevelAsFloat(animalType, StatusType.BodyScale, 1);
        // Passes the original HUD scale and the ratio of this level's body scale to level 1's, so
        // the HUD follows body growth.
        Calc.HudRootScale(hudRootTrans, orgHudRootScale, bodyScale / orgBodyScale);
    }
    /// 보이도록 표시하게 만든다.
    public void SetVisible(bool isVisible) {
        // Mesh, ground circle and HUD canvas are switched together, so a hidden NPC shows none of
        // them.
        meshRoot.SetActive(isVisible);
        circleRenderer.enabled = isVisible;
        hudCanvas.enabled = isVisible;
    }
}

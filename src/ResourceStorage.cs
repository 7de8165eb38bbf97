/*
 * Holds the scene's shared art and audio assets, all assigned in the inspector: player and NPC
 * skins, ping, kill-log and skill icons, music and sound clips, and particle effect prefabs.
 * Callers reach it through the static instance set in Awake and look assets up by enum through
 * switch-based getters, which return null for unmapped values. Effects are spawned from a LeanPool
 * pool; PlayEffect returns each instance to the pool after twice its particle duration, while
 * AttachEffect parents an instance to a target and leaves DettachEffect to release it.
 * IsPlayableEffect filters every effect request by server or bot mode and the saved graphics
 * quality.
 */
using Rallaren;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Lean.Pool;

//리소스를 저장하는 곳(사운드, 스킨, 이펙트)
public partial class ResourceStorage : MonoBehaviour {
	/// <summary>
	/// Category that IsPlayableEffect checks against the graphics quality; Attack is the only
	/// category shown at every quality on a client, and the values run from 0 in declaration order.
	/// </summary>
	public enum EffectType {
		Attack = 0, //공격 관련 이펙트(적당한 최적화선과 이펙트를 쏟아내는 캐릭터 간의 수준)
		PlayerInOut, //접속(아웃) 이펙트
		ExpLevelUp, //레벨업 이펙트
		Meat, //고기 이펙트
		Etc //기타(각인 스킬 등)
	}

	/// <summary>
	/// Music slots resolved to clips by GetBgm.
	/// </summary>
	public enum BgmType {
		MainMenu,
		Game
	}

	/// <summary>
	/// Keys resolved by GetSoundEffectType; a member added here without a matching case there makes
	/// that method return null.
	/// </summary>
	public enum SoundEffectType {
		UI_Click,
		UI_RadioClick,
		UI_ToggleClick,
		UI_SliderChange,

		Player_Footstep,
		Player_Eat,
		Player_Jump,
		Player_Landing,
		Player_LevelUp,
		Player_MemberIn,
		Player_MemberOut,
		Player_Chat,
		Player_LocalCreate,
		Player_LocalDead,
		Player_Ping,

		Tiger_Attack,
		Tiger_Dead,

		Wolf_Attack,
		Wolf_Dead,

		Bear_Attack,
		Bear_Dead,

		Rabbit_Dead,

		Deer_Dead,

		Fox_Dead,

		Moose_Attack,
		Moose_Dead,

		Boar_Attack,
		Boar_Dead,

		Meat_Pop,
		Meat_Landing,

		Hit,

		GoldenRabbit_Gen,

		KillLog,

		SuicideBomb
	}

	/// <summary>
	/// Assigned in Awake, so it is null until this component has woken, and if several instances
	/// exist the last one to run Awake replaces the others.
	/// </summary>
	public static                             ResourceStorage                   instance;

	/// <summary>
	/// Indexed directly by skinIndex in GetPlayerSkin, and their lengths are what
	/// GetMaxPlayerSkinCount reports, so valid indices run from 0 to Length - 1.
	/// </summary>
	public                                    Material[]                        tigerSkins;                                      //각 캐릭터 skin
	public                                    Material[]                        bearSkins;                                       //각 캐릭터 skin
	public                                    Material[]                        wolfSkins;                                       //각 캐릭터 skin

	/// <summary>
	/// Indexed by GetNpcSkin; GetMaxNpcSkinCount reports the rabbit array one shorter than its
	/// length, while the other four are reported in full.
	/// </summary>
	public                                    Material[]                        rabbitSkins;                                     //NPC skin
	public                                    Material[]                        deerSkins;                                       //NPC skin
	public                                    Material[]                        foxSkins;                                        //NPC skin
	public                                    Material[]                        mooseSkins;                                      //NPC skin
	public                                    Material[]                        boarSkins;                                       //NPC skin

	public                                    Sprite                            pingAttackIcon;
	public                                    Sprite                            PingMoveIcon;
	public                                    Sprite                            PingHelpIcon;
	public                                    Sprite                            PingMeatIcon;
	public                                    Sprite                            PingCaveIcon;

	/// <summary>
	/// Returned per NpcAnimalType by GetNpcIcon.
	/// </summary>
	public                                    Sprite                            rabbitIcon;                                      //킬 로그 NPC 아이콘
	public                                    Sprite                            deerIcon;                                        //킬 로그 NPC 아이콘
	public                                    Sprite                            foxIcon;                                         //킬 로그 NPC 아이콘
	public                                    Sprite                            mooseIcon;                                       //킬 로그 NPC 아이콘
	public                                    Sprite                            boarIcon;                                        //킬 로그 NPC 아이콘
	public                                    Sprite                            goldenRabbitIcon;                                //킬 로그 NPC 아이콘

	public                                    Sprite                            skullIcon;                                       //킬 로그 플레이어 아이콘
	/// <summary>
	/// Each skill icon is returned by GetSkillIcon for its matching SkillType.
	/// </summary>
	public                                    Sprite                            resurrectionIcon;                                //부활 각인 아이콘
	public                                    Sprite                            madnessIcon;                                     //광기 각인 아이콘
	public                                    Sprite                            gluttonyIcon;                                    //식탐 각인 아이콘
	public                                    Sprite                            ambitionIcon;                                    //야망 각인 아이콘
	public                                    Sprite                            fastAttackIcon;                                  //신속 각인 아이콘
	public                                    Sprite                            bloodsuckingIcon;                                //흡혈 각인 아이콘
	public                                    Sprite                            violentIcon;                                     //격분 각인 아이콘
	public                                    Sprite                            escapeIcon;                                      //도주 각인 아이콘
	public                                    Sprite                            penetrationIcon;                                 //관통 각인 아이콘
	public                                    Sprite                            suicideBombIcon;                                 //자폭 각인 아이콘
																													  
	/// <summary>
	/// Returned by GetBgm.
	/// </summary>
	public                                    AudioClip                         mainMenuBgm;														               //Bgm
	public                                    AudioClip                         gameBgm;                                                    //Bgm

	public                                    AudioClip                         uiClickAudio;                                               //사운드 이펙트
	public                                    AudioClip                         uiRadioClickAudio;                                          //사운드 이펙트
	public                                    AudioClip                         uiToggleClickAudio;                                         //사운드 이펙트
	public                                    AudioClip                         uiSliderChangeAudio;                                        //사운드 이펙트
	/// <summary>
	/// For array-typed clips, GetSoundEffectType picks one element at random on each call, so every
	/// such array needs at least one element: with an empty array Random.Range(0, 0) returns 0 and
	/// the index throws.
	/// </summary>
	public                                    AudioClip[]                       playerFootstepAudios;                                       //사운드 이펙트
	public                                    AudioClip[]                       playerEatAudios;                                            //사운드 이펙트
	public                                    AudioClip                         playerJumpAudio;                                            //사운드 이펙트
	public                                    AudioClip                         playerLandingAudio;                                         //사운드 이펙트
	public                                    AudioClip                         playerLevelUpAudio;                                         //사운드 이펙트
	public                                    AudioClip                         playerMemberInAudio;                                        //사운드 이펙트
	public                                    AudioClip                         playerMemberOutAudio;                                       //사운드 이펙트
	public                                    AudioClip                         playerChatAudio;                                            //사운드 이펙트
	public                                    AudioClip                         playerLocalCreateAudio;                                     //사운드 이펙트
	public                                    AudioClip[]                       playerLocalDeadAudios;                                      //사운드 이펙트
	public                                    AudioClip                         playerPingAudio;                                            //사운드 이펙트
	public                                    AudioClip[]                       tigerAttackAudios;                                          //사운드 이펙트
	public                                    AudioClip                         tigerDeadAudio;                                             //사운드 이펙트
	public                                    AudioClip[]                       wolfAttackAudios;                                           //사운드 이펙트
	public                                    AudioClip                         wolfDeadAudio;                                              //사운드 이펙트
	public                                    AudioClip[]                       bearAttackAudios;                                           //사운드 이펙트
	public                                    AudioClip                         bearDeadAudio;                                              //사운드 이펙트
	public                                    AudioClip[]                       rabbitDeadAudios;                                           //사운드 이펙트
	public                                    AudioClip[]                       deerDeadAudios;                                             //사운드 이펙트
	public                                    AudioClip[]                       foxDeadAudios;                                              //사운드 이펙트
	public                                    AudioClip[]                       mooseAttackAudios;                                          //사운드 이펙트
	public                                    AudioClip                         mooseDeadAudio;                                             //사운드 이펙트
	public                                    AudioClip[]                       boarAttackAudios;                                           //사운드 이펙트
	public                                    AudioClip                         boarDeadAudio;                                              //사운드 이펙트
	public                                    AudioClip                         meatPopAudio;                                               //사운드 이펙트
	public                                    AudioClip                         meatLandingAudio;                                           //사운드 이펙트
	public                                    AudioClip[]                       hitAudios;                                                  //사운드 이펙트
	public                                    AudioClip                         goldenRabbitGenAudio;                                       //사운드 이펙트
	public                                    AudioClip                         killLogAudio;                                               //사운드 이펙트
	public                                    AudioClip                         suicideBombAudio;                                           //사운드 이펙트

	/// <summary>
	/// Indexed by the same skinIndex used for player skins in GetAttackEffect, so an index that is
	/// valid for a skin array must also be in range here; npcAttackEffect is the fallback for any
	/// other player type.
	/// </summary>
	public                                    GameObject[]                      tigerAttackEffects;
	public                                    GameObject[]                      wolfAttackEffects;
	public                                    GameObject[]                      bearAttackEffects;
	public                                    GameObject                        npcAttackEffect;
	public                                    GameObject                        playerLandingEffect;
	public                                    GameObject                        bombEffect;
	public                                    GameObject                        goldenRabbitAuraEffect;
	public                                    GameObject                        meatPopupStartEffect;
	public                                    GameObject                        meatLandingEffect;

	/// <summary>
	/// Keyed by the prefab's instance ID, not the spawned copy's, so each prefab allocates one
	/// WaitForSeconds that is reused for every later spawn of it.
	/// </summary>
	private                                   Dictionary<int, WaitForSeconds>   effectWaits = new Dictionary<int, WaitForSeconds>();        //이펙트 대기시간들

	private                                   void                              Awake() {
		instance                                  = this;
	}

	/// <summary>
	/// The count lets callers bound a skin index: a tiger array of 5 gives indices 0 to 4. Types
	/// other than Tiger, Bear and Wolf report 0 skins.
	/// </summary>
	public                                    int                               GetMaxPlayerSkinCount(PlayerAnimalType playerType) {
		switch(playerType) {
			case PlayerAnimalType.Tiger: return tigerSkins.Length;
			case PlayerAnimalType.Bear:  return bearSkins.Length;
			case PlayerAnimalType.Wolf:  return wolfSkins.Length;
			default:                     return 0;
		}
	}

	/// <summary>
	/// No bounds check is done here; an index outside the array throws IndexOutOfRangeException,
	/// and an unmapped type returns null.
	/// </summary>
	public                                    Material                          GetPlayerSkin(PlayerAnimalType playerType, int skinIndex) {
		switch(playerType) {
			case PlayerAnimalType.Tiger: return tigerSkins[skinIndex];
			case PlayerAnimalType.Bear:  return bearSkins[skinIndex];
			case PlayerAnimalType.Wolf:  return wolfSkins[skinIndex];
			default:                     return null;
		}
	}

	public                                    int                               GetMaxNpcSkinCount(NpcAnimalType npcType) {
		switch(npcType) {
			// Reports one fewer than the array holds: 4 rabbit materials give a count of 3, so a
			// range built from this count covers indices 0 to 2, while GetNpcSkin still returns
			// index 3 when asked for it directly.
			case NpcAnimalType.Rabbit: return rabbitSkins.Length - 1;
			case NpcAnimalType.Deer:   return deerSkins.Length;
			case NpcAnimalType.Fox:    return foxSkins.Length;
			case NpcAnimalType.Moose:  return mooseSkins.Length;
			case NpcAnimalType.Boar:   return boarSkins.Length;
			default:                   return 0;
		}
	}

	/// <summary>
	/// Same direct indexing as GetPlayerSkin; an unmapped NPC type returns null.
	/// </summary>
	public                                    Material                          GetNpcSkin(NpcAnimalType npcType, int skinIndex) {
		switch(npcType) {
			case NpcAnimalType.Rabbit: return rabbitSkins[skinIndex];
			case NpcAnimalType.Deer:   return deerSkins  [skinIndex];
			case NpcAnimalType.Fox:    return foxSkins   [skinIndex];
			case NpcAnimalType.Moose:  return mooseSkins [skinIndex];
			case NpcAnimalType.Boar:   return boarSkins  [skinIndex];
			default:                   return null;
		}
	}

	/// <summary>
	/// For the three player types the effect is chosen by skin index; any other value returns
	/// npcAttackEffect and skinIndex is ignored.
	/// </summary>
	public                                    GameObject                        GetAttackEffect(PlayerAnimalType playerType, int skinIndex) {
		switch(playerType) {
			case PlayerAnimalType.Tiger: return tigerAttackEffects[skinIndex];
			case PlayerAnimalType.Wolf:  return wolfAttackEffects [skinIndex];
			case PlayerAnimalType.Bear:  return bearAttackEffects [skinIndex];
			default:                     return npcAttackEffect;
		}
	}

	/// <summary>
	/// Spawns a pooled copy of the prefab and schedules its despawn; nothing is returned, so the
	/// caller cannot cancel or move the effect afterwards.
	/// </summary>
	public                                    void                              PlayEffect(GameObject effect, Vector3 position, Quaternion rotation, Vector3 deltaScale, EffectType effectType) {
		// Skipping here means no instance is spawned and no coroutine is started.
		if(effect == null || !IsPlayableEffect(effectType)) return; //이펙트 미출력 타입

		GameObject effectObject                    = LeanPool.Spawn(effect, position, rotation);
		// Scale is derived from the prefab rather than from the pooled instance, so a reused
		// instance does not accumulate earlier offsets: a prefab scale of (1,1,1) with deltaScale
		// (0.5,0.5,0.5) gives (1.5,1.5,1.5) every time.
		effectObject.transform.localScale          = effect.transform.localScale + deltaScale;
		WaitForSeconds wait                        = null;
		// Cache hit: reuse the wait computed on this prefab's first spawn.
		if(!effectWaits.TryGetValue(effect.GetInstanceID(), out wait)) { //미리 캐시해둔 wait 반환
			// Needs a ParticleSystem on the spawned root object. The wait is twice the main
			// duration, so a 1.5 s system stays out for 3 s; since the value is cached, a duration
			// change made after the first spawn is not picked up.
			wait                                       = new WaitForSeconds(effectObject.GetComponent<ParticleSystem>().main.duration * 2f);
			effectWaits[effect.GetInstanceID()]        = wait;
		}
		// The coroutine runs on this component, so if this object is disabled or destroyed before
		// the wait ends, the effect stays spawned.
		StartCoroutine(DestroyEffect(effectObject, wait));
	}

	//미리 캐싱해 둔 대기시간
	private                                   IEnumerator                       DestroyEffect(GameObject effectObject, WaitForSeconds wait) { //이펙트 제거
		// Guards against a null instance before waiting.
		if(effectObject == null) yield break;

		// One cached WaitForSeconds can be yielded by several coroutines at once, as it only holds
		// the delay.
		yield return wait;
		// Returns the instance to its LeanPool pool rather than destroying it, so it can be
		// spawned again.
		LeanPool.Despawn(effectObject);
	}

	/// <summary>
	/// Returns the spawned instance, which the caller must keep and later pass to DettachEffect; a
	/// null return means the effect was filtered out or the prefab was null, so callers must handle
	/// null.
	/// </summary>
	public                                    GameObject                        AttachEffect(GameObject effect, GameObject target, EffectType effectType) {
		if(effect == null || !IsPlayableEffect(effectType)) return null; //이펙트 미출력 타입

		Transform            effectTransform       = effect.transform;
		GameObject           effectObject          = LeanPool.Spawn(effect);
		Transform            spawnedTransform      = effectObject.transform;
		// worldPositionStays is false, so the lines below set the transform relative to the
		// target.
		spawnedTransform.SetParent(target.transform, false);
		// Centres the effect on the target's pivot and takes only the prefab's world Y as a height
		// offset: a prefab placed at y = 2 sits 2 local units above the target, scaled by the
		// target's own scale.
		spawnedTransform.localPosition             = new Vector3(0f, effectTransform.position.y, 0f);
		// The prefab's rotation becomes the local rotation, so the effect turns with the target.
		spawnedTransform.localRotation             = effectTransform.rotation;
		spawnedTransform.localScale                = effectTransform.localScale;
		return effectObject;
	}

	/// <summary>
	/// Releases an instance returned by AttachEffect to its pool without unparenting it here.
	/// </summary>
	public                                    void                              DettachEffect(GameObject effect) { //이펙트 제거
		LeanPool.Despawn(effect);
	}

	/// <summary>
	/// Quality comes from PlayerPrefs: High shows every type, Medium shows Attack, PlayerInOut and
	/// ExpLevelUp, and any other value shows Attack only. A missing key reads as High, so a fresh
	/// install shows everything.
	/// </summary>
	private                                   bool                              IsPlayableEffect(EffectType effectType) { //해당 타입이 출력가능한 타입인가?
		// Checked first, so a server or bot never reads PlayerPrefs and never shows any effect
		// type.
		if(StartGameServer.isServer || StartGameBot.isBot) return false; //서버, 봇은 이펙트 출력 없음
		int                  graphics              = PlayerPrefs.GetInt(StringConstants.GraphicsQuality, (int)GraphicsQualityType.High);
		if(graphics == (int)GraphicsQualityType.High) return true; //높음은 무조건 출력
		if(graphics == (int)GraphicsQualityType.Medium) return effectType == EffectType.Attack || effectType == EffectType.PlayerInOut || effectType == EffectType.ExpLevelUp; //중간
		// Any stored value that is neither High nor Medium falls through to this branch.
		return effectType == EffectType.Attack; //낮음은 공격만
	}

	/// <summary>
	/// Unmapped values return null, so callers need to check before playing.
	/// </summary>
	public                                    AudioClip                         GetBgm(BgmType type) {
		switch(type) {
			case BgmType.MainMenu: return mainMenuBgm; //메인 화면
			case BgmType.Game:     return gameBgm;     //인게임 화면
			default: return null;
		}
	}

	/// <summary>
	/// Each call re-rolls the choice for array-backed keys, so repeated footsteps or hits vary;
	/// single-clip keys always return the same clip.
	/// </summary>
	public                                    AudioClip                         GetSoundEffectType(SoundEffectType type) {
		switch(type) {
			case SoundEffectType.UI_Click:           return uiClickAudio;
			case SoundEffectType.UI_RadioClick:      return uiRadioClickAudio;
			case SoundEffectType.UI_ToggleClick:     return uiToggleClickAudio;
			case SoundEffectType.UI_SliderChange:    return uiSliderChangeAudio;
			// The int overload of Random.Range excludes its maximum, so an array of 3 yields
			// indices 0, 1 or 2.
			case SoundEffectType.Player_Footstep:    return playerFootstepAudios   [UnityEngine.Random.Range(0, playerFootstepAudios.Length)];
			case SoundEffectType.Player_Eat:         return playerEatAudios        [UnityEngine.Random.Range(0, playerEatAudios.Length)];
			case SoundEffectType.Player_Jump:        return playerJumpAudio;
			case SoundEffectType.Player_Landing:     return playerLandingAudio;
			case SoundEffectType.Player_LevelUp:     return playerLevelUpAudio;
			case SoundEffectType.Player_MemberIn:    return playerMemberInAudio;
			case SoundEffectType.Player_MemberOut:   return playerMemberOutAudio;
			case SoundEffectType.Player_Chat:        return playerChatAudio;
			case SoundEffectType.Player_LocalCreate: return playerLocalCreateAudio;
			case SoundEffectType.Player_LocalDead:   return playerLocalDeadAudios  [UnityEngine.Random.Range(0, playerLocalDeadAudios.Length)];
			case SoundEffectType.Player_Ping:        return playerPingAudio;
			case SoundEffectType.Tiger_Attack:       return tigerAttackAudios      [UnityEngine.Random.Range(0, tigerAttackAudios.Length)];
			case SoundEffectType.Tiger_Dead:         return tigerDeadAudio;
			case SoundEffectType.Wolf_Attack:        return wolfAttackAudios       [UnityEngine.Random.Range(0, wolfAttackAudios.Length)];
			case SoundEffectType.Wolf_Dead:          return wolfDeadAudio;
			case SoundEffectType.Bear_Attack:        return bearAttackAudios       [UnityEngine.Random.Range(0, bearAttackAudios.Length)];
			case SoundEffectType.Bear_Dead:          return bearDeadAudio;
			case SoundEffectType.Rabbit_Dead:        return rabbitDeadAudios       [UnityEngine.Random.Range(0, rabbitDeadAudios.Length)];
			case SoundEffectType.Deer_Dead:          return deerDeadAudios         [UnityEngine.Random.Range(0, deerDeadAudios.Length)];
			case SoundEffectType.Fox_Dead:           return foxDeadAudios          [UnityEngine.Random.Range(0, foxDeadAudios.Length)];
			case SoundEffectType.Moose_Attack:       return mooseAttackAudios      [UnityEngine.Random.Range(0, mooseAttackAudios.Length)];
			case SoundEffectType.Moose_Dead:         return mooseDeadAudio;
			case SoundEffectType.Boar_Attack:        return boarAttackAudios       [UnityEngine.Random.Range(0, boarAttackAudios.Length)];
			case SoundEffectType.Boar_Dead:          return boarDeadAudio;
			case SoundEffectType.Meat_Pop:           return meatPopAudio;
			case SoundEffectType.Meat_Landing:       return meatLandingAudio;
			case SoundEffectType.Hit:                return hitAudios              [UnityEngine.Random.Range(0, hitAudios.Length)];
			case SoundEffectType.GoldenRabbit_Gen:   return goldenRabbitGenAudio;
			case SoundEffectType.KillLog:            return killLogAudio;
			case SoundEffectType.SuicideBomb:        return suicideBombAudio;

			default: return null;
		}
	}

	/// <summary>
	/// Maps the five NPC types to kill-log icons; any other value returns null.
	/// </summary>
	public                                    Sprite                            GetNpcIcon(NpcAnimalType type) {
		switch(type) {
			case NpcAnimalType.Rabbit: return rabbitIcon;
			case NpcAnimalType.Deer:   return deerIcon;
			case NpcAnimalType.Fox:    return foxIcon;
			case NpcAnimalType.Moose:  return mooseIcon;
			case NpcAnimalType.Boar:   return boarIcon;
			default: return null;
		}
	}

	/// <summary>
	/// Each listed SkillType maps to one icon field; any other value returns null.
	/// </summary>
	public                                    Sprite                            GetSkillIcon(SkillType type) {
		switch(type) {
			case SkillType.Resurrection: return resurrectionIcon;
			case SkillType.Madness:      return madnessIcon;
			case SkillType.Gluttony:     return gluttonyIcon;
			case SkillType.Ambition:     return ambitionIcon;
			case SkillType.FastAttack:   return fastAttackIcon;
			case SkillType.Bloodsucking: return bloodsuckingIcon;
			case SkillType.Violent:      return violentIcon;
			case SkillType.Escape:       return escapeIcon; 
			case SkillType.Penetration:  return penetrationIcon;
			case SkillType.SuicideBomb:  return suicideBombIcon;

			default: return null;
		}
	}
}

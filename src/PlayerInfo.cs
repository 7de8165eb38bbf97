/*
 * Holds a player's game state and keeps it in step between the server and clients. Only the server
 * changes level, exp, hp, stamina and death, through InitOnServer, SetLevel, AddExp and Damage.
 * These write SyncVars whose hooks update each client's HUD, body scale, minimap and member panel.
 * The static local and localTrans point at this client's own player from OnStartLocalPlayer until
 * OnDisable. Clients request changes through the CallCmd wrappers, and the server signals events
 * through the CallRpc wrappers, which name the target method as a string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Norritec.UltimateTextDamage;
using Rallaren;
using Util;

public class PlayerInfo : NetworkBehaviour
{
	/// <summary>
	/// One delay shared by the owner's game over and the Resurrection comeback, so the two happen
	/// at the same moment.
	/// </summary>
	private static WaitForSeconds exitGameWait = new WaitForSeconds(Constants.exitGameDelay);

	/// <summary>
	/// Null until OnStartLocalPlayer runs on the owning client, and null again once that player is
	/// disabled.
	/// </summary>
	public static PlayerInfo local;
	public static Transform localTrans;

	public PlayerHud hud;
	public Transform hudRootTrans;
	public Transform boneRootTrans;
	public SkinnedMeshRenderer skinMeshRenderer;
	public GameObject unhitableImage;

	[SyncVar]
	public int serial;
	[SyncVar]
	public PlayerAnimalType animalType;
	[SyncVar]
	public string nickName;
	[SyncVar]
	public int skinIndex;
	/// <summary>
	/// UNet runs a hook before it stores the new value, which is why every hook here assigns its
	/// field itself.
	/// </summary>
	[SyncVar(hook = "OnLevelChanged")]
	public int level = 1;
	[SyncVar(hook = "OnExpChanged")]
	public int exp;
	[SyncVar(hook = "OnHpChanged")]
	public int hp;
	[SyncVar(hook = "OnStaminaChanged")]
	public float stamina;
	[SyncVar(hook = "OnFlockNameChanged")]
	public string flockName;
	[SyncVar]
	public int flockSerial;
	[SyncVar(hook = "OnIsFlockMasterChanged")]
	public bool isFlockMaster;
	[SyncVar]
	public bool isMadness;
	[SyncVar(hook = "OnUnhitableTypeChanged")]
	public UnhitableType unhitableType;
	[SyncVar(hook = "OnAnimatorSpeedChanged")]
	public float animatorSpeed = 1f;
	public SyncListInt skillTypes = new SyncListInt();

	/// <summary>
	/// Derived from level, by SetLevel on the server and by OnLevelChanged on clients; it is not
	/// synced.
	/// </summary>
	public int maxHp;
	public Vector3 deltaScale;
	public bool isOnAttackPowerUp;
	public bool isRealDead;
	public DateTime realDeadTime;
	public DateTime deadTime;
	public DateTime attackLinkEndTime;
	public DateTime hackCheckTime;
	public int hackCount;
	public DateTime lastActivityTime;
	public DateTime lastNetworkCheckTime;
	public Vector2 lastPosition2dForHackCheck = new Vector2(float.MaxValue, float.MaxValue);
	public ScoreInfo scoreInfo = new ScoreInfo();
	public AnimalKillInfo killInfo = new AnimalKillInfo();
	public FlockMember flockMember;
	public PlayerFlock playerFlock = new PlayerFlock();
	public Transform trans;
	public NetworkIdentity iden;

	private PlayerInput playerInput;
	private Vector3 halfHeight;
	private float orgHudRootScale;
	private bool isResurrectionUsed;
	/// <summary>
	/// Exact stamina on the server, updated every frame; the stamina SyncVar only receives
	/// throttled copies of it.
	/// </summary>
	private float staminaOnServer;
	private long lastStaminaUseTicks;
	private long lastStaminaSyncTicks;
	private float lastNetworkCheckSendTime;

	/// <summary>
	/// These properties read and write the fields directly, with no logic of their own.
	/// </summary>
	public string NetworkflockName { get { return flockName; } set { flockName = value; } }
	public int NetworkflockSerial { get { return flockSerial; } set { flockSerial = value; } }
	public bool NetworkisFlockMaster { get { return isFlockMaster; } set { isFlockMaster = value; } }
	public int Networkhp { get { return hp; } set { hp = value; } }
	public bool NetworkisMadness { get { return isMadness; } set { isMadness = value; } }

	void Awake()
	{
		trans = transform;
		iden = GetComponent<NetworkIdentity>();
		playerInput = GetComponent<PlayerInput>();
		// The prefab's HUD scale, which ResetHudRootScale multiplies by the body's growth.
		orgHudRootScale = hudRootTrans.localScale.x;
	}

	void OnDisable()
	{
		// Only clients added the object to the cache in OnStartClient, so only clients remove it.
		if (!isClient)
		{
			return;
		}

		GameObjectCache.instance.RemoveObject(ObjectListType.Player, gameObject);
		GameScene.instance.OnDestroyObject(gameObject);
		if (local == this)
		{
			local = null;
			localTrans = null;
			// Cleared together with the other statics because it points at this player's flock.
			PlayerFlock.local = null;
		}
	}

	void Update()
	{
		// On a host isServer is also true, so the heartbeat and minimap update below never run
		// there.
		if (isServer)
		{
			UpdateStaminaOnServer();
			return;
		}

		// The heartbeat refreshes lastNetworkCheckTime on the server once per networkCheckTerm.
		if (isLocalPlayer && Time.time - lastNetworkCheckSendTime > Constants.networkCheckTerm)
		{
			lastNetworkCheckSendTime = Time.time;
			CallCmdNetworkCheck();
		}

		// Flock members report their position to the minimap every frame.
		if (Check.IsMyFlockMember(gameObject))
		{
			Minimap.instance.OnMemberPositionChanged(serial, trans.position);
		}
	}

	#region - Server -
	public void InitOnServer(PlayerAnimalType animalType_, string nickName_, int skinIndex_, int[] skillTypes_)
	{
		serial = SerialGenerator.Get().Next();
		animalType = animalType_;
		nickName = nickName_;
		skinIndex = skinIndex_;
		for (int i = 0; i < skillTypes_.Length; ++i)
		{
			// skillTypes is a SyncList, so the entries added here reach clients.
			skillTypes.Add(skillTypes_[i]);
		}

		DateTime now = DateTime.Now;
		lastActivityTime = now;
		lastNetworkCheckTime = now;

		// animalType must be set before this, because maxHp depends on it. hp is still 0 at this
		// point, so SetLevel leaves it, and full hp is set right after.
		SetLevel(1);
		hp = maxHp;
		// GetMaxStamina depends on level, so it has to run after SetLevel.
		staminaOnServer = GetMaxStamina();
		stamina = staminaOnServer;
	}

	/// <summary>
	/// The level is clamped to 1..maxPlayerLevel. A living player keeps the hp it has lost, so a
	/// level up raises hp by the growth of max hp. The level score only rises.
	/// </summary>
	public void SetLevel(int newLevel)
	{
		int oldMaxHp = maxHp;
		level = Mathf.Clamp(newLevel, 1, Constants.maxPlayerLevel);
		maxHp = Helper.GetPlayerStatusByLevelAsInt(animalType, StatusType.Hp, level);
		// A dead player stays at hp 0 through level changes.
		if (hp > 0)
		{
			// Example: a level up that raises max hp from 100 to 120 takes hp 70 to 90. A drop
			// from 120 to 100 with hp 10 gives -10, which is clamped to 1, so a level change never
			// kills.
			hp = Mathf.Clamp(hp + maxHp - oldMaxHp, 1, maxHp);
		}
		ApplyBodyScale();

		if (flockMember != null)
		{
			// Keeps the flock's copy of the level in step; flock lists read it from there.
			flockMember.playerLevel = level;
		}

		// Example: with a scoreLevelFactor of 10, level 4 gives 30. Reaching level 4 again after a
		// drop reports nothing.
		int levelScore = (level - 1) * Constants.scoreLevelFactor;
		if (levelScore > scoreInfo.level)
		{
			scoreInfo.level = levelScore;
			Get.GameModeOnServer().OnChangedScore(this, ScoreType.Level, scoreInfo.level);
		}
	}

	/// <summary>
	/// exp is the experience gathered inside the current level; reaching the next level's total
	/// spends it and goes up one level.
	/// </summary>
	public void AddExp(int addExp)
	{
		exp += addExp;
		// Example: at level 1 with exp 0, adding 150 when level 2 needs 100 leaves level 2 with
		// exp 50; the loop repeats while the remainder covers the next level. At maxPlayerLevel
		// the loop stops and exp keeps growing.
		while (level < Constants.maxPlayerLevel)
		{
			int needExp = Helper.GetTotalExpByLevel(level + 1);
			if (exp < needExp)
			{
				break;
			}
			exp -= needExp;
			SetLevel(level + 1);
		}
	}

	public void Damage(int attackPower, PlayerInfo attacker = null)
	{
		// hp never goes below 0, and the damage RPC is sent even for the killing hit.
		hp = Mathf.Max(hp - attackPower, 0);

		// With no known hitter, the effect uses PlayerAnimalType.None and skin 0.
		PlayerAnimalType attackerType = PlayerAnimalType.None;
		int attackerSkinIndex = 0;
		if (attacker != null)
		{
			attackerType = attacker.animalType;
			attackerSkinIndex = attacker.skinIndex;
		}
		CallRpcOnDamage(attackPower, attackerType, attackerSkinIndex);

		if (hp > 0)
		{
			return;
		}

		deadTime = DateTime.Now;
		// The Resurrection skill saves the first death only.
		if (!isResurrectionUsed && Check.IsContainSkill(this, SkillType.Resurrection))
		{
			// Marked before the wait, so a second death during the wait takes the real-death
			// branch.
			isResurrectionUsed = true;
			StartCoroutine(Resurrect());
		}
		else
		{
			isRealDead = true;
			realDeadTime = deadTime;
			GameMode gameMode = Get.GameModeOnServer();
			// The meat count is truncated: a rate of 0.5 at level 7 drops 3.
			gameMode.OnAnimalDead(trans.position, (int)(level * Constants.playerBounsMeatDropRate));
			gameMode.OnPlayerDead(this);
		}

		// isRealDead tells the owner whether to start the game-over countdown.
		CallRpcOnDead(attackerType, isRealDead);
	}

	/// <summary>
	/// The player comes back at full hp when the game over would have come.
	/// </summary>
	private IEnumerator Resurrect()
	{
		yield return exitGameWait;

		// hp is reset on the server, and the SyncVar hook shows it on clients.
		hp = maxHp;
		CallRpcOnResurrection();
	}

	/// <summary>
	/// Holding dash spends stamina; it recovers once dash has been released for
	/// staminaRecoveryDelay. The SyncVar is written at most once per staminaSyncTerm, and at once
	/// when stamina runs out or is full.
	/// </summary>
	private void UpdateStaminaOnServer()
	{
		long ticks = DateTime.Now.Ticks;
		float maxStamina = GetMaxStamina();

		if (playerInput.isDashing)
		{
			// Dash drains stamina per second, scaled by frame time, and every dashing frame
			// restarts the recovery delay.
			staminaOnServer = Mathf.Max(staminaOnServer - Constants.staminaDecreaseSpeed * Time.deltaTime, 0f);
			lastStaminaUseTicks = ticks;
		}
		else if (ticks - lastStaminaUseTicks > Constants.staminaRecoveryDelay)
		{
			staminaOnServer = Mathf.Min(staminaOnServer + Constants.staminaIncreaseSpeed * Time.deltaTime, maxStamina);
		}

		// Between writes, clients show a lagging value. Hitting 0 or the maximum is written at
		// once, so clients always see the exact end values.
		if (staminaOnServer != stamina &&
			(ticks - lastStaminaSyncTicks > Constants.staminaSyncTerm || staminaOnServer <= 0f || staminaOnServer >= maxStamina))
		{
			stamina = staminaOnServer;
			lastStaminaSyncTicks = ticks;
		}
	}
	#endregion

	#region - Client -
	public override void OnStartClient()
	{
		GameObjectCache.instance.AddObject(ObjectListType.Player, gameObject);

		// SyncVar hooks do not run for the spawn state, so they are called here.
		OnLevelChanged(level);
		OnExpChanged(exp);
		OnHpChanged(hp);
		OnStaminaChanged(stamina);
		OnFlockNameChanged(flockName);
		OnIsFlockMasterChanged(isFlockMaster);
		OnUnhitableTypeChanged(unhitableType);
		OnAnimatorSpeedChanged(animatorSpeed);

		hud.SetName(nickName);
		hud.SetSkillIcon(skillTypes);
		// Skin and name are set only once, since nickName, skinIndex and animalType have no hooks.
		skinMeshRenderer.material = ResourceStorage.instance.GetPlayerSkin(animalType, skinIndex);
		SettingShadow();
	}

	public override void OnStartLocalPlayer()
	{
		local = this;
		localTrans = trans;
		PlayerFlock.local = playerFlock;

		Joystick.instance = GameScene.instance.joystick;
		// The camera follows the local player.
		TargetFollow.instance.target = trans;
		ApplyLocalLevel();

		GameScene.instance.OnCreateLocalPlayer(gameObject);
	}

	public void OnLevelChanged(int changed)
	{
		// Compared before the field is assigned. When called from OnStartClient, changed equals
		// level, so neither flag is set and nothing is saved or played.
		bool isChanged = changed != level;
		bool isLevelUp = changed > level;
		level = changed;

		// maxHp is refreshed before the HUD and the member panel use it.
		maxHp = Helper.GetPlayerStatusByLevelAsInt(animalType, StatusType.Hp, level);
		hud.SetMaxHp(maxHp);
		hud.SetMaxStamina((int)GetMaxStamina());
		hud.SetExpGaugeRatio(GetExpRatio());

		// The body is scaled first because CalcEffectVariables reads the new localScale.
		ApplyBodyScale();
		// The body grows from the cub's proportions to the adult's by playerAnimalAdultLevel.
		float adultRate = Mathf.Clamp01((level - 1) / (float)(Constants.playerAnimalAdultLevel - 1));
		// Example: if playerAnimalAdultLevel were 10, level 5 would give 4/9, about 0.44, and
		// level 10 or above would give 1.
		HierarchyScaler.Get(animalType).ApplyScale(boneRootTrans, adultRate);
		CalcEffectVariables(true);
		UpdateAttackableUI();

		if (Check.IsMyFlockMember(gameObject))
		{
			MemberStatusGroup.instance.OnMemberLevelChanged(serial, level);
			MemberStatusGroup.instance.OnMemberHpChanged(serial, maxHp, hp);
		}

		// Another player's HUD only needs rescaling. A change to the local level also changes
		// everyone's view and colours, through ApplyLocalLevel.
		if (local != this)
		{
			ResetHudRootScale();
			return;
		}

		// Only real changes are kept: the spawn state is level 1 until the start level arrives.
		if (isChanged)
		{
			PlayerPrefs.SetInt(StringConstants.LastLevel, level);
		}
		if (isLevelUp)
		{
			AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Player_LevelUp, Vector3.zero);
		}
		ApplyLocalLevel();
	}

	/// <summary>
	/// The camera view widens with the local level, which changes every HUD's scale and the level
	/// colours of the other players.
	/// </summary>
	private void ApplyLocalLevel()
	{
		// Example: at 0.05 per level, level 11 widens the view by half, to 1.5.
		TargetFollow.instance.viewIncreaseRate = 1f + Constants.viewScaleUpRatePerLevel * (level - 1);

		List<GameObject> players = GameObjectCache.instance.GetObjectList(ObjectListType.Player);
		for (int i = 0, iMax = players.Count; i < iMax; ++i)
		{
			PlayerInfo player = players[i].GetComponent<PlayerInfo>();
			player.UpdateAttackableUI();
			player.ResetHudRootScale();
		}

		List<GameObject> npcs = GameObjectCache.instance.GetObjectList(ObjectListType.Npc);
		for (int i = 0, iMax = npcs.Count; i < iMax; ++i)
		{
			npcs[i].GetComponent<NpcInfo>().ResetHudRootScale();
		}

		List<GameObject> meats = GameObjectCache.instance.GetObjectList(ObjectListType.Meat);
		for (int i = 0, iMax = meats.Count; i < iMax; ++i)
		{
			meats[i].GetComponent<Meat>().ResetHudRootScale();
		}
	}

	public void OnExpChanged(int changed)
	{
		exp = changed;
		hud.SetExpGaugeRatio(GetExpRatio());
	}

	public void OnHpChanged(int changed)
	{
		hp = changed;
		hud.SetHp(hp);

		if (Check.IsMyFlockMember(gameObject))
		{
			MemberStatusGroup.instance.OnMemberHpChanged(serial, maxHp, hp);
		}
	}

	public void OnStaminaChanged(float changed)
	{
		stamina = changed;
		hud.SetStamina((int)stamina);
	}

	public void OnFlockNameChanged(string changed)
	{
		flockName = changed;
		hud.SetFlockName(flockName);
	}

	public void OnIsFlockMasterChanged(bool changed)
	{
		isFlockMaster = changed;
		if (isFlockMaster)
		{
			hud.EnableFlockMasterStar();
		}
		else
		{
			hud.DisableFlockMasterStar();
		}
	}

	public void OnUnhitableTypeChanged(UnhitableType changed)
	{
		unhitableType = changed;
		// Only UnhitableWithImage shows the image; other unhitable kinds stay invisible.
		unhitableImage.SetActive(unhitableType == UnhitableType.UnhitableWithImage);
	}

	/// <summary>
	/// The owner already runs its animator at this speed.
	/// </summary>
	public void OnAnimatorSpeedChanged(float changed)
	{
		animatorSpeed = changed;
		if (!isLocalPlayer)
		{
			playerInput.animator.speed = animatorSpeed;
		}
	}

	public void SetHudHide(bool isHide)
	{
		List<GameObject> players = GameObjectCache.instance.GetObjectList(ObjectListType.Player);
		for (int i = 0, iMax = players.Count; i < iMax; ++i)
		{
			// Acts on every cached player's HUD, not only this player's.
			players[i].GetComponent<PlayerInfo>().hud.gameObject.SetActive(!isHide);
		}
	}

	public void SettingShadow()
	{
		// With no saved setting, High is used. Medium also casts shadows; Low and any other stored
		// value do not.
		int curQuality = PlayerPrefs.GetInt(StringConstants.GraphicsQuality, (int)GraphicsQualityType.High);
		if (curQuality == (int)GraphicsQualityType.High || curQuality == (int)GraphicsQualityType.Medium)
		{
			skinMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
		}
		else
		{
			skinMeshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		}
	}

	/// <summary>
	/// The level text is coloured by the level gap to the local player; an attack-linked player,
	/// who can be fought whatever the gap, has a red name.
	/// </summary>
	public void UpdateAttackableUI()
	{
		hud.SetLevel(level);
		if (GameScene.instance.IsAttackLinkedPlayer(serial))
		{
			hud.SetNameColor(Color.red);
		}
		else
		{
			hud.SetNameColor(Color.white);
		}
	}

	/// <summary>
	/// isForce recomputes the cache after the body has grown.
	/// </summary>
	public void CalcEffectVariables(bool isForce)
	{
		// A halfHeight.y of 0 means it has not been computed yet, so the first hit computes it
		// without forcing.
		if (isForce || halfHeight.y <= 0f)
		{
			// Half the controller's height scaled by the body, giving the mid-body point where hit
			// effects play.
			halfHeight = new Vector3(0f, (playerInput.characterController.height * trans.localScale.x) * 0.5f, 0f);

			float bodyScale = Helper.GetPlayerStatusByLevelAsFloat(animalType, StatusType.BodyScale, 1);
			// Growth over the level-1 body: a scale of 1.5 over a base of 1.0 gives 0.5 on each
			// axis.
			float deltaScaleValue = (trans.localScale.x / bodyScale) - 1f;
			deltaScale = new Vector3(deltaScaleValue, deltaScaleValue, deltaScaleValue);
		}
	}

	public void ResetHudRootScale()
	{
		float bodyScale = Helper.GetPlayerStatusByLevelAsFloat(animalType, StatusType.BodyScale, level);
		float orgBodyScale = Helper.GetPlayerStatusByLevelAsFloat(animalType, StatusType.BodyScale, 1);
		// Calc.HudRootScale receives the growth ratio over the level-1 body.
		Calc.HudRootScale(hudRootTrans, orgHudRootScale, bodyScale / orgBodyScale);
	}

	private IEnumerator EndGameAfterDelay(PlayerAnimalType attackerType)
	{
		yield return exitGameWait;

		GameScene.instance.EndGame(attackerType);
	}
	#endregion

	#region - Common -
	public bool IsDead()
	{
		// Any hp of 0 or less counts as dead, including the wait before a Resurrection.
		return (hp <= 0);
	}

	/// <summary>
	/// A wounded player with the Escape skill runs faster.
	/// </summary>
	public bool IsEscapeState()
	{
		return Check.IsContainSkill(this, SkillType.Escape) && hp < maxHp;
	}

	private float GetMaxStamina()
	{
		return Helper.GetPlayerStatusByLevelAsFloat(animalType, StatusType.Stamina, level);
	}

	private float GetExpRatio()
	{
		if (level >= Constants.maxPlayerLevel)
		{
			return 1f;
		}
		// Example: exp 50 with 200 needed for the next level gives 0.25.
		return exp / (float)Helper.GetTotalExpByLevel(level + 1);
	}

	private void ApplyBodyScale()
	{
		float bodyScale = Helper.GetPlayerStatusByLevelAsFloat(animalType, StatusType.BodyScale, level);
		trans.localScale = new Vector3(bodyScale, bodyScale, bodyScale);
	}
	#endregion

	#region - Command & Rpc -
	[Command]
	public void CmdSetLevel(int level_)
	{
		// SetLevel clamps whatever level the client sends.
		SetLevel(level_);
	}

	public void CallCmdSetLevel(int level_)
	{
		SendCommandByName("CmdSetLevel", level_);
	}

	[Command]
	public void CmdSetUnhitableType(UnhitableType type)
	{
		unhitableType = type;
	}

	public void CallCmdSetUnhitableType(UnhitableType type)
	{
		SendCommandByName("CmdSetUnhitableType", type);
	}

	[Command]
	public void CmdSetAnimatorSpeed(float speed)
	{
		animatorSpeed = speed;
		// The server's own animator changes as well, and the SyncVar carries the speed to the
		// other clients.
		playerInput.animator.speed = speed;
	}

	public void CallCmdSetAnimatorSpeed(float speed)
	{
		SendCommandByName("CmdSetAnimatorSpeed", speed);
	}

	[Command]
	public void CmdNetworkCheck()
	{
		// Stamps the time of the owner's latest heartbeat, which Update sends.
		lastNetworkCheckTime = DateTime.Now;
	}

	public void CallCmdNetworkCheck()
	{
		SendCommandByName("CmdNetworkCheck");
	}

	/// <summary>
	/// The owner asks for its flock's member list; by the time the RPC arrives the server has
	/// added the player to its flock.
	/// </summary>
	[ClientRpc]
	public void RpcOnPlayerCreated()
	{
		if (isLocalPlayer)
		{
			MyNetworkManager.instance.client.Send((short)GameMsgType.GetMemberList, new GetMemberListMessage());
		}
	}

	public void CallRpcOnPlayerCreated()
	{
		SendRpcByName("RpcOnPlayerCreated");
	}

	[ClientRpc]
	public void RpcOnDamage(int damage, PlayerAnimalType attackerType, int attackerSkinIndex)
	{
		// The damage number floats at the HUD, and deltaScale scales the hit effect with the body.
		UltimateTextDamageManager.instance.Add(damage.ToString(), hud.transform, "default");

		CalcEffectVariables(false);

		var attackEffect = ResourceStorage.instance.GetAttackEffect(attackerType, attackerSkinIndex);
		ResourceStorage.instance.PlayEffect(attackEffect, trans.position + halfHeight, Quaternion.identity, deltaScale, ResourceStorage.EffectType.Attack);
		AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Hit, trans.position);
	}

	public void CallRpcOnDamage(int damage, PlayerAnimalType attackerType, int attackerSkinIndex)
	{
		SendRpcByName("RpcOnDamage", damage, attackerType, attackerSkinIndex);
	}

	/// <summary>
	/// PlayerInput, PlayerHit and PlayerAction receive OnDead. The owner's game ends after
	/// exitGameDelay unless it is coming back by the Resurrection skill.
	/// </summary>
	[ClientRpc]
	public void RpcOnDead(PlayerAnimalType attackerType, bool isRealDead_)
	{
		gameObject.SendMessage("OnDead");

		// Animal types other than tiger, wolf and bear make no death sound.
		switch (animalType)
		{
			case PlayerAnimalType.Tiger:
				AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Tiger_Dead, trans.position);
				break;
			case PlayerAnimalType.Wolf:
				AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Wolf_Dead, trans.position);
				break;
			case PlayerAnimalType.Bear:
				AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Bear_Dead, trans.position);
				break;
		}

		// Only the owner hears the local death sound and can start the game-over countdown.
		if (!isLocalPlayer)
		{
			return;
		}

		AudioManager2.instance.PlaySoundEffect(ResourceStorage.SoundEffectType.Player_LocalDead, Vector3.zero);
		if (isRealDead_)
		{
			StartCoroutine(EndGameAfterDelay(attackerType));
		}
	}

	public void CallRpcOnDead(PlayerAnimalType attackerType, bool isRealDead_)
	{
		SendRpcByName("RpcOnDead", attackerType, isRealDead_);
	}

	[ClientRpc]
	public void RpcOnResurrection()
	{
		// Sent to every component on the object, like OnDead.
		gameObject.SendMessage("OnResurrection");
	}

	public void CallRpcOnResurrection()
	{
		SendRpcByName("RpcOnResurrection");
	}
	#endregion
}

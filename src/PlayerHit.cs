/*
 * Handles melee hits for a networked player. On the owning client, an attack swing enables a
 * trigger sphere for a short or long window, overlaps are filtered and passed to the hit manager,
 * and reported hits go to the server as commands. The server re-checks each hit (sender object,
 * flock, level range or attack link, position drift), then computes damage from level, combo step
 * and skills, applies it, updates scores and sends attack-link messages to both flocks. A dying
 * player with the suicide bomb skill sends one bomb command per nearby enemy. Per-swing state is
 * reset by each OnAttackTrigger and cleared on disable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public partial class PlayerHit : NetworkBehaviour {
	/// <summary>
	/// Shared by every instance, so one yield object per duration is reused rather than allocated
	/// per swing.
	/// </summary>
	private static WaitForSeconds shortAttackWait	= new WaitForSeconds (Rallaren.Constants.playerShortAttackTime);
	private static WaitForSeconds longAttackWait	= new WaitForSeconds (Rallaren.Constants.playerLongAttackTime);
	private static WaitForSeconds madnessWait		= new WaitForSeconds (Rallaren.Constants.madnessDuration);

	public CharacterController charController;
	public SphereCollider triggerSphere;
	public Animator animator;
	public MeshRenderer debug;

	/// <summary>
	/// Defenders already reported during the current swing, so one swing reports each target once;
	/// cleared at the start of every swing.
	/// </summary>
	private HashSet<GameObject> hitedDefender	= new HashSet<GameObject> ();
	private PlayerInfo playerInfo;
	/// <summary>
	/// Animator attack id captured when the swing starts and sent with each hit, so the server can
	/// pick the run or combo damage rate.
	/// </summary>
	private int lastAttackId;
	/// <summary>
	/// Hits the current swing may still report: 1 normally, or the penetration count with that
	/// skill.
	/// </summary>
	private int hitableCount;
	/// <summary>
	/// Handle to the running madness timer so a new kill can stop it and start the full duration
	/// again.
	/// </summary>
	private Coroutine madnessCoroutine;

	private void Awake () {
		playerInfo = GetComponent<PlayerInfo> ();
	}

	/// <summary>
	/// Stopping coroutines here also cancels a pending trigger shut-off, so the sphere and debug
	/// renderer are turned off directly and the swing counters reset.
	/// </summary>
	private void OnDisable () {
		StopAllCoroutines ();
		triggerSphere.enabled = false;
		debug.enabled = false;
		lastAttackId = 0;
		hitableCount = 0;
	}

	private void Update () {
		if (!isLocalPlayer) {
			return;
		}

		// Only the local player's instance advances the hit manager, so its periodic check runs
		// once per client frame.
		Util.HitManager.Get ().GarbageCheck (Time.deltaTime);
	}

	private void OnTriggerEnter (Collider other) {
		if (!isClient) {
			return;
		}

		CharacterController otherController = other.GetComponent<CharacterController> ();
		if (otherController == null) {
			return;
		}

		// Ignores the player's own controller entering its own trigger.
		if (charController.Equals (otherController)) {
			return;
		}

		// Objects without PlayerInfo (NPCs) skip the flock and level checks and always reach hit
		// detection.
		PlayerInfo otherPlayerInfo = other.GetComponent<PlayerInfo> ();
		if (otherPlayerInfo != null) {
			if (otherPlayerInfo.flockSerial == playerInfo.flockSerial) {
				return;
			}

			// 레벨 범위가 공격 불가능하거나, 어택링크가 아닌 경우
			if (!Util.Check.IsAttackableLevelRange (playerInfo.level, otherPlayerInfo.level) &&
				!GameScene.instance.IsAttackLinkedPlayer (playerInfo.serial) &&
				!GameScene.instance.IsAttackLinkedPlayer (otherPlayerInfo.serial)) {
				// Skips the target only when both tests fail: out of level range and neither
				// player attack-linked. Either one alone allows the hit.
				return;
			}
		}

		Util.HitManager.Get ().DetectHit (charController, otherController);
	}

	//! only client code
	public void OnHit (GameObject attacker, GameObject defender) {
		// Only the owning client filters duplicates and spends the hit budget; other instances
		// send the command without these checks.
		if (isLocalPlayer) {
			if (hitedDefender.Contains (defender)) {
				return;
			}
			hitedDefender.Add (defender);

			// The defender is recorded before the budget check, so once the budget is spent,
			// repeat contacts with it are dropped as duplicates.
			if (hitableCount <= 0) {
				return;
			}

			--hitableCount;
			TargetFollow.instance.StartCameraShake ();
		}

		// The defender's client-side position goes with the hit so the server can reject hits
		// where the positions drifted too far apart.
		CallCmdOnHitServerSide (attacker, defender, lastAttackId, defender.transform.position);
	}

	public void OnDead () {
		// The bomb damage runs only on the owning client, while the explosion effect plays on
		// every instance that gets OnDead.
		if (Util.Check.IsContainSkill (playerInfo, Rallaren.SkillType.SuicideBomb)) {
			if (isLocalPlayer) {
				StartCoroutine (SuicideBomb ());
			}

			StartCoroutine (SuicideBombEffect ());
		}
	}

	private IEnumerator SuicideBombEffect () {
		// Same half-second delay as SuicideBomb, so effect and damage commands line up.
		yield return new WaitForSeconds (0.5f);

		Vector3 pos = transform.position;
		// The effect is placed at the player's x and z but at a fixed height and scale.
		ResourceStorage.instance.PlayEffect (ResourceStorage.instance.bombEffect, new Vector3 (pos.x, 3f, pos.z), Quaternion.identity, new Vector3 (9f, 9f, 9f), ResourceStorage.EffectType.Etc);
		AudioManager2.instance.PlaySoundEffect (ResourceStorage.SoundEffectType.SuicideBomb, transform.position);
	}

	private IEnumerator SuicideBomb () {
		yield return new WaitForSeconds (0.5f);

		List<GameObject> playerList = GameObjectCache.instance.GetObjectList (ObjectListType.Player);
		int playerCount = playerList.Count;
		// Distances are measured from the local player's position, the same object that runs this
		// coroutine.
		Vector3 myPos = PlayerInfo.local.trans.position;
		for (int i = 0; i < playerCount; ++i) {
			GameObject playerObj = playerList [i];
			if (playerObj == null) {
				continue;
			}

			PlayerInfo otherPlayerInfo = playerObj.GetComponent<PlayerInfo> ();
			if (otherPlayerInfo == null) {
				continue;
			}

			if (otherPlayerInfo.flockSerial == PlayerInfo.local.flockSerial) {
				continue;
			}

			// 레벨 범위가 공격 불가능하거나, 어택링크가 아닌 경우
			if (!Util.Check.IsAttackableLevelRange (otherPlayerInfo.level, PlayerInfo.local.level) &&
				!GameScene.instance.IsAttackLinkedPlayer (otherPlayerInfo.serial)) {
				continue;
			}

			// Squared distances are compared against a squared radius, avoiding a square root per
			// target.
			if ((otherPlayerInfo.transform.position - myPos).sqrMagnitude > Rallaren.Constants.suicideBombSqrRadius) {
				continue;
			}

			CallCmdOnHitBomb (gameObject, playerObj, otherPlayerInfo.transform.position);
		}

		List<GameObject> npcObjList = GameObjectCache.instance.GetObjectList (ObjectListType.Npc);
		int npcCount = npcObjList.Count;
		for (int i = 0; i < npcCount; ++i) {
			GameObject npcObj = npcObjList [i];
			if (npcObj == null) {
				continue;
			}

			if ((npcObj.transform.position - myPos).sqrMagnitude > Rallaren.Constants.suicideBombSqrRadius) {
				continue;
			}

			// NPCs get a zero client position because the server only checks position drift for
			// player defenders.
			CallCmdOnHitBomb (gameObject, npcObj, Vector3.zero);
		}
	}

	[Command]
	public void CmdOnHitBomb (GameObject attacker, GameObject defender, Vector3 defenderPositionOnClient) {
		if (attacker == null || defender == null) {
			return;
		}

		// The command must name this object as attacker, so a client can only report bombs as its
		// own player.
		if (attacker != gameObject) {
			return;
		}

		PlayerInfo attackerPlayerInfo = attacker.GetComponent<PlayerInfo> ();
		PlayerInfo defenderPlayerInfo = defender.GetComponent<PlayerInfo> ();
		NpcInfo defenderNpcInfo = defender.GetComponent<NpcInfo> ();

		// A bomb is valid only from an attacker that is already dead and has the suicide bomb
		// skill.
		if (!attackerPlayerInfo.IsDead () || !Util.Check.IsContainSkill (attackerPlayerInfo, Rallaren.SkillType.SuicideBomb)) {
			return;
		}

		// The radius is checked again with server positions, since client-side filtering is not
		// relied on.
		if ((defender.transform.position - attacker.transform.position).sqrMagnitude > Rallaren.Constants.suicideBombSqrRadius) {
			return;
		}

		bool isPlayerDefender = (defenderPlayerInfo != null);
		if (isPlayerDefender) {
			if (defenderPlayerInfo.IsDead () || defenderPlayerInfo.unhitableType != UnhitableType.Hitable) {
				return;
			}

			// defender와 attacker가 같은 flock에 속해 있으면
			if (attackerPlayerInfo.flockSerial == defenderPlayerInfo.flockSerial) {
				return;
			}

			// 서버와 클라의 거리 차이가 임계치를 초과하면.
			if ((defender.transform.position - defenderPositionOnClient).sqrMagnitude > Rallaren.Constants.attackSqrDistanceLimit) {
				return;
			}

			// 레벨 범위가 공격 불가능하거나, 어택링크가 아닌 경우
			if (!Util.Check.IsAttackableLevelRange (attackerPlayerInfo.level, defenderPlayerInfo.level) &&
				DateTime.Now > attackerPlayerInfo.attackLinkEndTime) {
				return;
			}
		} else if (defenderNpcInfo.IsDead ()) {
			return;
		}

		// Bomb damage depends on the attacker's max HP, not on level or combo; for example a rate
		// of 0.5 with max HP 300 gives 150.
		int attackPower = (int)(attackerPlayerInfo.maxHp * Rallaren.Constants.suicideBombDamageMaxHpRate);
		if (isPlayerDefender) {
			ProcessPlayerDamage (attackerPlayerInfo, defenderPlayerInfo, attackPower);
		} else {
			ProcessNpcDamage (attackerPlayerInfo, defenderNpcInfo, attackPower);
		}
	}

	public void CallCmdOnHitBomb (GameObject attacker, GameObject defender, Vector3 defenderPositionOnClient) {
		SendCommandByName ("CmdOnHitBomb", attacker, defender, defenderPositionOnClient);
	}

	[Command]
	public void CmdOnHitServerSide (GameObject attacker, GameObject defender, int lastAttackId_, Vector3 defenderPositionOnClient) {
		if (attacker == null || defender == null) {
			return;
		}

		if (attacker != gameObject) {
			return;
		}

		PlayerInfo attackerPlayerInfo = attacker.GetComponent<PlayerInfo> ();
		PlayerInfo defenderPlayerInfo = defender.GetComponent<PlayerInfo> ();
		NpcInfo defenderNpcInfo = defender.GetComponent<NpcInfo> ();

		bool isPlayerDefender = (defenderPlayerInfo != null);

		DateTime now = DateTime.Now;
		// An attacker still sending hits more than 4 seconds after real death is set to level 1,
		// scheduled for disconnect, and the hit is dropped.
		if (attackerPlayerInfo.isRealDead) {
			double elapsed = (now - attackerPlayerInfo.realDeadTime).TotalSeconds;
			if (elapsed > 4f) {
				attackerPlayerInfo.SetLevel (1);
				StartCoroutine (OnForcedExit (attackerPlayerInfo));
				return;
			}
		}

		if (isPlayerDefender) {
			if (defenderPlayerInfo.IsDead () || defenderPlayerInfo.unhitableType != UnhitableType.Hitable) {
				return;
			}

			// defender와 attacker가 같은 flock에 속해 있으면
			if (attackerPlayerInfo.flockSerial == defenderPlayerInfo.flockSerial) {
				return;
			}

			// 서버와 클라의 거리 차이가 임계치를 초과하면.
			if ((defender.transform.position - defenderPositionOnClient).sqrMagnitude > Rallaren.Constants.attackSqrDistanceLimit) {
				return;
			}

			// 레벨 범위가 공격 불가능하거나, 어택링크가 아닌 경우
			if (!Util.Check.IsAttackableLevelRange (attackerPlayerInfo.level, defenderPlayerInfo.level) &&
				now > attackerPlayerInfo.attackLinkEndTime) {
				return;
			}
		} else if (defenderNpcInfo.IsDead ()) {
			return;
		}

		// Base power comes from the animal type and level; the power-up flag replaces it with a
		// fixed value and skips the attack-id rates.
		int attackPower = Rallaren.Helper.GetPlayerStatusByLevelAsInt (attackerPlayerInfo.animalType,
			Rallaren.StatusType.AttackPower, attackerPlayerInfo.level);
		if (attackerPlayerInfo.isOnAttackPowerUp) {
			attackPower = 1000000;
		} else {
			Rallaren.Attack info = Rallaren.Helper.GetPlayerAttack (attackerPlayerInfo.animalType);
			if (lastAttackId_ == Rallaren.Constants.runAttackActionId) {
				attackPower = (int)(attackPower * info.runAttackDamageRate);
			} else if (lastAttackId_ >= 1 && lastAttackId_ <= info.numOfComboAttack &&
				info.comboAttackDamageRates != null && lastAttackId_ <= info.comboAttackDamageRates.Length) {
				attackPower = (int)(attackPower * info.comboAttackDamageRates [lastAttackId_ - 1]);
			}
		}

		if (isPlayerDefender) {
			int plusDamage = 0;
			int minusDamage = 0;

			// 광폭화이면 광폭화에 의한 추가 공격
			if (attackerPlayerInfo.isMadness) {
				plusDamage += (int)(attackPower * Rallaren.Constants.madnessAddDamageRate);
			}

			// 난폭하면 최대 hp의 rate만큼 데미지
			if (Util.Check.IsContainSkill (attackerPlayerInfo, Rallaren.SkillType.Violent)) {
				int violentDamage = (int)(attackerPlayerInfo.maxHp * Rallaren.Constants.violentHpRate);
				// Violent costs the attacker HP equal to the bonus it adds, and only if that
				// leaves HP above zero; e.g. max HP 200 at rate 0.1 costs 20 and needs HP over 20.
				if (attackerPlayerInfo.hp > violentDamage) {
					attackerPlayerInfo.Networkhp = attackerPlayerInfo.hp - violentDamage;
					plusDamage += violentDamage;
				}
			}

			// 상대가 패기술이라면
			if (Util.Check.IsContainSkill (defenderPlayerInfo, Rallaren.SkillType.Ambition)) {
				minusDamage += (int)(attackPower * Rallaren.Constants.ambitionPlayerDamageReduceRate);
			}

			attackPower += plusDamage;
			attackPower -= minusDamage;

			ProcessPlayerDamage (attackerPlayerInfo, defenderPlayerInfo, attackPower);

			// 도생술 있으면 내 HP 회복.
			if (Util.Check.IsContainSkill (attackerPlayerInfo, Rallaren.SkillType.Bloodsucking)) {
				// Healing uses the final damage after bonuses and reductions, capped at max HP;
				// e.g. HP 80, damage 100, rate 0.1 gives 90.
				int plusHp = attackerPlayerInfo.hp + (int)(attackPower * Rallaren.Constants.bloodsuckingRate);
				attackerPlayerInfo.Networkhp = Mathf.Min (plusHp, attackerPlayerInfo.maxHp);
			}

			// 공격이 가능하면 공격 링크
			if (Util.Check.IsAttackableLevelRange (attackerPlayerInfo.level, defenderPlayerInfo.level)) {
				Flock flock = Util.Get.GameModeOnServer ().flockList.FindFlock (defenderPlayerInfo.flockSerial);
				if (flock != null) {
					List<int> attackLinkedPlayers = new List<int> ();

					AttackLinkMessage attackLinkMessageForDefendingFlock = new AttackLinkMessage ();
					attackLinkMessageForDefendingFlock.targetPlayerSerials = new int[1];
					attackLinkMessageForDefendingFlock.targetPlayerSerials [0] = attackerPlayerInfo.serial;

					int memberCount = flock.members.Count;
					for (int i = 0; i < memberCount; ++i) {
						FlockMember flockMember = flock.members [i];

						// Only defending-flock members outside the attacker's level range get
						// linked, since those in range can already be fought.
						if (Util.Check.IsAttackableLevelRange (attackerPlayerInfo.level, flockMember.playerLevel)) {
							continue;
						}

						attackLinkedPlayers.Add (flockMember.playerSerial);

						if (flockMember.playerInfo != null) {
							NetworkConnection conn = flockMember.playerInfo.GetComponent<NetworkIdentity> ().connectionToClient;
							if (Util.Check.IsValidConn (conn)) {
								NetworkServer.SendToClient (conn.connectionId, (short)Protocols.RemoteAction.AttackLink, attackLinkMessageForDefendingFlock);
							}

							// Members are linked for a fixed duration from now; members whose
							// PlayerInfo is null are still listed for the attacker but get no
							// message or time.
							flockMember.playerInfo.attackLinkEndTime = now.AddSeconds (Rallaren.Constants.attackLinkDuration);
						}
					}

					int attackLinkCount = attackLinkedPlayers.Count;
					// The attacker's link time and message are set only if at least one member was
					// linked.
					if (attackLinkCount > 0) {
						AttackLinkMessage attackLinkMessageForAttackingFlock = new AttackLinkMessage ();
						attackLinkMessageForAttackingFlock.targetPlayerSerials = new int[attackLinkCount];
						for (int i = 0; i < attackLinkCount; ++i) {
							attackLinkMessageForAttackingFlock.targetPlayerSerials [i] = attackLinkedPlayers [i];
						}

						NetworkConnection conn = attackerPlayerInfo.GetComponent<NetworkIdentity> ().connectionToClient;
						if (Util.Check.IsValidConn (conn)) {
							NetworkServer.SendToClient (conn.connectionId, (short)Protocols.RemoteAction.AttackLink, attackLinkMessageForAttackingFlock);
						}

						attackerPlayerInfo.attackLinkEndTime = now.AddSeconds (Rallaren.Constants.attackLinkDuration);
					}
				}
			}
		} else {
			// NPC hits take no skill bonuses or attack-link handling.
			ProcessNpcDamage (attackerPlayerInfo, defenderNpcInfo, attackPower);
		}
	}

	public void CallCmdOnHitServerSide (GameObject attacker, GameObject defender, int lastAttackId_, Vector3 defenderPositionOnClient) {
		SendCommandByName ("CmdOnHitServerSide", attacker, defender, lastAttackId_, defenderPositionOnClient);
	}

	private IEnumerator OnForcedExit (PlayerInfo attacker) {
		// wait for client exit
		yield return new WaitForSeconds (2f);

		if (attacker == null) {
			Debug.LogError ("found memory hack player but info is null. nick = " + attacker.nickName + ", level = " + attacker.level + ", flockName = " + attacker.flockName);
			yield break;
		}

		NetworkConnection conn = attacker.GetComponent<NetworkIdentity> ().connectionToClient;
		if (conn == null) {
			Debug.LogError ("found memory hack player but conn is null. nick = " + attacker.nickName + ", level = " + attacker.level + ", flockName = " + attacker.flockName);
			yield break;
		}

		// The network manager's disconnect handling runs before the connection is closed.
		MyNetworkManager.instance.OnServerDisconnect (conn);
		conn.Disconnect ();

		Debug.LogError ("found memory hack player. nick = " + attacker.nickName + ", level = " + attacker.level + ", flockName = " + attacker.flockName);
	}

	private void ProcessPlayerDamage (PlayerInfo attackerPlayerInfo, PlayerInfo defenderPlayerInfo, int attackPower) {
		GameMode gameMode = Util.Get.GameModeOnServer ();
		defenderPlayerInfo.Damage (attackPower, attackerPlayerInfo);
		if (defenderPlayerInfo.IsDead ()) {
			// Kill score grows with the victim's level: level 5 with factor 10 adds 50.
			attackerPlayerInfo.scoreInfo.playerKill += defenderPlayerInfo.level * Rallaren.Constants.scorePlayerKillFactor;
			gameMode.OnChangedScore (attackerPlayerInfo, Rallaren.ScoreType.PlayerKill, attackerPlayerInfo.scoreInfo.playerKill);

			// The kill counter array is indexed by the victim's animal type.
			attackerPlayerInfo.killInfo.players [(int)defenderPlayerInfo.animalType]++;
			gameMode.OnPlayerKill (attackerPlayerInfo, defenderPlayerInfo);

			// 광폭화
			if (Util.Check.IsContainSkill (attackerPlayerInfo, Rallaren.SkillType.Madness)) {
				// A second kill during madness stops the old timer, so the full duration starts
				// again instead of the first timer ending it early.
				if (madnessCoroutine != null) {
					StopCoroutine (madnessCoroutine);
					madnessCoroutine = null;
				}

				madnessCoroutine = StartCoroutine (ActiveMadness ());
			}
		}
	}

	private void ProcessNpcDamage (PlayerInfo attackerPlayerInfo, NpcInfo defenderNpcInfo, int attackPower) {
		defenderNpcInfo.Damage (attackPower, attackerPlayerInfo);
		// The NPC's flock is notified on every hit, before the death check, including the killing
		// blow.
		defenderNpcInfo.flock.OnHit (attackerPlayerInfo.gameObject, defenderNpcInfo.gameObject);

		if (defenderNpcInfo.IsDead ()) {
			attackerPlayerInfo.scoreInfo.npcKill += defenderNpcInfo.level * Rallaren.Constants.scoreNpcKillFactor;
			Util.Get.GameModeOnServer ().OnChangedScore (attackerPlayerInfo, Rallaren.ScoreType.NpcKill, attackerPlayerInfo.scoreInfo.npcKill);

			attackerPlayerInfo.killInfo.npcs [(int)defenderNpcInfo.animalType]++;
		}
	}

	//! only client code
	public void OnAttackTrigger (bool isLongAttack) {
		// The server never runs the swing; every client shows the debug renderer for the swing
		// window.
		if (isServer) {
			return;
		}

		debug.enabled = true;
		StartCoroutine (DisableTriggerAfterLifeTime (isLongAttack));

		if (!isLocalPlayer) {
			return;
		}

		// Only the owning client enables the trigger sphere, so only its contacts produce hit
		// reports.
		triggerSphere.enabled = true;
		lastAttackId = animator.GetInteger (AnimatorParamHash.attackId);

		// 관통하고 있다면
		if (Util.Check.IsContainSkill (playerInfo, Rallaren.SkillType.Penetration)) {
			hitableCount = Rallaren.Constants.penetrationCount;
		} else {
			hitableCount = 1;
		}
		// Clearing the set here starts a fresh duplicate filter for the new swing.
		hitedDefender.Clear ();
	}

	private IEnumerator DisableTriggerAfterLifeTime (bool isLongAttack) {
		if (isLongAttack) {
			yield return longAttackWait;
		} else {
			yield return shortAttackWait;
		}

		// Runs when the wait ends unless OnDisable stopped the coroutine first.
		debug.enabled = false;
		triggerSphere.enabled = false;
	}

	//! server side function
	private IEnumerator ActiveMadness () {
		// Through the networked setter, so clients see the flag that CmdOnHitServerSide reads for
		// the madness damage bonus.
		playerInfo.NetworkisMadness = true;
		yield return madnessWait;

		playerInfo.NetworkisMadness = false;
		madnessCoroutine = null;
	}
}

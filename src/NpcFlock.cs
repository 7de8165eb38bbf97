/*
 * Runs an NPC herd on the server. InitOnServer must be called first: it stores the area, spawns
 * maxNpcCount NPCs and sets the first roam time. Each Update then picks one mode, checked in this
 * order: chasing, fleeing, waiting while any NPC is busy, or roaming once the wait is over. OnHit
 * starts a chase or a flight, and OnNpcDead queues a delayed removal. The npcs list is shared by
 * Update, the hit handler and the removal coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;
using Lean.Pool;
using Rallaren;

/// <summary>
/// A herd of NPCs, run on the server. The herd rests at a spot, then walks to another spot
/// within areaRadius of its home; when it crowds another herd its home moves to a random place
/// in its area. A defence herd runs from whoever hits it, an attack herd chases them.
/// </summary>
public class NpcFlock : NetworkBehaviour
{
	/// <summary>
	/// A dead NPC is removed npcDestroyDelay after its death; the meat pops
	/// meatPopupWaitingTime after it.
	/// </summary>
	private static WaitForSeconds npcDestroyWait = new WaitForSeconds(Constants.npcDestroyDelay - Constants.meatPopupWaitingTime);

	/// <summary>
	/// One NPC view per NpcAnimalType, in the enum's order.
	/// </summary>
	public GameObject[] npcPrefabs;
	public float npcSpreadRadius = 5f;

	public NpcAnimalType npcAnimalType;
	public bool isGoldenRabbit;
	public List<NpcComponents> npcs = new List<NpcComponents>();
	public GameObject traceTarget;

	/// <summary>
	/// Lowest and highest level of spawned NPCs; both ends are included.
	/// </summary>
	private Vector2Int levelRange;
	private int maxNpcCount;
	private NpcFlockType flockType;
	private GameObject area;
	private float areaRadius;
	/// <summary>
	/// Tells Roam whether this herd overlaps another herd.
	/// </summary>
	private System.Func<NpcFlock, bool> isCross;

	private Vector3 home;
	private bool isTracing;
	private bool isFleeing;
	/// <summary>
	/// Times in DateTime ticks of 100 ns, so the constants they are compared with are in ticks too.
	/// </summary>
	private long createdTicks;
	private long lastHitTicks;
	private float nextMoveTime;
	private float lastRegenTime;

	public void InitOnServer(NpcAnimalType animalType, Vector2Int levelRange_, int maxNpcCount_, NpcFlockType flockType_, GameObject area_, float areaRadius_, System.Func<NpcFlock, bool> isCross_)
	{
		npcAnimalType = animalType;
		levelRange = levelRange_;
		maxNpcCount = maxNpcCount_;
		flockType = flockType_;
		area = area_;
		areaRadius = areaRadius_;
		isCross = isCross_;

		createdTicks = System.DateTime.Now.Ticks;
		// Home is snapped onto the navmesh, and the herd object is moved onto it.
		home = GroundPosition(transform.position);
		transform.position = home;

		for (int i = 0; i < maxNpcCount; ++i)
		{
			SpawnNpc();
		}

		// The first roam waits npcFlockAreaReturnWaitTime after setup.
		nextMoveTime = Time.time + Constants.npcFlockAreaReturnWaitTime;
	}

	void Update()
	{
		if (!isServer)
		{
			return;
		}

		// Read once, so every check in this frame uses the same time.
		long ticks = System.DateTime.Now.Ticks;
		// A golden herd is not brought back; it lives goldenRabbitLifeTime.
		if (isGoldenRabbit)
		{
			if (ticks - createdTicks > Constants.goldenRabbitLifeTime)
			{
				DestroyFlock();
				return;
			}
		}
		else if (Time.time - lastRegenTime > Constants.npcRegenTerm)
		{
			// Regen refills the herd to maxNpcCount in one go, at most once per npcRegenTerm.
			lastRegenTime = Time.time;
			while (npcs.Count < maxNpcCount)
			{
				SpawnNpc();
			}
		}

		if (isTracing)
		{
			UpdateTrace(ticks);
			return;
		}

		// Fleeing lasts until npcDefenceActionLimitTime passes with no new hit. After that the
		// herd walks again and waits a full roam delay.
		if (isFleeing)
		{
			if (ticks - lastHitTicks > Constants.npcDefenceActionLimitTime)
			{
				isFleeing = false;
				SetWalkMode();
				nextMoveTime = Time.time + Constants.npcFlockAreaReturnWaitTime;
			}
			return;
		}

		// Any busy NPC pushes the next roam back by a full wait, so the herd moves only after all
		// its living NPCs have been idle that long.
		if (IsAnyNpcBusy())
		{
			nextMoveTime = Time.time + Constants.npcFlockAreaReturnWaitTime;
			return;
		}

		if (Time.time >= nextMoveTime)
		{
			Roam();
		}
	}

	private void SpawnNpc()
	{
		Vector3 position = GroundPosition(home + RandomOffset(npcSpreadRadius));
		// The prefab is picked by the enum's int value, so npcPrefabs must match NpcAnimalType in
		// order and length.
		GameObject npc = LeanPool.Spawn(npcPrefabs[(int)npcAnimalType], position, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f));

		// Random.Range on ints excludes the maximum, so the +1 makes it inclusive: a range of (3,
		// 5) gives level 3, 4 or 5.
		int level = Random.Range(levelRange.x, levelRange.y + 1);
		// A golden herd keeps the fixed golden skin and is never magic.
		int skinIndex = Constants.goldenRabbitSkinIndex;
		bool isMagicNpc = false;
		if (!isGoldenRabbit)
		{
			skinIndex = Random.Range(0, ResourceStorage.instance.GetMaxNpcSkinCount(npcAnimalType));
			isMagicNpc = Random.value < Constants.magicNpcSpawnProbability;
		}

		// NpcInfo is set up before NetworkServer.Spawn, so clients receive that state with the
		// spawn.
		npc.GetComponent<NpcInfo>().InitOnServer(npcAnimalType, level, this, skinIndex, isMagicNpc);
		NetworkServer.Spawn(npc);
		npcs.Add(new NpcComponents(npc));
	}

	private void Roam()
	{
		if (isCross(this))
		{
			Bounds bounds = area.GetComponent<BoxCollider>().bounds;
			// The new home keeps the old height and is snapped onto the navmesh.
			home = GroundPosition(new Vector3(Random.Range(bounds.min.x, bounds.max.x), home.y, Random.Range(bounds.min.z, bounds.max.z)));
		}

		Vector3 center = GroundPosition(home + RandomOffset(areaRadius));
		// The herd object moves to the centre of each roam.
		transform.position = center;

		for (int i = 0, iMax = npcs.Count; i < iMax; ++i)
		{
			NpcComponents npc = npcs[i];
			if (npc.npcInfo.IsDead())
			{
				continue;
			}
			npc.npcMove.SetDestination(GroundPosition(center + RandomOffset(npcSpreadRadius)));
		}

		nextMoveTime = Time.time + Constants.npcFlockAreaReturnWaitTime;
	}

	public void OnHit(GameObject attacker, GameObject defender)
	{
		// Set first, so a repeated hit from the player already being chased still lengthens the
		// chase.
		lastHitTicks = System.DateTime.Now.Ticks;

		if (flockType == NpcFlockType.Attack)
		{
			if (traceTarget == attacker)
			{
				return;
			}

			traceTarget = attacker;
			isTracing = true;
			for (int i = 0, iMax = npcs.Count; i < iMax; ++i)
			{
				NpcComponents npc = npcs[i];
				if (npc.npcInfo.IsDead())
				{
					continue;
				}
				npc.npcHit.traceTarget = attacker;
				npc.npcMove.SetRunMode();
			}
			return;
		}

		// Every herd type except Attack flees, including animal.
		isFleeing = true;
		Vector3 attackerPosition = attacker.transform.position;
		for (int i = 0, iMax = npcs.Count; i < iMax; ++i)
		{
			NpcComponents npc = npcs[i];
			if (npc.npcInfo.IsDead())
			{
				continue;
			}
			// Each NPC runs areaRadius straight away from the hitter along the ground. An NPC
			// standing exactly on the hitter's spot gets a zero direction and stays where it is.
			Vector3 away = npc.trans.position - attackerPosition;
			away.y = 0f;
			npc.npcMove.SetRunMode();
			npc.npcMove.SetDestination(GroundPosition(npc.trans.position + away.normalized * areaRadius));
		}
	}

	/// <summary>
	/// The chase ends when the target is gone or dead, or npcReturnActionLimitTime after the last
	/// hit.
	/// </summary>
	private void UpdateTrace(long ticks)
	{
		if (traceTarget == null || traceTarget.GetComponent<PlayerInfo>().IsDead() || ticks - lastHitTicks > Constants.npcReturnActionLimitTime)
		{
			StopTrace();
			return;
		}

		Vector3 targetPosition = traceTarget.transform.position;
		for (int i = 0, iMax = npcs.Count; i < iMax; ++i)
		{
			NpcComponents npc = npcs[i];
			// An NPC that may not take a new chase move yet keeps its current path.
			if (npc.npcInfo.IsDead() || !npc.npcMove.IsEnableNextMoveForTrace())
			{
				continue;
			}
			npc.npcMove.SetDestination(targetPosition);
		}
	}

	private void StopTrace()
	{
		traceTarget = null;
		isTracing = false;
		for (int i = 0, iMax = npcs.Count; i < iMax; ++i)
		{
			npcs[i].npcHit.traceTarget = null;
		}
		SetWalkMode();
		nextMoveTime = Time.time + Constants.npcFlockAreaReturnWaitTime;
	}

	private void SetWalkMode()
	{
		for (int i = 0, iMax = npcs.Count; i < iMax; ++i)
		{
			NpcComponents npc = npcs[i];
			if (!npc.npcInfo.IsDead())
			{
				npc.npcMove.SetWalkMode();
			}
		}
	}

	private bool IsAnyNpcBusy()
	{
		for (int i = 0, iMax = npcs.Count; i < iMax; ++i)
		{
			NpcComponents npc = npcs[i];
			if (!npc.npcInfo.IsDead() && npc.npcMove.IsBusy())
			{
				return true;
			}
		}
		return false;
	}

	public void OnNpcDead(NpcInfo npc)
	{
		StartCoroutine(RemoveDeadNpc(npc));
	}

	/// <summary>
	/// NpcInfo reruns its death when a dead NPC is hit again, so the NPC may already be gone.
	/// </summary>
	private IEnumerator RemoveDeadNpc(NpcInfo npcInfo)
	{
		// The meat RPC goes out after the first wait, and the NPC is removed after the second.
		yield return Throwable.meatPopupWait;

		npcInfo.CallRpcOnMeatPopupTiming();

		yield return npcDestroyWait;

		NpcComponents npc = npcs.Find(x => x.npcInfo == npcInfo);
		if (npc == null)
		{
			yield break;
		}

		npcs.Remove(npc);
		NetworkServer.UnSpawn(npc.gameObject);
		LeanPool.Despawn(npc.gameObject);

		// A golden herd never refills, so it ends with its last NPC.
		if (isGoldenRabbit && npcs.Count <= 0)
		{
			DestroyFlock();
		}
	}

	private void DestroyFlock()
	{
		// Used both when a golden herd's time runs out and when its last NPC is removed.
		for (int i = 0, iMax = npcs.Count; i < iMax; ++i)
		{
			NetworkServer.UnSpawn(npcs[i].gameObject);
			LeanPool.Despawn(npcs[i].gameObject);
		}
		npcs.Clear();
		NetworkServer.Destroy(gameObject);
	}

	public Vector3 GetNpcsAvgPosition()
	{
		Vector3 sum = Vector3.zero;
		int count = 0;
		for (int i = 0, iMax = npcs.Count; i < iMax; ++i)
		{
			NpcComponents npc = npcs[i];
			if (!npc.npcInfo.IsDead())
			{
				sum += npc.trans.position;
				++count;
			}
		}

		if (count <= 0)
		{
			// With no living NPC, the herd object's own position is returned.
			return transform.position;
		}
		return sum / count;
	}

	private static Vector3 RandomOffset(float radius)
	{
		// Offsets fill a square, not a circle: each axis is uniform in -radius..radius, so a
		// corner can lie about 1.41 × radius from the centre.
		return new Vector3(Random.Range(-radius, radius), 0f, Random.Range(-radius, radius));
	}

	private static Vector3 GroundPosition(Vector3 position)
	{
		NavMeshHit hit;
		// Looks up to 200 units away for the nearest navmesh point, and returns the input
		// unchanged if none is found.
		if (NavMesh.SamplePosition(position, out hit, 200f, NavMesh.AllAreas))
		{
			return hit.position;
		}
		return position;
	}
}

/*
 * Caches an NPC's transform and its NpcInfo, NpcMove and NpcHit, so the herd's loops need no
 * GetComponent calls each frame.
 */
using UnityEngine;

public class NpcComponents
{
	public GameObject gameObject;
	public Transform trans;
	public NpcInfo npcInfo;
	public NpcMove npcMove;
	public NpcHit npcHit;

	public NpcComponents(GameObject npc)
	{
		gameObject = npc;
		trans = npc.transform;
		npcInfo = npc.GetComponent<NpcInfo>();
		npcMove = npc.GetComponent<NpcMove>();
		npcHit = npc.GetComponent<NpcHit>();
	}
}

/*
 * Filters hit reports between two characters. The first report for a pair runs the source's hit
 * handler and records the pair. The next report for the same pair, in either direction, only
 * consumes that record. Records are keyed by serial order, and GarbageCheck drops any record older
 * than ten seconds.
 */
namespace Util
{
using UnityEngine;

using System;
using System.Collections.Generic;

public partial class HitManager
{
	private static HitManager instance;

	/// <summary>
	/// Pairs are stored as (lower-serial object, higher-serial object, time recorded). Matching
	/// compares only the two objects and ignores the time.
	/// </summary>
	private List<Tuple<GameObject, GameObject, DateTime>> hitList;

	private float garbageCheckPeriod;
	private float elapsedTime;

	public HitManager()
	{
		hitList 			= new List<Tuple<GameObject, GameObject, DateTime>>();
		garbageCheckPeriod 	= 10.0f;
	}

	public static HitManager Get()
	{
		if (instance == null)
		{
			instance = new HitManager();
		}
		return instance;
	}

	public void		DetectHit					(CharacterController source, CharacterController target)
	{
		// The source is checked for PlayerInfo before NpcInfo, while the target below is checked
		// for NpcInfo first. A serial of 0 means neither component was found.
		int				sourceSerial		= 0;
		PlayerInfo		sourcePlayer		= source.GetComponent<PlayerInfo>();
		if (sourcePlayer != null)
		{
			sourceSerial = sourcePlayer.serial;
		}
		else
		{
			NpcInfo		sourceNpc			= source.GetComponent<NpcInfo>();
			if (sourceNpc != null)
			{
				sourceSerial = sourceNpc.serial;
			}
		}


		int				targetSerial		= 0;
		NpcInfo			targetNpc			= target.GetComponent<NpcInfo>();
		if (targetNpc != null)
		{
			targetSerial = targetNpc.serial;
		}
		else
		{
			PlayerInfo	targetPlayer		= target.GetComponent<PlayerInfo>();
			if (targetPlayer != null)
			{
				targetSerial = targetPlayer.serial;
			}
		}


		if (sourceSerial == 0  ||  targetSerial == 0)
		{
			Debug.LogError("sourceSerial is zero or targetSerial is zero.");
			return;
		}


		Tuple<GameObject, GameObject, DateTime>		tuple		= null;
		// Ordering by serial makes both directions share one key. For example, serials 7 and 3
		// always store the serial-3 object first.
		if (sourceSerial < targetSerial)
		{
			tuple = new Tuple<GameObject, GameObject, DateTime>(source.gameObject, target.gameObject, DateTime.Now);
		}
		else
		{
			tuple = new Tuple<GameObject, GameObject, DateTime>(target.gameObject, source.gameObject, DateTime.Now);
		}


		int					foundIndex	= hitList.FindIndex(delegate(Tuple<GameObject, GameObject, DateTime> x)
													{
														return ( x.Item1.Equals(tuple.Item1) )  &&  ( x.Item2.Equals(tuple.Item2) );
													} );
		// A match means this pair was already handled, so the report is swallowed and the record
		// removed. A third report for the pair therefore fires again.
		if (foundIndex >= 0)
		{
			hitList.RemoveAt(foundIndex);
			return;
		}


		PlayerHit			playerHit		= source.GetComponent<PlayerHit>();
		if (playerHit  !=  null)
		{
			playerHit.OnHit(source.gameObject, target.gameObject);
		}
		else
		{
			NpcHit			npcHit			= source.GetComponent<NpcHit>();
			if (npcHit != null)
			{
				npcHit.OnHit(source.gameObject, target.gameObject);
			}
		}


		hitList.Add(tuple);
	}

	public void		GarbageCheck				(float deltaTime)
	{
		elapsedTime += deltaTime;
		if (elapsedTime < garbageCheckPeriod)
		{
			return;
		}
		elapsedTime = 0.0f;

		DateTime		now		= DateTime.Now;
		hitList.RemoveAll(delegate(Tuple<GameObject, GameObject, DateTime> x)
		{
			// 10^8 ticks of 100 ns each make 10 seconds. This sweep runs only once per
			// garbageCheckPeriod of accumulated frame time.
			return ( (now - x.Item3).Ticks  >=  100 * 1000 * 1000 );
		} );
	}
}

} // namespace Util

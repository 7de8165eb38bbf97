// The stand-in's per-frame world step (no Unity counterpart): navigation agents, animators, then trigger contacts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class WorldLoop
	{
		static bool added;
		static HashSet<(Collider, CharacterController)> touching = new HashSet<(Collider, CharacterController)>();

		internal static void Ensure()
		{
			if (added) return;
			added = true;
			PlayerLoop.afterUpdate.Add(Tick);
		}

		static void Tick()
		{
			foreach (AI.NavMeshAgent agent in Object.FindObjectsOfType<AI.NavMeshAgent>())
			{
				if (agent.enabled) Guard(agent.Step);
			}
			foreach (Animator animator in Object.FindObjectsOfType<Animator>())
			{
				if (animator.enabled) Guard(animator.Step);
			}
			Guard(Triggers);
		}

		static void Guard(Action step)
		{
			try { step(); }
			catch (Exception e) { Debug.LogError(e.ToString()); }
		}

		/// <summary>
		/// Only enabled sphere or box triggers are paired, and only with CharacterControllers, and
		/// only enter and exit are sent. Unity also pairs other collider shapes and rigidbodies,
		/// and sends OnTriggerStay on every physics step.
		/// </summary>
		static void Triggers()
		{
			List<Collider> triggers = new List<Collider>();
			List<CharacterController> bodies = new List<CharacterController>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled) continue;
				if (c is CharacterController cc) bodies.Add(cc);
				else if (c.isTrigger && (c is SphereCollider || c is BoxCollider)) triggers.Add(c);
			}
			HashSet<(Collider, CharacterController)> now = new HashSet<(Collider, CharacterController)>();
			foreach (Collider t in triggers)
			{
				foreach (CharacterController b in bodies)
				{
					if (t.Overlaps(b)) now.Add((t, b));
				}
			}
			foreach (var pair in touching)
			{
				if (!now.Contains(pair)) Send(pair.Item1, pair.Item2, "OnTriggerExit");
			}
			foreach (var pair in now)
			{
				if (!touching.Contains(pair)) Send(pair.Item1, pair.Item2, "OnTriggerEnter");
			}
			touching = now;
		}

		static void Send(Collider trigger, CharacterController body, string message)
		{
			Deliver(trigger, body, message);
			Deliver(body, trigger, message);
		}

		// To the collider's object and, as Unity does, to its rigidbody's object when that is another one.
		static void Deliver(Collider self, Collider other, string message)
		{
			if (self == null || !self.gameObject.activeInHierarchy) return;
			Guard(() => self.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver));
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject && body.gameObject.activeInHierarchy)
			{
				Guard(() => body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver));
			}
		}
	}
}

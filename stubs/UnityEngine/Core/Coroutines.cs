// Stand-in for Unity's coroutine scheduler (plain, no engine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Coroutines
	{
		private static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
				throw new NullReferenceException("routine is null");
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(owner, routine);
			running.Add(co);
			Step(co);
			return co;
		}

		// Runs the coroutine until it waits: nested IEnumerators run at once, as Unity does.
		private static void Step(Coroutine co)
		{
			while (!co.done) {
				IEnumerator top = co.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				}
				catch (Exception e) {
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.done)
					return;
				if (!more) {
					co.stack.Pop();
					if (co.stack.Count == 0) {
						Finish(co);
						return;
					}
					continue;
				}
				object current = top.Current;
				if (current is CustomYieldInstruction custom) {
					if (!custom.keepWaiting)
						continue;
				}
				else if (current is IEnumerator nested) {
					co.stack.Push(nested);
					continue;
				}
				co.waitFor = current;
				co.yieldFrame = Time.frameCount;
				if (current is WaitForSeconds wait)
					co.resumeTime = Time.time + wait.seconds;
				return;
			}
		}

		private static bool Ready(Coroutine co)
		{
			switch (co.waitFor) {
				case WaitForEndOfFrame _:
					return false;
				case WaitForSeconds _:
					return Time.time >= co.resumeTime;
				case Coroutine other:
					return other.done;
				case CustomYieldInstruction custom:
					try {
						return !custom.keepWaiting;
					}
					catch (Exception e) {
						Debug.LogException(e);
						Finish(co);
						return false;
					}
				default:
					return true;
			}
		}

		// After Update: coroutines waiting for null, seconds, another coroutine or a custom yield.
		internal static void RunFrame()
		{
			foreach (var co in running.ToArray())
				if (!co.done && co.yieldFrame < Time.frameCount && Ready(co))
					Step(co);
		}

		internal static void RunEndOfFrame()
		{
			foreach (var co in running.ToArray())
				if (!co.done && co.waitFor is WaitForEndOfFrame)
					Step(co);
		}

		internal static void Stop(MonoBehaviour owner, Coroutine co)
		{
			if (co != null && ReferenceEquals(co.owner, owner))
				Finish(co);
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (var co in running.ToArray())
				if (ReferenceEquals(co.owner, owner) && co.routine == routine)
					Finish(co);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (var co in running.ToArray())
				if (ReferenceEquals(co.owner, owner))
					Finish(co);
		}

		private static void Finish(Coroutine co)
		{
			co.done = true;
			running.Remove(co);
		}
	}
}

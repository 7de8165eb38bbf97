// Stand-in for Unity's UnityEngine.Events.UnityEventBase (plain, no engine).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		[NonSerialized] private List<Delegate> m_RuntimeCalls;

		internal void AddPersistentListener(Object target, string methodName, object argument)
		{
			m_PersistentCalls.Add(new PersistentCall(target, methodName, argument));
		}

		public void RemoveAllListeners()
		{
			m_RuntimeCalls?.Clear();
		}

		protected void AddCall(Delegate call)
		{
			(m_RuntimeCalls ??= new List<Delegate>()).Add(call);
		}

		protected void RemoveCall(Delegate call)
		{
			m_RuntimeCalls?.RemoveAll(d => d.Equals(call));
		}

		// As Unity: persistent calls first, then runtime ones; the lists are taken before any call runs.
		protected void InvokeCalls(object[] eventArgs, Action<Delegate> invokeRuntime)
		{
			var persistent = m_PersistentCalls.ToArray();
			var runtime = m_RuntimeCalls == null ? Array.Empty<Delegate>() : m_RuntimeCalls.ToArray();
			foreach (var call in persistent)
				call.Invoke(eventArgs);
			foreach (var call in runtime) {
				if (call.Target is Object target && target == null)
					continue;
				invokeRuntime(call);
			}
		}
	}
}

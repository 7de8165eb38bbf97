// Stand-in for Unity's UnityEngine.Events.UnityEvent<T0> (plain, no engine).
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			RemoveCall(call);
		}

		public void Invoke(T0 arg0)
		{
			InvokeCalls(new object[] { arg0 }, call => ((UnityAction<T0>)call)(arg0));
		}
	}
}

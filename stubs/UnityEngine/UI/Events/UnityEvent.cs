// Stand-in for Unity's UnityEngine.Events.UnityEvent (plain, no engine).
using System;

namespace UnityEngine.Events
{
	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			AddCall(call);
		}

		public void RemoveListener(UnityAction call)
		{
			RemoveCall(call);
		}

		public void Invoke()
		{
			InvokeCalls(Array.Empty<object>(), call => ((UnityAction)call)());
		}
	}
}

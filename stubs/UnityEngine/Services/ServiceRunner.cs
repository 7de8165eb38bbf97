// Stand-in for the asynchronous callbacks of Unity's service plugins: runs queued work on the main thread in a later frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal class ServiceRunner : MonoBehaviour
	{
		private static readonly Queue<Action> queue = new Queue<Action>();
		private static ServiceRunner runner;

		internal static void Later(Action action)
		{
			queue.Enqueue(action);
			if (runner == null)
			{
				var go = new GameObject("ServiceRunner");
				DontDestroyOnLoad(go);
				runner = go.AddComponent<ServiceRunner>();
			}
		}

		private void Update()
		{
			for (int n = queue.Count; n > 0; n--)
				queue.Dequeue()();
		}
	}
}

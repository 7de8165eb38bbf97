// Stand-in for Unity's UnityEngine.Input: keys come from the text device's `key`/`keyup` lines (plain, no engine).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Input
	{
		private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return up.Contains(key);
		}

		public static bool anyKey { get { return held.Count > 0; } }

		public static bool anyKeyDown { get { return down.Count > 0; } }

		public static int touchCount { get { return 0; } }

		// Start of a frame: the previous frame's presses and releases are over.
		internal static void NextFrame()
		{
			down.Clear();
			up.Clear();
		}

		internal static void Press(KeyCode key)
		{
			if (held.Add(key))
				down.Add(key);
		}

		internal static void Release(KeyCode key)
		{
			if (held.Remove(key))
				up.Add(key);
		}
	}
}

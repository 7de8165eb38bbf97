// Stand-in for Unity's UnityEngine.Time (plain, no engine; the player loop advances it once per frame).
using System.Diagnostics;

namespace UnityEngine
{
	public class Time
	{
		private static readonly Stopwatch clock = Stopwatch.StartNew();
		private static float lastRealtime;

		public static float time { get; private set; }

		public static float deltaTime { get; private set; }

		public static float unscaledTime { get; private set; }

		public static float unscaledDeltaTime { get; private set; }

		public static float timeScale { get; set; } = 1f;

		public static float maximumDeltaTime { get; set; } = 1f / 3f;

		public static int frameCount { get; private set; }

		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

		// Called by the player loop at the start of each frame.
		internal static void NextFrame()
		{
			float now = realtimeSinceStartup;
			float delta = frameCount == 0 ? 0.02f : now - lastRealtime;
			if (delta > maximumDeltaTime)
				delta = maximumDeltaTime;
			lastRealtime = now;
			frameCount++;
			unscaledDeltaTime = delta;
			unscaledTime += delta;
			deltaTime = delta * timeScale;
			time += deltaTime;
		}
	}
}

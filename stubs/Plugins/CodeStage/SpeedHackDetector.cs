// Replaces the store asset "Anti-Cheat Toolkit" (Code Stage): CodeStage.AntiCheat.Detectors.SpeedHackDetector, which
// compares the engine clock (Time.time) with the system clock every second and calls back when they keep parting.
using System;
using System.Diagnostics;
using UnityEngine;

namespace CodeStage.AntiCheat.Detectors
{
	public class SpeedHackDetector : MonoBehaviour
	{
		public float interval = 1f;
		public float threshold = 0.2f;
		public int maxFalsePositives = 3;

		private Action callback;
		private readonly Stopwatch systemClock = Stopwatch.StartNew();
		private double lastSystemTime;
		private float lastEngineTime;
		private int mismatches;

		public static void StartDetection(Action callback)
		{
			var detector = new GameObject("SpeedHackDetector").AddComponent<SpeedHackDetector>();
			detector.callback = callback;
			detector.lastEngineTime = Time.time;
		}

		private void Update()
		{
			double systemTime = systemClock.Elapsed.TotalSeconds;
			double systemDelta = systemTime - lastSystemTime;
			if (systemDelta < interval)
				return;
			double engineDelta = Time.time - lastEngineTime;
			lastSystemTime = systemTime;
			lastEngineTime = Time.time;

			if (Math.Abs(engineDelta - systemDelta) > threshold * systemDelta)
				mismatches++;
			else
				mismatches = 0;

			if (mismatches >= maxFalsePositives)
			{
				UnityEngine.Debug.Log("SpeedHackDetector: engine clock " + engineDelta.ToString("0.00") + " s against system clock " + systemDelta.ToString("0.00") + " s");
				Destroy(gameObject);
				callback?.Invoke();
			}
		}
	}
}

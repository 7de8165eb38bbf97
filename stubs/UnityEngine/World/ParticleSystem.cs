// Stand-in for Unity's UnityEngine.ParticleSystem: a duration and a playing flag, no particles.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public float duration = 5f;
		public bool loop = true;
		public bool playOnAwake = true;

		private bool playing;
		private float startTime;

		public struct MainModule
		{
			private readonly ParticleSystem system;

			internal MainModule(ParticleSystem system) { this.system = system; }

			public float duration { get { return system.duration; } set { system.duration = value; } }
			public bool loop { get { return system.loop; } set { system.loop = value; } }
			public bool playOnAwake { get { return system.playOnAwake; } set { system.playOnAwake = value; } }
		}

		public MainModule main { get { return new MainModule(this); } }

		/// <summary>
		/// A non-looping system counts as playing only for duration seconds after Play, while Unity
		/// keeps it playing as long as emitted particles are still alive.
		/// </summary>
		public bool isPlaying { get { return playing && (loop || Time.time - startTime < duration); } }
		public bool isStopped { get { return !isPlaying; } }

		void OnEnable() { if (playOnAwake) Play(); }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				system.playing = true;
				system.startTime = Time.time;
			}
		}

		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren)) system.playing = false;
		}

		ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		public void Pause() { playing = false; }
		public void Clear() { }
	}
}

// Stand-in for Unity's UnityEngine.AudioSource: records what it plays, no sound.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioBehaviour : Behaviour { }

	public sealed class AudioSource : AudioBehaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public float volume = 1f;
		public float pitch = 1f;
		public float spatialBlend;

		private bool playing;
		private float startTime;

		// The last things played by any source, e.g. "Play Bgm_Main" or "PlayOneShot Tiger_Attack 0.5".
		internal static readonly List<string> history = new List<string>();

		public bool isPlaying
		{
			get
			{
				if (!playing || clip == null) return false;
				if (loop) return true;
				return Time.time - startTime < clip.length / (pitch != 0f ? System.Math.Abs(pitch) : 1f);
			}
		}

		public float time { get { return isPlaying ? Time.time - startTime : 0f; } }

		public void Play()
		{
			if (clip == null) return;
			playing = true;
			startTime = Time.time;
			Record("Play " + clip.name);
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			Record("PlayOneShot " + clip.name + " " + volumeScale.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		public void Stop() { playing = false; }
		/// <summary>
		/// Pause here does the same as Stop, so time reads 0 afterwards. Unity keeps the paused
		/// position and can resume from it.
		/// </summary>
		public void Pause() { playing = false; }

		static void Record(string line)
		{
			lock (history)
			{
				history.Add(line);
				if (history.Count > 200) history.RemoveAt(0);
			}
		}
	}
}

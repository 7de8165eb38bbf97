// Stand-in for Unity's UnityEngine.AudioClip (a blank placeholder of a sound with a length).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; } = 1f;
	}
}

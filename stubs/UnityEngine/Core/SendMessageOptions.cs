// Stand-in for Unity's UnityEngine.SendMessageOptions (plain, no engine).
namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}

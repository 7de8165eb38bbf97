// Stand-in for Unity's UnityEngine.QualitySettings (keeps the values, plain, no engine).
namespace UnityEngine
{
	public sealed class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}
}

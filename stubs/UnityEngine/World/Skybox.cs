// Stand-in for Unity's UnityEngine.Skybox (plain data).
namespace UnityEngine
{
	public sealed class Skybox : Behaviour
	{
		public Material material;
	}
}

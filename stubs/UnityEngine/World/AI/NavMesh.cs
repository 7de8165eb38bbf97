// Stand-in for Unity's UnityEngine.AI.NavMesh: the walkable surface is the plane y = 0.
namespace UnityEngine.AI
{
	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public int mask { get; set; }
		public bool hit { get; set; }
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			// areaMask is ignored, so any point within maxDistance of y = 0 hits.
			float distance = System.Math.Abs(sourcePosition.y);
			hit = new NavMeshHit();
			if (distance > maxDistance) return false;
			hit.position = new Vector3(sourcePosition.x, 0f, sourcePosition.z);
			hit.normal = Vector3.up;
			hit.distance = distance;
			hit.mask = 1;
			hit.hit = true;
			return true;
		}
	}
}

// Stand-in for Unity's UnityEngine.Rigidbody (plain data, no simulation).
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool isKinematic;
		public bool useGravity = true;
		public float mass = 1f;
	}
}

// Stand-in for Unity's UnityEngine.Rigidbody2D (plain data, no simulation).
namespace UnityEngine
{
	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public bool isKinematic;
	}
}

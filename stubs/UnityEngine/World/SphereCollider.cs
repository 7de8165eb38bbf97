// Stand-in for Unity's UnityEngine.SphereCollider (plain, no physics engine).
namespace UnityEngine
{
	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal Vector3 WorldCenter() { return transform.TransformPoint(center); }

		internal float WorldRadius()
		{
			Vector3 s = transform.lossyScale;
			return radius * System.Math.Max(System.Math.Abs(s.x), System.Math.Max(System.Math.Abs(s.y), System.Math.Abs(s.z)));
		}

		internal override Bounds WorldBounds() { return new Bounds(WorldCenter(), Vector3.one * (WorldRadius() * 2f)); }

		internal override float DistanceTo(Vector3 point) { return System.Math.Max(0f, (point - WorldCenter()).magnitude - WorldRadius()); }

		internal override bool AsCapsule(out Vector3 a, out Vector3 b, out float r)
		{
			a = b = WorldCenter();
			r = WorldRadius();
			return true;
		}

		internal override bool OverlapsCapsule(Vector3 a, Vector3 b, float r) { return SegmentDistance(WorldCenter(), a, b) <= r + WorldRadius(); }
	}
}

// Stand-in for Unity's UnityEngine.BoxCollider (plain, no physics engine).
using System;

namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		Vector3 HalfExtents()
		{
			Vector3 s = transform.lossyScale;
			return new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
		}

		internal override Bounds WorldBounds()
		{
			Vector3 h = HalfExtents();
			Quaternion q = transform.rotation;
			Vector3 ax = q * new Vector3(h.x, 0f, 0f), ay = q * new Vector3(0f, h.y, 0f), az = q * new Vector3(0f, 0f, h.z);
			Vector3 e = new Vector3(
				Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
				Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
				Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			return new Bounds(transform.TransformPoint(center), e * 2f);
		}

		internal override float DistanceTo(Vector3 point)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (point - transform.TransformPoint(center));
			Vector3 h = HalfExtents();
			float dx = Math.Max(0f, Math.Abs(local.x) - h.x);
			float dy = Math.Max(0f, Math.Abs(local.y) - h.y);
			float dz = Math.Max(0f, Math.Abs(local.z) - h.z);
			return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
		}
	}
}

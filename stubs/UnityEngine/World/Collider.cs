// Stand-in for Unity's UnityEngine.Collider (plain shapes, no physics engine).
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] private bool m_Enabled = true;
		public bool isTrigger;

		public Collider() { WorldLoop.Ensure(); }

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		// Unity gives empty bounds for a disabled collider or one on an inactive object.
		public Bounds bounds
		{
			get
			{
				if (!m_Enabled || !gameObject.activeInHierarchy) return new Bounds(Vector3.zero, Vector3.zero);
				return WorldBounds();
			}
		}

		internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

		// Distance from the point to the shape's surface (0 inside).
		internal virtual float DistanceTo(Vector3 point) { return (point - transform.position).magnitude; }

		// Whether a capsule (segment a-b with radius r) touches this shape.
		internal virtual bool OverlapsCapsule(Vector3 a, Vector3 b, float r)
		{
			for (int i = 0; i <= 8; i++)
			{
				if (DistanceTo(Vector3.LerpUnclamped(a, b, i / 8f)) <= r) return true;
			}
			return false;
		}

		internal bool Overlaps(Collider other)
		{
			Vector3 a, b;
			float r;
			if (other.AsCapsule(out a, out b, out r)) return OverlapsCapsule(a, b, r);
			if (AsCapsule(out a, out b, out r)) return other.OverlapsCapsule(a, b, r);
			return WorldBounds().Intersects(other.WorldBounds());
		}

		internal virtual bool AsCapsule(out Vector3 a, out Vector3 b, out float r)
		{
			a = b = Vector3.zero;
			r = 0f;
			return false;
		}

		internal static float MaxAbs(float p, float q) { return Math.Max(Math.Abs(p), Math.Abs(q)); }

		internal static float SegmentDistance(Vector3 p, Vector3 a, Vector3 b)
		{
			Vector3 ab = b - a;
			float len = ab.sqrMagnitude;
			float t = len < 1E-12f ? 0f : Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
			return (p - (a + ab * t)).magnitude;
		}

		internal static float SegmentSegmentDistance(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
		{
			Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
			float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
			float s, t;
			if (a <= 1E-12f && e <= 1E-12f) return r.magnitude;
			if (a <= 1E-12f) { s = 0f; t = Mathf.Clamp01(f / e); }
			else
			{
				float c = Vector3.Dot(d1, r);
				if (e <= 1E-12f) { t = 0f; s = Mathf.Clamp01(-c / a); }
				else
				{
					float bb = Vector3.Dot(d1, d2);
					float denom = a * e - bb * bb;
					s = denom > 1E-12f ? Mathf.Clamp01((bb * f - c * e) / denom) : 0f;
					t = (bb * s + f) / e;
					if (t < 0f) { t = 0f; s = Mathf.Clamp01(-c / a); }
					else if (t > 1f) { t = 1f; s = Mathf.Clamp01((bb - c) / a); }
				}
			}
			return ((p1 + d1 * s) - (p2 + d2 * t)).magnitude;
		}
	}
}

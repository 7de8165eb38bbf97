// Stand-in for Unity's UnityEngine.CharacterController: a capsule that moves on the ground plane y = 0.
using System;

namespace UnityEngine
{
	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, CollidedSides = 1, Above = 2, CollidedAbove = 2, Below = 4, CollidedBelow = 4 }

	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public float slopeLimit = 45f;
		public float stepOffset = 0.3f;
		public float skinWidth = 0.08f;

		private Vector3 m_Velocity;
		private CollisionFlags m_Flags;

		public Vector3 velocity { get { return m_Velocity; } }
		public CollisionFlags collisionFlags { get { return m_Flags; } }

		// The transform's pivot stands on the ground when its y is 0.
		public bool isGrounded { get { return transform.position.y <= 0.001f; } }

		/// <summary>
		/// Move here stops only at the plane y = 0, passes through other colliders and ignores
		/// slopeLimit, stepOffset and skinWidth. Unity's Move slides along colliders and keeps
		/// these limits, and its isGrounded comes from the last Move rather than from the height.
		/// </summary>
		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 p = transform.position + motion;
			m_Flags = CollisionFlags.None;
			if (p.y <= 0f)
			{
				p.y = 0f;
				m_Flags = CollisionFlags.Below;
			}
			float dt = Time.deltaTime;
			m_Velocity = dt > 0f ? (p - transform.position) / dt : Vector3.zero;
			transform.position = p;
			return m_Flags;
		}

		public bool SimpleMove(Vector3 speed)
		{
			speed.y = 0f;
			Move(speed * Time.deltaTime + Vector3.down * (9.81f * Time.deltaTime));
			return isGrounded;
		}

		internal float WorldRadius()
		{
			Vector3 s = transform.lossyScale;
			return radius * MaxAbs(s.x, s.z);
		}

		internal override bool AsCapsule(out Vector3 a, out Vector3 b, out float r)
		{
			r = WorldRadius();
			float half = Math.Max(0f, height * Math.Abs(transform.lossyScale.y) * 0.5f - r);
			Vector3 c = transform.TransformPoint(center);
			Vector3 up = transform.up * half;
			a = c - up;
			b = c + up;
			return true;
		}

		internal override Bounds WorldBounds()
		{
			Vector3 a, b;
			float r;
			AsCapsule(out a, out b, out r);
			Bounds bounds = new Bounds(a, Vector3.one * (r * 2f));
			bounds.Encapsulate(new Bounds(b, Vector3.one * (r * 2f)));
			return bounds;
		}

		internal override float DistanceTo(Vector3 point)
		{
			Vector3 a, b;
			float r;
			AsCapsule(out a, out b, out r);
			return Math.Max(0f, SegmentDistance(point, a, b) - r);
		}

		internal override bool OverlapsCapsule(Vector3 a, Vector3 b, float r)
		{
			Vector3 a2, b2;
			float r2;
			AsCapsule(out a2, out b2, out r2);
			return SegmentSegmentDistance(a, b, a2, b2) <= r + r2;
		}
	}
}

// Stand-in for Unity's UnityEngine.Physics: the ground is the plane y = 0, plus the colliders' plain shapes.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		// A ray hits the ground when it starts on or above it and points down.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask);
		}

		// A sphere already touching the ground at the start does not hit it, as in Unity.
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			// Only the plane y = 0 is tested here: colliders, layerMask and
			// queryTriggerInteraction are ignored, and collider stays null, whereas Unity casts
			// against the scene's colliders.
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir.y >= 0f || origin.y < radius) return false;
			float distance = (origin.y - radius) / -dir.y;
			if (distance > maxDistance) return false;
			Vector3 center = origin + dir * distance;
			hitInfo.distance = distance;
			hitInfo.point = new Vector3(center.x, 0f, center.z);
			hitInfo.normal = Vector3.up;
			return true;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			List<Collider> found = new List<Collider>();
			// layerMask is ignored here, unlike Unity, which keeps only colliders on the layers in
			// the mask.
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.enabled) continue;
				if (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
				if (c.OverlapsCapsule(position, position, radius)) found.Add(c);
			}
			return found.ToArray();
		}
	}
}

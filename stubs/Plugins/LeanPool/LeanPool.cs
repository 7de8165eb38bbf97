// Replaces the store asset "Lean Pool" (Carlos Wilkes): Lean.Pool.LeanPool, clones pooled per prefab.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lean.Pool
{
	public class LeanPool : MonoBehaviour
	{
		private static readonly Dictionary<GameObject, List<GameObject>> despawned = new Dictionary<GameObject, List<GameObject>>();
		private static readonly Dictionary<GameObject, GameObject> spawned = new Dictionary<GameObject, GameObject>();
		private static readonly List<KeyValuePair<GameObject, float>> delayed = new List<KeyValuePair<GameObject, float>>();
		private static LeanPool holder;

		public static GameObject Spawn(GameObject prefab)
		{
			return Spawn(prefab, Vector3.zero, Quaternion.identity);
		}

		public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null)
		{
			if (prefab == null)
			{
				Debug.LogError("Attempting to spawn a null prefab");
				return null;
			}
			List<GameObject> cache;
			if (!despawned.TryGetValue(prefab, out cache))
				despawned[prefab] = cache = new List<GameObject>();

			GameObject clone = null;
			while (cache.Count > 0 && clone == null)
			{
				clone = cache[cache.Count - 1];
				cache.RemoveAt(cache.Count - 1);
			}

			if (clone != null)
			{
				clone.transform.SetParent(parent, false);
				clone.transform.localPosition = position;
				clone.transform.localRotation = rotation;
				clone.SetActive(true);
			}
			else
			{
				clone = parent != null ? Instantiate(prefab, parent) : Instantiate(prefab, position, rotation);
				clone.transform.localPosition = position;
				clone.transform.localRotation = rotation;
			}
			spawned[clone] = prefab;
			return clone;
		}

		public static void Despawn(Component clone, float delay = 0.0f)
		{
			if (clone != null)
				Despawn(clone.gameObject, delay);
		}

		public static void Despawn(GameObject clone, float delay = 0.0f)
		{
			if (clone == null)
				return;
			if (delay > 0)
			{
				delayed.Add(new KeyValuePair<GameObject, float>(clone, Time.time + delay));
				Holder();
				return;
			}

			GameObject prefab;
			if (spawned.TryGetValue(clone, out prefab))
			{
				spawned.Remove(clone);
				clone.SetActive(false);
				// This stub parents every despawned clone, whatever its prefab, under one shared
				// "LeanPool" holder object. Lean Pool instead keeps a pool object for each prefab
				// and parents that prefab's despawned clones under it.
				clone.transform.SetParent(Holder().transform, false);
				despawned[prefab].Add(clone);
			}
			else if (!despawned.Values.Any(cache => cache.Contains(clone)))
			{
				Debug.LogWarning("Despawning " + clone.name + ", which was not spawned by LeanPool: destroying it");
				Destroy(clone);
			}
		}

		public static void DespawnAll()
		{
			foreach (var clone in new List<GameObject>(spawned.Keys))
			{
				if (clone == null)
					spawned.Remove(clone);
				else
					Despawn(clone);
			}
			delayed.Clear();
		}

		private static LeanPool Holder()
		{
			if (holder == null)
				holder = new GameObject("LeanPool").AddComponent<LeanPool>();
			return holder;
		}

		private void Update()
		{
			var due = delayed.FindAll(entry => entry.Value <= Time.time);
			delayed.RemoveAll(entry => entry.Value <= Time.time);
			foreach (var entry in due)
				Despawn(entry.Key);
		}
	}
}

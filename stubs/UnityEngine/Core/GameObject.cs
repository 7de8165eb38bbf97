// Stand-in for Unity's UnityEngine.GameObject (plain, no engine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		// Every live GameObject of the world (not the prefab templates), in creation order.
		internal static readonly List<GameObject> all = new List<GameObject>();
		// Root objects of the world in sibling order.
		internal static readonly List<GameObject> roots = new List<GameObject>();

		internal static IEnumerable<GameObject> All { get { return all.ToArray(); } }

		internal readonly List<Component> components = new List<Component>();
		internal bool registered;
		internal bool dontDestroyOnLoad;
		internal string resourcePath;
		internal string scenePath;
		private bool m_Active = true;
		private string m_Tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
			Register();
		}

		internal GameObject(string name, bool template)
		{
			this.name = name;
			var t = new Transform();
			t.gameObject = this;
			components.Add(t);
		}

		public Transform transform { get { return (Transform)components[0]; } }

		public GameObject gameObject { get { return this; } }

		/// <summary>
		/// Any int is kept, while Unity accepts only layers 0 to 31 and logs an error otherwise.
		/// </summary>
		public int layer { get; set; }

		/// <summary>
		/// Any string is accepted as a tag and CompareTag is a plain string comparison, while Unity
		/// throws on setting a tag that is not defined.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value; } }

		public bool activeSelf { get { return m_Active; } }

		public bool activeInHierarchy { get { return activeInTree && transform.root.gameObject.registered; } }

		public bool active { get { return activeSelf; } set { SetActive(value); } }

		internal bool activeInTree {
			get {
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.gameObject.m_Active)
						return false;
				return true;
			}
		}

		public bool CompareTag(string tag)
		{
			return m_Tag == tag;
		}

		public void SetActive(bool value)
		{
			if (m_Active == value)
				return;
			bool was = activeInHierarchy;
			m_Active = value;
			bool now = activeInHierarchy;
			if (now && !was)
				Lifecycle.Activate(this);
			else if (was && !now)
				Lifecycle.Deactivate(this);
		}

		internal void SetActiveRaw(bool value)
		{
			m_Active = value;
		}

		// Puts this tree into the world (no messages; the caller activates it).
		internal void Register()
		{
			if (transform.parent == null && !roots.Contains(this))
				roots.Add(this);
			RegisterTree(this);
		}

		private static void RegisterTree(GameObject go)
		{
			if (!go.registered) {
				go.registered = true;
				all.Add(go);
			}
			foreach (var child in go.transform.children)
				RegisterTree(child.gameObject);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			var c = AddComponentRaw(componentType);
			if (activeInHierarchy)
				Lifecycle.AwakeAndEnable(c);
			return c;
		}

		// Adds without messages (views, clones); RectTransform replaces the Transform as in Unity.
		internal Component AddComponentRaw(Type componentType)
		{
			if (componentType == typeof(Transform))
				return transform;
			if (componentType == typeof(RectTransform)) {
				if (transform is RectTransform rt)
					return rt;
				return transform.ReplaceWithRect();
			}
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components)
				if (c is T t)
					return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (var c in components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (var c in components)
				if (c is T t)
					list.Add(t);
			return list.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			return components.FindAll(type.IsInstanceOfType).ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			var found = GetComponentsInChildren<T>(includeInactive);
			return found.Length > 0 ? found[0] : default(T);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			CollectInChildren(transform, type, includeInactive, list);
			return list.Count > 0 ? list[0] : null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var list = new List<Component>();
			CollectInChildren(transform, typeof(T), includeInactive, list);
			return list.ConvertAll(c => (T)(object)c).ToArray();
		}

		private static void CollectInChildren(Transform t, Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !t.gameObject.activeInTree)
				return;
			foreach (var c in t.gameObject.components)
				if (type.IsInstanceOfType(c))
					list.Add(c);
			foreach (var child in t.children.ToArray())
				CollectInChildren(child, type, includeInactive, list);
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent) {
				if (!t.gameObject.activeInTree)
					continue;
				var c = t.gameObject.GetComponent(type);
				if (c != null)
					return c;
			}
			return null;
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInTree)
					list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		public void SendMessage(string methodName)
		{
			Lifecycle.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			Lifecycle.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Lifecycle.SendMessage(this, methodName, null, false, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Lifecycle.SendMessage(this, methodName, value, true, options);
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/")) {
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (var root in roots.ToArray()) {
					if (root.name != first || !root.activeInHierarchy)
						continue;
					var t = slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy)
						return t.gameObject;
				}
				return null;
			}
			foreach (var go in all)
				if (go.name == name && go.activeInHierarchy)
					return go;
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		/// <summary>
		/// An undefined tag simply finds nothing and gives null here, while Unity throws for a tag
		/// that is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (var go in all)
				if (go.m_Tag == tag && go.activeInHierarchy)
					return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return all.FindAll(go => go.m_Tag == tag && go.activeInHierarchy).ToArray();
		}
	}
}

// Stand-in for Unity's UnityEngine.Resources: views from Resources/<path>.json, text from .xml/.txt/.json, art as blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, GameObject> views = new Dictionary<string, GameObject>();
		private static readonly Dictionary<(Type, string), Object> assets = new Dictionary<(Type, string), Object>();

		internal static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			string file = Path.Combine(Folder, path);
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) {
				GameObject view = LoadView(path);
				if (view != null)
					return type == typeof(Object) || type == typeof(GameObject) ? view : view.GetComponent(type);
				if (type != typeof(Object) || !(File.Exists(file + ".xml") || File.Exists(file + ".txt"))) {
					Debug.LogWarning("Resources.Load: no view " + path);
					return null;
				}
				type = typeof(TextAsset);
			}
			if (typeof(TextAsset).IsAssignableFrom(type)) {
				if (assets.TryGetValue((type, path), out var cached))
					return cached;
				foreach (var ext in new[] { ".xml", ".txt", ".json" })
					if (File.Exists(file + ext)) {
						var asset = new TextAsset(File.ReadAllText(file + ext)) { name = Path.GetFileName(path) };
						assets[(type, path)] = asset;
						return asset;
					}
				Debug.LogWarning("Resources.Load: no text asset " + path);
				return null;
			}
			return Placeholder(type, path);
		}

		internal static GameObject LoadView(string path)
		{
			if (views.TryGetValue(path, out var view))
				return view;
			return ViewLoader.LoadView(path);
		}

		// The blank stand-in for art (Sprite, Material, AudioClip, effect prefab, ...) of that name; one per type and name.
		internal static Object Placeholder(Type type, string name)
		{
			if (assets.TryGetValue((type, name), out var found))
				return found;
			Object made;
			if (type == typeof(Object) || type == typeof(GameObject)) {
				made = new GameObject(name, true);
			}
			else if (typeof(Component).IsAssignableFrom(type)) {
				if (type.IsAbstract)
					return null;
				made = new GameObject(name, true).AddComponentRaw(type);
			}
			else {
				if (type.IsAbstract)
					return null;
				made = (Object)Activator.CreateInstance(type, true);
				made.name = name;
			}
			assets[(type, name)] = made;
			return made;
		}
	}
}

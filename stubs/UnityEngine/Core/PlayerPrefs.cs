// Stand-in for Unity's UnityEngine.PlayerPrefs: kept as JSON in the -prefs folder or ~/.config/<product> (plain, no engine).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class PlayerPrefs
	{
		private static Dictionary<string, object> values;
		internal static bool dirty;

		private static string FilePath {
			get {
				string folder = PlayerLoop.Option("prefs") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", Application.productName);
				return Path.Combine(folder, "prefs.json");
			}
		}

		private static Dictionary<string, object> Values {
			get {
				if (values != null)
					return values;
				values = new Dictionary<string, object>();
				if (File.Exists(FilePath)) {
					foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties()) {
						if (p.Value.Type == JTokenType.Integer)
							values[p.Name] = p.Value.Value<int>();
						else if (p.Value.Type == JTokenType.Float)
							values[p.Name] = p.Value.Value<float>();
						else
							values[p.Name] = p.Value.ToString();
					}
				}
				return values;
			}
		}

		private static void Set(string key, object value)
		{
			Values[key] = value;
			dirty = true;
		}

		private static T Get<T>(string key, T defaultValue)
		{
			return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, value);
		}

		public static void SetFloat(string key, float value)
		{
			Set(key, value);
		}

		public static void SetString(string key, string value)
		{
			Set(key, value);
		}

		public static int GetInt(string key, int defaultValue)
		{
			return Get(key, defaultValue);
		}

		public static int GetInt(string key)
		{
			return Get(key, 0);
		}

		public static float GetFloat(string key, float defaultValue)
		{
			return Get(key, defaultValue);
		}

		public static float GetFloat(string key)
		{
			return Get(key, 0f);
		}

		public static string GetString(string key, string defaultValue)
		{
			return Get(key, defaultValue);
		}

		public static string GetString(string key)
		{
			return Get(key, string.Empty);
		}

		public static bool HasKey(string key)
		{
			return Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			if (Values.Remove(key))
				dirty = true;
		}

		public static void DeleteAll()
		{
			Values.Clear();
			dirty = true;
		}

		public static void Save()
		{
			if (values == null)
				return;
			dirty = false;
			var json = new JObject();
			foreach (var kv in values)
				json[kv.Key] = kv.Value is float f ? new JValue(f) : JToken.FromObject(kv.Value);
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, json.ToString(Formatting.Indented));
		}
	}
}

// The stand-in's animator controller file (no Unity counterpart): states, their clip lengths and timed events, read from a JSON text asset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace UnityEngine
{
	internal sealed class AnimatorControllerFile
	{
		internal sealed class Condition
		{
			internal string parameter;
			internal string op = "==";
			internal float value;
		}

		internal sealed class TimedEvent
		{
			internal float time;
			internal string function;
			internal int intParameter;
			internal float floatParameter;
			internal string stringParameter;
		}

		internal sealed class State
		{
			internal string name;
			internal string trigger;
			internal float length;
			internal bool loop;
			internal bool rootMotion = true;
			internal string next;
			internal List<Condition> when = new List<Condition>();
			internal List<Condition> exitWhen = new List<Condition>();
			internal List<TimedEvent> events = new List<TimedEvent>();
			internal List<JsonElement> behaviours = new List<JsonElement>();
		}

		internal string defaultState;
		internal List<State> states = new List<State>();
		internal List<KeyValuePair<string, AnimatorControllerParameterType>> parameters = new List<KeyValuePair<string, AnimatorControllerParameterType>>();

		static readonly Dictionary<string, AnimatorControllerFile> cache = new Dictionary<string, AnimatorControllerFile>();

		internal static AnimatorControllerFile Load(string path)
		{
			AnimatorControllerFile file;
			if (cache.TryGetValue(path, out file)) return file;
			TextAsset asset = Resources.Load<TextAsset>(path);
			file = asset == null ? null : Parse(asset.text);
			cache[path] = file;
			return file;
		}

		internal State Find(string name)
		{
			foreach (State s in states)
			{
				if (s.name == name) return s;
			}
			return null;
		}

		internal State Find(int hash)
		{
			foreach (State s in states)
			{
				if (Animator.StringToHash(s.name) == hash || Animator.StringToHash("Base Layer." + s.name) == hash) return s;
			}
			return null;
		}

		static AnimatorControllerFile Parse(string text)
		{
			AnimatorControllerFile file = new AnimatorControllerFile();
			JsonElement root = JsonDocument.Parse(text).RootElement.Clone();
			JsonElement e;
			if (root.TryGetProperty("default", out e)) file.defaultState = e.GetString();
			if (root.TryGetProperty("parameters", out e))
			{
				foreach (JsonProperty p in e.EnumerateObject())
				{
					file.parameters.Add(new KeyValuePair<string, AnimatorControllerParameterType>(p.Name, (AnimatorControllerParameterType)Enum.Parse(typeof(AnimatorControllerParameterType), p.Value.GetString(), true)));
					Animator.StringToHash(p.Name);
				}
			}
			if (root.TryGetProperty("states", out e))
			{
				foreach (JsonProperty p in e.EnumerateObject())
				{
					State s = new State { name = p.Name, trigger = p.Name };
					Animator.StringToHash(p.Name);
					JsonElement v = p.Value, f;
					if (v.TryGetProperty("trigger", out f)) s.trigger = f.ValueKind == JsonValueKind.String ? f.GetString() : "";
					if (v.TryGetProperty("length", out f)) s.length = f.GetSingle();
					if (v.TryGetProperty("loop", out f)) s.loop = f.GetBoolean();
					if (v.TryGetProperty("rootMotion", out f)) s.rootMotion = f.GetBoolean();
					if (v.TryGetProperty("next", out f)) s.next = f.GetString();
					if (v.TryGetProperty("when", out f)) s.when = Conditions(f);
					if (v.TryGetProperty("exitWhen", out f)) s.exitWhen = Conditions(f);
					if (v.TryGetProperty("events", out f))
					{
						foreach (JsonElement ev in f.EnumerateArray())
						{
							TimedEvent t = new TimedEvent { function = ev.GetProperty("function").GetString() };
							JsonElement g;
							if (ev.TryGetProperty("time", out g)) t.time = g.GetSingle();
							if (ev.TryGetProperty("int", out g)) t.intParameter = g.GetInt32();
							if (ev.TryGetProperty("float", out g)) t.floatParameter = g.GetSingle();
							if (ev.TryGetProperty("string", out g)) t.stringParameter = g.GetString();
							s.events.Add(t);
						}
						s.events.Sort((a, b) => a.time.CompareTo(b.time));
					}
					file.states.Add(s);
				}
			}
			if (root.TryGetProperty("behaviours", out e))
			{
				foreach (JsonProperty p in e.EnumerateObject())
				{
					State s = file.Find(p.Name);
					if (s == null)
					{
						s = new State { name = p.Name, trigger = p.Name };
						file.states.Add(s);
					}
					foreach (JsonElement b in p.Value.EnumerateArray()) s.behaviours.Add(b);
				}
			}
			return file;
		}

		static List<Condition> Conditions(JsonElement obj)
		{
			List<Condition> list = new List<Condition>();
			foreach (JsonProperty p in obj.EnumerateObject())
			{
				Animator.StringToHash(p.Name);
				Condition c = new Condition { parameter = p.Name };
				JsonElement v = p.Value;
				if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) c.value = v.GetBoolean() ? 1f : 0f;
				else if (v.ValueKind == JsonValueKind.Number) c.value = v.GetSingle();
				else
				{
					string s = v.GetString().Trim();
					foreach (string op in new[] { ">=", "<=", "!=", "==", ">", "<" })
					{
						if (s.StartsWith(op))
						{
							c.op = op;
							s = s.Substring(op.Length).Trim();
							break;
						}
					}
					c.value = s == "true" ? 1f : s == "false" ? 0f : float.Parse(s, CultureInfo.InvariantCulture);
				}
				list.Add(c);
			}
			return list;
		}

		internal static bool Holds(Condition c, float actual)
		{
			switch (c.op)
			{
				case ">": return actual > c.value;
				case "<": return actual < c.value;
				case ">=": return actual >= c.value;
				case "<=": return actual <= c.value;
				case "!=": return Math.Abs(actual - c.value) > 1E-04f;
				default: return Math.Abs(actual - c.value) <= 1E-04f;
			}
		}

		// A behaviour entry is a type name, or an object {"type": name, field: value, ...}.
		internal static StateMachineBehaviour CreateBehaviour(JsonElement entry)
		{
			string typeName = entry.ValueKind == JsonValueKind.String ? entry.GetString() : entry.GetProperty("type").GetString();
			Type type = FindType(typeName);
			if (type == null)
			{
				Debug.LogWarning("StateMachineBehaviour type not found: " + typeName);
				return null;
			}
			StateMachineBehaviour behaviour = (StateMachineBehaviour)Activator.CreateInstance(type, true);
			if (entry.ValueKind != JsonValueKind.Object) return behaviour;
			foreach (JsonProperty p in entry.EnumerateObject())
			{
				if (p.Name == "type") continue;
				System.Reflection.FieldInfo field = null;
				for (Type t = type; t != null && field == null; t = t.BaseType)
				{
					field = t.GetField(p.Name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
				}
				if (field == null)
				{
					Debug.LogWarning(typeName + " has no field " + p.Name);
					continue;
				}
				field.SetValue(behaviour, Convert(p.Value, field.FieldType));
			}
			return behaviour;
		}

		static object Convert(JsonElement v, Type type)
		{
			if (type == typeof(string)) return v.ValueKind == JsonValueKind.Null ? null : v.ToString();
			if (type == typeof(bool)) return v.GetBoolean();
			if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt64());
			return System.Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture);
		}

		static Type FindType(string name)
		{
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
				if (t != null) return t;
			}
			return null;
		}
	}
}

// Stands in for the touch screen, keyboard, display and the phone's home button: commands from standard input, the visible UI printed as text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	internal static class TextDevice
	{
		private static readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
		private static readonly Dictionary<GameObject, Vector2> pressed = new Dictionary<GameObject, Vector2>();
		private static volatile bool ended;
		private static bool keepRunning;
		private static float holdUntil;

		internal static void Start(bool keepRunningAtEnd)
		{
			keepRunning = keepRunningAtEnd;
			var reader = new Thread(() => {
				string line;
				while ((line = Console.In.ReadLine()) != null)
					lines.Enqueue(line);
				ended = true;
			}) { IsBackground = true, Name = "text device" };
			reader.Start();
		}

		// Start of a frame: at most one line.
		internal static void Step()
		{
			if (Time.realtimeSinceStartup < holdUntil)
				return;
			bool end = ended;
			if (lines.TryDequeue(out string line)) {
				try {
					Execute(line.Trim());
				}
				catch (Exception e) {
					Debug.LogException(e);
				}
			}
			else if (end && !keepRunning) {
				Application.Quit();
			}
		}

		private static void Execute(string line)
		{
			if (line.Length == 0)
				return;
			int space = line.IndexOf(' ');
			string command = space < 0 ? line : line.Substring(0, space);
			string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
			switch (command) {
				case "tap":
					Tap(rest);
					break;
				case "press":
					With(rest, go => {
						Send<IPointerDownHandler>(go, h => h.OnPointerDown(Event(ScreenPosition(go))));
						pressed[go] = ScreenPosition(go);
					});
					break;
				case "release":
					With(rest, go => {
						Vector2 at = pressed.TryGetValue(go, out var last) ? last : ScreenPosition(go);
						pressed.Remove(go);
						Send<IPointerUpHandler>(go, h => h.OnPointerUp(Event(at)));
					});
					break;
				case "drag": {
					string[] parts = rest.Split(' ');
					if (parts.Length < 3) {
						Debug.Write("usage: drag PATH X Y");
						break;
					}
					var at = new Vector2(float.Parse(parts[parts.Length - 2], CultureInfo.InvariantCulture), float.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture));
					With(string.Join(" ", parts, 0, parts.Length - 2), go => {
						if (!pressed.ContainsKey(go))
							Send<IPointerDownHandler>(go, h => h.OnPointerDown(Event(ScreenPosition(go))));
						pressed[go] = at;
						Send<IDragHandler>(go, h => h.OnDrag(Event(at)));
					});
					break;
				}
				case "type": {
					int split = rest.IndexOf(' ');
					string path = split < 0 ? rest : rest.Substring(0, split);
					string text = split < 0 ? "" : rest.Substring(split + 1);
					With(path, go => {
						var field = go.GetComponent<InputField>();
						if (field == null) {
							Debug.Write("no input field: " + path);
							return;
						}
						field.text = text;
						field.SendOnEndEdit();
					});
					break;
				}
				case "key":
				case "keyup":
					if (!Enum.TryParse(rest, true, out KeyCode key)) {
						Debug.Write("no key: " + rest);
						break;
					}
					if (command == "key")
						Input.Press(key);
					else
						Input.Release(key);
					break;
				case "screen":
					foreach (var root in GameObject.roots.ToArray())
						PrintScreen(root.transform, false, null);
					Debug.Write("--");
					break;
				case "wait":
					holdUntil = Time.realtimeSinceStartup + float.Parse(rest, CultureInfo.InvariantCulture);
					break;
				case "pause":
				case "resume":
					Lifecycle.Broadcast("OnApplicationPause", command == "pause", true);
					break;
				case "quit":
					Application.Quit();
					break;
				default:
					Debug.Write("unknown command: " + line);
					break;
			}
		}

		private static void Tap(string path)
		{
			With(path, go => {
				var selectable = go.GetComponent<Selectable>();
				if (selectable != null && (!selectable.isActiveAndEnabled || !selectable.IsInteractable())) {
					Debug.Write("not interactable: " + path);
					return;
				}
				var ev = Event(ScreenPosition(go));
				Send<IPointerDownHandler>(go, h => h.OnPointerDown(ev));
				Send<IPointerUpHandler>(go, h => h.OnPointerUp(ev));
				Send<IPointerClickHandler>(go, h => h.OnPointerClick(ev));
			});
		}

		private static void With(string path, Action<GameObject> action)
		{
			GameObject go = Find(path);
			if (go == null)
				Debug.Write("no object: " + path);
			else
				action(go);
		}

		private static PointerEventData Event(Vector2 position)
		{
			return new PointerEventData(null) { position = position, pressPosition = position };
		}

		private static Vector2 ScreenPosition(GameObject go)
		{
			Vector3 p = go.transform.position;
			return new Vector2(p.x, p.y);
		}

		// As Unity's event system: the object itself or, failing that, the nearest parent that handles the event.
		private static void Send<T>(GameObject go, Action<T> action) where T : class
		{
			for (Transform t = go.transform; t != null; t = t.parent) {
				var handlers = new List<T>();
				foreach (var c in t.gameObject.components)
					if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled))
						handlers.Add(handler);
				if (handlers.Count == 0)
					continue;
				foreach (var handler in handlers) {
					try {
						action(handler);
					}
					catch (Exception e) {
						Debug.LogException(e);
					}
				}
				return;
			}
		}

		internal static GameObject Find(string path)
		{
			string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
				return null;
			foreach (var root in GameObject.roots.ToArray())
				if (root.activeSelf && Matches(root, parts[0])) {
					var found = Descend(root.transform, parts, 1);
					if (found != null)
						return found;
				}
			return null;
		}

		private static GameObject Descend(Transform t, string[] parts, int i)
		{
			if (i == parts.Length)
				return t.gameObject;
			foreach (var child in t.children.ToArray())
				if (child.gameObject.activeSelf && Matches(child.gameObject, parts[i])) {
					var found = Descend(child, parts, i + 1);
					if (found != null)
						return found;
				}
			return null;
		}

		private static bool Matches(GameObject go, string name)
		{
			return go.name == name || ShortName(go) == name;
		}

		private static string ShortName(GameObject go)
		{
			return go.name.EndsWith("(Clone)") ? go.name.Substring(0, go.name.Length - 7) : go.name;
		}

		private static void PrintScreen(Transform t, bool underCanvas, string parentPath)
		{
			GameObject go = t.gameObject;
			if (!go.activeSelf)
				return;
			string path = parentPath == null ? ShortName(go) : parentPath + "/" + ShortName(go);
			var canvas = go.GetComponent<Canvas>();
			if (canvas != null) {
				if (!canvas.enabled)
					return;
				underCanvas = true;
			}
			if (underCanvas)
				PrintLine(go, path);
			foreach (var child in t.children.ToArray())
				PrintScreen(child, underCanvas, path);
		}

		private static void PrintLine(GameObject go, string path)
		{
			var parts = new List<string> { path };
			bool shown = false;
			var canvas = go.GetComponent<Canvas>();
			if (canvas != null && canvas.renderMode == RenderMode.WorldSpace) {
				Vector3 at = go.transform.position;
				parts.Add(string.Format(CultureInfo.InvariantCulture, "at {0:0.0} {1:0.0}", at.x, at.z));
				shown = true;
			}
			var image = go.GetComponent<Image>();
			if (image != null && image.enabled && image.fillAmount < 1f) {
				parts.Add(string.Format(CultureInfo.InvariantCulture, "fill {0:0.00}", image.fillAmount));
				shown = true;
			}
			var text = go.GetComponent<Text>();
			if (text != null && text.enabled) {
				parts.Add(text.text.Replace("\n", "\\n"));
				shown = true;
			}
			var field = go.GetComponent<InputField>();
			if (field != null) {
				parts.Add(field.text);
				shown = true;
			}
			var toggle = go.GetComponent<Toggle>();
			if (toggle != null) {
				parts.Add(toggle.isOn ? "[on]" : "[off]");
				shown = true;
			}
			var selectable = go.GetComponent<Selectable>();
			if (selectable != null) {
				shown = true;
				if (selectable.enabled && selectable.IsInteractable())
					parts.Add("(button)");
			}
			if (shown)
				Debug.Write(string.Join(" | ", parts));
		}
	}
}

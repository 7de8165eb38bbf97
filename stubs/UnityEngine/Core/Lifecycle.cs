// Stand-in for the part of Unity's engine that sends the script messages (Awake, OnEnable, Start, ..., SendMessage) by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Lifecycle
	{
		private static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		private static readonly List<Component> startQueue = new List<Component>();
		private static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();

		// Instance methods of that name with at most one parameter, any visibility, the runtime type first.
		private static MethodInfo[] Methods(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found))
				return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsAbstract && !m.ContainsGenericParameters && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			found = list.ToArray();
			methods[(type, name)] = found;
			return found;
		}

		internal static void Invoke(object target, MethodInfo method, object[] args)
		{
			try {
				object result = method.Invoke(target, args);
				if (result is IEnumerator routine && target is MonoBehaviour mb)
					mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
			}
		}

		internal static void Call(Component c, string name)
		{
			foreach (var m in Methods(c.GetType(), name))
				if (m.GetParameters().Length == 0) {
					Invoke(c, m, null);
					return;
				}
		}

		internal static void Call(Component c, string name, object arg)
		{
			foreach (var m in Methods(c.GetType(), name))
				if (m.GetParameters().Length == 1) {
					Invoke(c, m, new[] { arg });
					return;
				}
		}

		private static bool IsEnabled(Component c)
		{
			return !(c is Behaviour b) || b.m_Enabled;
		}

		internal static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy)
				return;
			foreach (var c in go.components.ToArray()) {
				if (!go.activeInHierarchy)
					return;
				AwakeAndEnable(c);
			}
			foreach (var child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					Activate(child.gameObject);
		}

		internal static void AwakeAndEnable(Component c)
		{
			if (c.destroyed || c is Transform)
				return;
			if (!c.awoken) {
				c.awoken = true;
				Call(c, "Awake");
			}
			if (!c.destroyed && !c.enableCalled && IsEnabled(c) && c.gameObject.activeInHierarchy) {
				c.enableCalled = true;
				Call(c, "OnEnable");
				if (!c.started)
					startQueue.Add(c);
			}
		}

		// The object went from active to inactive: OnDisable for its tree, and its coroutines stop.
		internal static void Deactivate(GameObject go)
		{
			foreach (var c in go.components.ToArray())
				Disable(c);
			foreach (var child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					Deactivate(child.gameObject);
		}

		private static void Disable(Component c)
		{
			if (c.enableCalled) {
				c.enableCalled = false;
				Call(c, "OnDisable");
			}
			if (c is MonoBehaviour mb)
				Coroutines.StopAll(mb);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.awoken || b.destroyed || !b.gameObject.activeInHierarchy)
				return;
			if (b.m_Enabled && !b.enableCalled) {
				b.enableCalled = true;
				Call(b, "OnEnable");
				if (!b.started)
					startQueue.Add(b);
			}
			else if (!b.m_Enabled && b.enableCalled) {
				b.enableCalled = false;
				Call(b, "OnDisable");
			}
		}

		internal static void RunStarts()
		{
			while (startQueue.Count > 0) {
				var batch = startQueue.ToArray();
				startQueue.Clear();
				foreach (var c in batch) {
					if (c.destroyed || c.started || !c.enableCalled || !c.gameObject.activeInHierarchy)
						continue;
					c.started = true;
					Call(c, "Start");
				}
			}
		}

		// Update / LateUpdate: started, enabled behaviours of active objects.
		internal static void RunUpdate(string name)
		{
			foreach (var go in GameObject.all.ToArray()) {
				if (go.destroyed || !go.activeInHierarchy)
					continue;
				foreach (var c in go.components.ToArray())
					if (c.started && c.enableCalled && !c.destroyed)
						Call(c, name);
			}
		}

		// A message to every behaviour of every active object (OnApplicationQuit, OnApplicationPause).
		internal static void Broadcast(string name, object arg, bool hasArg)
		{
			foreach (var go in GameObject.all.ToArray()) {
				if (go.destroyed || !go.activeInHierarchy)
					continue;
				foreach (var c in go.components.ToArray()) {
					if (c.destroyed || c is Transform)
						continue;
					if (hasArg)
						Call(c, name, arg);
					else
						Call(c, name);
				}
			}
		}

		internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			if (go.activeInHierarchy) {
				foreach (var c in go.components.ToArray()) {
					if (c.destroyed || c is Transform)
						continue;
					MethodInfo chosen = null;
					foreach (var m in Methods(c.GetType(), name)) {
						var ps = m.GetParameters();
						if (hasValue && ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) {
							chosen = m;
							break;
						}
						if (ps.Length == 0 && chosen == null)
							chosen = m;
					}
					if (chosen == null)
						continue;
					received = true;
					Invoke(c, chosen, chosen.GetParameters().Length == 1 ? new[] { value } : null);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void QueueDestroy(Object obj, float time)
		{
			destroyQueue.Add((obj, time));
		}

		internal static void RunDestroys()
		{
			var due = destroyQueue.FindAll(d => d.time <= Time.time);
			destroyQueue.RemoveAll(d => d.time <= Time.time);
			foreach (var d in due)
				DestroyNow(d.obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			if (obj is GameObject go) {
				if (go.activeInHierarchy)
					Deactivate(go);
				SendOnDestroy(go);
				var t = go.transform;
				if (t.m_Parent != null)
					t.m_Parent.children.Remove(t);
				else
					GameObject.roots.Remove(go);
				t.m_Parent = null;
				MarkDestroyed(go);
			}
			else if (obj is Transform) {
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (obj is Component c) {
				Disable(c);
				if (c.awoken)
					Call(c, "OnDestroy");
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else {
				obj.destroyed = true;
			}
		}

		private static void SendOnDestroy(GameObject go)
		{
			foreach (var c in go.components.ToArray())
				if (c.awoken && !c.destroyed) {
					if (c is MonoBehaviour mb)
						Coroutines.StopAll(mb);
					Call(c, "OnDestroy");
				}
			foreach (var child in go.transform.children.ToArray())
				SendOnDestroy(child.gameObject);
		}

		private static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			if (go.registered) {
				go.registered = false;
				GameObject.all.Remove(go);
			}
			foreach (var c in go.components) {
				c.destroyed = true;
				if (c is MonoBehaviour mb)
					Coroutines.StopAll(mb);
			}
			foreach (var child in go.transform.children)
				MarkDestroyed(child.gameObject);
		}
	}
}

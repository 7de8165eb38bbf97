// Stand-in for Unity's Instantiate: clones a tree and copies the serialized fields, pointing references inside the tree at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object original, Transform parent, bool worldSpace, (Vector3 position, Quaternion rotation)? place)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
				return original.CloneAsset();
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CopyObjects(source, map);
			clone.name = source.name + "(Clone)";
			clone.resourcePath = source.resourcePath;
			foreach (var pair in map)
				if (pair.Key is Component c && !(c is Transform))
					CopyFields(c, pair.Value, map);
			Transform t = clone.transform;
			if (parent != null) {
				t.m_Parent = parent;
				parent.children.Add(t);
			}
			if (place.HasValue) {
				t.position = place.Value.position;
				t.rotation = place.Value.rotation;
			}
			else if (worldSpace && parent != null) {
				t.position = source.transform.position;
				t.rotation = source.transform.rotation;
			}
			if (parent == null || parent.gameObject.registered)
				clone.Register();
			Lifecycle.Activate(clone);
			return map[original];
		}

		private static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name, true);
			go.SetActiveRaw(source.activeSelf);
			go.tag = source.tag;
			go.layer = source.layer;
			map[source] = go;
			foreach (var c in source.components) {
				if (c is Transform st) {
					Transform ct = go.transform;
					if (st is RectTransform srt) {
						var crt = ct.ReplaceWithRect();
						crt.CopyRect(srt);
						ct = crt;
					}
					ct.localPosition = st.localPosition;
					ct.localRotation = st.localRotation;
					ct.localScale = st.localScale;
					map[st] = ct;
					continue;
				}
				var cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc.gameObject = go;
				go.components.Add(cc);
				if (c is Behaviour b)
					((Behaviour)cc).m_Enabled = b.m_Enabled;
				map[c] = cc;
			}
			foreach (var child in source.transform.children) {
				var cg = CopyObjects(child.gameObject, map);
				cg.transform.m_Parent = go.transform;
				go.transform.children.Add(cg.transform);
			}
			return go;
		}

		private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f))
						f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
		}

		// Unity's rule: public or [SerializeField], not [NonSerialized], static, readonly or const, of a type Unity serializes.
		internal static bool IsSerialized(FieldInfo f)
		{
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized && IsSerializableType(f.FieldType);
		}

		private static bool IsSerializableType(Type type)
		{
			if (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
				return true;
			if (type.IsArray)
				return type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType());
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializableType(type.GetGenericArguments()[0]);
			return IsPlainSerializable(type);
		}

		private static bool IsPlainSerializable(Type type)
		{
			return type.IsClass && (type.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(type)
				&& (type.Namespace == null || !type.Namespace.StartsWith("System"));
		}

		private static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			// A null plain-class field stays null in the clone, while Unity's serializer never
			// keeps null for a custom serializable class and gives a default-constructed instance
			// instead.
			if (value == null)
				return null;
			if (value is Object obj)
				return map.TryGetValue(obj, out var mapped) ? mapped : obj;
			// Plain objects are rebuilt from the value's runtime type, so a subclass stored in a
			// base-class field stays a subclass, while Unity's serializer builds the field's
			// declared type.
			Type type = value.GetType();
			if (type.IsValueType || value is string)
				return value;
			if (value is Array array) {
				var copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map, depth), i);
				return copy;
			}
			if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				var copy = (IList)Activator.CreateInstance(type);
				foreach (var item in list)
					copy.Add(CopyValue(item, map, depth));
				return copy;
			}
			if (depth > 7 || !IsPlainSerializable(type))
				return null;
			object plain;
			try {
				plain = Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException) {
				plain = RuntimeHelpers.GetUninitializedObject(type);
			}
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (IsSerialized(f))
						f.SetValue(plain, CopyValue(f.GetValue(value), map, depth + 1));
			return plain;
		}
	}
}

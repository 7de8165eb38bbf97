// Stand-in for Unity's UnityEngine.Transform (plain, no engine).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> children = new List<Transform>();
		private Vector3 m_LocalPosition;
		private Quaternion m_LocalRotation = Quaternion.identity;
		private Vector3 m_LocalScale = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }

		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }

		public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

		public Vector3 position {
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value, Vector3.up); } }

		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 up { get { return rotation * Vector3.up; } }

		public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }

		public Transform root {
			get {
				Transform t = this;
				while (t.m_Parent != null)
					t = t.m_Parent;
				return t;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index)
		{
			return children[index];
		}

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < children.Count; i++)
				yield return children[i];
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
				if (t == parent)
					return true;
			return false;
		}

		// Transform.Find: a child name or a path of child names; inactive children count.
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (var part in n.Split('/')) {
				if (part.Length == 0)
					continue;
				Transform found = null;
				foreach (var child in t.children)
					if (child.name == part) {
						found = child;
						break;
					}
				if (found == null)
					return null;
				t = found;
			}
			return t;
		}

		public void SetParent(Transform p)
		{
			SetParent(p, true);
		}

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_Parent || (parent != null && parent.IsChildOf(this)))
				return;
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			bool was = gameObject.activeInHierarchy;
			Siblings()?.Remove(this);
			m_Parent = parent;
			if (parent != null)
				parent.children.Add(this);
			else if (gameObject.registered)
				GameObject.roots.Add(gameObject);
			if (parent != null && parent.gameObject.registered && !gameObject.registered)
				gameObject.Register();
			if (worldPositionStays) {
				position = worldPosition;
				rotation = worldRotation;
				Vector3 s = parent == null ? Vector3.one : parent.lossyScale;
				m_LocalScale = new Vector3(Div(worldScale.x, s.x), Div(worldScale.y, s.y), Div(worldScale.z, s.z));
			}
			bool now = gameObject.activeInHierarchy;
			if (now && !was)
				Lifecycle.Activate(gameObject);
			else if (was && !now)
				Lifecycle.Deactivate(gameObject);
		}

		private static float Div(float a, float b)
		{
			return b == 0f ? a : a / b;
		}

		// The list this transform is kept in: its parent's children or the world's roots.
		private IList Siblings()
		{
			if (m_Parent != null)
				return m_Parent.children;
			return gameObject.registered ? GameObject.roots : null;
		}

		public int GetSiblingIndex()
		{
			var list = Siblings();
			return list == null ? 0 : list.IndexOf(m_Parent != null ? this : gameObject);
		}

		public void SetSiblingIndex(int index)
		{
			var list = Siblings();
			if (list == null)
				return;
			object item = m_Parent != null ? this : gameObject;
			list.Remove(item);
			if (index < 0)
				index = 0;
			if (index > list.Count)
				index = list.Count;
			list.Insert(index, item);
		}

		public void SetAsFirstSibling()
		{
			SetSiblingIndex(0);
		}

		public void SetAsLastSibling()
		{
			SetSiblingIndex(int.MaxValue);
		}

		public void DetachChildren()
		{
			foreach (var child in children.ToArray())
				child.SetParent(null, true);
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, position);
			return m_Parent == null ? p : m_Parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 p = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
			p = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
			return new Vector3(Div(p.x, m_LocalScale.x), Div(p.y, m_LocalScale.y), Div(p.z, m_LocalScale.z));
		}

		public Vector3 TransformDirection(Vector3 direction)
		{
			return rotation * direction;
		}

		public Vector3 InverseTransformDirection(Vector3 direction)
		{
			return Quaternion.Inverse(rotation) * direction;
		}

		public void Translate(Vector3 translation)
		{
			position += TransformDirection(translation);
		}

		public void Rotate(Vector3 eulers)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Rotate(new Vector3(xAngle, yAngle, zAngle));
		}

		public void LookAt(Transform target)
		{
			LookAt(target.position, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition)
		{
			LookAt(worldPosition, Vector3.up);
		}

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 direction = worldPosition - position;
			if (direction.sqrMagnitude > 0f)
				rotation = Quaternion.LookRotation(direction, worldUp);
		}

		// Unity turns the Transform into a RectTransform when one is added.
		internal RectTransform ReplaceWithRect()
		{
			var rt = new RectTransform();
			rt.gameObject = gameObject;
			rt.m_LocalPosition = m_LocalPosition;
			rt.m_LocalRotation = m_LocalRotation;
			rt.m_LocalScale = m_LocalScale;
			rt.m_Parent = m_Parent;
			rt.children.AddRange(children);
			foreach (var child in children)
				child.m_Parent = rt;
			if (m_Parent != null)
				m_Parent.children[m_Parent.children.IndexOf(this)] = rt;
			gameObject.components[0] = rt;
			destroyed = true;
			return rt;
		}
	}
}

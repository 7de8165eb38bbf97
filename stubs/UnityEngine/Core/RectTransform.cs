// Stand-in for Unity's UnityEngine.RectTransform (plain, no engine).
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		private Vector2 m_SizeDelta = new Vector2(100f, 100f);

		internal RectTransform()
		{
		}

		public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }

		public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }

		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

		public Rect rect {
			get {
				float w = m_SizeDelta.x, h = m_SizeDelta.y;
				if (parent is RectTransform p) {
					Rect pr = p.rect;
					w += pr.width * (m_AnchorMax.x - m_AnchorMin.x);
					h += pr.height * (m_AnchorMax.y - m_AnchorMin.y);
				}
				return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
			}
		}

		// The pivot's place relative to the anchor point in the parent's rect.
		public Vector2 anchoredPosition {
			get {
				Vector2 r = AnchorReference();
				return new Vector2(localPosition.x - r.x, localPosition.y - r.y);
			}
			set {
				Vector2 r = AnchorReference();
				localPosition = new Vector3(value.x + r.x, value.y + r.y, localPosition.z);
			}
		}

		internal void CopyRect(RectTransform other)
		{
			m_AnchorMin = other.m_AnchorMin;
			m_AnchorMax = other.m_AnchorMax;
			m_Pivot = other.m_Pivot;
			m_SizeDelta = other.m_SizeDelta;
		}

		private Vector2 AnchorReference()
		{
			if (!(parent is RectTransform p))
				return new Vector2(0f, 0f);
			Rect pr = p.rect;
			float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
			float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
			return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
		}
	}
}

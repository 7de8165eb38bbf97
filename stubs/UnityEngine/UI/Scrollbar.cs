// Stand-in for Unity's UnityEngine.UI.Scrollbar (plain, no engine).
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Scrollbar : Selectable
	{
		[Serializable]
		public class ScrollEvent : UnityEvent<float>
		{
		}

		[SerializeField] private float m_Value;
		[SerializeField] private float m_Size = 0.2f;

		public ScrollEvent onValueChanged = new ScrollEvent();

		public float value
		{
			// Unity snaps the value to numberOfSteps, but this stub has no steps.
			get { return m_Value; }
			set {
				float newValue = Mathf.Clamp01(value);
				if (m_Value == newValue)
					return;
				m_Value = newValue;
				onValueChanged.Invoke(newValue);
			}
		}

		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp01(value); } }
	}
}

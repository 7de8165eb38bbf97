// Stand-in for Unity's UnityEngine.UI.Slider (plain, no engine).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Slider : Selectable, IPointerDownHandler, IDragHandler
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField] private float m_MinValue = 0f;
		[SerializeField] private float m_MaxValue = 1f;
		[SerializeField] private float m_Value;

		public SliderEvent onValueChanged = new SliderEvent();

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }

		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }

		public virtual float value { get { return m_Value; } set { Set(value); } }

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			// Any pointer button drags here, while Unity's Slider reacts only to the left button.
			if (IsActive() && IsInteractable())
				UpdateDrag(eventData);
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (IsActive() && IsInteractable())
				UpdateDrag(eventData);
		}

		// As Unity for a left-to-right slider: the pointer's place along the slider's rect sets the value.
		private void UpdateDrag(PointerEventData eventData)
		{
			var rt = transform as RectTransform;
			if (rt == null)
				return;
			Rect r = rt.rect;
			float scale = rt.lossyScale.x;
			if (r.width * scale <= 0f)
				return;
			float t = Mathf.Clamp01((eventData.position.x - rt.position.x - r.xMin * scale) / (r.width * scale));
			value = Mathf.Lerp(m_MinValue, m_MaxValue, t);
		}

		private void Set(float input)
		{
			// Unity also rounds here when wholeNumbers is set, but this stub has no such option.
			float newValue = Mathf.Clamp(input, m_MinValue, m_MaxValue);
			if (m_Value == newValue)
				return;
			m_Value = newValue;
			onValueChanged.Invoke(newValue);
		}
	}
}

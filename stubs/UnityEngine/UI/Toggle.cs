// Stand-in for Unity's UnityEngine.UI.Toggle (plain, no engine).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField] private ToggleGroup m_Group;
		[SerializeField] private bool m_IsOn;

		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group { get { return m_Group; } set { SetToggleGroup(value, true); } }

		public bool isOn { get { return m_IsOn; } set { Set(value); } }

		private void OnEnable()
		{
			SetToggleGroup(m_Group, false);
		}

		private void OnDisable()
		{
			SetToggleGroup(null, false);
		}

		// As Unity: from OnEnable/OnDisable the field keeps its value; only the registration changes.
		private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			ToggleGroup oldGroup = m_Group;
			if (m_Group != null)
				m_Group.UnregisterToggle(this);
			if (setMemberValue)
				m_Group = newGroup;
			if (newGroup != null && IsActive())
				newGroup.RegisterToggle(this);
			if (newGroup != null && newGroup != oldGroup && isOn && IsActive())
				newGroup.NotifyToggleOn(this);
		}

		private void Set(bool value)
		{
			if (m_IsOn == value)
				return;
			m_IsOn = value;
			// Unity also needs the group itself to be active and enabled, but here only the
			// toggle's state is checked.
			if (m_Group != null && IsActive()) {
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)) {
					m_IsOn = true;
					m_Group.NotifyToggleOn(this);
				}
			}
			onValueChanged.Invoke(m_IsOn);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Any pointer button toggles here, while Unity reacts only to the left one.
			if (!IsActive() || !IsInteractable())
				return;
			isOn = !isOn;
		}
	}
}

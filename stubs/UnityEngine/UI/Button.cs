// Stand-in for Unity's UnityEngine.UI.Button (plain, no engine).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Any pointer button clicks here, while Unity's Button reacts only to the left one.
			if (!IsActive() || !IsInteractable())
				return;
			onClick.Invoke();
		}
	}
}

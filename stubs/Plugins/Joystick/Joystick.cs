// Replaces the store asset "Joystick Pack" (Fenerax Studios, as edited by the project): the Joystick base of
// FlexibleJoystick and FloatingJoystick, with the project's static instance and orgBgPosition.
using UnityEngine;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
{
	public static Joystick instance;

	public float handleLimit = 1f;
	public RectTransform background;
	public RectTransform handle;
	public Vector3 orgBgPosition;

	protected Vector2 inputVector = Vector2.zero;

	public float Horizontal { get { return inputVector.x; } }
	public float Vertical { get { return inputVector.y; } }

	protected void Awake()
	{
		instance = this;
	}

	public virtual void OnDrag(PointerEventData eventData)
	{
	}

	public virtual void OnPointerDown(PointerEventData eventData)
	{
	}

	public virtual void OnPointerUp(PointerEventData eventData)
	{
	}
}

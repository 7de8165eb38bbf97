/*
 * Keeps a joystick hidden until it is touched, then shows it centred on the touch point. Dragging
 * converts the finger's offset from that point into an input vector, and releasing hides the
 * joystick and zeroes the input.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FloatingJoystick : Joystick
{
    Vector2 joystickCenter = Vector2.zero;

    void Start()
    {
        background.gameObject.SetActive(false);
    }

    public override void OnDrag (PointerEventData eventData)
    {
        Vector2 direction = eventData.position - joystickCenter;
        // Half the background width is the radius: longer offsets give a unit vector and shorter
        // ones scale, so at width 200 an offset of (50, 0) gives (0.5, 0).
        inputVector = (direction.magnitude > background.sizeDelta.x / 2f) ? direction.normalized : direction / (background.sizeDelta.x / 2f);
        handle.anchoredPosition = (inputVector * background.sizeDelta.x / 2f) * handleLimit;
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        background.gameObject.SetActive(true);
        background.position = eventData.position;
        handle.anchoredPosition = Vector2.zero;
        joystickCenter = eventData.position;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        background.gameObject.SetActive(false);
        inputVector = Vector2.zero;
    }
}

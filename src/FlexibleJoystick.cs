/*
 * Drives an on-screen joystick that either stays at its original place or jumps to where the
 * finger touches, chosen by a PlayerPrefs setting. Start records the background's original
 * position and half width, then applies the mode. Pointer down moves the pad in floating mode and
 * caches its screen centre. Drag turns the finger's offset into an input vector no longer than
 * one. Pointer up zeroes the input and, in floating mode, dims the pad and moves it back.
 * OnChangedJoystickMode can be called again after the setting changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FlexibleJoystick : Joystick
{
    public Image bgImage;
    public Image handleImage;
    [Header("Flexible Joystick")]
    Vector2 joystickPosition = Vector2.zero;
    public Color deactiveColor;
    public Color activeColor;

    float backgroundHalfSize;
    float backgroundSqrHalfSize;

    bool isFixedJoystick;

    void Start()
    {
        orgBgPosition = background.position;
        // The half width acts as the stick radius, and its square lets OnDrag compare against
        // sqrMagnitude without a square root.
        backgroundHalfSize = background.sizeDelta.x * 0.5f;
        backgroundSqrHalfSize = backgroundHalfSize * backgroundHalfSize;
        OnChangedJoystickMode();
    }

    public override void OnDrag(PointerEventData eventData)
    {
        Vector2 direction = eventData.position - joystickPosition;

        // Offsets beyond the radius are clamped to unit length, while shorter ones scale linearly:
        // with a half size of 100, an offset of (50, 0) gives (0.5, 0).
        inputVector = (direction.sqrMagnitude > backgroundSqrHalfSize) ?
            direction.normalized :
            direction / backgroundHalfSize;

        handle.anchoredPosition = (inputVector * backgroundHalfSize) * handleLimit;
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        if (!isFixedJoystick)
        {
            Active(eventData.position);
            // The centre is read after Active has moved the background, so drags are measured from
            // the touch point.
            joystickPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, background.position);
        }
        // Calling OnDrag here gives input on the first touch rather than only after the finger
        // moves.
        OnDrag(eventData);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        inputVector = Vector2.zero;
        handle.anchoredPosition = Vector2.zero;
        if (!isFixedJoystick)
        {
            Deactive();
        }
    }

    public void Deactive()
    {
        bgImage.color = deactiveColor;
        handleImage.color = deactiveColor;

        background.position = orgBgPosition;
    }

    public void Active(Vector2 clickPosition)
    {
        bgImage.color = activeColor;
        handleImage.color = activeColor;

        background.position = new Vector3(clickPosition.x, clickPosition.y, 0);
    }

    public void OnChangedJoystickMode()
    {
        // A missing key defaults to fixed mode.
        isFixedJoystick = (PlayerPrefs.GetInt(StringConstants.IsFixedJoyStick, (int)JoystickMode.Fixed) == (int)JoystickMode.Fixed) ? true : false;
        if (isFixedJoystick)
        {
            // In fixed mode the pad stays lit at its original position, and its screen centre is
            // cached once here.
            Active(orgBgPosition);
            joystickPosition = RectTransformUtility.WorldToScreenPoint(Camera.main, background.position);
        }
        else
        {
            Deactive();
        }
    }
}

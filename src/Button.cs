/*
 * On-screen control that turns pointer presses into SendMessage calls on the local player. Down
 * events go out for dash, attack, jump and action, but up events only for dash and action. A
 * mapped key simulates the pointer in Update, and with isDowingEvent set, a held press repeats the
 * down event. Deactivating dims the control and blocks new presses, and Action buttons start out
 * deactivated.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Button : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Repeat interval in seconds for a held press: holding for 0.5 s sends down events at 0 s and
    /// again just after 0.2 s and 0.4 s.
    /// </summary>
    private static float dowingEventTerm = 0.2f;

    public Image dimmed;
    public UnityEngine.UI.Button button;
    public ButtonType buttonType;
    public KeyCode keyCodeForTest = KeyCode.None;
    public bool isDowingEvent = false;

    private bool isDowing = false;
    private float downTime = 0.0f;    
    private bool isActive = true;

    private void Start()
    {
        if (buttonType == ButtonType.Action)
            DeactiveButton();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!isActive)
            return;

        isDowing = true;
        downTime = Time.time;
        RaiseButtonDownEvent();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Cleared before the active check, so a press released while inactive cannot keep
        // repeating after reactivation.
        isDowing = false;
        if (!isActive)
            return;

        RaiseButtonUpEvent();
    }

    private void Update()
    {
        if (Input.GetKeyUp(keyCodeForTest))
        {
            OnPointerUp(null);
            return;
        }

        if (!isActive)
            return;

        // Repeats only while the pointer stays down; the early return stops a key press in the
        // same frame from sending a second down event.
        if (isDowingEvent && isDowing && Time.time - downTime > dowingEventTerm)
        {
            OnPointerDown(null);
            downTime = Time.time;
            return;
        }

        if (Input.GetKeyDown(keyCodeForTest))
        {
            OnPointerDown(null);
        }
    }

    void RaiseButtonDownEvent()
    {
        GameObject localPlayer = Util.Get.LocalPlayer();
        // Without a local player, the press is dropped silently.
        if (localPlayer == null)
            return;

        switch (buttonType)
        {
            case ButtonType.Dash:
                localPlayer.SendMessage(StringConstants.OnDashButtonDown);
                break;
            case ButtonType.Attack:
                localPlayer.SendMessage(StringConstants.OnAttackButtonDown);
                break;
            case ButtonType.Jump:
                localPlayer.SendMessage(StringConstants.OnJumpButtonDown);
                break;
            case ButtonType.Action:
                localPlayer.SendMessage(StringConstants.OnActionButtonDown);
                break;
            default:
                break;
        }
    }

    void RaiseButtonUpEvent()
    {
        GameObject localPlayer = Util.Get.LocalPlayer();
        if (localPlayer == null)
            return;

        switch (buttonType)
        {
            case ButtonType.Dash:
                localPlayer.SendMessage(StringConstants.OnDashButtonUp);
                break;            
            case ButtonType.Action:
                localPlayer.SendMessage(StringConstants.OnActionButtonUp);
                break;
            default:
                break;
        }
    }

    public void ActiveButton()
    {
        if (dimmed != null)
            dimmed.enabled = false;
        if (button != null)
            button.interactable = true;

        isActive = true;
    }

    public void DeactiveButton()
    {
        if (dimmed != null)
            dimmed.enabled = true;
        if (button != null)
            button.interactable = false;

        isActive = false;
    }
}

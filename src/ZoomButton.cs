/*
 * Each pointer press toggles the minimap zoom, swaps which of the two icons is visible, and calls
 * Minimap.instance.Zoom or Unzoom to match.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ZoomButton : MonoBehaviour, IPointerDownHandler
{
    #region Fields
    public Image zoomIcon;
    public Image unzoomIcon;

    private bool isZooming;
    #endregion

    #region UI Events
    public void OnPointerDown(PointerEventData eventData)
    {
        isZooming = !isZooming;
        if (isZooming)
        {
            zoomIcon.enabled = false;
            unzoomIcon.enabled = true;
            Minimap.instance.Zoom();
        }
        else
        {
            zoomIcon.enabled = true;
            unzoomIcon.enabled = false;
            Minimap.instance.Unzoom();
        }

        AudioManager2.instance.OnClickedButton();
    }

    /// <summary>
    /// Resets the flag and the icons to the unzoomed state without calling Minimap.Unzoom.
    /// </summary>
    public void OnHidePingMarker()
    {
        isZooming = false;
        zoomIcon.enabled = true;
        unzoomIcon.enabled = false;
    }
    #endregion
}

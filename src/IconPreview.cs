/*
 * On Awake, creates one child UI Image under this object for each sprite in icons, in array order,
 * named icon0, icon1 and so on.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconPreview : MonoBehaviour
{
    public Sprite[] icons;

    private void Awake()
    {
        for (int i = 0; i < icons.Length; i++)
        {
            GameObject icon = new GameObject("icon" + i);
            icon.transform.SetParent(transform);
            icon.AddComponent<RectTransform>();
            icon.AddComponent<Image>();
            icon.GetComponent<Image>().sprite = icons[i];
        }
    }

    private void Update()
    {
    }
}

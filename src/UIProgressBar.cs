/*
 * Exposes fillAmount as a pass-through to the assigned Image, which therefore must be set before
 * use.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIProgressBar : MonoBehaviour
{
	public Image image;

	public float fillAmount
	{
		get { return image.fillAmount; }
		set { image.fillAmount = value; }
	}
}

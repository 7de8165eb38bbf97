/*
 * Shows the morning or night background based on the device's local hour, and records the choice
 * in the shared static isMorning.
 */
using System;
using UnityEngine;

public partial class BgChanger : MonoBehaviour
{
    public static bool isMorning = false;
    public GameObject morningBg;
    public GameObject nightBg;

	private void Start ()
	{
	    if (morningBg == null || nightBg == null)
        {
            Debug.LogError("morningBg or nightBg is null.");
            return;
        }

	    int hour = DateTime.Now.Hour;
        // Hours 6 through 17 count as morning, and at hour 18 the night background shows.
        isMorning = 6 <= hour && hour < 18;

	    if (isMorning)	    
        {
            morningBg.SetActive(true);
            nightBg.SetActive(false);
	    }
        else
        {
            morningBg.SetActive(false);
            nightBg.SetActive(true);
        }

    } 	
}

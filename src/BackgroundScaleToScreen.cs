/*
 * On start, widens the RectTransform for screens wider than 2:1. For example, 2400×1080 gives a
 * ratio of about 2.22, so the width becomes height × 2.22.
 */
using UnityEngine;

public class BackgroundScaleToScreen : MonoBehaviour
{

    // Use this for initialization
    void Start ()
	{
	    RectTransform rect = GetComponent<RectTransform>();
        
        float sc = (float)Screen.width/Screen.height;
        if (sc > 2f)
	    {
	        rect.sizeDelta = new Vector2(rect.rect.height * sc, 0);
	    }
	}
}

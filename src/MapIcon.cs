/*
 * Holds references to a map icon's background, image and label.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapIcon : MonoBehaviour
{
	public Image iconBg;

	public Image iconImg;

	public Text text;
}

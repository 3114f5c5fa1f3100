/*
 * Holds the images and glow object for one chest reward slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultScreenFoundChestReward : MonoBehaviour
{
    public Image ChestActiveImageRef;
    public Image ChestInActiveImageRef;
    public GameObject GlowRef;
}

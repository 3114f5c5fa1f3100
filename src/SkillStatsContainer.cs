/*
 * Inspector-filled holder for a skill stat row's texts, width and active flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillStatsContainer : MonoBehaviour
{
    public Text skillCurrentText;

    public Text skillNextText;

    public float startWidth;
    public RectTransform rectTrans;
	public bool isActive;
}

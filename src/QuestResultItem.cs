/*
 * Holds the UI references for one quest result row: name, status icon and rewards.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class QuestResultItem : MonoBehaviour
{
    public Text baseName;
    public Image statusImage;
    public Text xpRewardText;
    public Text coinRewardText;
}

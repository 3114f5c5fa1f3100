/*
 * Serializable bundle of UI references for a fail screen: panel images, score and goal texts,
 * delayed retry and continue buttons with a retry cost text, an XP progress handler, upgrade
 * arrows, and an entry cost.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SpecialLiveEventFailScreenPanel
{
	public GameObject Panel;
	public Image RectImage;
	public Image TriangleImage;
	public Text YourScoreTitleText;
	public Text YourScoreText;
	public Text GoalText;
	public DelayedButton RetryButton;
	public Text RetryCostText;
	public DelayedButton ContinueButton;
	public XpLevelProgressHandler XpLevelProgressHandler;
	public GameObject UpgradeArrowUp;
	public GameObject UpgradeArrowDown;
	
	/// <summary>
	/// Unity skips this field when serializing, so it is not saved with the inspector data and must
	/// be set at runtime.
	/// </summary>
	[NonSerialized]
	public int EnterCost;
}

/*
 * Shows progress toward the current hunter-points goal. UpdateState loads the goal and its point
 * threshold and decides whether the reward can be claimed. UpdateView rebuilds the reward icons
 * and shows either the claim button or a progress slider. OnClaimRewards grants coins and gems
 * directly, collects chests, and advances the goal index. It then opens the chest panel with
 * FinishClaimReward hooked to run after it, or calls FinishClaimReward at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HunterPointsPopup : MonoBehaviour
{
	private enum VisualState
	{
		NoMoreRewards = 0,
		ClaimReward = 1,
		InProgress = 2
	}

	[SerializeField]
	private HunterPointsSettings hunterPointsSettings;

	[SerializeField]
	private HunterPointRewardIcon hunterPointRewardIconPrefab;

	[SerializeField]
	private RectTransform rewardContainer;

	[SerializeField]
	private GameObject rewardClaimButton;

	[SerializeField]
	private Slider rewardProgressSlider;

	[SerializeField]
	private Text rewardProgressText;

	[SerializeField]
	private ChestOpeningPanelHandler chestOpeningPanelHandler;

	private HunterPointsEntry currentGoal;

	private int currentGoalPoints;

	private VisualState currentState;

	public void Show()
	{
		base.gameObject.SetActive(value: true);
		UpdateState();
		UpdateView();
	}

	private void UpdateView()
	{
		rewardClaimButton.SetActive(value: false);
		rewardProgressSlider.gameObject.SetActive(value: false);
		// Object.Destroy takes effect at the end of the frame, so the old icons can be removed
		// while their parent is being enumerated.
		foreach (RectTransform child in rewardContainer)
		{
			Object.Destroy(child.gameObject);
		}
		if (currentState != VisualState.NoMoreRewards)
		{
			for (int i = 0; i < currentGoal.rewards.Count; i++)
			{
				HunterPointsReward data = currentGoal.rewards[i];
				HunterPointRewardIcon rewardIcon = Object.Instantiate(hunterPointRewardIconPrefab, rewardContainer);
				rewardIcon.Init(data);
				rewardIcon.SetHighlight(currentState == VisualState.ClaimReward);
			}
		}
		if (currentState == VisualState.ClaimReward)
		{
			rewardClaimButton.SetActive(value: true);
			return;
		}
		if (currentState != VisualState.InProgress)
		{
			return;
		}
		rewardProgressSlider.gameObject.SetActive(value: true);
		int hunterPoints = GameData.Instance.GetHunterPoints();
		int index = GameData.Instance.GetCurrentHunterGoalIndex();
		// Progress is measured from the previous goal's threshold. For example, with a previous
		// threshold of 100, 130 points and pointsNeeded 60, the slider shows 0.5.
		rewardProgressSlider.value = (float)(hunterPoints - hunterPointsSettings.GetPointsForIndex(index - 1)) / (float)currentGoal.pointsNeeded;
		rewardProgressText.text = hunterPoints + "/" + currentGoalPoints;
	}

	private void UpdateState()
	{
		int currentHunterGoalIndex = GameData.Instance.GetCurrentHunterGoalIndex();
		currentGoal = hunterPointsSettings.GetGoalData(currentHunterGoalIndex);
		currentGoalPoints = hunterPointsSettings.GetPointsForIndex(currentHunterGoalIndex);
		// Reaching or passing the threshold makes the reward claimable.
		currentState = ((GameData.Instance.GetHunterPoints() >= currentGoalPoints) ? VisualState.ClaimReward : VisualState.InProgress);
	}

	public void OnClaimRewards()
	{
		// Ignores claims unless the current goal's threshold has been reached.
		if (currentState != VisualState.ClaimReward)
		{
			return;
		}
		List<TokenCurrencyChest> chests = new List<TokenCurrencyChest>();
		foreach (HunterPointsReward reward in currentGoal.rewards)
		{
			switch (reward.type)
			{
			case HunterPointsRewardType.Coins:
				GameData.Instance.addCoins(reward.quantity, "HunterPopup", true, null, true);
				break;
			case HunterPointsRewardType.Gems:
				GameData.Instance.addGems(reward.quantity, "HunterPopup", true, null, true);
				break;
			case HunterPointsRewardType.Chest:
				chests.Add(reward.chest);
				break;
			case HunterPointsRewardType.Card:
			{
				TokenCurrencyChest cardChest = hunterPointsSettings.GetCardChest(reward.rarity);
				// Writes the card count into the first scaling entry of the card chest that the
				// settings return for this rarity.
				cardChest.RewardsScalling[0].DisplayedCardsAmount = reward.quantity;
				chests.Add(cardChest);
				break;
			}
			}
		}
		// The index is advanced before the panel opens, so FinishClaimReward computes the next
		// goal.
		GameData.Instance.SetCurrentHunterGoalIndex(GameData.Instance.GetCurrentHunterGoalIndex() + 1);
		if (chests.Count > 0)
		{
			chestOpeningPanelHandler.ChestsConfigs = chests;
			// FinishClaimReward unsubscribes itself, so each claim adds exactly one handler and it
			// fires once.
			chestOpeningPanelHandler.ActionAfterAllChestsOpened += FinishClaimReward;
			chestOpeningPanelHandler.gameObject.SetActive(value: true);
		}
		else
		{
			FinishClaimReward();
		}
	}

	private void FinishClaimReward()
	{
		chestOpeningPanelHandler.ActionAfterAllChestsOpened -= FinishClaimReward;
		UpdateState();
		UpdateView();
	}

	public void Hide()
	{
		base.gameObject.SetActive(value: false);
	}
}

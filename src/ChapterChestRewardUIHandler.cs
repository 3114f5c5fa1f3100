/*
 * Shows the player's progress toward the next campaign chest earned with stars and lets them claim
 * it. UpdateReward fills the texts and previews from the chest chosen by the number already
 * claimed, clamped to the last configured chest. Star requirements past the configured list are
 * extrapolated. Stars from the last mission are left out of the displayed count until
 * ChapterChestStarsAnimation reports that its animation has ended. At that point
 * LastMissionStarsObtained is reset and the display refreshes. ClaimButtonClicked either opens the
 * chest panel and increments the claimed count, or shows the chest's contents when stars are
 * short.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChapterChestRewardUIHandler : MonoBehaviour
{
	public Text StarsAmountText;

	public ChestOpeningPanelHandler ChestOpeningPanelHandler;

	public GameObject ClaimNotification;

	public Text CoinsAmountText;

	public Text CardsAmountText;

	public Text StarsMissingText;

	public List<GameObject> ChestsPreviews;

	public SoundIds ChestStarsGainedSound = SoundIds.SOUND_NONE;

	public ChapterChestStarsAnimation ChapterChestStarsAnimation;

	private bool starsAddingHandlerAdded;

	private void OnEnable()
	{
		// This runs before the animation starts, so the count shown still excludes the newly
		// gained stars.
		UpdateReward();
		if (GameData.Instance.LastMissionStarsObtained > 0)
		{
			// Enabling the animation object triggers its OnEnable, which starts the star
			// animation.
			ChapterChestStarsAnimation.gameObject.SetActive(value: true);
			// The handler is added only once, so it runs once per animation end.
			if (starsAddingHandlerAdded)
			{
				return;
			}
			starsAddingHandlerAdded = true;
			ChapterChestStarsAnimation.StarsAddingAnimEnded += delegate
			{
				if (ChestStarsGainedSound != SoundIds.SOUND_NONE && GameData.Instance.isTutorialCompleted())
				{
					AudioManager.Instance.playSound(ChestStarsGainedSound);
				}
				// Clearing this lets getPlayerStarsCount include the new stars in the following
				// UpdateReward.
				GameData.Instance.LastMissionStarsObtained = 0;
				UpdateReward();
			};
		}
	}

	public void UpdateReward()
	{
		int clampedIndex = GameData.Instance.GetClaimedCampaignChestsAmount();
		bool canClaim = canChestBeClaimed();
		StarsRewardChest chestToClaim = getChestToClaim();
		// Only the first scaling entry feeds the coins and cards amounts.
		ChestRewardScalling chestRewardScalling = chestToClaim.ChestReward.RewardsScalling[0];
		StarsAmountText.text = getPlayerStarsCount() + "/" + getAmountOfStarsRequired(clampedIndex);
		CoinsAmountText.text = chestRewardScalling.CoinsAmount.ToString();
		CardsAmountText.text = chestRewardScalling.TotalTokenAmount.ToString();
		StarsMissingText.text = Localizer.text("YOU_NEED") + (getAmountOfStarsRequired(clampedIndex) - getPlayerStarsCount());
		ClaimNotification.SetActive(canClaim);
		StarsAmountText.gameObject.SetActive(!canClaim);
		for (int i = 0; i < ChestsPreviews.Count; i++)
		{
			// A preview is shown only when its GameObject name equals the chest reward's asset
			// name.
			ChestsPreviews[i].SetActive(chestToClaim.ChestReward.name.Equals(ChestsPreviews[i].name));
		}
	}

	private StarsRewardChest getChestToClaim()
	{
		GalaxyCampaign campaign = GameData.Instance.getCampaign();
		int index = getRewardedChestIndex();
		return campaign.ChestRewards[index];
	}

	private int getAmountOfStarsRequired(int chestIndex)
	{
		GalaxyCampaign campaign = GameData.Instance.getCampaign();
		if (chestIndex < campaign.ChestRewards.Count)
		{
			return campaign.ChestRewards[chestIndex].StarsAmount;
		}
		// Past the list, each further chest needs the step between the last two configured chests.
		// For example, with 5 chests whose last two need 40 and 50, index 6 gives chestsBeyondList
		// 2 and 2*10+50 = 70.
		int chestsBeyondList = chestIndex - campaign.ChestRewards.Count + 1;
		int starsAmount = campaign.ChestRewards[campaign.ChestRewards.Count - 1].StarsAmount;
		int previousStarsAmount = campaign.ChestRewards[campaign.ChestRewards.Count - 2].StarsAmount;
		int starsStep = starsAmount - previousStarsAmount;
		return chestsBeyondList * starsStep + starsAmount;
	}

	private int getRewardedChestIndex()
	{
		GalaxyCampaign campaign = GameData.Instance.getCampaign();
		// Past the end of the list the last chest keeps being offered, while
		// getAmountOfStarsRequired keeps raising its price.
		return Mathf.Min(GameData.Instance.GetClaimedCampaignChestsAmount(), campaign.ChestRewards.Count - 1);
	}

	private bool canChestBeClaimed()
	{
		int playerStars = getPlayerStarsCount();
		int claimedChests = GameData.Instance.GetClaimedCampaignChestsAmount();
		return getAmountOfStarsRequired(claimedChests) <= playerStars;
	}

	private int getPlayerStarsCount()
	{
		// Stars from the last mission are held back until the stars animation ends.
		return GameData.Instance.getStarsCount() - GameData.Instance.LastMissionStarsObtained;
	}

	public void ClaimButtonClicked()
	{
		if (canChestBeClaimed())
		{
			StarsRewardChest starsRewardChest = getChestToClaim();
			ChestOpeningPanelHandler chestOpeningPanelHandler = ChestOpeningPanelHandler;
			List<TokenCurrencyChest> list = new List<TokenCurrencyChest>();
			list.Add(starsRewardChest.ChestReward);
			chestOpeningPanelHandler.ChestsConfigs = list;
			ChestOpeningPanelHandler.gameObject.SetActive(value: true);
			// The claimed count goes up as the panel opens, so the next chest's requirement
			// applies immediately.
			GameData.Instance.SetClaimedCampaignChestsAmount(GameData.Instance.GetClaimedCampaignChestsAmount() + 1);
			// The callback is replaced on each claim, so the display refreshes once the panel is
			// continued.
			ChestOpeningPanelHandler.ContinueButtonAction = delegate
			{
				UpdateReward();
			};
		}
		else
		{
			GiftNaviBar.inst.chestContentPopupHandler.Show(getChestToClaim().ChestReward, false, true, false, false, false);
		}
	}
}

/*
 * Fills the info page for one tournament with the localized mode description and the icon of the
 * first chest in its reward list, which ShowChestContentPopup opens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LiveEventPopupInfoPanel : MonoBehaviour
{
	public DotsNavigationHandler dotsNavigation;

	public Text modeDescriptionText;

	public Image rewardsChestIcon;

	private TokenCurrencyChest _chestConfig;

	private void OnEnable()
	{
		dotsNavigation.SetScrollIndex(0);
	}

	public void SetTournament(Tournament tournament)
	{
		// The key is the mode's enum name plus a suffix, e.g. HORDE gives "HORDE_DESCRIPTION".
		modeDescriptionText.text = Localizer.text(tournament.gameMode + "_DESCRIPTION");
		_chestConfig = null;
		int tournamentLeagueIndex = GameData.Instance.getTournamentLeagueIndex(tournament.gameMode);
		int rank = 0;
		// The reward string is split on commas; only the first REWARD_CHEST entry is loaded, and
		// the icon stays hidden when none exists or the load returns null.
		string[] array = LiveEventsController.Instance.GetTournamentReward(tournament.tournamentId, tournamentLeagueIndex, 1, out rank).Split(',');
		for (int i = 0; i < array.Length; i++)
		{
			CustomReward customReward = new CustomReward(array[i]);
			if (customReward.rewardType == RewardType.REWARD_CHEST)
			{
				_chestConfig = Resources.Load<TokenCurrencyChest>(customReward.getChestFilename());
				break;
			}
		}
		rewardsChestIcon.gameObject.SetActive(_chestConfig != null);
		if ((bool)_chestConfig)
		{
			rewardsChestIcon.sprite = _chestConfig.ChestIcon;
		}
	}

	public void ShowChestContentPopup()
	{
		ChestContentPopupHandler.Instance.Show(_chestConfig, false, true, false, false, true);
	}
}

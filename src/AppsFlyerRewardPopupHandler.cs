/*
 * Grants a remote reward bundle to the player and picks which pending bundle to show next.
 * GetRewardToClaimResourceId takes a matching unclaimed id off GameData's pending list.
 * ClaimRewards applies every CustomReward, records the id as claimed, saves and closes the popup,
 * then asks the menu to check for tutorials and popups. It relies on customRewards and resourceId
 * already being set.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Collections;


public class AppsFlyerRewardPopupHandler : MonoBehaviour
{
    [SerializeField]
    private ChestOpeningPanelHandler chestOpeningPanelHandler;
    [SerializeField]
    private MenuStateManager menuStateManager;
    [SerializeField]
    private UnityEngine.UI.Text coinsText;
    [SerializeField]
    private UnityEngine.UI.Text gemsText;
    [SerializeField]
    private UnityEngine.UI.Image chestImage;
    [SerializeField]
    private UnityEngine.UI.Text chestText;
    [SerializeField]
    private UnityEngine.UI.Image skillImage;
    [SerializeField]
    private UnityEngine.UI.Text skillText;

    private List<CustomReward> customRewards;
    private string resourceId;

    public void ClaimRewards()
    {
        // Only one chest is opened: with several chest rewards, the last one loaded wins.
        TokenCurrencyChest rewardChest = null;
        for (int i = 0; i < customRewards.Count; i++)
        {
            switch (customRewards[i].rewardType)
            {
                case RewardType.REWARD_CHEST:
                    rewardChest = Resources.Load<TokenCurrencyChest>(customRewards[i].getChestFilename());
                    break;
                case RewardType.REWARD_GEMS:
                	GameData.Instance.addGems((int)customRewards[i].encryptedAmount, "AppsFlyerReward");
                    break;
                case RewardType.REWARD_COINS:
                    GameData.Instance.addCoins((int)customRewards[i].encryptedAmount, "AppsFlyerReward");
                    break;
                case RewardType.REWARD_SKILL:
                    // The skill must exist in SkillsDictionary under rewardName, or the indexer
                    // throws; it is marked bought, and its mapped character, if any, becomes
                    // selected.
                    Skill skill = GameData.Instance.getSkills().SkillsDictionary[customRewards[i].rewardName];
					CharacterIds characterId = (CharacterIds)ListConfig<CharacterSpecs, CharacterIds>.getIdByStringId(skill.Id);
					GameData.Instance.AddBoughtSkillId (skill.Id);
					GameData.Instance.AddBoughtBeforeUnlockSkillId(skill.Id);
					if (characterId != CharacterIds.CHARACTER_NONE) {
						GameData.Instance.setSelectedCharacterId(characterId);
					}
                    break;
            }
        }
        
        // The long-absence reward also stamps the last-seen-in-menu time with the current
        // server-derived local time and reports the claim.
        if(resourceId.Equals("LongAbsenceReward"))
        {
            GameData.Instance.setLastSeenInMenuTimestamp(Utils.getServerToLocalTimestamp());
			SWRVE.SendEvent("menu.longAbsenceRewardClaimed");
        }

        GameData.Instance.AddClaimedAppsFlyerReward(resourceId);
        GameData.Instance.savePlayerData();
        this.gameObject.SetActive(false);

        if (rewardChest != null)
        {
            chestOpeningPanelHandler.ChestsConfigs = new List<TokenCurrencyChest>() { rewardChest };
            chestOpeningPanelHandler.gameObject.SetActive(true);
            // Coroutines run on GameData because this object was just deactivated, and Unity does
            // not run coroutines on an inactive object.
            GameData.Instance.StartCoroutine(checkForTutorialsAndPopupsCoroutine());
        }
        else
        {
            GameData.Instance.StartCoroutine(checkForTutorialsAndPopupsWithDelayCoroutine());
        }
    }

    private void OnDisable()
    {
		if (GameData.Instance != null) {
			// Clears the back button handler as the popup closes; GameData may already be gone
			// during shutdown.
			GameData.Instance.setAndroidBackButtonAction (null);
		}
    }

    private IEnumerator checkForTutorialsAndPopupsCoroutine()
    {
        yield return new WaitUntil(() => !chestOpeningPanelHandler.gameObject.activeSelf);

        yield return CoroutineUtils.General.WaitFor250Ms;
        menuStateManager.checkForTutorialsAndPopups();
    }

    private IEnumerator checkForTutorialsAndPopupsWithDelayCoroutine()
    {
        yield return CoroutineUtils.General.WaitFor250Ms;
        menuStateManager.checkForTutorialsAndPopups();
    }

    public string GetRewardToClaimResourceId(bool expectInstallationReward)
    {
        if (GameData.Instance.appsFlyerRewardsToCheck == null || GameData.Instance.appsFlyerRewardsToCheck.Count == 0)
        {
            return null;
        }

        for(int i = 0;i < GameData.Instance.appsFlyerRewardsToCheck.Count;i++)
        {
            // The attribute default is the opposite of the expected value, so a resource lacking
            // the attribute never matches. Already claimed ids are skipped but left in the list.
            if(    !GameData.Instance.GetClaimedAppsFlyerRewards().Contains(GameData.Instance.appsFlyerRewardsToCheck[i])
                && SWRVE.GetResourceAttribute<bool>(GameData.Instance.appsFlyerRewardsToCheck[i], "IsInstallationReward", !expectInstallationReward) == expectInstallationReward)
            {
                string ret = GameData.Instance.appsFlyerRewardsToCheck[i];
                // The chosen id leaves the pending list, so the next call returns the next match.
                // With expectInstallationReward false and pending [A, B], where only A is an
                // installation reward, B is returned and the list becomes [A].
                GameData.Instance.appsFlyerRewardsToCheck.RemoveAt(i);
                return ret;
            }
        }
       
        return null;
    }
}

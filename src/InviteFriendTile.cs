/*
 * Shows the current invite-a-friend reward and lets the player claim it once enough successful
 * invites are recorded. When the feature flag is on, Awake may replace the inspector rewards with
 * remote lists, sets the condition text and refreshes. The reward shown depends on how many have
 * been collected; an already-unlocked skill falls back to its alternative. Claiming spends invites
 * and saves, then plays a tween that pauses itself while claimActualReward grants the reward
 * (waiting for any chest panel to close). The tween then resumes and swaps the display to the next
 * reward.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

/// <summary>
/// One rung of the reward ladder. InvitesToGet is not serialized, so each entry keeps the
/// initializer's cost of 1 invite.
/// </summary>
[Serializable]
public class InviteReward 
{
	public CustomReward CustomReward;
	
	public CustomReward AlternativeReward;
	
	[NonSerialized]
	public int InvitesToGet = 1;
}

public class InviteFriendTile : SerializedMonoBehaviour
{
	public PopupHandler PopupHandler;
	public DisableableButton ClaimRewardsButton;

	public List<InviteReward> InviteRewards;
	public Image RewardImage;
	public Text RewardCount;
	public ChestOpeningPanelHandler ChestOpeningPanelHandler;
	public Text ConditionText;
	public MenuStateManager MenuStateManager;

	public GameObject NotificationGameObject;
	public Text NotificationText;

	public RectTransform ParentForInactiveState;

	[Header("Sprites")]
	public Sprite CoinsSprite;

	public Sprite GemsSprite;
	public Sprite SmallChestSprite;
	public Sprite MediumChestSprite;
	public Sprite LargeChestSprite;

	private bool hasEnabledOnce;

	// Private
	private InviteReward currentInviteReward;

	public static Coroutine InvitesCoroutine;
	/// <summary>
	/// Counts OnEnable calls and stops at 3. OnEnable and OnDisable use it to ignore the first
	/// activations.
	/// </summary>
	private int enableCount = 0;

	void Awake()
	{
		if(!SWRVE.GetResourceAttribute("Features", "InviteFriend", false))
		{
			transform.SetParent(ParentForInactiveState);
			gameObject.SetActive(false);
			return;
		}

		fetchSwrveRewards();

		ConditionText.text = string.Format(Localizer.Instance.getLocalizedText("INVITATION_FRIENDS_CONDITION"), SWRVE.GetResourceAttribute<int>("Features", "InvitePlayerLevelRequired", 3));
		updatePanel();
	}

	void OnEnable()
	{
		// The count only reaches 2 after two enables, so the panel refreshes on the third enable
		// onward. Earlier enables rely on Awake's refresh.
		if(enableCount > 1)
		{
			updatePanel();
		}

		if(enableCount < 3)
		{
			enableCount ++;
		}
	}

	void OnDisable()
	{
		// The panel counts as seen only when it is disabled after at least its second enable.
		if(enableCount >= 2)
		{
			InviteFriendNotificationHandler.DidPlayerSeePanelThisSession = true;
		}
	}

	public void InviteAFriend()
    {
		Dictionary<string, string> parameters = new Dictionary<string, string>
		{
			{"channel", "OptionsPanel"},
			{"referrer", BelveDex.Utils.GetUniqueDeviceId()},
			{"referrer_name", GameData.Instance.getPlayerName()}
		};
		// Besides the channel, the link carries this device's id and the player's name as referrer
		// data. Callbacks are resolved by name on this GameObject.
		AppsFlyer.generateUserInviteLink(parameters, gameObject.name, "inviteSuccess", "inviteFail");
    }

	public static void ShareInvitationLink(string link)
	{
		NativeShare share = new NativeShare();
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("Join my crew in Zombie Blast Crew Game!");
		sb.Append(link);

		share.SetText(sb.ToString());
		share.SetSubject("Zombie Blast Crew - Invitation link");
		share.SetTitle("Invite a friend to your crew!");
		share.Share();
	}

	void inviteSuccess(string link)
	{
		ShareInvitationLink(link);
	}

	void inviteFail(string failPayload)
	{
		
	}

	public static void attachInvitationCallback()
	{
	}

	static void sendInvitationSuccessCallback()
	{
		int requiredLevel = SWRVE.GetResourceAttribute<int>("Features", "InvitePlayerLevelRequired", 3);

		// This method keeps returning until the level requirement is met. Then it unsubscribes
		// itself, so later level changes no longer reach it.
		if (GameData.Instance.getPlayerLevel() < requiredLevel)
		{
			return;
		}

		GameData.Instance.PlayerLevelChanged -= sendInvitationSuccessCallback;
	}

	public void ClaimReward()
	{
		// The button is disabled first so it can't be pressed again during the animation. Invites
		// are spent and saved before the reward is granted.
		ClaimRewardsButton.SetState(false);
		GameData.Instance.spendSuccessfulInvites(currentInviteReward.InvitesToGet);
		GameData.Instance.incrementInviteRewardsCollected();
		GameData.Instance.savePlayerData(true);

		Sequence claimSequence = DOTween.Sequence();
		
		claimSequence.Append(RewardImage.rectTransform.DOShakeRotation(0.5f, new Vector3(0, 0 ,20), 10, 90, true));
		claimSequence.Join(RewardImage.rectTransform.DOPunchScale(Vector3.one * 0.25f, 0.5f, 10, 1));
		claimSequence.AppendCallback(()=>{
			claimSequence.TogglePause();
			// The sequence pauses here and the coroutine resumes it. The coroutine runs on the
			// MenuStateManager instance rather than on this tile.
			MenuStateManager.Instance.StartCoroutine(claimActualReward(claimSequence));
		});
		claimSequence.AppendInterval(0.1f);

		claimSequence.AppendCallback(()=>
		{
			updatePanel(true);
		});
	}

	public void pickNextInviteMessage()
	{
		updatePanel();
	}

	private void updatePanel(bool updateAfterClaim = false)
	{
		if(updateAfterClaim)
		{
			// Waits 0.2 s, shrinks the icon and count to zero over 0.2 s, then waits 0.2 s. It
			// swaps content at scale 1.25 with the button still off, and settles to scale 1 over
			// 0.25 s. The final updateInfo sets the real button state.
			Sequence switchRewardSequence = DOTween.Sequence();
			switchRewardSequence.AppendInterval(0.2f);
			switchRewardSequence.Append(RewardImage.rectTransform.DOScale(Vector3.zero, 0.2f));
			switchRewardSequence.Join(RewardCount.rectTransform.DOScale(Vector3.zero, 0.2f));
			switchRewardSequence.AppendInterval(0.2f);
			switchRewardSequence.AppendCallback(()=>{
				updateInfo();
				ClaimRewardsButton.SetState(false);
				RewardImage.rectTransform.localScale = Vector3.one * 1.25f;
				RewardCount.rectTransform.localScale = Vector3.one * 1.25f;
			});
			switchRewardSequence.Append(RewardImage.rectTransform.DOScale(Vector3.one, 0.25f));
			switchRewardSequence.Join(RewardCount.rectTransform.DOScale(Vector3.one, 0.25f));
			switchRewardSequence.AppendCallback(updateInfo);
		}
		else
		{
			updateInfo();
		}
	}

    private void updateInfo()
	{
		updateReward();

		int successfulInvites = GameData.Instance.getSuccessfulInvitesCount();
		// The button is enabled only when the recorded successful invites cover this reward's
		// cost. The badge shows whenever any invite is pending.
		ClaimRewardsButton.SetState(successfulInvites >= currentInviteReward.InvitesToGet);
		NotificationGameObject.SetActive(successfulInvites > 0);
		NotificationText.text = NumberToStringPool.Get[successfulInvites];
	}

	void handlePopupClosed(bool reminderMessage)
	{
		AndroidBackButtonManager.Instance.SetAndroidBackButton(null);

		pickNextInviteMessage();

		// If the tile is not active in the hierarchy, the shop is opened on it so the refreshed
		// tile is brought on screen.
		if(!gameObject.activeInHierarchy)
		{
			MenuStateManager.OpenShop(transform.GetComponent<RectTransform>());
		}

		if(reminderMessage)
		{
			GameData.Instance.setPlayerSeenInviteFriendReminder();
		}
		GameData.Instance.savePlayerData(true);
	}

	void updateReward()
	{
		// Collected rewards past the end repeat the last entry. For example, with 5 rewards and 7
		// collected, index 4 is used.
		int rewardIndex = Mathf.Clamp(GameData.Instance.getInviteRewardsCollected(), 0, InviteRewards.Count - 1);
		currentInviteReward = InviteRewards[rewardIndex];

		CustomReward curCustomReward = pickCurrentCustomReward();

		switch(curCustomReward.rewardType)
		{
			case RewardType.REWARD_GEMS:
				RewardImage.sprite = GemsSprite;
				updateRewardCount(curCustomReward.amount);
			break;
			case RewardType.REWARD_COINS:
				RewardImage.sprite = CoinsSprite;
				updateRewardCount(curCustomReward.amount);
			break;
			case RewardType.REWARD_CHEST:
				// Chests show no count. A chest name matching none of the three cases keeps the
				// sprite that was set before.
				RewardCount.gameObject.SetActive(false);

				switch(curCustomReward.rewardName.ToUpper())
				{
					case "SMALLCHEST":
						RewardImage.sprite = SmallChestSprite;
					break;

					case "MEDIUMCHEST":
						RewardImage.sprite = MediumChestSprite;
					break;

					case "LARGECHEST":
						RewardImage.sprite = LargeChestSprite;
					break;
				}
			break;
			case RewardType.REWARD_SKILL:
				RewardCount.gameObject.SetActive(false);
				Skill skill = GameData.Instance.getSkills().SkillsDictionary[curCustomReward.rewardName];
				RewardImage.sprite = skill.Icon;
			break;
		}

		
	}

	void updateRewardCount(int amount)
	{
		RewardCount.gameObject.SetActive(true);
		RewardCount.text = amount.ToString();
	}

	CustomReward pickCurrentCustomReward()
	{
		// Both the display and the grant call this, so they pick the same reward as long as the
		// skill's lock state doesn't change in between.
		CustomReward result = currentInviteReward.CustomReward;

		if(result.rewardType == RewardType.REWARD_SKILL)
		{
			Skill skill = GameData.Instance.getSkills().SkillsDictionary[result.rewardName];

			// A skill the player already has is swapped for the alternative reward.
			if(!skill.IsLocked())
			{
				result = currentInviteReward.AlternativeReward;
			}
		}

		return result;
	}

	IEnumerator claimActualReward(Sequence sequence)
	{
		InviteFriendNotificationHandler.DidPlayerSeePanelThisSession = true;
		TokenCurrencyChest curChest = null;
		CustomReward curCustomReward = pickCurrentCustomReward();

		switch(curCustomReward.rewardType)
		{
			case RewardType.REWARD_CHEST:
				// The chest asset is loaded from Resources by the reward's chest file name. If
				// nothing loads, no panel opens and the claim resumes at once.
				curChest = Resources.Load<TokenCurrencyChest>(curCustomReward.getChestFilename());
			break;
				
			case RewardType.REWARD_GEMS:
				GameData.Instance.addGems(curCustomReward.amount, "InvitationReward", true, null, true);
			break;

			case RewardType.REWARD_COINS:
				GameData.Instance.addCoins(curCustomReward.amount, "InvitationReward", true, null, true);
			break;

			case RewardType.REWARD_SKILL:
				Skill toUnlock = GameData.Instance.getSkills().SkillsDictionary[curCustomReward.rewardName];
				GameData.Instance.AddBoughtSkillId(toUnlock.Id);
				GameData.Instance.AddBoughtBeforeUnlockSkillId(toUnlock.Id);
			break;

		}

		if(curChest != null)
		{
			ChestOpeningPanelHandler.ChestsConfigs = new List<TokenCurrencyChest>{curChest};
			ChestOpeningPanelHandler.gameObject.SetActive(true);

			// Polls each frame until the chest panel deactivates itself, so the claim tween stays
			// paused during chest opening.
			while(ChestOpeningPanelHandler.gameObject.activeSelf)
			{
				yield return null;
			}
		}

		sequence.TogglePause();
	}

	void fetchSwrveRewards()
	{
		CustomReward[] customRewards = CustomReward.ConvertToCustomRewards(SWRVE.GetResourceAttribute("Features", "InviteFriendRewards", ""));

		// The remote lists replace the inspector list only when both are non-empty and of equal
		// length. Otherwise the inspector InviteRewards remain.
		if(customRewards.Length != 0)
		{
			CustomReward[] alternativeRewards = CustomReward.ConvertToCustomRewards(SWRVE.GetResourceAttribute("Features", "InviteFriendAlternativeRewards", ""));

			if(alternativeRewards.Length != 0)
			{
				if(customRewards.Length == alternativeRewards.Length)
				{
					InviteRewards = new List<InviteReward>(customRewards.Length);

					for(int i = 0; i < customRewards.Length; i ++)
					{
						if(customRewards[i].rewardType == RewardType.REWARD_SKILL)
						{
							// Strips the "Skill_" prefix, so "Skill_X" becomes "X", the form used
							// as the SkillsDictionary key.
							customRewards[i].rewardName = customRewards[i].rewardName.Substring("Skill_".Length);
						}

						InviteRewards.Add(new InviteReward
						{
							CustomReward = customRewards[i],
							AlternativeReward = alternativeRewards[i]
						});
					}
				}
			}
		}
	}
}

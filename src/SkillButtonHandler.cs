/*
 * Draws one skill tile: icon, level, token progress towards the next upgrade, lock state and
 * rarity frame colour. Selecting the tile lifts its centre container and raises SkillSelected with
 * the skill. The equipped marker is handled by a SelectionCircle.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SkillButtonHandler : MonoBehaviour
{
	public Text ProgressText;
	public Text LevelText;
	public Text LockedText;

	public Image IconImage;
	public Image RarityFrame;
	public Image ProgressBarFill;

	public GameObject UpgradeNotification;
	public GameObject ProgressBar;
	public GameObject LockParent;
	public RectTransform CenterContainer;

	public SelectionCircle EquippedCircle;

	private Skill skill;
	private bool isSelected;

	public event Action<Skill> SkillSelected;

	/// <summary>
	/// The material is static, so it is loaded once and shared by every tile.
	/// </summary>
	private static Material grayedOutMaterial;

	private Vector3 initialCenterPosition;

	protected virtual void Awake()
	{
		if (grayedOutMaterial == null)
		{
			grayedOutMaterial = Resources.Load("Materials/UI/UIBlackAndWhiteMaterial") as Material;
		}

		// The resting position is stored so that Deselect can move the container back to it.
		initialCenterPosition = CenterContainer.localPosition;
	}
	
	public void Select()
	{
		if(!isSelected)
		{
			ForceSelect();
		}
	}

	/// <summary>
	/// Unlike Select, this moves the container and raises SkillSelected even when the tile is
	/// already selected.
	/// </summary>
	public void ForceSelect()
	{
		CenterContainer.DOKill();
		CenterContainer.DOLocalMove(new Vector3(0, 28, 0), 0.3f);
		isSelected = true;

		if(SkillSelected != null)
		{
			SkillSelected(skill);
		}
	}

	public void Deselect()
	{
		if(isSelected)
		{
			CenterContainer.DOKill();
			CenterContainer.DOLocalMove(initialCenterPosition, 0.15f);
			isSelected = false;
		}
	}

	public void SetSkill(Skill skill)
	{
		// Refresh runs only when a different skill is assigned; after the data changes, Refresh
		// must be called directly.
		if(this.skill != skill)
		{
			this.skill = skill;
			Refresh();
		}
	}

	public Skill GetSkill()
	{
		return skill;
	}
	
	public void Refresh()
	{
		IconImage.sprite = skill.Icon;

		RaritySpecs specs = ListConfig<RaritySpecs, RarityIds>.getSpecs(skill.UpgradePrices);
		int currentLevel = GameData.Instance.getSkillLevel(skill.Id);
		// Levels are zero-based, so this is the highest level index. A skill with 5 levels is
		// maxed at 4, and level 0 is shown as "1".
		int levelCount = skill.Levels - 1;
		int tokensCount = GameData.Instance.getTokenCount(skill.Id);
		int reqTokens = specs.getRequiredTokensAtLevel(currentLevel);
		int tokens = tokensCount;
		int goal = reqTokens;
		GameData.Instance.getSkills();

		if (currentLevel == levelCount)
		{
			ProgressText.text = Localizer.text("VALUE_MAX");
			ProgressBarFill.fillAmount = 1;
		}
		else
		{
			ProgressText.text = tokens + " / " + goal;
			// For example, 30 tokens with a goal of 50 fills the bar to 0.6.
			ProgressBarFill.fillAmount = (float) tokens / (float) goal;
		}

		bool isLocked = skill.IsLocked();

		LockParent.SetActive(isLocked);
		ProgressText.gameObject.SetActive(!isLocked);

		if(isLocked)
		{
			// The lock label checks in this order: required rank first, then a live event, then
			// the buy label.
			if (skill.UnlockedByProfileLevel)
			{
				LockedText.text = string.Format("{0} {1}", Localizer.text("LEVEL_PREFIX"), skill.GetRequiredRankNumber());
			}
			else if (skill.IsOnInProgressLiveEventNow())
			{
				LockedText.text = Localizer.text("LIVE_EVENTS");
			}
			else
			{
				LockedText.text = Localizer.text("BUY_BUTTON");
			}
		}

		Color grayedOut = new Color(0.7f, 0.7f, 0.7f);

		IconImage.material = isLocked ? grayedOutMaterial : null;
		IconImage.color = isLocked ? grayedOut : Color.white;

		if(!isLocked)
		{
			LevelText.text = string.Format("{0} {1}", Localizer.text("LEVEL_PREFIX"), currentLevel + 1);
		}
		LevelText.enabled = !isLocked;

		RarityFrame.color = specs.DarkColour;

		// For example, 50 of 50 tokens at level 2 out of a highest level of 4 shows the upgrade
		// notification and a green bar.
		bool hasToUpgrade = (tokensCount >= reqTokens) && (currentLevel < levelCount);

		UpgradeNotification.SetActive(hasToUpgrade);
		ProgressBarFill.color = hasToUpgrade ? new Color(0.2f, 0.67f, 0.06f) : new Color(0.1f, 0.5f, 0.8f);
		ProgressText.color = isLocked ? grayedOut : Color.white;
		ProgressBar.SetActive(!isLocked);
	}

	public void SetEquipped(bool equipped)
	{
		if(equipped)
		{
			EquippedCircle.Select();
		}
		else
		{
			EquippedCircle.Deselect();
		}
	}
}

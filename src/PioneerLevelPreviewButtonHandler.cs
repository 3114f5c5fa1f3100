/*
 * Menu button showing the player's experience, the fill toward the next level, and a hint while a
 * rank reward is unclaimed. refreshApperance reads everything from GameData. It runs on enable,
 * whenever player XP changes, and whenever the menu's active panel changes. The subscriptions are
 * added in OnEnable and removed in OnDisable.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PioneerLevelPreviewButtonHandler : MonoBehaviour
{
    public Image LevelProgressFill;
    public Text LevelProgressText;
    public GameObject RankReadyToClaimHint;
    public MenuPanelsManager MenuPanelsManager;
    public MenuPanel RanksPanel;

    private void refreshApperance()
    {
        var currentLevel = GameData.Instance.getPioneerLevels();
        var currentLevelNumber = GameData.Instance.getPlayerLevel();


        LevelProgressText.text = GameData.Instance.GetExperience().ToString();
        // When the player level equals the level count, the bar is full. Otherwise the fill is
        // current XP over the experience needed for the next level; for example, 150 of 300 gives
        // 0.5.
        if( currentLevelNumber == currentLevel.Levels.Count )
        {
            LevelProgressFill.fillAmount = 1f;
        }
        else
        {
            var currentXp = GameData.Instance.getPlayerXp();
            var targetAmount = GameData.Instance.GetExperienceToLevel( currentLevelNumber + 1 );
            LevelProgressFill.fillAmount = ( float ) currentXp / ( float ) targetAmount;
        }

        // The hint appears only after the tutorial and only while the player level is above the
        // last claimed level.
        RankReadyToClaimHint.SetActive( GameData.Instance.isTutorialCompleted() && GameData.Instance.getPlayerLevel() > GameData.Instance.getPlayerProgressionClaimedLevelNumber() );
    } //End of refreshApperance(void)

    private void onNotificationStatusChanged( int obj )
    {
        this.refreshApperance();
    }

    private void onActivePanelChanged( MenuPanel activePanel )
    {
        this.refreshApperance();

        // Opening the ranks panel hides the hint after the refresh has set it.
        if( activePanel == this.RanksPanel )
        {
            if( RankReadyToClaimHint.activeInHierarchy )
            {
                RankReadyToClaimHint.SetActive( false );
            }
        }
    }//End of onActivePanelChanged( MenuPanel )

    private void onRankProgressChanged()
    {
        this.refreshApperance();
    }

    private void onPlayerXpChanged()
    {
        this.refreshApperance();
    } //End of onPlayerXpChanged()

    public void OnEnable()
    {
        this.refreshApperance();
        GameData.Instance.PlayerXpChanged += this.onPlayerXpChanged;
        this.MenuPanelsManager.ActivePanelChanged += this.onActivePanelChanged;
    }

    public void OnDisable()
    {
        // The bool cast checks whether the GameData object still exists, since it can already be
        // destroyed when this runs during teardown.
        if( ( bool )GameData.Instance )
        {
            GameData.Instance.PlayerXpChanged -= this.onPlayerXpChanged;
        }
        this.MenuPanelsManager.ActivePanelChanged -= this.onActivePanelChanged;
    }
}

using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Failure screen of a campaign mission. Activated by LevelController as the revive popup, it
/// offers one revive (a stored revive, an ad or gems) or giving up, which runs the callback passed
/// to SetCancel; showFailureScreen shows the final fail panel with retry and back to menu.
/// </summary>
public class FailureScreenHandler : MonoBehaviour
{
    [SerializeField] private GameObject revivePanel;
    [SerializeField] private GameObject failPanel;
    [SerializeField] private GameObject tipGameObject;

    [SerializeField] private DelayedButton backToMenuButton;
    [SerializeField] private DelayedButton repeatMissionButton;
    [SerializeField] private DelayedButton giveUpButton;
    [SerializeField] private DelayedButton reviveForAdButton;
    [SerializeField] private DelayedButton reviveForUsableRevivesButton;
    [SerializeField] private DelayedButton reviveForGemsButton;
    [SerializeField] private Text reviveForGemsButtonAmountText;

    private Action _onCancel;
    private bool _listenersAdded;
    private bool _isFailureShown;
    private bool _isReviveShown;
    private int _reviveForHCAmount;

    private void Awake()
    {
        addListeners();
    }

    /// <summary>
    /// LevelController opens the revive offer by calling SetCancel and then activating this
    /// object; once the final fail panel is shown, activating it again offers nothing.
    /// </summary>
    private void OnEnable()
    {
        if (!_isFailureShown && _onCancel != null)
        {
            showReviveOffer();
        }
    }

    /// <summary>
    /// Like the results screen, an object left active in the scene hides itself until it is used.
    /// </summary>
    private void Start()
    {
        if (!_isFailureShown && !_isReviveShown)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The callback runs once, when the player gives up instead of reviving.
    /// </summary>
    public void SetCancel(Action onCancel)
    {
        _onCancel = onCancel;
    }

    private void addListeners()
    {
        if (_listenersAdded) return;
        _listenersAdded = true;

        backToMenuButton.onClick.AddListener(backToMenuButtonCallback);
        repeatMissionButton.onClick.AddListener(repeatMissionButtonCallback);
        giveUpButton.onClick.AddListener(giveUpButtonCallback);
        reviveForAdButton.onClick.AddListener(reviveForAdButtonCallback);
        reviveForGemsButton.onClick.AddListener(reviveForGemsButtonCallback);
        reviveForUsableRevivesButton.onClick.AddListener(reviveForUsableRevivesButtonCallback);
    }

    private void showReviveOffer()
    {
        // Read from Swrve with the default of 5 gems, the same attribute the live event fail
        // screen uses.
        _reviveForHCAmount = SWRVE.GetPlatformSpecificResourceAttribute<int>("AdsRewardedVideos", "GemsForRevive", 5);
        reviveForGemsButtonAmountText.text = _reviveForHCAmount.ToString();

        failPanel.SetActive(false);
        revivePanel.SetActive(true);
        giveUpButton.gameObject.SetActive(true);
        reviveForAdButton.gameObject.SetActive(false);
        reviveForGemsButton.gameObject.SetActive(false);
        reviveForUsableRevivesButton.gameObject.SetActive(false);

        // A stored revive takes priority, then the ad, then gems.
        if (GameData.Instance.getUsableRevives() > 0)
        {
            LevelController.Instance.usableRevivesCounter.ShowCurrencyCounter();
            reviveForUsableRevivesButton.gameObject.SetActive(true);
        }
        else if (AdsManager.inst.IsAdsReady(AdsPos.Revive) && !GameData.Instance.IsRewardedVideoDisabledForGems(_reviveForHCAmount))
        {
            reviveForAdButton.gameObject.SetActive(true);
            GameData.Instance.RecordPotencialRewardedVideo();
        }
        else
        {
            LevelController.Instance.hcCounter.ShowCurrencyCounter();
            reviveForGemsButton.gameObject.SetActive(true);
        }

        revivePanel.transform.localScale = Vector3.one * 2.5f;
        revivePanel.transform.DOScale(1f, 0.35f).SetEase(DOTweenModuleUtils.SpringFunction);
        GameData.Instance.pushWindowOnStack(gameObject);
        GameData.Instance.setAndroidBackButtonAction(giveUpButtonCallback);
        _isReviveShown = true;
    }

    private void hideReviveOffer()
    {
        if (!_isReviveShown) return;
        _isReviveShown = false;

        LevelController.Instance.hcCounter.HideCounter();
        LevelController.Instance.usableRevivesCounter.HideCounter();
        revivePanel.SetActive(false);
        GameData.Instance.popLastWindowFromStack();
        GameData.Instance.disableAndroidBackButton();
    }

    public void showFailureScreen()
    {
        _isFailureShown = true;
        hideReviveOffer();
        gameObject.SetActive(true);

        revivePanel.SetActive(false);
        giveUpButton.gameObject.SetActive(false);
        reviveForAdButton.gameObject.SetActive(false);
        reviveForGemsButton.gameObject.SetActive(false);
        reviveForUsableRevivesButton.gameObject.SetActive(false);

        failPanel.SetActive(true);
        backToMenuButton.gameObject.SetActive(true);
        repeatMissionButton.gameObject.SetActive(true);
        // The tip pops in 3 s after the panel.
        tipGameObject.transform.localScale = Vector3.zero;
        tipGameObject.transform.DOScale(1f, 0.35f).SetEase(DOTweenModuleUtils.SpringFunction).SetDelay(3f);

        GameData.Instance.setRootWindowOnStack(gameObject);
        GameData.Instance.setAndroidBackButtonAction(backToMenuButtonCallback);

        // The success path runs these from the results screen; a failed run ends here.
        LevelController.Instance.endGameEvents();
        GameData.Instance.savePlayerData(true);
        AudioManager.Instance.playSound(SoundIds.SOUND_RESULTS_PANEL_SHOW);
    }

    private void giveUpButtonCallback()
    {
        hideReviveOffer();

        Action onCancel = _onCancel;
        _onCancel = null;
        if (onCancel != null)
        {
            onCancel();
        }
        else
        {
            showFailureScreen();
        }
    }

    private void reviveForAdButtonCallback()
    {
        // Only a finished ad revives; with no ad to play the offer falls back to gems.
        AdsManager.inst.PlayAds(AdsPos.Revive, () =>
        {
            GameData.Instance.RecordRewardedVideoWatch();
            revivePlayer();
        },
        null,
        () =>
        {
            reviveForAdButton.gameObject.SetActive(false);
            reviveForGemsButton.gameObject.SetActive(true);
            LevelController.Instance.hcCounter.ShowCurrencyCounter();
        });
    }

    private void reviveForGemsButtonCallback()
    {
        // With too few gems nothing is spent and the offer stays open.
        if (GameData.Instance.getGems() < _reviveForHCAmount)
        {
            LevelController.Instance.hcCounter.ShowLackOfCurrency();
            return;
        }

        GameData.Instance.spendGems(_reviveForHCAmount);
        revivePlayer();
    }

    private void reviveForUsableRevivesButtonCallback()
    {
        GameData.Instance.SpendUsableRevive();
        revivePlayer();
    }

    /// <summary>
    /// Respawns the player where they died and resumes play; the cancel callback is dropped.
    /// </summary>
    private void revivePlayer()
    {
        _onCancel = null;
        hideReviveOffer();
        gameObject.SetActive(false);

        GameData.Instance.recordRevive();
        GameObject player = LevelController.Instance.player;
        player.GetComponent<PlayerController>().respawnPlayer(player.transform.position);
        LevelController.Instance.resumeGame();
    }

    private static void backToMenuButtonCallback()
    {
        // Ignored while a scene transition runs, so repeated taps start only one.
        if (TransitionManager.Instance.isTransitioning()) return;
        BattlePassManager.Instance.MissionResultsScreenDataProcessing(false);

        GameData.Instance.incrementFailuresForPopupOfferCount();
        GameData.Instance.GameSession.ReturnedToMenuAfterFailure = true;
        GameData.Instance.disableAndroidBackButton();
        LevelController.Instance.hcCounter.HideCounter();

        Time.timeScale = 1;
        GameData.Instance.Player.RestoreTrial();
        TransitionManager.Instance.transitionTo("MainMenu");
    }

    private static void repeatMissionButtonCallback()
    {
        if (TransitionManager.Instance.isTransitioning()) return;
        BattlePassManager.Instance.MissionResultsScreenDataProcessing(false);

        GameData.Instance.incrementFailuresForPopupOfferCount();
        GameData.Instance.disableAndroidBackButton();
        LevelController.Instance.hcCounter.HideCounter();

        Time.timeScale = 1;
        TransitionManager.Instance.transitionTo("Game");
    }
}

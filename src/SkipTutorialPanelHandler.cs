/*
 * Panel offering to continue or skip the basic gameplay tutorial. On enable it replaces the
 * Android back button action with a no-op and reads the soft-currency reward from a SWRVE resource
 * attribute, which defaults to 100, showing it only when positive. Continue grants that reward
 * only to a player with no coins before resuming the tutorial. Either choice hides the panel, and
 * SetTutorialBasicGameplayReference must be called before any click.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkipTutorialPanelHandler : MonoBehaviour
{
    [Header("References")]
    public GameObject ContinueRewardSectionRef;
    public Image ContinueRewardIconRef;
    public Text ContinueRewardAmountTextRef;

    [Header("Rewards Icons")]
    public Sprite ScIcon;
    public Sprite HcIcon;

    bool _reward = false;
    GameCurrency _rewardType;
    int _scAmount = 0;

    TutorialBasicGameplay _tutorialBasicGameplay;

    private void OnEnable()
    {
        // A no-op action makes the back button do nothing while the panel is open.
        AndroidBackButtonManager.Instance.SetAndroidBackButton(() => { });

        _scAmount = SWRVE.GetResourceAttribute<int>("SkipTutorial", "SkipTutorialSCAmount", 100);
        if (_scAmount > 0)
        {
            _reward = true;
            ContinueRewardAmountTextRef.text = _scAmount.ToString();
            ContinueRewardIconRef.sprite = ScIcon;
        }
        else
        {
            _reward = false;
        }
    }

    private void OnDisable()
    {
        AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
    }

    public void ContinueClicked()
    {
        // The reward is paid only when the player's coins are exactly 0, so a player who already
        // has coins gets nothing.
        if (_reward && _scAmount > 0 && GameData.Instance.getCoins() == 0)
        {
            GameData.Instance.recordCollectible(GameCurrency.COINS, _scAmount, CoinsSources.TUTORIAL_CONTINUE);
        }
        _tutorialBasicGameplay.ContinueTutorial();
        // Deactivating runs OnDisable, which sets the back button action back to null.
        gameObject.SetActive(false);
    }

    public void SkipClicked()
    {
        _tutorialBasicGameplay.SkipTutorial();
        gameObject.SetActive(false);
    }

    public void SetTutorialBasicGameplayReference(TutorialBasicGameplay reference)
    {
        _tutorialBasicGameplay = reference;
    }
}

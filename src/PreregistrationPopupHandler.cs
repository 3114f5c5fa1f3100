/*
 * Shows a preregistration reward of set coin and gem amounts and grants it on claim. The back
 * button also claims the reward, and the tutorial hand is hidden while the popup is open.
 */
using UnityEngine;
using UnityEngine.UI;

public class PreregistrationPopupHandler : MonoBehaviour
{
    public int coinsRewardValue;
    public int gemsRewardValue;
    public Text coinsValueText;
    public Text gemsValueText;

    private Vector3 _tutorialHandScale;

    private void OnEnable()
    {
        GameData.Instance.setAndroidBackButtonAction(ClaimReward);
        // The hand's scale is saved and zeroed here, then restored in OnDisable.
        _tutorialHandScale = TutorialManager.Instance.TutorialHandHandler.handRoot.transform.localScale;
        TutorialManager.Instance.TutorialHandHandler.handRoot.transform.localScale = Vector3.zero;
        coinsValueText.text = coinsRewardValue.ToString();
        gemsValueText.text = gemsRewardValue.ToString();
    }

    private void OnDisable()
    {
        TutorialManager.Instance.TutorialHandHandler.handRoot.transform.localScale = _tutorialHandScale;
        GameData.Instance.setAndroidBackButtonAction(null);
    }

    public void ClaimReward()
    {
        GameData.Instance.addCoins(coinsRewardValue, "PreregistrationReward", true);
        GameData.Instance.addGems(gemsRewardValue, "PreregistrationReward", true);
        GameData.Instance.setPreregistartionRewardPending(false);
        GameData.Instance.savePlayerData();

        // Deactivating first runs OnDisable, which restores the hand and clears the back action,
        // before the next tutorial or popup is checked.
        gameObject.SetActive(false);
        
        MenuStateManager.Instance.checkForTutorialsAndPopups();
    }
}

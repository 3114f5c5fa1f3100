/*
 * Builds a horizontally scrolling row of challenge containers from the battle pass manager and
 * shows the current challenge's progress and the VIP state. It rebuilds whenever the manager
 * raises BattlePassDataRefreshed while enabled. OnEnable refreshes once, subscribes, updates the
 * notification badge and, after the frame ends, scrolls to the current slot. Containers call back
 * through ClaimReward, which opens the claim panel for one slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChallengesPanelHandler : MonoBehaviour {
    [Header ("Settings")]
    public float StartPoint;
    public float ElementOffset = 488;
    private List<ChallengeContainerHandler> _containerHandlers = new List<ChallengeContainerHandler> ();
    private RectTransform _scrollContentTransform;

    [Header ("References")]
    public ScrollRect ScrollRectRef;
    public ScrollToObjectHandler ScrollToObjectHandlerRef;
    public ChallengesNotificationHandler ChallengesNotificationHandlerRef;
    public GameObject ContentRef;
    public ChallengeContainerHandler ChallengeContainerPrefab;
    public Text CurrentObjectiveHeaderTextRef;
    public Text CurrentChallengeTextRef;
    public Text CurrentChallengeValueRef;
    public GameObject CurrentObjectiveContainer;
    public GameObject CurrentObjectiveProgressElementContainerRef;
    public GameObject ClaimYourRewardsContainer;
    public Image CurrentChallengeProgressImageRef;

    public BuyBattlePassPopupHandler BuyBattlePassPopupHandlerRef;
    public ChallengeRewardClaimPanelHandler ChallengeRewardClaimPanelHandlerRef;

    public GameObject BuyButton;
    public Text ActivateText;
    public Text ActivatedText;
    public Image ActivatedImage;

    public void ShowBattlePassPopup () {
        BuyBattlePassPopupHandlerRef.gameObject.SetActive (true);
    }

    void OnEnable () {
        // The content transform is cached before the first refresh, which places the containers
        // inside it.
        _scrollContentTransform = ContentRef.GetComponent<RectTransform> ();
        DataChangeRefresh ();
        BattlePassManager.Instance.BattlePassDataRefreshed += DataChangeRefresh;
        ChallengesNotificationHandlerRef.UpdateNotificationStatus ();
        StartCoroutine (DelayedScrolltoObject ());
    }

    private IEnumerator DelayedScrolltoObject () {
        // Waiting for the end of the frame lets the containers placed during this frame settle
        // before scrolling to one.
        yield return new WaitForEndOfFrame ();
        int currentSlotIndex = BattlePassManager.Instance.GetCurrentSlotIndex ();
        // A slot index of -1, used when no challenge is current, or one beyond the built
        // containers skips scrolling.
        if (currentSlotIndex >= 0 && currentSlotIndex < _containerHandlers.Count) {
            ScrollToObjectHandlerRef.ScrollHorizontally (_containerHandlers[currentSlotIndex].gameObject.GetComponent<RectTransform> ());
        }
    }

    void OnDisable () {
        if (BattlePassManager.Instance != null) {
            BattlePassManager.Instance.BattlePassDataRefreshed -= DataChangeRefresh;
        }
    }

    private void DataChangeRefresh () {
        RedrawContainersIfNeeded ();
        UpdateCurrentChallenge ();
        // VIP status hides the buy button and the activate text and shows the activated text and
        // image.
        BuyButton.SetActive(!GameData.Instance.GetBattlePassVip());
        ActivateText.gameObject.SetActive(!GameData.Instance.GetBattlePassVip());
        ActivatedText.gameObject.SetActive(GameData.Instance.GetBattlePassVip());
        ActivatedImage.gameObject.SetActive(GameData.Instance.GetBattlePassVip());
    }

    private void UpdateCurrentChallenge () {
        // An index of -1 means no challenge is in progress, so the claim-your-rewards prompt
        // replaces the progress display.
        if (BattlePassManager.Instance.GetCurrentSlotIndex () != -1) {
            ChallengeData challengeData = BattlePassManager.Instance.GetCurrentChallengeData ();
            // LockitId serves as a format string, with the target value as argument {0}.
            CurrentChallengeTextRef.text = string.Format (challengeData.Level.LockitId, challengeData.Level.TargetValue);
            CurrentChallengeValueRef.text = string.Format ("{0}/{1}", challengeData.CurrentValue, challengeData.Level.TargetValue);
            // The float cast keeps the ratio fractional: 3 of 10 gives a fill of 0.3.
            CurrentChallengeProgressImageRef.fillAmount = (float)challengeData.CurrentValue / challengeData.Level.TargetValue;
            CurrentObjectiveProgressElementContainerRef.SetActive (true);
            CurrentObjectiveContainer.SetActive (true);
            ClaimYourRewardsContainer.SetActive (false);
        } else {
            CurrentObjectiveContainer.SetActive (false);
            CurrentObjectiveProgressElementContainerRef.SetActive (false);
            ClaimYourRewardsContainer.SetActive (true);
        }
    }

    private void RedrawContainersIfNeeded () {
        //Ensure the list is initalized before we have a listener, to prevent endless recursion.
        BattlePassManager.Instance.Initialize ();
        int currentChallengesCount = BattlePassManager.Instance.GetCurrentChallengesCount ();
        bool isChallengeObjectCountMatchingWithContaners = false;
        // Existing containers are reused only when their count equals the challenge count;
        // otherwise all are destroyed and rebuilt. So 3 containers for 5 challenges become 5 new
        // ones, while 5 for 5 are refilled in place.
        if (_containerHandlers.Count > 0) {
            if (_containerHandlers.Count != currentChallengesCount) {
                for (int i = 0; i < _containerHandlers.Count; i++) {
                    // Entries may already be destroyed objects, which compare equal to null.
                    if (_containerHandlers[i] != null) {
                        Destroy (_containerHandlers[i].gameObject);
                    }
                }
                _containerHandlers.Clear ();
            }
            isChallengeObjectCountMatchingWithContaners = _containerHandlers.Count == currentChallengesCount;
        }
        int challengeElementsCount = BattlePassManager.Instance.GetCurrentChallengesCount ();
        for (int i = 0; i < challengeElementsCount; i++) {
            ChallengeData challengeData = BattlePassManager.Instance.GetChallengeData (i);
            ChallengeContainerHandler containerHandler;
            if (isChallengeObjectCountMatchingWithContaners) {
                containerHandler = _containerHandlers[i];
            } else {
                containerHandler = GameObject.Instantiate<ChallengeContainerHandler> (ChallengeContainerPrefab, _scrollContentTransform).GetComponent<ChallengeContainerHandler> ();
                containerHandler.SetChallengesPanelHandlerReference (this);
                _containerHandlers.Add (containerHandler);
            }
            // The last flag marks the final container in the row.
            containerHandler.SetContainerData (i, challengeData, i == challengeElementsCount - 1);
        }
        for (int i = 0; i < _containerHandlers.Count; i++) {
            RectTransform containerRectTransform = _containerHandlers[i].GetComponent<RectTransform> ();
            // Containers sit ElementOffset apart from the left while keeping their own y: with
            // 488, slot 2 is at x = 976.
            containerRectTransform.anchoredPosition = new Vector2 (i * ElementOffset, containerRectTransform.anchoredPosition.y);
        }

        float width = _containerHandlers.Count * ElementOffset;
        _scrollContentTransform.sizeDelta = new Vector2 (width, _scrollContentTransform.sizeDelta.y);
        float viewPortWidth = _scrollContentTransform.parent.GetComponent<RectTransform> ().rect.width;
        // Scrolling is enabled only when the row is wider than the content's parent viewport. Five
        // containers at 488 make 2440 units, so a 2000-wide viewport scrolls.
        ScrollRectRef.enabled = _scrollContentTransform.rect.width > viewPortWidth;
    }

    public void ClaimReward (int slotIndex, bool isVip) {
        ChallengeData challengeData = BattlePassManager.Instance.GetChallengeData (slotIndex);
        // The level's VipReward is shown for VIP and BasicReward otherwise, and the slot index is
        // passed along with it.
        ChallengeRewardClaimPanelHandlerRef.SetReward (slotIndex, isVip, isVip ? challengeData.Level.VipReward : challengeData.Level.BasicReward);
        ChallengeRewardClaimPanelHandlerRef.gameObject.SetActive (true);
    }
}

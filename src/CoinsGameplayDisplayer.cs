/*
 * Slides a coin counter on screen when coins are recorded and slides it back after four seconds
 * with no new coins. currentCoinsValue holds the running total, while tailCoinsValue is the number
 * shown, which a tween counts toward the total after a 0.5 s delay. Update checks the last-change
 * timestamp every frame to decide when to hide.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CoinsGameplayDisplayer : MonoBehaviour
{
    [SerializeField] private Text amountText;

    private RectTransform rectTransform;

    private bool isShown;

    private int currentCoinsValue, tailCoinsValue;
    private float lastValueChangedTimestamp;
    private float startAnchoredPositionY;

    private void Awake()
    {
        currentCoinsValue = 0;
        isShown = false;
        rectTransform = GetComponent<RectTransform>();
        // Stored so that hiding returns the panel to its layout position, while showing moves it
        // to Y 0.
        startAnchoredPositionY = rectTransform.anchoredPosition.y;

        GameData.Instance.CoinCollectibleRecorded += onCoinsAmountChanged;
    }

    private void OnDestroy()
    {
        if (GameData.Instance != null)
        {
            GameData.Instance.CoinCollectibleRecorded -= onCoinsAmountChanged;
        }
    }

    private void Update()
    {
        // Nothing happens while hidden or within 4 s of the last change. For example, a change at
        // t=10 keeps the counter shown until t=14.
        if (!isShown || Time.time < lastValueChangedTimestamp + 4f)
        {
            return;
        }

        isShown = false;
        rectTransform.DOAnchorPosY(startAnchoredPositionY, 0.5f);
    }
    
    private void onCoinsAmountChanged(int amount)
    {
        currentCoinsValue += amount;
        lastValueChangedTimestamp = Time.time;

        // The getter reads tailCoinsValue when the tween starts, so each new tween continues from
        // the number currently shown.
        DOTween.To(() => tailCoinsValue, setNewTailCoinsValue, currentCoinsValue, 0.5f).SetDelay(0.5f);

        if (isShown)
        {
            return;
        }

        // Kills any hide slide still running on the rect before sliding in.
        rectTransform.DOKill();
        rectTransform.DOAnchorPosY(0, 0.5f);
        isShown = true;
    }

    private void setNewTailCoinsValue(int newValue)
    {
        tailCoinsValue = newValue;
        amountText.text = NumberToStringPool.Get[tailCoinsValue];
    }

}

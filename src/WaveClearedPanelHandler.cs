/*
 * Plays the wave-cleared panel and its optional reward icon. Enabling the object starts a fixed
 * timeline: scale eases from 2 to 1 over 1 s, alpha fades in over 0.5 s and fades out over 0.3 s
 * starting at 1.7 s, and particle emission stops after the 1250 ms wait. After the 3000 ms wait
 * the object deactivates itself and sets IsReady. SetReward, called separately, picks the sprite
 * and amount text and reveals the icon with a shrinking spring tween.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.UI;

public class WaveClearedPanelHandler : MonoBehaviour
{
    public bool IsReady { get; private set; }

    private CanvasGroup PanelCanvasGroup;
    private CanvasGroup RewardCanvasGroup;

    public GameObject Reward;
    public Image RewardIcon;
    public Text[] RewardAmountTexts;
    public ParticleSystem[] Particles;

    public Sprite rewardIconCoins;
    public Sprite rewardIconGems;
    public Sprite rewardIconRankPoints;
    public Sprite rewardIconKeyA;
    public Sprite rewardIconKeyB;
    public Sprite rewardIconKeyC;

    RewardItem RewardToShow;

    /// <summary>
    /// When AlreadyWon is true, the reward container and the icon are hidden and nothing else
    /// changes. Chest is read only for REWARD_CHEST, and a type not listed keeps the previous
    /// sprite.
    /// </summary>
    public void SetReward(RewardType RewardType, int RewardAmount, TokenCurrencyChest Chest, bool AlreadyWon = false)
    {
        if (AlreadyWon == false)
        {
            foreach (Text t in RewardAmountTexts)
                t.text = "x" + RewardAmount;

            switch (RewardType)
            {
                case RewardType.REWARD_COINS:
                    RewardIcon.sprite = rewardIconCoins;
                    break;
                case RewardType.REWARD_GEMS:
                    RewardIcon.sprite = rewardIconGems;
                    break;
                case RewardType.REWARD_TROPHIES:
                    RewardIcon.sprite = rewardIconRankPoints;
                    break;
                case RewardType.REWARD_CHEST:
                    RewardIcon.sprite = Chest.ChestIcon;
                    break;
                case RewardType.REWARD_KEYS:
                    // tileOrderValue is clamped to the range 1 to 3, so 0 picks key A and 5 picks
                    // key C, and the default branch is never reached.
                    switch(Mathf.Clamp(GameData.Instance.getSessionTournament().tileOrderValue, 1, 3))
                    {
                        case 1:
                            RewardIcon.sprite = rewardIconKeyA;
                            break;
                        case 2:
                            RewardIcon.sprite = rewardIconKeyB;
                            break;
                        case 3:
                            RewardIcon.sprite = rewardIconKeyC;
                            break;
                        default:
                            break;
                    }
                    
                    break;
            }

            Reward.SetActive(true);
            // The icon starts hidden so that ShowRewardIcon can reveal it after its 300 ms wait.
            RewardIcon.gameObject.SetActive(false);
            StartCoroutine(ShowRewardIcon());
        }
        else
        {
            Reward.SetActive(false);
            RewardIcon.gameObject.SetActive(false);
        }
    }

    public void Awake()
    {
        PanelCanvasGroup = GetComponent<CanvasGroup>();
        // RewardIcon must carry a CanvasGroup, because the alpha tween fades it together with the
        // panel.
        RewardCanvasGroup = RewardIcon.GetComponent<CanvasGroup>();
    }

    public void SetReady()
    {
        IsReady = true;
    }

    public void OnEnable()
    {
        // Cleared on every enable so callers wait again for this showing; HideIt or SetReady set
        // it back to true.
        IsReady = false;

        DOTween.To(WaveCompleteScaleUpdate, 2, 1, 1f).SetEase(Ease.OutExpo);

        DOTween.To(WaveCompleteAlphaUpdate, 0, 1, 0.5f).SetEase(Ease.OutExpo);
        // The delay starts the fade-out after the 0.5 s fade-in has finished, so the panel is
        // invisible by 2 s, before HideIt deactivates it.
        DOTween.To(WaveCompleteAlphaUpdate, 1, 0, 0.3f).SetEase(Ease.OutExpo).SetDelay(1.7f);

        StartCoroutine(StopParticles());
        StartCoroutine(HideIt());
    }

    void WaveCompleteScaleUpdate(float Value)
    {
        gameObject.transform.localScale = new Vector3(Value, Value, Value);
    }

    void WaveCompleteAlphaUpdate(float Value)
    {
        PanelCanvasGroup.alpha = Value;
        RewardCanvasGroup.alpha = Value;
    }

    IEnumerator StopParticles()
    {
        yield return CoroutineUtils.Realtime.WaitFor1250Ms;

        // StopEmitting lets particles that were already emitted finish their lifetime instead of
        // vanishing.
        foreach (ParticleSystem p in Particles)
            if (p != null)
                p.Stop(false, ParticleSystemStopBehavior.StopEmitting);
    }

    IEnumerator HideIt()
    {
        yield return CoroutineUtils.Realtime.WaitFor3000Ms;

        gameObject.SetActive(false);

        IsReady = true;
    }

    IEnumerator ShowRewardIcon()
    {
        yield return CoroutineUtils.Realtime.WaitFor300Ms;
        RewardIcon.gameObject.SetActive(true);
        Vector3 IconScale = RewardIcon.transform.localScale;
        // The original scale is saved first so the tween returns to it from triple size. The true
        // flag makes the tween ignore Time.timeScale.
        RewardIcon.transform.localScale = Vector3.one * 3;
        RewardIcon.transform.DOScale(IconScale, 0.4f).SetEase(DOTweenModuleUtils.SpringFunction).SetUpdate(UpdateType.Normal, true);
    }

    private class RewardItem
    {
        public RewardType rewardType;
        public int rewardAmount;
        public TokenCurrencyChest chest;

        public RewardItem(RewardType type, int amount, TokenCurrencyChest tokenChest)
        {
            rewardType = type;
            rewardAmount = amount;
            chest = tokenChest;
        }
    }
}

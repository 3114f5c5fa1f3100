/*
 * Runs one shop slot that sells a bundle of tokens for a skill, either for coins or by watching a
 * rewarded ad. Awake creates the card visual and gives it a bobbing motion. It also reads rarity
 * frequencies and an unlock threshold from SWRVE, using keys prefixed with the object's name.
 * Outside code sets the skill, base cost, bundle size and ad mode. Refresh then works out the lock
 * state, the token count, the price and which buttons show; it runs on enable and on every
 * GameData.TokensAdded event. Both purchase paths grant tokens, play a scale pop and fireworks,
 * and save.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;


public class ShopCardHandler : MonoBehaviour
{
    /// <summary>
    /// Inspector values act as defaults; Awake overrides them with SWRVE keys such as
    /// "&lt;name&gt;_CommonFrequency".
    /// </summary>
    [Header("Cards Frequency")]
    public float CommonCardFrequency;
    public float RareCardFrequency;
    public float EpicCardFrequency;
    public float GalacticCardFrequency;

    [Header(" ")]
    public GameObject adButton;
    public GameObject BuyCardButton;
    public Text PriceText;
    public GameObject SkillCardPrefab;
    public int CardIndex;
    public GameObject LockedCardContainer;
    public Text AmountOfCardsToUlockText;

    private SkillCardHandler cardHandler;
    private Dictionary<RarityIds, float> raritiesFrequencies;

    private int shopAmount;
    /// <summary>
    /// Price for the current amountOfTokens, scaled in Refresh from baseCardsCost, which is the
    /// price of a full shopAmount bundle.
    /// </summary>
    private int cardsCost;
    private int baseCardsCost;
    private Skill skill;
    /// <summary>
    /// Tokens granted per purchase. It stays zero until Refresh runs with a skill assigned.
    /// </summary>
    private int amountOfTokens;
    private GameObject skillCard;
    /// <summary>
    /// Number of bought cards needed to unlock this slot. It stays 0 (always unlocked) unless SWRVE
    /// supplies a value.
    /// </summary>
    private int amountOfCardsToUnlock;
    private bool isAdBtn;

    public event Action<ShopCardHandler> BundleBought;

    protected virtual void Awake()
    {
        adButton.SetActive(false);
        skillCard = Instantiate(SkillCardPrefab, transform, false);
        skillCard.transform.SetAsFirstSibling();
        
        var sineMovement = skillCard.AddComponent<SineMovement>();
        // Staggers each card's bobbing by 0.5 per index (index 2 gives 1.0), so neighbouring cards
        // do not move in step.
        sineMovement.TimeOffset = 0.5f * CardIndex;
        sineMovement.SinePeroid = 2f;
        sineMovement.MaxPositionOffset = new Vector3(0, 3, 0);

        cardHandler = skillCard.GetComponent<SkillCardHandler>();

        CommonCardFrequency = SWRVE.GetResourceAttribute("ShopCards", name + "_CommonFrequency", CommonCardFrequency);
        RareCardFrequency = SWRVE.GetResourceAttribute("ShopCards", name + "_RareFrequency", RareCardFrequency);
        EpicCardFrequency = SWRVE.GetResourceAttribute("ShopCards", name + "_EpicFrequency", EpicCardFrequency);
        GalacticCardFrequency = SWRVE.GetResourceAttribute("ShopCards", name + "_GalacticFrequency", GalacticCardFrequency);

        amountOfCardsToUnlock = SWRVE.GetResourceAttribute("ShopCards", name + "_SlotLockedCardsAmount", amountOfCardsToUnlock);

        // Built after the SWRVE overrides, so it holds the final values. Later changes to the
        // public fields do not update it.
        raritiesFrequencies = new Dictionary<RarityIds, float>
        {
            { RarityIds.COMMON, CommonCardFrequency },
            { RarityIds.RARE, RareCardFrequency },
            { RarityIds.EPIC, EpicCardFrequency },
            { RarityIds.GALACTIC, GalacticCardFrequency }
        };
    }

    public Dictionary<RarityIds, float> GetRaritiesFrequencies()
    {
        return raritiesFrequencies;
    }
    
    public void SetSkill(Skill targetSkill)
    {
        skill = targetSkill;
        cardHandler.setSkill(targetSkill);
    }
    
    /// <summary>
    /// The ad button appears only if ad mode is requested and a FreeCard ad is ready. isAdBtn is
    /// stored regardless, so Refresh still uses ad mode later.
    /// </summary>
    public void SetAd(bool isAd)
    {
        isAdBtn = isAd;
        if(isAd && AdsManager.inst.IsAdsReady(AdsPos.FreeCard)){
            adButton.SetActive(true);
            BuyCardButton.SetActive(false);
        }
        else{
            adButton.SetActive(false);
            BuyCardButton.SetActive(true);
        }
    }

    public Skill GetSkill()
    {
        return skill;
    }

    /// <summary>
    /// Sets both the base and the current price. Refresh rescales the current price from the base.
    /// </summary>
    public void SetCardCost(int cardCost)
    {
        cardsCost = cardCost;
        baseCardsCost = cardCost;
        PriceText.text = cardCost.ToString();
    }

    public void SetCardAmount(int amount)
    {
        shopAmount = amount;
    }
    
    /// <summary>
    /// Maps a rarity to the label used in the analytics purchase name; callers pass
    /// skill.UpgradePrices as the rarity.
    /// </summary>
    private static string GetRarityString(RarityIds priceIds)
    {
        switch(priceIds)
        {
            case RarityIds.COMMON:
                return "Common";
            case RarityIds.EPIC:
                return "Epic";
            case RarityIds.GALACTIC:
                return "Galactic";
            case RarityIds.RARE:
                return "Rare";
            default:
                return "OtherRarity";
        }
    }

    /// <summary>
    /// After spending coins, it raises the bought-card count, which can unlock other slots through
    /// IsSlotLocked, and then adds the tokens. DOKill stops any running tween so a repeat tap
    /// restarts the pop from 0.85 scale to full size.
    /// </summary>
    public void BuyCardClicked()
    {
        if (GameData.Instance.getCoins() >= cardsCost)
        {
            GameData.Instance.spendCoins(cardsCost);
            GameData.Instance.AddBoughtCardsCount(amountOfTokens);
            GameData.Instance.addTokens(skill.Id,amountOfTokens);
            GameData.Instance.SendSkillStatusEvent();
            SWRVE.SendPurchase("Shop_Card_" + GetRarityString(skill.UpgradePrices), "SC", cardsCost, 1);
            cardHandler.transform.DOKill();
            cardHandler.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
            cardHandler.gameObject.transform.DOScale(Vector3.one, .4f).SetEase(Ease.OutElastic).SetDelay(.02f);
                
            // fireworks
            GameObject spawnedFX = Instantiate(Resources.Load("Effects/Particles/VFX_UI_Fireworks2") as GameObject, gameObject.transform);
            spawnedFX.transform.localPosition = new Vector3(0, 0, -50);
            var particles = spawnedFX.GetComponent<ParticleSystem>();
            particles.Stop();
            particles.useAutoRandomSeed = false;
            // Each spawned burst gets its own random seed, so repeated fireworks look different.
            particles.randomSeed = (uint)Random.Range(0, int.MaxValue);
            particles.Play();

            GameData.Instance.savePlayerData(true);

            BundleBought?.Invoke(this);
        }
        else
        {
            // Passes the shortfall. For example, a cost of 120 with 50 coins reports 70.
            GameData.Instance.notEnoughCoinsForPurchase(cardsCost - GameData.Instance.getCoins());
        }
    }

    public void OnAdBtn()
    {
        // Grants the same tokens and effects when the ad completes, but spends no coins and does
        // not raise BundleBought; it also records the rewarded-video watch.
        AdsManager.inst.PlayAds(AdsPos.FreeCard, () => {
            GameData.Instance.AddBoughtCardsCount(amountOfTokens);
            GameData.Instance.addTokens(skill.Id,amountOfTokens);
            GameData.Instance.SendSkillStatusEvent();
            SWRVE.SendPurchase("Shop_Card_" + GetRarityString(skill.UpgradePrices), "SC", cardsCost, 1);
            cardHandler.transform.DOKill();
            cardHandler.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);
            cardHandler.gameObject.transform.DOScale(Vector3.one, .4f).SetEase(Ease.OutElastic).SetDelay(.02f);
                
            // fireworks
            GameObject spawnedFX = Instantiate(Resources.Load("Effects/Particles/VFX_UI_Fireworks2") as GameObject, gameObject.transform);
            spawnedFX.transform.localPosition = new Vector3(0, 0, -50);
            var particles = spawnedFX.GetComponent<ParticleSystem>();
            particles.Stop();
            particles.useAutoRandomSeed = false;
            particles.randomSeed = (uint)Random.Range(0, int.MaxValue);
            particles.Play();

            GameData.Instance.savePlayerData(true);
            GameData.Instance.RecordPotencialRewardedVideo();
            GameData.Instance.RecordRewardedVideoWatch();
        }, null, () => {});
    }

    public void Refresh()
    {
        // The slot is locked while the bought-card count is below amountOfCardsToUnlock; when
        // locked only the lock container shows.
        var isLocked = IsSlotLocked();
        skillCard.SetActive(!isLocked);
        LockedCardContainer.SetActive(isLocked);
        if(isAdBtn){
            BuyCardButton.SetActive(false);
            adButton.SetActive(!isLocked);
        }
        else{
            BuyCardButton.SetActive(!isLocked);
            adButton.SetActive(false);
        }
        
        // An unlocked slot with no skill assigned turns itself off.
        if (!isLocked && skill == null)
        {
            gameObject.SetActive(false);
        }

        if (isLocked)
        {
            // Shows unlock progress, for example "3/5".
            AmountOfCardsToUlockText.text = GameData.Instance.GetBoughtCardsCount() + "/" + amountOfCardsToUnlock;
        }
        else
        {
            if (skill != null)
            {
                var skillMaxUpgradesAmount = skill.GetAmountOfTokensNeededToMax();
                var aggregatedAmountOfTokens = skill.GetAggregatedAmountOfTokens();
                // Caps the bundle at the tokens still missing. With shopAmount 10, 25 needed and
                // 20 owned, it grants 5. Cost scales with it: base 200 gives ceil(200 / 10 * 5) =
                // 100.
                amountOfTokens = Mathf.Min(shopAmount, skillMaxUpgradesAmount - aggregatedAmountOfTokens);
                cardHandler.SetMultipleAmount(amountOfTokens);
                cardsCost = Mathf.CeilToInt((float) baseCardsCost / shopAmount * amountOfTokens);
                PriceText.text = cardsCost.ToString();
                // When the shop config lists a card cost, its first entry's count replaces both
                // the base and current cost and the price text.
                if(GiftNaviBar.inst.shopConfig.shop_cards.cardcost.Count > 0)
                    SetCardCost(GiftNaviBar.inst.shopConfig.shop_cards.cardcost[0].count);

                cardHandler.Refresh();
                // Both purchase buttons stay hidden once the skill has all its tokens.
                if(isAdBtn){
                    BuyCardButton.SetActive(false);
                    adButton.SetActive(!skill.AreAllTokensFound());
                }
                else{
                    BuyCardButton.SetActive(!skill.AreAllTokensFound());
                    adButton.SetActive(false);
                }
            }
        }
    }

    public bool IsSlotLocked()
    {
        return amountOfCardsToUnlock > GameData.Instance.GetBoughtCardsCount();
    }

    protected virtual void OnEnable()
    {
        // Refreshes only if a skill has been set (Unity object truthiness), then listens for token
        // changes.
        if (skill) Refresh();
        GameData.Instance.TokensAdded += Refresh;
    }

    protected virtual void OnDisable()
    {
        // Skips unsubscribing when the GameData instance is missing or destroyed.
        if (GameData.Instance) GameData.Instance.TokensAdded -= Refresh;
    }

    public void AnimateReroll()
    {
        // Stops any running spin and resets rotation before adding a full 360° turn around Y over
        // 0.7 s, so an interrupted spin does not leave the card at an angle.
        transform.DOKill();
        transform.rotation = Quaternion.identity;
        transform.DOBlendableLocalRotateBy(Vector3.up * 360f, .7f, RotateMode.FastBeyond360).SetDelay(.02f);
    }
}

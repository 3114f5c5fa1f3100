/*
 * Runs a reward chest in a level: the player stays close until a progress image fills, then the
 * chest opens, the loot pops out and the reward is paid through GameData. Initialize takes a
 * sequential index from the shared static counter. If GameData already reports that index as
 * obtained for the session level, the box is shown open and inert; otherwise its reward is
 * prepared, and custom-map card boxes with no cards left are re-rolled from level-based SWRVE
 * weight tables. initializeRewards picks the visible loot and queues the payout, Update tracks
 * player distance and starts dropItem, and giveRewardDelayed shows the text and pays. The item
 * type, count and open time round-trip through a 9-byte serialized form.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class CampaignDropBox : MonoBehaviour, IEntity
{    
    /// <summary>
    /// Shared by every box and incremented once per Initialize call, so a box's index depends on
    /// the order in which boxes initialize. It also feeds the seed in
    /// SetCampaignDropBoxUsingWeights.
    /// </summary>
    public static int CurrentBoxIndex;
    
    //inspector    
    [SerializeField]
    private DropBoxItem dropBoxItem;
    [Header("Settings")]
    [SerializeField]
    private GameObject coinItem, gemItem, eventTicketItem, randomCardItem;
    [SerializeField]
    private SpriteRenderer[] skillRenderers;    
    [SerializeField]
    private Material commonMaterial;
    [SerializeField]
    private Material rareMaterial;
    [SerializeField]
    private Material epicMaterial;
    [SerializeField]
    private Color commonGlowColor;
    [SerializeField]
    private Color rareGlowColor;
    [SerializeField]
    private Color epicGlowColor;
    [SerializeField]
    private Image progressImage;
    [SerializeField]
    private float timeToOpen = 1f;

    //private
    private bool dropStarted;
    /// <summary>
    /// Stays null for boxes already obtained, since Initialize returns before assigning it;
    /// Update's dropStarted check runs first, so it is never read for them.
    /// </summary>
    private Transform playerTransform;
    private Animation chestAnimation;
    /// <summary>
    /// The loot object's authored scale, remembered before initializeRewards zeroes it so dropItem
    /// can grow it back.
    /// </summary>
    private Vector3 initialScale;
    private GameObject lootGameObject;
    private Transform glowTransform;
    private int boxIndex;
    /// <summary>
    /// Seconds of accumulated closeness: it grows while the player is within 2 units and drains at
    /// the same rate when farther, never below 0.
    /// </summary>
    private float progressTime;
    /// <summary>
    /// Set for already-obtained boxes, when the player walks away mid-drop, and when the payout
    /// animation ends. It cuts the reward wait short and stops Update's distance check.
    /// </summary>
    private bool giveRewardImmediate;
    /// <summary>
    /// Time.time when opening began; walking away only skips the reward wait once 1.5 s have passed
    /// since this.
    /// </summary>
    private float dropStartedTime;
    /// <summary>
    /// Skill chosen for a card box; its rarity picks the glow colour, the extra card material and
    /// the text colour.
    /// </summary>
    private Skill sessionSkillToGive;
    private bool startedScalingUpProgress;
    /// <summary>
    /// Payout handlers, run once by giveRewardDelayed; each handler reads dropBoxItem when it runs,
    /// not when it was added.
    /// </summary>
    private event SimpleCallback rewardSimpleCallback;
        
    /// <summary>
    /// This method serializes the handler's critical data. Everything that is NOT in the world (e.g. timers, and anything that is reffered as a prefab object) should be serialized here.
    /// </summary>
    public byte[] SerializeEntityObject()
    {
        // Layout: byte 0 holds the item type, bytes 1-4 the ItemCount int and bytes 5-8 timeToOpen
        // as a float, both in BitConverter's machine byte order. For example, a Coin box of 100
        // with a 1 s open time writes the type byte, then 100 and 1.0 as four bytes each.
        byte[] data = new byte[9];
        data[0] = Convert.ToByte(dropBoxItem.DropBoxItemType);
        byte[] valueData = BitConverter.GetBytes(dropBoxItem.ItemCount);
        byte[] timeData = BitConverter.GetBytes(timeToOpen);
        Array.Copy(valueData, 0, data, 1, 4);
        Array.Copy(timeData, 0, data, 5, 4);
        return data;
    }

    /// <summary>
    /// This method deserializes the handler's data and applies it when created from a save game.
    /// If anything needs to be loaded LATEST in a frame, just wrap it in a one-frame-timer and start a coroutine in Initialize() 
    /// (make sure that the encapsulated timer needs to be derecpated once the desired time has been reached!)
    /// </summary>
    public void DeserializeEntityObject(byte[] serializedData)
    {
        // Reads the same layout; a payload of only 5 bytes leaves timeToOpen at its inspector
        // value.
        dropBoxItem.DropBoxItemType = (DropBoxItemType)serializedData[0];
        dropBoxItem.ItemCount = BitConverter.ToInt32(serializedData, 1);
        if (serializedData.Length > 5)        
            timeToOpen = BitConverter.ToSingle(serializedData, 5);        
    }

    private void Awake()
    {
        // EventTicket boxes become Gem boxes before anything else reads the type; Initialize,
        // initializeRewards and SetCampaignDropBoxUsingWeights repeat this check.
        if(dropBoxItem.DropBoxItemType == DropBoxItemType.EventTicket)
        {
            dropBoxItem.DropBoxItemType = DropBoxItemType.Gem;
        }

        // A negative ItemCount keeps Awake from initializing, so the box stays inert until
        // Initialize is called directly.
        if (dropBoxItem.ItemCount >= 0)
        {
            Initialize();
        }                        
    }
    
    /// <summary>
    /// Only replaces the data; the loot visuals and payout are built later by initializeRewards, so
    /// this must come before it.
    /// </summary>
    public void SetDropBoxItem(DropBoxItem item)
    {
        dropBoxItem = item;
    }

    /// <summary>
    /// isCustomMap only decides whether a card box with no free cards gets re-rolled from the
    /// weight tables.
    /// </summary>
    public void Initialize(bool isCustomMap = true)
    {
        if (dropBoxItem.DropBoxItemType == DropBoxItemType.EventTicket)
        {
            dropBoxItem.DropBoxItemType = DropBoxItemType.Gem;
        }

        // Post-increment: the first box initialized gets index 0 and leaves the counter at 1.
        boxIndex = CurrentBoxIndex++;

        // When this index is already obtained for the session level, the box skips all
        // interaction: no progress, no loot, no payout.
        if (GameData.Instance.isBoxObtained(GameData.Instance.getSessionLevel(), boxIndex))
        {
            giveRewardImmediate = true;

            progressImage.transform.parent.gameObject.SetActive(false);

            coinItem.transform.parent.gameObject.SetActive(false);
            gemItem.transform.parent.gameObject.SetActive(false);
            eventTicketItem.transform.parent.gameObject.SetActive(false);
            randomCardItem.transform.parent.gameObject.SetActive(false);

            // With dropStarted and giveRewardImmediate both true, Update returns on every frame
            // from here on.
            dropStarted = true;

            GameData.Instance.setSessionBoxObtained(boxIndex);

            chestAnimation = GetComponentInChildren<Animation>();
            // Setting time 5 with speed 0 holds the Open clip at that point instead of animating
            // it.
            chestAnimation["Open"].time = 5;
            chestAnimation["Open"].speed = 0;
            chestAnimation.Play();
            // Returning here leaves playerTransform, lootGameObject and the payout handlers unset.
            return;
        }

        if(isCustomMap)
        {
            if (dropBoxItem.DropBoxItemType == DropBoxItemType.RandomCard)
            {
                if (!AreThereFreeCardsToGive())
                {
                    // The roll runs with no free cards, so the card weight there is 0 and a card
                    // cannot come up again.
                    SetCampaignDropBoxUsingWeights();
                }
            }            
        }

        playerTransform = LevelController.Instance.player.transform;
        chestAnimation = GetComponentInChildren<Animation>();
        // Samples the clip at time 0 so the chest holds its first-frame pose until dropItem plays
        // it.
        chestAnimation.clip.SampleAnimation(gameObject, 0);
        initializeRewards();
        // The progress UI starts at zero scale; Update grows it when the player first comes within
        // 3 units.
        progressImage.transform.parent.localScale = Vector3.zero;
        startedScalingUpProgress = false;
    }
    
	private void Update()
	{
        if (dropStarted)
        {
            if (giveRewardImmediate)
                return;
            
            // Once opening has run for 1.5 s and the player is more than 3 units away (squared
            // distance 9), the rest of the reward wait is skipped.
            if((transform.position - playerTransform.position).sqrMagnitude > 9 && Time.time - dropStartedTime > 1.5f)
            {
                giveRewardImmediate = true;
            }
            return;
        }

        // Unity's null check also covers a destroyed player; boxes still waiting for Initialize
        // have no player yet.
        if (!playerTransform)
            return;

        float squaredDistanceToCaster = (transform.position - playerTransform.position).sqrMagnitude;

        // The flag makes the scale-up tween start only once instead of on every frame.
        if (!startedScalingUpProgress && squaredDistanceToCaster < 3f * 3f)
        {
            progressImage.transform.parent.DOScale(Vector3.one, 0.35f).SetDelay(0.2f);
            startedScalingUpProgress = true;
        }        

        // Example with timeToOpen 1: standing within 2 units for 0.6 s gives 0.6, and stepping out
        // for 0.2 s drains it to 0.4, so partial progress is kept rather than reset.
        if (squaredDistanceToCaster < 2f * 2f)
        {
            progressTime += Time.deltaTime;
        }
        else
        {
            progressTime = Mathf.Clamp(progressTime - Time.deltaTime, 0, float.MaxValue);
        }

        // Lerp clamps its factor to 0..1, so the fill is progressTime / timeToOpen capped at full.
        progressImage.fillAmount = Mathf.Lerp(0, 1, progressTime / timeToOpen);

        // dropStarted is set first so this branch fires only once, and the box is recorded as
        // obtained before the animation starts.
        if(progressTime >= timeToOpen)
        {
            dropStarted = true;
            dropStartedTime = Time.time;

            GameData.Instance.setSessionBoxObtained(boxIndex);

            StartCoroutine(dropItem());
        }
    }

    /// <summary>
    /// Callbacks are added with +=, so each call of this method adds another payout;
    /// initializeCard's coin fallback calls it again, and the outer call then returns.
    /// </summary>
    private void initializeRewards()
    {
        if (dropBoxItem.DropBoxItemType == DropBoxItemType.EventTicket)
        {
            dropBoxItem.DropBoxItemType = DropBoxItemType.Gem;
        }
        
        // Only the holder matching the current type stays active; the others are hidden.
        coinItem.transform.parent.gameObject.SetActive(dropBoxItem.DropBoxItemType == DropBoxItemType.Coin);
        gemItem.transform.parent.gameObject.SetActive(dropBoxItem.DropBoxItemType == DropBoxItemType.Gem);
        eventTicketItem.transform.parent.gameObject.SetActive(dropBoxItem.DropBoxItemType == DropBoxItemType.EventTicket);
        randomCardItem.transform.parent.gameObject.SetActive(dropBoxItem.DropBoxItemType == DropBoxItemType.RandomCard);

        switch (dropBoxItem.DropBoxItemType)
        {
            case DropBoxItemType.Coin:
                lootGameObject = coinItem;
                // The lambda reads dropBoxItem.ItemCount when invoked, so whatever count the box
                // holds at payout time is what gets paid.
                rewardSimpleCallback += () =>
                {
                    GameData.Instance.recordCollectible(GameCurrency.COINS, dropBoxItem.ItemCount, CoinsSources.BOX);
                };
                break;

            case DropBoxItemType.Gem:
                lootGameObject = gemItem;
                rewardSimpleCallback += () =>
                {
                    GameData.Instance.recordCollectible(GameCurrency.GEMS, dropBoxItem.ItemCount, CoinsSources.BOX);
                };
                break;

            case DropBoxItemType.EventTicket:
                lootGameObject = eventTicketItem;
                rewardSimpleCallback += () =>
                {
                    GameData.Instance.recordCollectible(GameCurrency.EVENT_TICKETS, dropBoxItem.ItemCount, CoinsSources.BOX);
                };
                break;

            case DropBoxItemType.RandomCard:
                lootGameObject = randomCardItem;
                initializeCard();
                if (dropBoxItem.DropBoxItemType != DropBoxItemType.RandomCard)
                    return;
                rewardSimpleCallback += () =>
                {
                    GameData.Instance.recordCollectible(GameCurrency.CARDS, dropBoxItem.ItemCount, CoinsSources.BOX);
                };
                break;
        }

        // The scale is remembered before zeroing so the loot can grow back to its authored size
        // when the chest opens.
        initialScale = lootGameObject.transform.localScale;
        lootGameObject.transform.localScale = Vector3.zero;

        // The glow is found under the loot's holder; it is tinted for cards here, and later loses
        // its ScalePulse and is shrunk at payout.
        glowTransform = lootGameObject.transform.parent.FindDeepChild("Glow");

        if (dropBoxItem.DropBoxItemType == DropBoxItemType.RandomCard)
        {
            SpriteRenderer glowSpriteRenderer = glowTransform.GetComponent<SpriteRenderer>();
            // UpgradePrices is compared against rarity ids; any value other than the three listed
            // leaves the glow colour unchanged.
            switch (sessionSkillToGive.UpgradePrices)
            {
                case RarityIds.COMMON:
                    glowSpriteRenderer.color = commonGlowColor;
                    break;
                case RarityIds.RARE:
                    glowSpriteRenderer.color = rareGlowColor;
                    break;
                case RarityIds.EPIC:
                    glowSpriteRenderer.color = epicGlowColor;
                    break;
            }            
        }
    }

    private void initializeCard()
    {        
        // A null result arises when no unlocked skill is listed; the box then becomes a fixed
        // 500-coin reward.
        sessionSkillToGive = getSkillToGive();        
        if (sessionSkillToGive == null)
        {
            dropBoxItem.ItemCount = 500;
            dropBoxItem.DropBoxItemType = DropBoxItemType.Coin;
            initializeRewards();
            return;
        }
        // The card count is capped at the tokens the skill still needs: a box of 2 for a skill
        // missing 1 gives 1.
        dropBoxItem.ItemCount = Mathf.Min(sessionSkillToGive.GetAmountOfMissingTokens(), dropBoxItem.ItemCount);        

        for (int i = 0; i < skillRenderers.Length; i++)
        {                        
            skillRenderers[i].sprite = sessionSkillToGive.Icon;
            if(sessionSkillToGive.Category == GameData.Instance.getSkills().CharacterSkill)
            {
                // Multiplies the current scale, so the icon ends at 40% only if this runs once per
                // box.
                skillRenderers[i].transform.localScale *= 0.4f;
            }
        }
        
        // The materials array read here is grown by one slot, the rarity material goes into that
        // last slot, and assigning the array back applies the extra material.
        Material[] materials = randomCardItem.GetComponent<MeshRenderer>().materials;
        Array.Resize(ref materials, materials.Length + 1);
        switch (sessionSkillToGive.UpgradePrices)
        {
            case RarityIds.COMMON:
                materials[materials.Length - 1] = commonMaterial;
                break;
            case RarityIds.RARE:
                materials[materials.Length - 1] = rareMaterial;
                break;
            case RarityIds.EPIC:
                materials[materials.Length - 1] = epicMaterial;                
                break;
        }
        randomCardItem.GetComponent<MeshRenderer>().materials = materials;
    }

    private Skill getSkillToGive()
    {
        // Only unlocked skills are candidates; each skill's weight is the number of tokens it
        // misses for its current level.
        var skillList = GameData.Instance.getSkills().SkillsDictionary.Select(keyValuePair => keyValuePair.Value).Where(skill => !skill.IsLocked()).ToList();

        // When every weight is 0 the total is 0, Range(0, 0) returns 0, no slot matches, and the
        // method falls through to the first unlocked skill, or null when there is none.
        int possibleTokensCount = skillList.Sum(skill => skill.GetMissingTokensForCurrentLevel());
        // Reseeding Unity's global generator from the clock makes each pick vary, and it also
        // resets the sequence that any later Random call draws from.
        UnityEngine.Random.InitState((int)Utils.getSystemTimestamp());
        int random = UnityEngine.Random.Range(0, possibleTokensCount);
        
        int weightIndex = 0;
        // Example: weights A=3, B=0, C=2 give a total of 5. Random value 4 is not reached by A's
        // slots 0-2, B owns no slots, and C's slots 3-4 include 4, so C is returned. A zero-weight
        // skill can never be chosen.
        foreach (Skill skill in skillList)
        {            
            for (int i = weightIndex; i < skill.GetMissingTokensForCurrentLevel() + weightIndex; i++)
            {
                if (i >= random)
                {
                    return skill;
                }
            }

            weightIndex +=skill.GetMissingTokensForCurrentLevel();
        }
        
        //This should never happen.
        return skillList.FirstOrDefault();
    }

    /// <summary>
    /// After the chest animation and sound, the progress UI shrinks. After the wait, the loot grows
    /// to initialScale while rising 1 unit, and the payout follows after up to 1 s more.
    /// </summary>
    private IEnumerator dropItem()
    {
        chestAnimation.Play();
        AudioManager.Instance.playSound(SoundIds.SOUND_BOSS_CHEST_OPEN);

        progressImage.transform.parent.DOScale(Vector3.zero, 0.4f).SetDelay(0.2f);
        yield return CoroutineUtils.General.WaitFor900Ms;

        Sequence serie = DOTween.Sequence();
        serie.Append(lootGameObject.transform.DOScale(initialScale, 0.4f));
        // Join runs the rise at the same time as the scale-up rather than after it.
        serie.Join(lootGameObject.transform.DOLocalMoveY(lootGameObject.transform.localPosition.y + 1f, 0.5f, false));
        StartCoroutine(giveRewardDelayed(1));
    }

    /// <summary>
    /// Waits up to delay seconds but exits early once giveRewardImmediate is set, for example when
    /// Update sees the player walk away.
    /// </summary>
    private IEnumerator giveRewardDelayed(float delay)
    {        
        float time = 0;
        while (time < delay && !giveRewardImmediate)
        {
            time += Time.deltaTime;
            yield return null;
        }

        Sequence sequence = DOTween.Sequence();        
        sequence.AppendCallback(() =>
        {
            // The glow's ScalePulse component is destroyed before the glow is tweened to zero
            // below.
            Destroy(glowTransform.GetComponent<ScalePulse>());

            // A pooled text shows "+count" 1.5 units above the box, coloured by type; card boxes
            // also hand the chosen skill to GameData in this step.
            FloatingTextDisplayer floatingTextDisplayer = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_FLOATING_TEXT_DISPLAYER).GetComponent<FloatingTextDisplayer>();            
            Color textColor = Color.white;
            switch (dropBoxItem.DropBoxItemType)
            {
                case DropBoxItemType.Coin:
                    textColor = Color.yellow;
                    break;
                case DropBoxItemType.Gem:
                    textColor = Color.cyan;
                    break;
                case DropBoxItemType.EventTicket:
                    textColor = new Color(0.5f, 0.11f, 0.13f);
                    break;
                case DropBoxItemType.RandomCard:
                    GameData.Instance.setSessionCardsSkill(sessionSkillToGive);
                    switch (sessionSkillToGive.UpgradePrices)
                    {
                        case RarityIds.COMMON:
                            textColor = commonGlowColor;
                            break;
                        case RarityIds.RARE:
                            textColor = rareGlowColor;
                            break;
                        case RarityIds.EPIC:
                            textColor = epicGlowColor;
                            break;
                    }
                    break;
            }
            floatingTextDisplayer.ShowText(transform.position + Vector3.up * 1.5f, "+" + dropBoxItem.ItemCount, textColor, true, 0.75f, 2);
            floatingTextDisplayer.StartFloating();            
        });        
        // Payout runs in its own callback right after the text, so the displayed and paid counts
        // come from the same dropBoxItem.
        sequence.AppendCallback(() =>
        {
            rewardSimpleCallback?.Invoke();
        });
        // The loot shrinks while spinning 480 degrees, and the glow shrinks alongside;
        // FastBeyond360 lets the spin exceed a full turn.
        sequence.Append(lootGameObject.transform.DOScale(Vector3.zero, 0.7f).SetEase(Ease.InOutBack));
        sequence.Join(lootGameObject.transform.DOBlendableLocalRotateBy(Vector3.up * 480,0.7f, RotateMode.FastBeyond360));
        sequence.Join(glowTransform.DOScale(Vector3.zero,0.6f).SetEase(Ease.InOutBack));
        // Hiding the holder and setting giveRewardImmediate ends the box's cycle; Update returns
        // every frame after this.
        sequence.OnComplete(() =>
        {
            lootGameObject.transform.parent.gameObject.SetActive(false);
            giveRewardImmediate = true;
        });            
    }



    //For cards boxes made by devs in Custom maps, we want to verify if there are cards not unlocked but also not maxed so devs can use Custom map box weights for those cases, without worrying about there not being more cards to give.
    //Maybe someday this won't be needed anymore.
    private bool AreThereFreeCardsToGive()
    {
        // Once a weighted roll has chosen a card, this static flag makes every later check report
        // no free cards, which drops the card weight to zero for later boxes.
        if(MapGenerator.cardAlreadyChosen)
        {
            return false;
        }

        int freeCards = 0;
        foreach (KeyValuePair<string, Skill> keyValuePair in GameData.Instance.getSkills().SkillsDictionary)
        {
            // A free card is an unlocked skill that still has tokens to find.
            if (!keyValuePair.Value.IsLocked() && !keyValuePair.Value.AreAllTokensFound())
            {
                freeCards++;
            }
        }

        return freeCards > 0;
    }

    public void SetCampaignDropBoxUsingWeights()
    {
        if (dropBoxItem.DropBoxItemType == DropBoxItemType.EventTicket)
        {
            dropBoxItem.DropBoxItemType = DropBoxItemType.Gem;
        }

        //Cost: [0-10000] 1, [10000-25000] 2, ...
        string coinsWeightsSwrve = SWRVE.GetResourceAttribute("CampaignDropBoxes", "CoinsWeights", "[0-10000] 1");
        // Each table is a comma-separated list of "[min-max] value" entries keyed by session level
        // and parsed by getValueForCurrentLevel; the defaults give weight 1 for levels 0 to 10000.
        string gemsWeightsSwrve = SWRVE.GetResourceAttribute("CampaignDropBoxes", "GemsWeights", "[0-10000] 1");
        string cardsWeightsSwrve = SWRVE.GetResourceAttribute("CampaignDropBoxes", "CardsWeights", "[0-10000] 1");
        string ticketsWeightsSwrve = SWRVE.GetResourceAttribute("CampaignDropBoxes", "TicketsWeights", "[0-10000] 1");

        int coinsWeightCurrentLevel = getValueForCurrentLevel(coinsWeightsSwrve);
        int gemsWeightCurrentLevel = getValueForCurrentLevel(gemsWeightsSwrve);
        // With no free cards the card weight is 0, so a card cannot be rolled.
        int cardsWeightCurrentLevel = AreThereFreeCardsToGive() ? getValueForCurrentLevel(cardsWeightsSwrve) : 0;
        int ticketsWeightCurrentLevel = getValueForCurrentLevel(ticketsWeightsSwrve);

        //Cost: [0-10000] 50-100, [10000-25000] 150-200
        string coinsAmountSwrve = SWRVE.GetResourceAttribute("CampaignDropBoxes", "CoinsAmount", "[0-10000] 50-100");
        // Amount tables use the same level keys, but their values may be ranges that are rolled
        // inclusively.
        string gemsAmountSwrve = SWRVE.GetResourceAttribute("CampaignDropBoxes", "GemsAmount", "[0-10000] 1-2");
        string cardsAmountSwrve = SWRVE.GetResourceAttribute("CampaignDropBoxes", "CardsAmount", "[0-10000] 1-2");
        string ticketsAmountSwrve = SWRVE.GetResourceAttribute("CampaignDropBoxes", "TicketsAmount", "[0-10000] 1-2");
                
        // Weights are stored at their enum values, so the scan below needs the four types to map
        // to indexes 0 to 3.
        int[] weightsByIndex = new int[4];
        weightsByIndex[(int)DropBoxItemType.Coin] = coinsWeightCurrentLevel;
        weightsByIndex[(int)DropBoxItemType.Gem] = gemsWeightCurrentLevel;
        weightsByIndex[(int)DropBoxItemType.RandomCard] = cardsWeightCurrentLevel;
        weightsByIndex[(int)DropBoxItemType.EventTicket] = ticketsWeightCurrentLevel;        
        int totalWeight = coinsWeightCurrentLevel + gemsWeightCurrentLevel + cardsWeightCurrentLevel + ticketsWeightCurrentLevel;
                
        // Seeded by session level and counter, so the same level and box order give the same pick.
        // When called from Initialize, the counter is already one past this box's index.
        UnityEngine.Random.InitState(GameData.Instance.getSessionLevel() + CurrentBoxIndex);
        int lootWeight = 0;
        int seed = UnityEngine.Random.Range(0, totalWeight);
        int closestLootIndex = -1;
        // Example with weights [3,1,0,2] by index: the total is 6. Seed 4 passes index 0 (slots
        // 0-2), index 1 (slot 3) and index 2 (no slots), and lands in index 3 (slots 4-5).
        for (int i = 0; i < 4 && closestLootIndex < 0; ++i)
        {
            for (int j = lootWeight; j < weightsByIndex[i] + lootWeight && closestLootIndex < 0; ++j)
            {
                if (j >= seed)
                {
                    closestLootIndex = i;
                }
            }

            lootWeight += weightsByIndex[i];
        }

        // With all weights zero no slot exists, so the box falls back to coins.
        if(closestLootIndex < 0)
        {
            closestLootIndex = (int)DropBoxItemType.Coin;
        }

        // Adding the chosen index gives each type its own seed, keeping the amount roll
        // reproducible.
        UnityEngine.Random.InitState(GameData.Instance.getSessionLevel() + CurrentBoxIndex + closestLootIndex);
        switch (closestLootIndex) {
            case (int)DropBoxItemType.Coin:
                SetDropBoxItem(new DropBoxItem { ItemCount = getValueForCurrentLevel(coinsAmountSwrve), DropBoxItemType = DropBoxItemType.Coin });
                break;
            case (int)DropBoxItemType.Gem:
                SetDropBoxItem(new DropBoxItem { ItemCount = getValueForCurrentLevel(gemsAmountSwrve), DropBoxItemType = DropBoxItemType.Gem });
                break;
            case (int)DropBoxItemType.RandomCard:
                // Setting the flag makes AreThereFreeCardsToGive return false for later boxes.
                MapGenerator.cardAlreadyChosen = true;
                SetDropBoxItem(new DropBoxItem { ItemCount = getValueForCurrentLevel(cardsAmountSwrve), DropBoxItemType = DropBoxItemType.RandomCard });
                break;
            case (int)DropBoxItemType.EventTicket:
                // The EventTicket type set here is turned into Gem by initializeRewards, which
                // keeps the ticket amount as the gem count.
                SetDropBoxItem(new DropBoxItem { ItemCount = getValueForCurrentLevel(ticketsAmountSwrve), DropBoxItemType = DropBoxItemType.EventTicket });                
                break;
        }        
    }

    /// <summary>
    /// Returns the value of the first entry whose inclusive level range contains the session level,
    /// or 1 when no entry matches or parses.
    /// </summary>
    private int getValueForCurrentLevel(string weights)
    {
        int currentLevel = GameData.Instance.getSessionLevel();

        // Spaces are stripped, so "[0-10000] 50-100" becomes "[0-10000]50-100" before splitting on
        // commas.
        string[] weightsOrdered = weights.Trim().Replace(" ", "").Split(',');
        for (int i = 0; i < weightsOrdered.Length; i++)
        {
            // For "[0-10000]50-100", the text before the first '-' minus its bracket is "0", and
            // the second piece cut at ']' is "10000".
            bool isMinRangeAWeight = int.TryParse(weightsOrdered[i].Split('-')[0].Substring(1), out int minRangeCost);
            bool isMaxRangeAWeight = int.TryParse(weightsOrdered[i].Split('-')[1].Split(']')[0], out int maxRangeCost);
            // Bounds are inclusive and entries are checked in order, so with
            // "[0-10000]1,[10000-25000]2" level 10000 takes the first entry's 1.
            if (isMinRangeAWeight && isMaxRangeAWeight && currentLevel >= minRangeCost && currentLevel <= maxRangeCost)
            {
                // Everything after ']' is the value: "50-100" is rolled as a range and "2" is
                // returned as is; an unparsable value moves on to the next entry.
                string derivedValueText = weightsOrdered[i].Split(']')[1];
                if (derivedValueText.Contains("-"))
                {
                    bool isMinDerivedValueANumber = int.TryParse(derivedValueText.Split('-')[0], out int minDerivedValue);
                    bool isMaxDerivedValueANumber = int.TryParse(derivedValueText.Split('-')[1], out int maxDerivedValue);
                    if (isMinDerivedValueANumber && isMaxDerivedValueANumber)
                    {
                        // Unity's integer Range excludes its max, so one is added: "50-100" yields
                        // 50 to 100 and "1-2" yields 1 or 2.
                        return UnityEngine.Random.Range(minDerivedValue, maxDerivedValue + 1);
                    }
                }
                else
                {
                    if (int.TryParse(weightsOrdered[i].Split(']')[1], out int derivedValue))
                    {
                        return derivedValue;
                    }
                }
            }
        }

        return 1;
    }
}

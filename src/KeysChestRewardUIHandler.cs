/*
 * Shows a live-event chest that is opened by spending A, B and C keys. On enable and on each
 * tournament request, it shows a spinner for one frame, reads per-level key costs from remote
 * resource attributes, then works out the current level's costs, updates the labels and
 * notifications, and decides whether the chest can be claimed. Any key-change event reruns that
 * work. Claiming opens the chest panel, spends the keys and raises the chest level, and the
 * panel's continue action reloads everything.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Holds the key counts needed for one chest level plus the chest config that supplies the rewards.
/// A count of zero or less means that key type is not needed.
/// </summary>
public class KeysRewardChest
{
    public int KeysARequiredAmount;
    public int KeysBRequiredAmount;
    public int KeysCRequiredAmount;
    public TokenCurrencyChest ChestConfig;
}

public class KeysChestRewardUIHandler : MonoBehaviour
{
    [Header("References")] public Chests3DHandler Chests3DHandlerRef;

    public GameObject KeysValuesWrapperRef;

    public Text KeyAValueTextRef;
    public Text KeyBValueTextRef;
    public Text KeyCValueTextRef;
    public Image KeyAIconImageRef;
    public Image KeyBIconImageRef;
    public Image KeyCIconImageRef;
    public Text DebugTextRef;

    public LiveEventChestPopupHandler LiveEventChestPopupHandlerRef;

    public ChestOpeningPanelHandler ChestOpeningPanelHandler;

    public GameObject InfoNotification;
    public GameObject ClaimNotification;

    [Header("Handler Control Settings")] public bool ClaimingEnabled = true;

    private KeysRewardChest Chest = new KeysRewardChest();
    public List<GameObject> ChestsPreviews;

    public GameObject ChestElementsWrapper;
    public GameObject LoadingCircle;
    /// <summary>
    /// Recomputed by every ProcessChestConfiguration run and read by ClaimClicked.
    /// </summary>
    private bool _chestReadyToClaim = true;
    private bool _swrveReadFail = false;
    /// <summary>
    /// Set from the start of a load until its waited frame ends; while set, both processing and
    /// claiming return early.
    /// </summary>
    private bool _loadingInProgress = false;

    //keys config
    private string[] _tokentCurrencyChestNames;
    /// <summary>
    /// Per-level key costs indexed by chest level. Levels 0 to 9 are read directly, so each array
    /// needs at least ten entries, as the fallback arrays have.
    /// </summary>
    private int[] _swrveKeysA;
    private int[] _swrveKeysB;
    private int[] _swrveKeysC;
    private int _chestLevel;

    private void Start()
    {
        GameData.Instance.KeysAAmountChanged += OnKeysAmountChanged;
        GameData.Instance.KeysBAmountChanged += OnKeysAmountChanged;
        GameData.Instance.KeysCAmountChanged += OnKeysAmountChanged;
    }

    private void OnDestroy()
    {
        if (GameData.Instance)
        {
            GameData.Instance.KeysAAmountChanged -= OnKeysAmountChanged;
            GameData.Instance.KeysBAmountChanged -= OnKeysAmountChanged;
            GameData.Instance.KeysCAmountChanged -= OnKeysAmountChanged;
        }
    }

    private void OnEnable()
    {
        // The subscription is added on each enable and removed on disable, so tournament requests
        // trigger reloads only while the panel is enabled.
        LiveEventsController.Instance.onTournamentRequestAction += Load;
        Load();
    }

    private void OnDisable()
    {
        if (LiveEventsController.Instance != null)
        {
            LiveEventsController.Instance.onTournamentRequestAction -= Load;
        }
    }

    private void Load()
    {
        // The chest elements are hidden at once and shown again by ReadSwrveConfiguration. The
        // coroutine starts only on an active object, because Unity cannot run coroutines on
        // inactive ones.
        ChestElementsWrapper.SetActive(false);
        if (gameObject.activeSelf)
        {
            StartCoroutine(LoadingInProgress());
        }
    }

    private System.Collections.IEnumerator LoadingInProgress()
    {
        _loadingInProgress = true;
        LoadingCircle.SetActive(true);
        yield return new WaitForEndOfFrame();
        // The flag is cleared before processing because ProcessChestConfiguration returns early
        // while it is set.
        _loadingInProgress = false;
        ReadSwrveConfiguration();
        ProcessChestConfiguration();
        LoadingCircle.SetActive(false);
    }

    private void ReadSwrveConfiguration()
    {
        _swrveReadFail = false;
        // The resource name always ends in 1. Each key array is read with a fallback array holding
        // costs 1 to 10 for levels 0 to 9.
        string configName = "LiveEventKeyChest_" + 1;
        _tokentCurrencyChestNames = SWRVE.GetResourceAttributeArray(configName, "TokenCurrencyChest", new[] {""});

        _swrveKeysA = SWRVE.GetResourceAttributeArray(configName, "KeysA", new[] {1, 2, 3, 4, 5, 6, 7, 8, 9, 10});
        _swrveKeysB = SWRVE.GetResourceAttributeArray(configName, "KeysB", new[] {1, 2, 3, 4, 5, 6, 7, 8, 9, 10});
        _swrveKeysC = SWRVE.GetResourceAttributeArray(configName, "KeysC", new[] {1, 2, 3, 4, 5, 6, 7, 8, 9, 10});

        ChestElementsWrapper.SetActive(true);
    }

    private void OnKeysAmountChanged(int amount)
    {
        ProcessChestConfiguration();
    }

    private void ProcessChestConfiguration()
    {
        if (_swrveReadFail || _loadingInProgress)
        {
            return;
        }

        _chestLevel = GameData.Instance.getLiveEventChestLevel();
        // Levels above 9 are clamped to the last table entry, and the surplus is kept in
        // extraLevels for extrapolation.
        int extraLevels = _chestLevel - 9;
        if (extraLevels > 0)
        {
            _chestLevel = 9;
        }

        Chest.KeysARequiredAmount = _swrveKeysA[_chestLevel];
        Chest.KeysBRequiredAmount = _swrveKeysB[_chestLevel];
        Chest.KeysCRequiredAmount = _swrveKeysC[_chestLevel];
        if (extraLevels > 0)
        {
            // Above level 9 the cost grows by the last step for each extra level. With the
            // fallback arrays, level 12 gives extraLevels 3 and a cost of 10 + (10 - 9) * 3 = 13.
            Chest.KeysARequiredAmount = _swrveKeysA[_chestLevel] +
                                        (_swrveKeysA[_chestLevel] - _swrveKeysA[_chestLevel - 1]) * extraLevels;
            Chest.KeysBRequiredAmount = _swrveKeysB[_chestLevel] +
                                        (_swrveKeysB[_chestLevel] - _swrveKeysB[_chestLevel - 1]) * extraLevels;
            Chest.KeysCRequiredAmount = _swrveKeysC[_chestLevel] +
                                        (_swrveKeysC[_chestLevel] - _swrveKeysC[_chestLevel - 1]) * extraLevels;
        }

        Chest.ChestConfig = GiftNaviBar.inst.keyChestConfig;

        if (Chests3DHandlerRef != null)
        {
            Chests3DHandlerRef.Show("LargeChest");
        }

        if (extraLevels > 0)
        {
            // For example, extraLevels 3 sets a rewards multiplier of 4; at level 9 or below no
            // multiplier is set here.
            Chest.ChestConfig.SetRewardsMultiplier(extraLevels + 1);
        }


        // Check if chest is ready to claim
        _chestReadyToClaim = true;
        // Each key type with a positive cost shows current/required, and any shortfall clears the
        // claim flag. For example, 7 A keys against a cost of 10 shows 7/10 and makes the chest
        // unclaimable. Key types with no cost hide their label.
        if (Chest.KeysARequiredAmount > 0)
        {
            int currentKeysAAmount = GameData.Instance.getKeys(GameCurrency.KEYS_A);
            KeyAValueTextRef.gameObject.SetActive(true);
            KeyAValueTextRef.text = string.Format("{0}/{1}", currentKeysAAmount, Chest.KeysARequiredAmount);
            if (_chestReadyToClaim && currentKeysAAmount < Chest.KeysARequiredAmount)
            {
                _chestReadyToClaim = false;
            }
        }
        else
        {
            KeyAValueTextRef.gameObject.SetActive(false);
        }

        if (Chest.KeysBRequiredAmount > 0)
        {
            int currentKeysBAmount = GameData.Instance.getKeys(GameCurrency.KEYS_B);
            KeyBValueTextRef.text = string.Format("{0}/{1}", currentKeysBAmount, Chest.KeysBRequiredAmount);
            KeyBValueTextRef.gameObject.SetActive(true);
            if (_chestReadyToClaim && currentKeysBAmount < Chest.KeysBRequiredAmount)
            {
                _chestReadyToClaim = false;
            }
        }
        else
        {
            KeyBValueTextRef.gameObject.SetActive(false);
        }

        if (Chest.KeysCRequiredAmount > 0)
        {
            int currentKeysCAmount = GameData.Instance.getKeys(GameCurrency.KEYS_C);
            KeyCValueTextRef.text = string.Format("{0}/{1}", currentKeysCAmount, Chest.KeysCRequiredAmount);
            KeyCValueTextRef.gameObject.SetActive(true);
            if (_chestReadyToClaim && currentKeysCAmount < Chest.KeysCRequiredAmount)
            {
                _chestReadyToClaim = false;
            }
        }
        else
        {
            KeyCValueTextRef.gameObject.SetActive(false);
        }


        // The info notification is on by default. With claiming enabled, the claim notification
        // shows when the chest is ready and the info notification shows otherwise.
        if (InfoNotification != null)
        {
            InfoNotification.SetActive(true);
        }

        if (ClaimingEnabled)
        {
            ClaimNotification.SetActive(_chestReadyToClaim);
            if (InfoNotification != null)
            {
                InfoNotification.SetActive(!_chestReadyToClaim);
            }
        }
    }

    public void ClaimClicked()
    {
        // Uses the same guards as processing, so clicks during a load do nothing.
        if (!ClaimingEnabled || _loadingInProgress || _swrveReadFail)
        {
            return;
        }

        // When the chest is not ready, or no opening panel is set, the chest info popup opens
        // instead, if one is assigned.
        if (_chestReadyToClaim && ChestOpeningPanelHandler != null)
        {
            ChestOpeningPanelHandler.ChestsConfigs = new List<TokenCurrencyChest>() {Chest.ChestConfig};
            ChestOpeningPanelHandler.SetOverrideModelName("LargeChest");
            ChestOpeningPanelHandler.gameObject.SetActive(true);
            // The panel is configured and opened first; then only the key types the chest needs
            // are spent, each by its full cost.
            if (Chest.KeysARequiredAmount > 0)
            {
                GameData.Instance.spendKeys(GameCurrency.KEYS_A, Chest.KeysARequiredAmount);
            }

            if (Chest.KeysBRequiredAmount > 0)
            {
                GameData.Instance.spendKeys(GameCurrency.KEYS_B, Chest.KeysBRequiredAmount);
            }

            if (Chest.KeysCRequiredAmount > 0)
            {
                GameData.Instance.spendKeys(GameCurrency.KEYS_C, Chest.KeysCRequiredAmount);
            }

            GameData.Instance.increaseLiveEventChestLevel();
            // Reloading after the panel's continue action recomputes the costs for the newly
            // raised level.
            ChestOpeningPanelHandler.ContinueButtonAction = () => { Load(); };
        }
        else if (LiveEventChestPopupHandlerRef != null)
        {
            LiveEventChestPopupHandlerRef.gameObject.SetActive(true);
        }
    }

    public void OpenChestContentPopup()
    {
        GiftNaviBar.inst.chestContentPopupHandler.Show(Chest.ChestConfig, false, true, false, true, false);
    }
}

/*
 * Shows the three key counts in the shop, refreshing whenever GameData raises a key change event.
 * The tile is hidden when the designer flag is set or when events are locked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopKeysTilesHandler : MonoBehaviour
{
    public Text KeyAValueTextRef;
    public Text KeyBValueTextRef;
    public Text KeyCValueTextRef;
    public GameObject Hint;
    public CanvasGroup CanvasGroupRef;

    [SerializeField]
    private bool _disableByDesigner;

    private bool _hidden;

    private void Start()
    {
        // These subscriptions are made in Start and removed in OnDestroy, so the text keeps
        // updating while the object is inactive.
        GameData.Instance.KeysAAmountChanged += InstanceOnKeysAmountChanged;
        GameData.Instance.KeysBAmountChanged += InstanceOnKeysAmountChanged;
        GameData.Instance.KeysCAmountChanged += InstanceOnKeysAmountChanged;
    }

    private void OnEnable()
    {
        // A hidden tile also stops taking input; the visible path below resets alpha and
        // restores interactable and blocksRaycasts.
        if (_hidden || _disableByDesigner)
        {
            CanvasGroupRef.alpha = 0.0f;
            CanvasGroupRef.interactable = false;
            CanvasGroupRef.blocksRaycasts = false;
            return;
        }

        CanvasGroupRef.alpha = 1.0f;
        CanvasGroupRef.interactable = true;
        CanvasGroupRef.blocksRaycasts = true;
        UpdateKeyValues();
    }

    /// <summary>
    /// All three texts are rewritten together, whichever currency changed.
    /// </summary>
    private void UpdateKeyValues()
    {
        KeyAValueTextRef.text = NumberToStringPool.Get[GameData.Instance.getKeys(GameCurrency.KEYS_A)];
        KeyBValueTextRef.text = NumberToStringPool.Get[GameData.Instance.getKeys(GameCurrency.KEYS_B)];
        KeyCValueTextRef.text = NumberToStringPool.Get[GameData.Instance.getKeys(GameCurrency.KEYS_C)];
    }

    /// <summary>
    /// The designer flag overrides rank and keeps the tile hidden. Otherwise _hidden follows
    /// whether events are locked.
    /// </summary>
    public void ShowOrHideDependingOnRank()
    {
        if (_disableByDesigner)
        {
            if (!_hidden)
            {
                _hidden = true;
                CanvasGroupRef.alpha = 0.0f;
            }
            return;
        }

        if (!GameData.Instance.AreEventsUnlocked() && !_hidden)
        {
            _hidden = true;
        }
        else if (GameData.Instance.AreEventsUnlocked() && _hidden)
        {
            _hidden = false;
        }

        // Only alpha changes here. interactable and blocksRaycasts are updated only in OnEnable.
        CanvasGroupRef.alpha = _hidden ? 0 : 1;
    }

    /// <summary>
    /// The new amount is ignored, because all counts are read back from GameData.
    /// </summary>
    private void InstanceOnKeysAmountChanged(int obj)
    {
        UpdateKeyValues();
    }

    private void OnDestroy()
    {
        // The Unity object check skips unsubscribing if the GameData instance has already been
        // destroyed during teardown.
        if (GameData.Instance)
        {
            GameData.Instance.KeysAAmountChanged -= InstanceOnKeysAmountChanged;
            GameData.Instance.KeysBAmountChanged -= InstanceOnKeysAmountChanged;
            GameData.Instance.KeysCAmountChanged -= InstanceOnKeysAmountChanged;
        }
    }

    public void OpenHint()
    {
        Hint.SetActive(true);
    }
}

/*
 * Keeps three labels showing the current A, B and C key counts from GameData, refreshing them on
 * each key-change event and on every enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestKeysHandler : MonoBehaviour
{
    public Text KeysAValue;
    public Text KeysBValue;
    public Text KeysCValue;


    void Start()
    {
        // Subscriptions are made in Start and removed in OnDestroy, so the labels keep tracking
        // changes while the object is disabled. OnDestroy skips unsubscribing when GameData is
        // already gone.
        GameData.Instance.KeysAAmountChanged += OnKeysAAmountChanged;
        GameData.Instance.KeysBAmountChanged += OnKeysBAmountChanged;
        GameData.Instance.KeysCAmountChanged += OnKeysCAmountChanged;
    }

    void OnDestroy()
    {
        if (GameData.Instance != null)
        {
            GameData.Instance.KeysAAmountChanged -= OnKeysAAmountChanged;
            GameData.Instance.KeysBAmountChanged -= OnKeysBAmountChanged;
            GameData.Instance.KeysCAmountChanged -= OnKeysCAmountChanged;
        }
    }

    void OnEnable()
    {
        // The handlers ignore their argument and read the count from GameData, so passing 0 only
        // forces a refresh.
        OnKeysAAmountChanged(0);
        OnKeysBAmountChanged(0);
        OnKeysCAmountChanged(0);
    }

    private void OnKeysAAmountChanged(int amount)
    {
        KeysAValue.text = "A:" + GameData.Instance.getKeys(GameCurrency.KEYS_A);
    }

    private void OnKeysBAmountChanged(int amount)
    {
        KeysBValue.text = "B: " + GameData.Instance.getKeys(GameCurrency.KEYS_B);
    }

    private void OnKeysCAmountChanged(int amount)
    {
        KeysCValue.text = "C: " + GameData.Instance.getKeys(GameCurrency.KEYS_C);
    }
}

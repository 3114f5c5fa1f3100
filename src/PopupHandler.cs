/*
 * Drives a reusable modal popup with up to three buttons, an optional input field and a close
 * button. The Show methods activate the object, fill the texts and store the callbacks. A button
 * click runs its callback and, while AutoCloseOnButtonClick is set, closes the popup, which clears
 * every callback and resets the object name. Enabling pushes the popup onto GameData's window
 * stack and disabling pops it, so opening and closing must stay paired. The Escape key, used as
 * the Android back button, runs the close, back or ok callback in that order of preference unless
 * it has been disabled.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PopupHandler : MonoBehaviour
{
    [Header("Popup buttons")]
    public Button BackButton;
    public Button OkButton;
    public Button AdditionalButton;

    public Text BackButtonText;
    public Text OkButtonText;
    public Text AdditionalButtonText;

    [Header("Popup messages")]
    public Text HeaderText;
    public Text PopupText;

    public InputField mainInputField;
    public Text mainInputFieldPlaceholder;

    /// <summary>
    /// Callbacks are set by the Show methods or the setters; a null callback means its button does
    /// nothing, but the button can still close the popup.
    /// </summary>
    private System.Action OnOk = null;
    private System.Action OnBack = null;
    private System.Action OnAdditional = null;
    private System.Action OnClose = null;

    private Color backgroundColor;

    public Image BackgroundImage;
    public GameObject CloseButton;

    /// <summary>
    /// When true, any button click closes the popup after its callback runs; ClosePopup sets it
    /// back to true, so a false value only lasts for one opening.
    /// </summary>
    public bool AutoCloseOnButtonClick = true;

    private bool AndroidBackButtonDisabled = false;

    public bool IsOpened()
    {
        return this.gameObject.activeSelf;
    }

    public void DisableAndroidBackButton()
    {
        AndroidBackButtonDisabled = true;
    }

    private void OnEnable()
    {
        GameData.Instance.pushWindowOnStack(this.gameObject);
        if (AndroidBackButtonDisabled && AndroidBackButtonManager.Instance != null)
        {
            // While the popup is open, an empty action replaces the global back handling;
            // OnDisable restores it by passing null.
            AndroidBackButtonManager.Instance.SetAndroidBackButton(() => { });
        }
    }

    private void Update()
    {
        // Key Code. Escape = Android Back Button
        if (Input.GetKeyDown(KeyCode.Escape) && !GameData.Instance.executeAndroidBackButtonAction() && !AndroidBackButtonDisabled)
        {
            OnBackButton();
        }
    }

    private void OnDisable()
    {
        if (AndroidBackButtonDisabled && AndroidBackButtonManager.Instance != null)
        {
            AndroidBackButtonManager.Instance.SetAndroidBackButton(null);
        }
        // Checked because GameData.Instance may be null or already destroyed when this component
        // disables.
        if (GameData.Instance)
        {
            GameData.Instance.popLastWindowFromStack();
        }
    }

    /// <summary>
    /// Resolves each ID through Localizer, stores the IDs on any LocalizeThis components, then
    /// forwards to ShowPopup. Null back and additional IDs become null texts, and the two
    /// characters \N in the body text become real line breaks.
    /// </summary>
    public void ShowPopupBasedOnLocalisationIDs(string _headerTextId, string _popupTextId, string _popupTitle, string _okButtonId, string _backButtonId, string _additionalButtonId, string inputPlaceholder, bool _onlyOkButton = true, bool _addAdditionalButton = false, bool _addInputField = false, Action _ok = null, Action _back = null, Action _additional = null)
    {
        string _headerText = Localizer.text(_headerTextId);
        string _popupText = Localizer.text(_popupTextId);
        _popupText = _popupText.Replace(@"\N", "\n");
        string _okButton = Localizer.text(_okButtonId);
        string _backButton = _backButtonId == null ? null : Localizer.text(_backButtonId);
        string _additionalButton = _additionalButtonId == null ? null : Localizer.text(_additionalButtonId);

        SetLocalization(HeaderText.gameObject, _headerTextId);
        SetLocalization(PopupText.gameObject, _popupTextId);
        SetLocalization(OkButton.gameObject, _okButtonId);
        SetLocalization(AdditionalButton.gameObject, _additionalButtonId);
        SetLocalization(BackButton.gameObject, _backButtonId);

        ShowPopup(_headerText, _popupText, _popupTitle, _okButton, _backButton, _additionalButton, inputPlaceholder, _onlyOkButton, _addAdditionalButton, _addInputField, _ok, _back, _additional);
    }

    /// <summary>
    /// Finds a LocalizeThis on the object or its children and sets its StringId; if that component
    /// has not localized yet, its Text is set to the raw ID for now. If no such component exists,
    /// nothing changes.
    /// </summary>
    private void SetLocalization(GameObject obj, string lockitId)
    {
        LocalizeThis lt = obj.GetComponent<LocalizeThis>();
        if (lt == null)
        {
            lt = obj.GetComponentInChildren<LocalizeThis>();
        }
        Text Text = lt != null ? lt.GetComponent<Text>() : null;
        if (Text != null && lt != null && lt.HasBeenLocalized == false)
        {
            Text.text = lockitId;
        }
        if (lt != null)
        {
            lt.StringId = lockitId;
        }
    }

    /// <summary>
    /// With _onlyOkButton true (the default), the back and additional buttons are both hidden; the
    /// additional button appears only when _onlyOkButton is false and _addAdditionalButton is true.
    /// A null header or body keeps the previous text.
    /// </summary>
    public void ShowPopup(string _headerText, string _popupText, string _popupTitle, string _okButton, string _backButton, string _additionalButton, string inputPlaceholder = "", bool _onlyOkButton = true, bool _addAdditionalButton = false, bool _addInputField = false, Action _ok = null, Action _back = null, Action _additional = null)
    {
        this.gameObject.SetActive(true);
        this.gameObject.name = _popupTitle;
        CloseButton.SetActive(false);
        BackButton.gameObject.SetActive(!_onlyOkButton);
        AdditionalButton.gameObject.SetActive(!_onlyOkButton & _addAdditionalButton);

        if (_headerText != null)
        {
            HeaderText.text = _headerText;
        }
        if (_popupText != null)
        {
            PopupText.text = _popupText;
        }
        if (mainInputField != null)
        {
            mainInputField.gameObject.SetActive(_addInputField);
            // The placeholder is written whenever mainInputField is set, so both fields must be
            // assigned together.
            mainInputFieldPlaceholder.text = inputPlaceholder;
        }

        OkButtonText.text = _okButton;
        BackButtonText.text = _backButton;
        if (_addAdditionalButton)
            AdditionalButtonText.text = _additionalButton;

        OnOk = _ok;
        OnBack = _back;
        OnAdditional = _additional;
    }

    /// <summary>
    /// Always shows all three buttons plus the close button and hides the input field; _close runs
    /// when the popup closes through ClosePopup or the back key.
    /// </summary>
    public void ShowPopupTripleButtonWithClose(string _headerText, string _popupText, string _popupTitle, string _okButton, string _backButton, string _additionalButton, Color backButtonColor, Action _ok = null, Action _back = null, Action _additional = null, Action _close = null)
    {
        this.gameObject.SetActive(true);
        this.gameObject.name = _popupTitle;
        CloseButton.SetActive(true);
        BackButton.gameObject.SetActive(true);
        AdditionalButton.gameObject.SetActive(true);

        if (_headerText != null)
        {
            HeaderText.text = _headerText;
        }
        if (_popupText != null)
        {
            PopupText.text = _popupText;
        }
        if (mainInputField != null)
        {
            mainInputField.gameObject.SetActive(false);
        }

        OkButtonText.text = _okButton;
        BackButtonText.text = _backButton;
        AdditionalButtonText.text = _additionalButton;

        OnOk = _ok;
        OnBack = _back;
        OnAdditional = _additional;
        OnClose = _close;
    }

    public void UpdateField()
    {
    }

    /// <summary>
    /// Runs OnClose first, then clears all callbacks and restores the defaults, so no callback
    /// carries over into the next opening.
    /// </summary>
    public void ClosePopup()
    {
        if (OnClose != null)
            OnClose();
        OnOk = null;
        OnBack = null;
        OnAdditional = null;
        OnClose = null;
        AutoCloseOnButtonClick = true;
        gameObject.name = "Popup";
        this.gameObject.SetActive(false);
    }

    public void OnOkClick()
    {
        if (OnOk != null)
            OnOk();

        // OnClose is cleared before closing, so a button click never also fires the close
        // callback.
        if (AutoCloseOnButtonClick)
        {
            OnClose = null;
            ClosePopup();
        }
    }

    public void OnBackClick()
    {
        if (OnBack != null)
            OnBack();

        if (AutoCloseOnButtonClick)
        {
            OnClose = null;
            ClosePopup();
        }
    }

    public void OnAdditionalClick()
    {
        if (OnAdditional != null)
            OnAdditional();

        if (AutoCloseOnButtonClick)
        {
            OnClose = null;
            ClosePopup();
        }
    }

    /// <summary>
    /// For the back key, only the first non-null of OnClose, OnBack and OnOk runs. The popup then
    /// closes whatever AutoCloseOnButtonClick is set to, and OnClose does not fire a second time.
    /// </summary>
    private void OnBackButton()
    {
        if (OnClose != null)
        {
            OnClose();
        }
        else if (OnBack != null)
        {
            OnBack();
        }
        else if (OnOk != null)
        {
            OnOk();
        }
        OnClose = null;
        ClosePopup();
    }

    /// <summary>
    /// Checks the entered name against the comma-separated words in the Resources asset
    /// TextFilter/wordsFilter. Entries of one character or fewer are skipped, and a match is a
    /// case-sensitive substring test. An illegal name shows an error and keeps the popup open; an
    /// empty field saves the placeholder text instead.
    /// </summary>
    public void setNewPlayerName()
    {
        var txtAsset = Resources.Load("TextFilter/wordsFilter") as TextAsset;

        if (mainInputField.text != "")
        {
            bool isIllegal = false;

            txtAsset.text.Split(new[] { ',' }).ToList().ForEach(row =>
            {
                if(row.Length > 1 && mainInputField.text.Contains(row))
                {
                    isIllegal = true;
                }
            });

            if (isIllegal)
            {
                PopupText.text = Localizer.Instance.getLocalizedText("NAME_ILLEGAL");
                return;
            }

            GameData.Instance.setPlayerName(mainInputField.text);

            PopupText.text = Localizer.Instance.getLocalizedText("POPUP_NAME_INSERT");
        }
        else
        {
            GameData.Instance.setPlayerName(mainInputFieldPlaceholder.text);

            PopupText.text = Localizer.Instance.getLocalizedText("POPUP_NAME_INSERT");
        }

        // Reached for both the typed name and the placeholder case; the popup closes here even if
        // AutoCloseOnButtonClick was false.
        GameData.Instance.savePlayerData(true);

        AutoCloseOnButtonClick = true;
        ClosePopup();
    }

    public void generateRandomName()
    {
        string newName = PlayerNameGenerator.GenerateNewPlayerName();
        mainInputField.text = newName;
    }

    /// <summary>
    /// These setters and the getters below let callers wrap or replace callbacks after a Show call,
    /// since each Show call overwrites them and ClosePopup clears them.
    /// </summary>
    public void SetOnOkAction(System.Action NewAction)
    {
        OnOk = NewAction;
    }

    public void SetOnBackAction(System.Action NewAction)
    {
        OnBack = NewAction;
    }

    public void SetOnAdditionalAction(System.Action NewAction)
    {
        OnAdditional = NewAction;
    }

    public void SetOnCloseAction(System.Action NewAction)
    {
        OnClose = NewAction;
    }

    public System.Action GetOnOkAction()
    {
        return OnOk;
    }

    public System.Action GetOnBackAction()
    {
        return OnBack;
    }

    public System.Action GetOnAdditionalAction()
    {
        return OnAdditional;
    }

    public System.Action GetOnCloseAction()
    {
        return OnClose;
    }
}

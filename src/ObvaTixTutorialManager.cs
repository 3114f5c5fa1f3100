/*
 * Bridges the gameplay UI and the KeyMapUtilsWrapper guide. Start first sends the screen
 * rectangles of every named button as JSON. It then either starts the tutorial guide or logs a
 * normal-mode begin, and finally fires the scene's alpha fade triggers. Key presses reported
 * through onKeyDown are replayed a moment later as synthetic pointer-down and pointer-up events on
 * the matching button. If the app is paused and resumed during a tutorial, the tutorial is
 * interrupted and the main menu is loaded.
 */
using System.Collections;
using System.Collections.Generic;
using AndroidWrapper;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ObvaTixTutorialManager : MonoBehaviour, OnListener
{
    public static ObvaTixTutorialManager inst;

    private Dictionary<string, RectTransform> btnDict = new Dictionary<string, RectTransform>();

    public RectTransform camSwitch;
    public RectTransform fireL;
    public RectTransform fireR;
    public RectTransform machineGun;
    public RectTransform switchGun;
    public RectTransform grenade;
    public RectTransform medic;
    public RectTransform airStrike;
    public RectTransform freezing;
    public RectTransform stimulant;
    public RectTransform landmine;

    public Camera cam;
    public CanvasScaler canvasScaler;

    public GraphicRaycaster ui;

    public GameplayTutorialManager gtm;

    public ResultPanel result;
    public WeaponSwitcher switcher;
    
    private void Awake()
    {
        inst = this;
    }

    private IEnumerator Start()
    {
        // Start can restart itself, and Dictionary.Add throws on a key that is already present, so
        // the map is cleared first.
        btnDict.Clear();
        btnDict.Add("Cam", camSwitch);
        btnDict.Add("FireL", fireL);
        btnDict.Add("FireR", fireR);
        btnDict.Add("Machinegun", machineGun);
        btnDict.Add("Switch", switchGun);
        btnDict.Add("Grenade", grenade);
        btnDict.Add("Medic", medic);
        btnDict.Add("AirStrike", airStrike);
        btnDict.Add("Freezing", freezing);
        btnDict.Add("Stimulant", stimulant);
        btnDict.Add("Landmine", landmine);

        GameBtnInfos infos = new GameBtnInfos();
        infos.infos = new List<BtnInfo>();

        foreach (var infoBtn in btnDict)
        {
            BtnInfo info = new BtnInfo();
            info.name = infoBtn.Key;

            // Projects the button's world position, its pivot, through cam into screen pixels,
            // where the origin is the bottom-left corner.
            var poz = cam.WorldToScreenPoint(infoBtn.Value.position);

            info.positionX = poz.x;
            // Flips y to a top-left origin, so with Screen.height 1080 a point at y 100 is sent as
            // 980.
            info.positionY = Screen.height - poz.y;

            // Scales the reference-resolution size to the screen on each axis separately, so
            // sizeDelta.x 200 at reference width 1920 on a 960-wide screen gives 100.
            info.width = Screen.width * (infoBtn.Value.sizeDelta.x / canvasScaler.referenceResolution.x);
            info.height = Screen.height * (infoBtn.Value.sizeDelta.y / canvasScaler.referenceResolution.y);

            infos.infos.Add(info);
        }

        string str = JsonUtility.ToJson(infos);

        // If serialization gives nothing, waits a frame and reruns Start, which rebuilds
        // everything from scratch.
        if (string.IsNullOrEmpty(str))
        {
            yield return null;
            StartCoroutine(Start());
            yield break;
        }

        try
        {
            KeyMapUtilsWrapper.Instance.unityButtonInfo(str);
            // Set only when unityButtonInfo returns without throwing.
            ObvaTixGameConfigs.isInitialized = true;
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }

        try
        {
            if (ObvaTixGameConfigs.mode == GameMode.Tutorial)
            {
                // This object implements OnListener and is registered as the guide listener, so
                // its onKeyDown and onGameOver can be called back.
                KeyMapUtilsWrapper.Instance.setKeyMapGuideListener(this);
                StartGuide();
            }
            else
            {
                AnalyzeManager.inst.OnBegin(ObvaTixGameConfigs.mode + "");
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }

        // Fades are triggered one frame after setup.
        yield return null;

        // Prefers TransitionManager's trigger list and falls back to every AlphaFadeTrigger in the
        // scene when that list is missing or empty.
        if (TransitionManager.Instance != null && TransitionManager.Instance.alphaFadeTriggers.Count > 0)
        {
            foreach (var trigger in TransitionManager.Instance.alphaFadeTriggers)
            {
                trigger.Activate();
            }
        }
        else
        {
            var alphaTriggers = FindObjectsOfType<AlphaFadeTrigger>();

            foreach (var trigger in alphaTriggers)
            {
                trigger.Activate();
            }
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    public void StartGuide()
    {
        try
        {
            // While a pause is pending the guide is not restarted, but the analytics begin is
            // still logged.
            if (!isPaused)
            {
                KeyMapUtilsWrapper.Instance.startGuide((byte) ObvaTixGameConfigs.tutorial);
            }

            AnalyzeManager.inst.OnBegin(ObvaTixGameConfigs.mode + "_" + ObvaTixGameConfigs.tutorial);
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    public void EndGuide()
    {
        try
        {
            // Sends 0 through the same call that StartGuide uses with the tutorial value.
            KeyMapUtilsWrapper.Instance.startGuide((byte) 0);
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    /// <summary>
    /// Holds the same keys as btnDict except "Cam", in the order Test cycles through them.
    /// </summary>
    private string[] btnNames = new[]
        {"FireL", "FireR", "Machinegun", "Switch", "Grenade", "Medic", "AirStrike", "Freezing", "Stimulant", "Landmine"};

    private int testId = 0;

    public void Test()
    {
        onKeyDown(btnNames[testId]);
        testId++;

        // After "Landmine" at index 9, testId reaches 10 and wraps to 0.
        if (testId >= btnNames.Length)
        {
            testId = 0;
        }
    }

    public void onKeyDown(string button)
    {
        Debug.LogWarning("onKeyDown " + button);

        // The press is applied 0.1 seconds later, while success is reported to the wrapper
        // immediately.
        StartCoroutine(DelayToApplyBtn(button));

        KeyMapUtilsWrapper.Instance.unityControlSuccess(button);
    }

    private IEnumerator DelayToApplyBtn(string button)
    {
        yield return new WaitForSeconds(0.1f);
        ApplyBtn(button);
    }

    private void ApplyBtn(string button)
    {
        // An unknown name makes the indexer throw. "Cam" is a valid key but matches no case, so it
        // does nothing.
        var btn = btnDict[button];
        var targetBtn = btn.GetComponent<SkillSlotAimedButton>();

        switch (button)
        {
            case "FireL":
            case "FireR":
                // Fire buttons are pressed through their aim joystick handler, while equipment
                // buttons use their SkillSlotAimedButton.
                var aim = btn.GetComponent<TargetAimJoystickHandler>();

                if (aim != null)
                {
                    ExecuteEvents.Execute(aim.gameObject, new PointerEventData(EventSystem.current),
                        ExecuteEvents.pointerDownHandler);
                    
                    StartCoroutine(DelayToUp(aim.gameObject));
                }

                break;
            case "Switch":
                switcher.OnSwitchBtn();
                break;
            case "Machinegun":
            case "Grenade":
            case "Medic":
            case "AirStrike":
            case "Freezing":
            case "Stimulant":
            case "Landmine":
                if (targetBtn != null)
                {
                    ExecuteEvents.Execute(targetBtn.gameObject, new PointerEventData(EventSystem.current),
                        ExecuteEvents.pointerDownHandler); 
                    
                    StartCoroutine(DelayToUp(targetBtn.gameObject));
                }

                break;
        }
    }

    private IEnumerator DelayToUp(GameObject obj)
    {
        // Waits one frame so the pointer-down and pointer-up events arrive in separate frames.
        yield return null;
        
        ExecuteEvents.Execute(obj, new PointerEventData(EventSystem.current),
            ExecuteEvents.pointerUpHandler);
    }

    public void onGameOver()
    {
        Debug.LogWarning("onGameOver");
        result.gameObject.SetActive(true);
    }

    private bool isPaused;

    private void OnApplicationPause(bool pauseStatus)
    {
        // Only acts in tutorial mode, where a pause followed by a resume abandons the tutorial.
        if (ObvaTixGameConfigs.mode == GameMode.Tutorial)
        {
            if (pauseStatus)
            {
                isPaused = true;
            }
            else if (isPaused)
            {
                isPaused = false;
                // Marks the tutorial as interrupted before the main menu loads.
                ObvaTixGameConfigs.tutorial = ObvaTixTutorialType.Interrupt;
                LoadingPanel.inst.LoadScene("MainMenu");
            }
        }
    }
}

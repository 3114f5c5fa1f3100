/*
 * Draws a full-screen IMGUI overlay that lists console command strings in a four-column scrolling
 * grid, with a close button and a fixed help text. Start computes every rectangle once from the
 * screen width. OnEnable turns off active GraphicRaycasters so uGUI underneath ignores input, then
 * starts polling DebugRedisCommandsManager for the command list. OnGUI redraws from the latest
 * sorted list on every GUI event, and OnDisable restores the raycasters it switched off. Awake
 * keeps the component alive across scene loads and publishes it through the static Instance.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

public class DebugRedisCommandsPanel : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Calculated relative to iPad scale SCREEN.WIDTH == 2048.0f
    /// </summary>
    private float screenScale;

    /// <summary>
    /// Space from sides of the screen relative to whole screen area.
    /// </summary>
    private Vector2 screenPadding;

    /// <summary>
    /// Rect for the whole background which holds all two scroll panels and the close button.
    /// Calculated from full sceen area minus screenPadding applied to all sides.
    /// </summary>
    private Rect backgroundRect;

    /// <summary>
    /// Rect used for scroll view. Actual inner space to host buttons. 
    /// </summary>
    private Rect scrollRect;

    /// <summary>
    /// Scroll rect widened by 100 scaled units so the vertical scrollbar sits outside the button
    /// area; used as the visible rect of the scroll view.
    /// </summary>
    private Rect scrollWithBarsRect;

    private Rect closeButtonRect;
    private Rect helpTextRect;

    /// <summary>
    /// Replaced wholesale by each successful fetch; it starts empty, so OnGUI draws no buttons
    /// until the first callback arrives.
    /// </summary>
    private List<string> commandStrings = new List<string>();

    /// <summary>
    /// Holds only the raycasters this component disabled, so OnDisable re-enables exactly those and
    /// leaves ones that were already off untouched.
    /// </summary>
    private List<GraphicRaycaster> graphicRaycasters = new List<GraphicRaycaster>();

    private GUIStyle textStyle;

    private Vector2 buttonSize;
    private Vector2 buttonPadding;
    private Vector2 scrollPosition;
    private Vector2 closeButtonSize;

    #endregion

    #region Unity methods

    #region Initialization

    public static DebugRedisCommandsPanel Instance;

    public void Awake()
    {        
        DontDestroyOnLoad(this);
        Instance = this;
    }

    public void Start()
    {
        // Example at Screen.width 1024: screenScale is 0.5, buttons are 153.6 by 76.8, the
        // screen-edge padding is 30 and the padding between buttons is 10.
        screenScale = Screen.width / 2048.0f;

        buttonSize = new Vector2(Screen.width * 0.15f, Screen.width * 0.15f * 0.5f);

        screenPadding = new Vector2(60.0f, 60.0f) * screenScale;

        backgroundRect = new Rect(screenPadding, new Vector2(Screen.width, Screen.height) - screenPadding * 2);

        buttonPadding = new Vector2(20.0f, 20.0f) * screenScale;

        // The width holds exactly four buttons plus padding on both sides, matching the four
        // columns OnGUI draws; with the example above that is 20 + 614.4 = 634.4.
        scrollRect = new Rect
        (
            screenPadding + buttonPadding,
            new Vector2(buttonPadding.x * 2 + buttonSize.x * 4, backgroundRect.height - buttonPadding.y * 2)
        );

        scrollWithBarsRect = scrollRect;
        scrollWithBarsRect.size += new Vector2(100.0f, 0) * screenScale;
        closeButtonSize = new Vector2(80, 80) * screenScale;

        // Top-right corner of the background, inset by buttonPadding on both axes.
        closeButtonRect = new Rect
        (
            new Vector2(backgroundRect.position.x + backgroundRect.size.x - closeButtonSize.x - buttonPadding.x, backgroundRect.position.y + buttonPadding.y),
            closeButtonSize
        );

        // The help text fills the space to the right of the scroll view, minus a scaled 100-unit
        // gap, at 70% of the background height, and is anchored to the background's bottom-right
        // corner.
        var extraPanelSize = new Vector2(backgroundRect.width - scrollWithBarsRect.width - 100 * screenScale, backgroundRect.height * 0.7f);
        helpTextRect = new Rect(backgroundRect.position + backgroundRect.size - extraPanelSize - buttonPadding, extraPanelSize);       
    }

    #endregion

    #region Updates

    public void OnEnable()
    {
        // IsActive also requires the component itself to be enabled, so raycasters that are
        // already disabled are neither recorded nor touched.
        var raycasters = FindObjectsOfType<GraphicRaycaster>();
        for (int i = 0; i < raycasters.Length; i++)
        {
            if (raycasters[i].IsActive())
            {
                graphicRaycasters.Add(raycasters[i]);
                raycasters[i].enabled = false;
            }
        }

        // One immediate request, so the list appears without waiting for the first two-second
        // poll.
        DebugRedisCommandsManager.GetAllRedisConsoleCommands(getAllRedisCommandsSuccess);

        StartCoroutine(updateCommandStrings());
    }

    void getAllRedisCommandsSuccess(string[] param)
    {             
        commandStrings = param.ToList();
        commandStrings.Sort();
    }

    IEnumerator updateCommandStrings()
    {
        while (true)
        {
            // The wait comes first, so the loop never repeats the request made in OnEnable.
            // Closing the panel deactivates the GameObject, which stops this coroutine in Unity;
            // the next OnEnable starts a new one.
            yield return new WaitForSeconds(2.0f);
            DebugRedisCommandsManager.GetAllRedisConsoleCommands(getAllRedisCommandsSuccess);            
        }       
    }

    public void OnDisable()
    {
        for (int i = 0; i < graphicRaycasters.Count; i++)
        {
            // Unity's bool check skips raycasters that were destroyed while the panel was open.
            if (graphicRaycasters[i])
                graphicRaycasters[i].enabled = true;
        }
        graphicRaycasters.Clear();
    }

    public void OnGUI()
    {
        // Built inside OnGUI because GUI.skin is only accessible there; the font size scales like
        // the layout, 30 at a width of 2048.
        textStyle = new GUIStyle(GUI.skin.button);
        textStyle.fontSize = Mathf.RoundToInt(30 * screenScale);
        textStyle.alignment = TextAnchor.MiddleCenter;
        textStyle.fontStyle = FontStyle.Bold;
        textStyle.wordWrap = true;

        GUI.color = new Color(0, 0, 0, 0.75f);        
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), Texture2D.whiteTexture);
        GUI.color = Color.gray;
        GUI.DrawTexture(backgroundRect, Texture2D.whiteTexture);
        GUI.color = Color.white;

        // Rows needed for four columns: 10 commands give CeilToInt(2.5) = 3 rows, and the content
        // height becomes 3 * (buttonSize.y + buttonPadding.y).
        var verticalChunks = Mathf.CeilToInt(commandStrings.Count / 4.0f);

        scrollPosition = GUI.BeginScrollView
        (
            scrollWithBarsRect, 
            scrollPosition,
            new Rect(scrollRect.position, new Vector2(scrollRect.width, (buttonSize.y + buttonPadding.y) * verticalChunks))
        );

        for (int i = 0; i < verticalChunks; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                var newArrayPosition = i * 4 + j;
                // Skips the empty tail of the last row, for example indices 10 and 11 when there
                // are 10 commands.
                if (newArrayPosition >= commandStrings.Count) continue;

                var actualValue = commandStrings[newArrayPosition];
                var buttonRect = new Rect(scrollRect.position + (buttonSize + buttonPadding) * new Vector2(j, i), buttonSize);
                GUI.Button(buttonRect, actualValue, textStyle);
            }
        }

        GUI.EndScrollView();

        if (GUI.Button(closeButtonRect, "X", textStyle))
        {
            // Deactivating the GameObject triggers OnDisable, which restores the raycasters.
            gameObject.SetActive(false);
        }

        GUI.Label(helpTextRect, "mem - toggles panel visibility\n\nmemadd [command with arguments] - adds new command\n\nmemrem [command with arguments] - removes command", textStyle);
    }
    #endregion
    #endregion
}

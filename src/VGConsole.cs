/*
 * Runs a debug console that persists across scene loads, with a single instance created on demand.
 * A case-insensitive table maps command names to handlers, and RunCommand dispatches to them by
 * the first word of a line. Static lists keep recent log lines and exceptions. The GUILayout panel
 * methods use reflection to find objects by type name, walk the scene hierarchy, dump field values
 * and invoke parameterless component methods. ShowConsole and HideConsole toggle the console flag
 * and switch the scene's EventSystem off and on, so clicks meant for the console do not also reach
 * the game UI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class VGConsole : MonoBehaviour
{
    /// <summary>
    /// Each entry holds the timestamp and message, joined to the stack trace by the marker "#@#".
    /// </summary>
    static List<string> exceptions = new List<string>();

    static List<string> messages = new List<string>();

    static string currentMessage = "";

    /// <summary>
    /// Keys compare ignoring case, so a handler registered as "Coins" also runs for "coins" or
    /// "COINS".
    /// </summary>
    static Dictionary<string, Action<string>> commands = new Dictionary<string, Action<string>>(StringComparer.OrdinalIgnoreCase);

    static int scoreCheatLevel = 0;
    private bool showConsole;

    private string adsStatus = "";

    private string logFilter = "";

    private Vector2 lScroll;

    private const int tabsHeightPercentage = 10;

    private const int tabsColumns = 3;

    private static string CurrentMenu;

    private static string BackMenu;


    private Object[] foundObjs = new Object[0];

    private bool isCameraDetached;

    private Camera detachedCamera;

    private GameObject browsingGameObject;

    private GameObject detailGameObject;

    private Object browsingObject;

    private Object detailObject;

    private string objToSearch;

    private string consoleCommand = "";

    private string currentDeeplink = "";

    private MethodInfo[] availableCharts;

    private static MethodInfo selectedChart;

    private static List<float> chartPoints;

    private static float selectedChartCurrentValue;
    static VGConsole instance;

    private string resw = "1080";

    private string resh = "1920";
    /// <summary>
    /// Lazy accessor: the first access wakes the console up.
    /// </summary>
    public static VGConsole Instance => instance ?? (instance = WakeUp());

    VGConsole()
    {
    }

    public static VGConsole WakeUp()
    {
        // Unity's bool test on a component is false both for null and for a destroyed instance, so
        // a console destroyed earlier is replaced by a fresh GameObject.
        if (!instance)
        {
            instance = new GameObject("VGConsole").AddComponent<VGConsole>();
            // Keeps the console object, and the command table's owner, alive through scene
            // changes.
            DontDestroyOnLoad(instance.gameObject);
        }
        return instance;
    }

    public static void RegisterCommand(string name, Action<string> command)
    {
        // Indexer assignment means registering an existing name replaces its handler instead of
        // throwing.
        commands[name] = command;
    }

    /// <summary>
    /// Runs the typed line: its first word names the command, the rest is the command's argument.
    /// </summary>
    public void RunCommand(string line)
    {
        consoleCommand = line.Trim();
        // Example: "  add 50 " trims to "add 50", space is 3, the name is "add" and the handler
        // gets "50". A bare "add" passes an empty string. Only the first space splits, so "say a
        // b" passes "a b".
        int space = consoleCommand.IndexOf(' ');
        string name = space < 0 ? consoleCommand : consoleCommand.Substring(0, space);
        if (commands.TryGetValue(name, out var command))
        {
            currentMessage = "> " + consoleCommand;
            Debug.Log(currentMessage);
            command(space < 0 ? "" : consoleCommand.Substring(space + 1));
        }
        else
        {
            currentMessage = "Unknown command: " + name;
            Debug.LogWarning(currentMessage);
        }
    }
    
    private void OnDisable()
    {
    }
    
    private void OnEnable()
    {
    }
    private void ApplicationOnLogMessageReceived(string condition, string stackTrace, LogType type)
    {
        // Each line gets a millisecond timestamp. Removing "Log:" strips the label from plain Log
        // entries, so "12:00:00.000: Log:hi" becomes "12:00:00.000: hi" while warnings and errors
        // keep theirs.
        string time = DateTime.Now.ToString("HH:mm:ss.fff");

        messages.Add((time + ": " + type + ":" + condition).Replace("Log:", ""));

        if(type == LogType.Exception)
            exceptions.Add(time + ": " + condition + "#@#" + stackTrace);
        
        // Once a list passes 500 entries its oldest entry is dropped, so each buffer holds at most
        // 500.
        if (messages.Count > 500)
            messages.RemoveAt (0); // remove messages from top
        
        if (exceptions.Count > 500)
            exceptions.RemoveAt (0); // remove messages from top
        
    }
	
    private void AddCheatScore(int coinsAmount)
    {
        GameData.Instance.addCoins(coinsAmount, "debug");
    }

    public void ShowConsole()
    {
        showConsole = true;

        // Disabling the EventSystem stops the game UI from reacting to touches while the console
        // is open. If no EventSystem exists, nothing is changed.
        var es = FindObjectOfType<EventSystem>();

        if (es != null)
            es.enabled = false;
    }

    private System.Collections.IEnumerator TestDeeplink(string deeplink)
    {
        // The deeplink runs only after the shared realtime wait, so it is not held back by a
        // paused or scaled time.
        yield return CoroutineUtils.Realtime.WaitFor3000Ms;

        Deeplink.Instance.execute(deeplink);
    }

    private void ViewProfile()
    {
        GUILayout.Label("Profile Timestamp: " + GameData.Instance.getProfileCreationTimestamp());
        // Counts base64 characters divided by 1024 with three decimals; for example, 2048
        // characters shows "2.000 kB".
        GUILayout.Label("Profile Size: " + (GameData.Instance.getPlayerDataAsBase64().Length / 1024.0).ToString("N3") + " kB");
    }

    private void ObjectFinder()
    {
        objToSearch = GUILayout.TextField(objToSearch ?? "");

        if (GUILayout.Button("Search"))
        {
            try
            {
                // If the typed name cannot be resolved or the search throws, the catch swallows
                // the error and foundObjs keeps its previous results.
                foundObjs = FindObjectsOfType(Type.GetType(objToSearch));
                detailObject = null;
            } catch (Exception)
            {
            }
        }

        if (foundObjs == null)
            return;

        lScroll = GUILayout.BeginScrollView(lScroll);

        foreach (var o in foundObjs)
        {
            GUILayout.BeginHorizontal();

            if (GUILayout.Button(o.name))
                browsingObject = o;

            // The detail button is a tenth of the screen wide, reusing tabsHeightPercentage as the
            // divisor.
            if (GUILayout.Button("@", GUILayout.Width(Screen.width / tabsHeightPercentage)))
                detailObject = o;

            GUILayout.EndHorizontal();
        }

        if (detailObject != null)
        {
            var msg = detailObject.GetType().Name + "\n";

            // Lists public and non-public instance fields of the selected object. When its type
            // has a public static Instance property, the fields of that property's type are
            // appended.
            var fieldsList = detailObject.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic).ToList();
            var prop = detailObject.GetType().GetProperty("Instance", BindingFlags.Public | BindingFlags.Static);

            if (prop != null)
                fieldsList.AddRange(prop.PropertyType.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic));

            fieldsList.ToList().ForEach(x => msg += x.Name + " : " + (x.GetValue(detailObject) ?? "null") + "\n");

            GUILayout.Label(msg);
        }

        GUILayout.EndScrollView();
    }




    private void GameBrowser()
    {
        List<GameObject> detached = new List<GameObject> ();

        // With nothing selected, the list shows the root objects of every loaded scene plus the
        // DontDestroyOnLoad scene. Otherwise it shows the direct children of browsingGameObject.
        if (browsingGameObject == null)
        {
            for (int i = 0; i < SceneManager.sceneCount; i++)
                detached.AddRange(SceneManager.GetSceneAt(i).GetRootGameObjects());

            // A temporary object is moved into the DontDestroyOnLoad scene only to reach that
            // scene and read its roots, then destroyed immediately.
            var dontDestroyOnLoad = new GameObject();
            DontDestroyOnLoad(dontDestroyOnLoad);
            detached.AddRange(dontDestroyOnLoad.scene.GetRootGameObjects());
            DestroyImmediate(dontDestroyOnLoad);
        } else
        {
            foreach (Transform child in browsingGameObject.transform)
                detached.Add(child.gameObject);
        }

        // Drops entries that Unity reports as destroyed.
        detached = detached.Where(x => x != null).ToList();

        lScroll = GUILayout.BeginScrollView(lScroll);

        if (browsingGameObject != null && GUILayout.Button(".. (" + browsingGameObject.name + ")"))
        {
            // ".." climbs to the parent, or back to the scene roots when the current object is
            // itself a root.
            if (browsingGameObject.transform.parent != null)
                browsingGameObject = browsingGameObject.transform.parent.gameObject;
            else
                browsingGameObject = null;
        }

        foreach (var o in detached)
        {
            GUILayout.BeginHorizontal();

            // Inactive objects are drawn gray.
            GUI.contentColor =  o.activeSelf  ? Color.white : Color.gray;

            if (GUILayout.Button(o.name + " [" + o.transform.childCount + "]"))
                browsingGameObject = o;

            if (GUILayout.Button("@", GUILayout.Width(Screen.width / tabsHeightPercentage)))
                detailGameObject = o;

            GUILayout.EndHorizontal();
        }

        if (detailGameObject != null)
        {
            var allComps = detailGameObject.GetComponents<Component>();

            for (int i = 0; i < allComps.Length; i++)
            {
                var comp = allComps[i];

                // Null component entries are skipped before reflection, which would otherwise fail
                // on GetType.
                if (comp == null)
                    continue;

                // Each component is printed as its type name followed by one "name : value" line
                // per field, with null values shown as "null".
                var msg = comp.GetType().Name + "\n";

                var fieldsList = comp.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy)
                                     .ToList();

                var prop = comp.GetType().GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);

                if (prop != null)
                    fieldsList.AddRange(prop.PropertyType.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy));

                fieldsList.ForEach(x => msg += x.Name + " : " + (x.GetValue(comp) ?? "null") + "\n");

                GUILayout.Label(msg);

                // CUSTOM CONTROLS PER COMPONENT

                var monoBehaviour = comp as MonoBehaviour;

                if (monoBehaviour != null)
                {
                    GUILayout.Label("Enabled: " + monoBehaviour.enabled);
                    // This is true only when the component is enabled and its GameObject is active
                    // in the hierarchy.
                    GUILayout.Label("Active + Enabled: " + monoBehaviour.isActiveAndEnabled);
                }

                var methods = comp.GetType().GetMethods(
                    BindingFlags.Public |
                    BindingFlags.Instance |
                    BindingFlags.NonPublic)
                    .ToList();

                // Each parameterless instance method, public or not and sorted by name, gets a
                // button that invokes it on the component, property getters included.
                foreach (var mtd in methods.Where(x => x.GetParameters().Length == 0).OrderBy(x => x.Name))
                {
                    if (GUILayout.Button(mtd.Name, GUILayout.Width(Screen.width / 4)))
                        mtd.Invoke(comp, new object [0]);
                }
            }
        }

        GUILayout.EndScrollView();
    }

    string Trim(string s)
    {
        // Strings over 50 characters are cut to their first 50; shorter ones are returned
        // unchanged.
        if (s.Length > 50)
            return s.Substring(0, 50);

        return s;
    }

    public void HideConsole()
    {
        // Clears CurrentMenu and hides the console, then re-enables the EventSystem found first,
        // undoing ShowConsole.
        CurrentMenu = "";

        showConsole = false;

        var es = FindObjectOfType<EventSystem>();

        if (es != null)
            es.enabled = true;
    }

    private void MenuAction(string caption, System.Action action)
    {
        // The action runs on the same call in which GUILayout reports the click.
        if (GUILayout.Button(caption))
            action();
    }
}

using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent singleton that gives the Windows player hotkeys: F5 flips the command bar flag, F6
/// toggles cameras in "Game" scenes, and F7 pauses.
/// </summary>
public class GeneralController : MonoBehaviour
{

    public static GeneralController Instance { get; private set; }

    private bool _isWindowsPlayer;
    private static bool showCommandBar = false;
    private static string command = "";

    private bool _paused;
    
    private void Awake() {

        if (Application.platform == RuntimePlatform.WindowsPlayer) {
            _isWindowsPlayer = true;
        }
        
        // A duplicate created by a later scene load destroys its own GameObject, so only the first
        // instance survives and persists across scenes.
        if (Instance != null && Instance != this) {
            Destroy(gameObject);
        }
        else {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    private void Start() {
        if (_isWindowsPlayer) {
            Application.targetFrameRate = 30;
            QualitySettings.vSyncCount = 0;
            Debug.developerConsoleVisible = false;
        }
    }

    private void Update() {
        if (_isWindowsPlayer) {
            // Reset every frame so the developer console stays hidden even after an error reopens
            // it.
            Debug.developerConsoleVisible = false;
            
            if (Input.GetKeyDown(KeyCode.F5)) {
                showCommandBar = !showCommandBar;
            }

            if (Input.GetKeyDown(KeyCode.F6)) {
                
                if (SceneManager.GetActiveScene().name.Contains("Game")) { 
                    ToggleUI();
                }
            }
            
            if (Input.GetKeyDown(KeyCode.F7)) {
                _paused = !_paused;

                // A timeScale of 0 freezes time-scaled updates and physics until F7 restores 1.
                Time.timeScale = _paused ? 0 : 1;
            }
        }
    }

    private List<Camera> _uiCam = new List<Camera>();
    private void ToggleUI() {
        // The camera list is refetched only when it is empty or every cached camera is destroyed;
        // cullingMask >= 0 excludes masks with layer 31 set, e.g. -1 (Everything).
        if (_uiCam.Count == 0 || _uiCam.All(x => x == null || x.gameObject == null))
            _uiCam = FindObjectsOfType<Camera>().Where(x => x.cullingMask >= 0).ToList();
        
        for (var i = 0; i < _uiCam.Count; i++) {
            if (_uiCam[i] != null && _uiCam[i].gameObject != null)
                _uiCam[i].enabled = !_uiCam[i].enabled;        
        }
    }

    private void SetFramerate(string rate) {	
        int temp;
        // A non-numeric rate such as "abc" falls back to 30.
        if (!int.TryParse(rate, out temp))
            temp = 30;

        Application.targetFrameRate = temp;
    }

    private void SetResolution(string x) {
        // Expects "width height", e.g. "1280 720" gives a windowed 1280x720; fewer parts throw
        // IndexOutOfRangeException, non-numbers FormatException.
        var res = x.Split(' ');
        var resX = int.Parse(res[0]);
        var resY = int.Parse(res[1]);
        Screen.SetResolution(resX, resY, false);
    }
}

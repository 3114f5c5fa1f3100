/*
 * Runs the in-game pause overlay. togglePause flips the paused flag and then calls pauseGame or
 * resumeGame. Pausing activates the overlay, pauses the LevelController, shifts the listed objects
 * 1000 units left and fades the dimmer in. Resuming fades the dimmer out and, 300 ms of real time
 * later, resumes the controller, hides the overlay and shifts the objects back. Enabling and
 * disabling the overlay pushes it onto and pops it from GameData's window stack.
 */
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class PauseScreenHandler : MonoBehaviour {

    public LevelController controller;

    public Image soundDisabledImage;

    public Image musicDisabledImage;

    public Image dimmerImage;

    public Color disabledColor;
    public GameObject debugButton;
    public List<GameObject> objectsToHide;

    /// <summary>
    /// Guards the one-time capture of the dimmer's authored color into _dimmerColor; pauseGame sets
    /// the image to clear before tweening back to that color.
    /// </summary>
    private bool _initDone = false;
    private bool _isPaused = false;
    private Color _dimmerColor;

	// Use this for initialization
	private void Start () {
        // Hides the overlay at Start unless the game is already paused.
        init();
        if (!_isPaused)
            gameObject.SetActive(false);

        debugButton.SetActive(false);

        // The debug button appears only in development builds.
        if (Debug.isDebugBuild)
        {
            debugButton.SetActive(true);
        }
	}

    void OnEnable()
    {
        GameData.Instance.pushWindowOnStack(gameObject);
    }

    void OnDisable()
    {
        // The null check lets the overlay be disabled when GameData no longer exists.
        if(GameData.Instance != null)
            GameData.Instance.popLastWindowFromStack();
    }

    private void init()
    {
        if (_initDone == false)
        {
            _initDone = true;
            _dimmerColor = dimmerImage.color;
        }
    }

    // Returns true when game is paused
    public bool isPaused()
    {
        return _isPaused;
    }

    public void SetIsPaused(bool NewIsPaused)
    {
        _isPaused = NewIsPaused;
    }

    public void togglePause()
    {
        // Refuses to pause while the time scale is below 0.9; resuming is still allowed.
        if (_isPaused == false && Time.timeScale < 0.9f)
        {
            return;
        }

        // Runs init here as well, so _dimmerColor is captured even if togglePause runs before
        // Start.
        init();

        _isPaused = !_isPaused;

        if (_isPaused == true)
        {
            pauseGame();
        }
        else
        {
            resumeGame();
        }
    }

    public void pauseGame()
    {
        // Moving objects 1000 units away hides them without deactivating them. gameResume moves
        // them back by the same amount, so each pause must be matched by exactly one resume.
        for (int i = 0; i < objectsToHide.Count; i++)
        {
            Vector3 pos = objectsToHide[i].transform.position;
            objectsToHide[i].transform.position = new Vector3(pos.x - 1000.0f, pos.y, pos.z);
        }
            

        gameObject.SetActive(true);
        if (controller != null)
        {
            controller.pauseGame();
        }

        setButtonImageStates();

        //Tween the background color
        dimmerImage.color = _dimmerColor;
        // Resetting to the stored color first makes the fade end at the authored color even if an
        // earlier fade-out left the image clear.
        Color currentColor = dimmerImage.color;
        dimmerImage.color = Color.clear;
        // Runs on unscaled time, so the fade plays regardless of Time.timeScale.
        dimmerImage.DOColor(currentColor, 0.3f).SetEase(Ease.OutSine).SetUpdate(UpdateType.Normal, true);
    }

    public void setButtonImageStates()
    {
        if (GameData.Instance.isSoundEnabled())
        {
            soundDisabledImage.gameObject.SetActive(false);
        }
        else
        {
            soundDisabledImage.gameObject.SetActive(true);
        }    

        if (GameData.Instance.isMusicEnabled())
        {
            musicDisabledImage.gameObject.SetActive(false);
        }
        else
        {
            musicDisabledImage.gameObject.SetActive(true);
        }

    }

    public void resumeGame()
    {
        StartCoroutine(gameResume());
        dimmerImage.DOColor(Color.clear, 0.3f).SetEase(Ease.OutSine).SetUpdate(UpdateType.Normal, true);
    }

    /// <summary>
    /// Resumes the controller at once and hides the overlay, without the dimmer fade or the delayed
    /// coroutine.
    /// </summary>
    public void debugResumeGame()
    {
        controller.resumeGame();
        gameObject.SetActive(false);
    }

    private IEnumerator gameResume()
    {
        // Waits in real time so the 0.3 s fade-out finishes before the overlay is deactivated.
        yield return CoroutineUtils.Realtime.WaitFor300Ms;
        if (controller != null)
        {
            controller.resumeGame();
        }

        this.gameObject.SetActive(false);

        for (int i = 0; i < objectsToHide.Count; i++)
        {
            Vector3 pos = objectsToHide[i].transform.position;
            objectsToHide[i].transform.position = new Vector3(pos.x + 1000.0f, pos.y, pos.z);
        }
    }

    public void exitGame()
    {
        resumeGame();
        GameData.Instance.GameSession.ReturnedToMenuAfterFailure = false;
        GameData.Instance.exitToMenu();
    }

    public void toggleSounds()
    {
        // Flips only the sound flag, passes music through unchanged, then refreshes both icons.
        GameData.Instance.setSoundOptions(!GameData.Instance.isSoundEnabled(), GameData.Instance.isMusicEnabled());
        setButtonImageStates();
    }

    public void toggleMusic()
    {
        GameData.Instance.setSoundOptions(GameData.Instance.isSoundEnabled(), !GameData.Instance.isMusicEnabled());
        setButtonImageStates();
    }

}

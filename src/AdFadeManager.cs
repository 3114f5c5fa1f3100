/*
 * Keeps one instance across scene loads, with later copies destroying themselves in Awake. It
 * shows the Fade object and hides it after SecondsToAutoDisable seconds of unscaled time, so a
 * zero timeScale cannot hold it open.
 */
using System.Collections;
using UnityEngine;

public class AdFadeManager : MonoBehaviour {
    public static AdFadeManager Instance { get; private set; }
    public GameObject Fade;
    public float SecondsToAutoDisable = 5;

    protected virtual void Awake () {
	    if (Instance == null) {
		    Instance = this;
			DontDestroyOnLoad (gameObject);
	    } else {
		    Destroy (gameObject);
	    }
    }

    protected virtual void OnDestroy () {
	    if (Instance == gameObject) {
		    Instance = null;
	    }
    }

    public void Show () {
	    if (Fade != null) {
		    Fade.SetActive (true);
		    // Each call starts a separate timer.
		    StartCoroutine (ShowFadeRoutine ());
	    }
    }

    private IEnumerator ShowFadeRoutine () {
	    yield return new WaitForSecondsRealtime (SecondsToAutoDisable);
	    Hide ();
    }

    public void Hide () {
	    if (Fade != null) {
		    Fade.SetActive (false);
	    }
    }
}

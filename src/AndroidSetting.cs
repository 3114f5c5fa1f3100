/*
 * Android version of MobileSetting that copies its inspector values for status and navigation bar
 * state, colour and dimming into the static ApplicationChrome settings in Awake, after the base
 * Awake has run.
 */
using System.Collections;
using UnityEngine;

public class AndroidSetting : MobileSetting {

    public ApplicationChrome.States statusBarState;
    public ApplicationChrome.States navigationBarState;
    public uint statusBarColor = 0xFF000000;
    public uint navigationBarColor = 0xFF000000;
    public bool dimmedBar = true;

    protected void Awake()
    {
        base.Awake();
        ApplicationChrome.dimmed = dimmedBar;
        ApplicationChrome.statusBarState = statusBarState;
        ApplicationChrome.navigationBarState = navigationBarState;
        ApplicationChrome.statusBarColor = statusBarColor;
        ApplicationChrome.navigationBarColor = navigationBarColor;
    }

    protected IEnumerator Start()
    {
        // Finishes only once the base Start coroutine has finished.
        yield return StartCoroutine(base.Start());
    }

    private void Update()
    {
        base.Update();
    }
}

/*
 * Shows a full-screen loading panel while a scene loads asynchronously, with random tips cycling
 * meanwhile. Awake stores the instance in inst and hides the panel. LoadScene shows it and starts
 * two coroutines, one for tips and one for the load, and the load coroutine hides the panel when
 * loading is done. The build-index overload first converts the index to a scene path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadingPanel : MonoBehaviour
{
    public static LoadingPanel inst;
    public GameObject logo;
    public Text desc;

    [TextArea] public string[] tips;

    void Awake()
    {
        inst = this;
        gameObject.SetActive(false);
    }

    public void LoadScene(int sceneId, bool isShowLogo = true, Action<AsyncOperation> onLoaded = null,
        Action<float> onLoading = null)
    {
        LoadScene(SceneUtility.GetScenePathByBuildIndex(sceneId), isShowLogo, onLoaded, onLoading);
    }

    public void LoadScene(string sceneName, bool isShowLogo = true, Action<AsyncOperation> onLoaded = null,
        Action<float> onLoading = null)
    {
        gameObject.SetActive(true);
        logo.SetActive(isShowLogo);

        StartCoroutine(LoadingAnim());
        StartCoroutine(LoadingScene(sceneName, onLoaded, onLoading));
    }


    IEnumerator LoadingScene(string sceneName, Action<AsyncOperation> onLoaded = null, Action<float> onLoading = null)
    {
        Debug.LogWarning("Loading " + sceneName + " start");
        var loading = SceneManager.LoadSceneAsync(sceneName);
        // While activation is held back, Unity stops progress at 0.9, so the loop waits for that
        // value and then reports 1.
        loading.allowSceneActivation = false;
        while (loading.progress < 0.9f)
        {
            if (onLoading != null)
            {
                onLoading(loading.progress);
            }

            yield return null;
        }

        if (onLoading != null)
        {
            onLoading(1);
        }

        // A supplied onLoaded takes over activation and must set allowSceneActivation itself, or
        // isDone stays false and the panel stays up.
        if (onLoaded != null)
        {
            onLoaded(loading);
        }
        else
        {
            loading.allowSceneActivation = true;
        }

        while (!loading.isDone)
        {
            yield return null;
        }

        gameObject.SetActive(false);
        Debug.LogWarning("Loading " + sceneName + " end");
    }

    IEnumerator LoadingAnim()
    {
        // Runs until the panel is hidden. A tip that matches the current text is redrawn on the
        // next frame, and a new tip stays for five real-time seconds whatever the time scale.
        while (gameObject.activeInHierarchy)
        {
            var tip = tips[UnityEngine.Random.Range(0, tips.Length)];
            if (tip != desc.text)
            {
                desc.text = tip;
                yield return new WaitForSecondsRealtime(5f);
            }
            else
            {
                yield return null;
            }
        }
    }
}

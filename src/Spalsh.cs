/*
 * Runs the splash screen as a coroutine: it initializes the Android key map wrapper, waits three
 * seconds, shows the device id and enables tapping. It then polls once per frame until guide types
 * arrive and adds each as a tutorial type. Tapping hides the button and loads LoadingScene through
 * LoadingPanel.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Spalsh : MonoBehaviour
{
    [SerializeField] private Image btn;
    [SerializeField] private Text notify;
    [SerializeField] private Text state;
    [SerializeField] private Text version;

    public GameObject analysis;

    private IEnumerator Start()
    {
        version.text = "V " + Application.version;
        state.text = "正在初始化...";
        Debug.LogWarning("Spalsh " + AndroidWrapper.KeyMapUtilsWrapper.Instance);
        // These wrapper calls are caught and only logged, so the splash keeps going.
        try {
            AndroidWrapper.KeyMapUtilsWrapper.Instance.init();
        }
        catch (Exception ex)
        {
            Debug.LogError("init "+ex.Message);
        }

        yield return new WaitForSeconds(3);
        try
        {
            notify.text = "getDeviceId:" + AndroidWrapper.KeyMapUtilsWrapper.Instance.getDeviceId() + "\ngetGuideTypes:";
        }
        catch (Exception ex)
        {
            notify.text = "getDeviceId error "+ex.Message + "\ngetGuideTypes:";
        }
        analysis.SetActive(true);
        AndroidWrapper.KeyMapUtilsWrapper.Instance.setFrameValue(SaveManager.FrameRate);
        state.text = "点击屏幕进入游戏";
        // Tapping is enabled before guide types are read, so OnClick can run while polling still
        // runs.
        btn.raycastTarget = true;
        bool isNoGuideTypes = true;
        // Loops each frame until getGuideTypes returns non-null; a thrown exception is logged and
        // the loop tries again.
        do {
            try
            {
                sbyte[] guideTypes = AndroidWrapper.KeyMapUtilsWrapper.Instance.getGuideTypes();
                if (guideTypes != null)
                {
                    isNoGuideTypes = false;
                    for (int i = 0; i < guideTypes.Length; i++)
                    {
                        notify.text += guideTypes[i] + " ";
                        // Each sbyte is widened to int and cast to the tutorial enum, e.g. 2
                        // becomes the member with value 2.
                        ObvaTixGameConfigs.tutorials.Add((ObvaTixTutorialType)((int)(guideTypes[i])));
                    }
                    Debug.LogWarning(notify.text);
                }
            }
            catch (Exception ex) {
                Debug.LogError("getGuideTypes "+ex.Message);
            }
            yield return null;
        } while (isNoGuideTypes);
        try
        {
            AndroidWrapper.KeyMapUtilsWrapper.Instance.unityLifeCycle(1, 0);
        }
        catch(Exception ex)
        {
            Debug.LogError("unityLifeCycle " + ex.Message);
        }
        yield return null;
    }

    public void OnClick()
    {
        btn.gameObject.SetActive(false);
        LoadingPanel.inst.LoadScene("LoadingScene");
    }

    /// <summary>
    /// Tries to play the pause-position ad once per second for as long as the coroutine runs.
    /// </summary>
    private IEnumerator Retry()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);
            AdsManager.inst.PlayAds(AdsPos.Pause, () =>
            {
            });
        }
    }
}

/*
 * Keeps a stack of back-button handlers and publishes whichever is on top to GameData as the
 * active Android back action. Awake keeps one persistent instance, each scene load empties the
 * stack, and SetAndroidBackButton either pushes a non-null action or, on null, pops and
 * republishes the new top.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AndroidBackButtonManager : MonoBehaviour
{
    private static AndroidBackButtonManager instance;

    public static AndroidBackButtonManager Instance
    {
        get { return instance; }
    }

    private List<Action> AndroidBackButtonQue = new List<Action>();

    private void Awake()
    {
        // A second copy, for example one placed in a later scene, destroys itself so that only the
        // first instance stays registered.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnApplicationQuit()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene CurrentScene, LoadSceneMode mode)
    {
        ClearAndroidBackButton();
    }

    public void ClearAndroidBackButton()
    {
        // Replacing the list and setting the GameData action to null leaves no handler active
        // after a scene change.
        AndroidBackButtonQue = new List<Action>();
        GameData.Instance.setAndroidBackButtonAction(null);
    }

    public void SetAndroidBackButton(Action ActionToBind)
    {
        // A new action goes on top of the stack and becomes the active one
        if (ActionToBind != null)
        {
            AndroidBackButtonQue.Add(ActionToBind);
            GameData.Instance.setAndroidBackButtonAction(ActionToBind);
            return;
        }

        // No action given: drop the top entry and fall back to the one below it
        int topIndex = AndroidBackButtonQue.Count - 1;
        // Popping an empty stack removes nothing and sets the action to null. Example: push A,
        // push B, then pass null; B is removed and A is active again.
        if (topIndex >= 0)
        {
            AndroidBackButtonQue.RemoveAt(topIndex);
        }

        if (AndroidBackButtonQue.Count == 0)
        {
            GameData.Instance.setAndroidBackButtonAction(null);
        }
        else
        {
            GameData.Instance.setAndroidBackButtonAction(AndroidBackButtonQue[AndroidBackButtonQue.Count - 1]);
        }
    }
}

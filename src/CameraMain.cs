/*
 * Keeps one persistent object that exposes the scene's main camera through a static property. The
 * property is refreshed on every scene load except the transition scene named in the check.
 */
using UnityEngine;

public class CameraMain : MonoBehaviour
{
    public void Awake()
    {
        // A later copy finds the existing one and destroys itself, so the first instance persists.
        if (FindObjectsOfType<CameraMain>().Length > 1)
        {
            Destroy(gameObject);
            return;
        }

        CameraMain.main = Camera.main;
        DontDestroyOnLoad(gameObject);
    }
    
    static CameraMain()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneManager_sceneLoaded;
    }

    static void SceneManager_sceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode loadMode) 
    {
        if (scene.name != "EmptyTransitionScene") 
        {
            CameraMain.main = Camera.main;
        }
    }

    public static Camera main { get; private set; }
}

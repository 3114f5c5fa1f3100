/*
 * Asynchronously reloads the first loaded scene, by its build index, whenever the ResetObject
 * button is pressed down.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.CrossPlatformInput;

[RequireComponent(typeof(GUITexture))]
public class ForcedReset : MonoBehaviour 
{
    private void Update()
    {
        if (CrossPlatformInputManager.GetButtonDown("ResetObject"))
        {
            SceneManager.LoadSceneAsync(SceneManager.GetSceneAt(0).buildIndex);
        }
    }
}

/*
 * Reloads the MapGeneratorTest scene when called, for example from a UI button.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class MapGeneratorDebugUI : MonoBehaviour
{
	public void RestartMap()
	{
		SceneManager.LoadScene("MapGeneratorTest");
	}
}

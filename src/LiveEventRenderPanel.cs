/*
 * Loads a per-mode 3D scene prefab from Resources and instantiates it, inactive, under a
 * container. SetTournament picks the prefab and starts an asynchronous load. ShowWhenReadyToUse
 * waits for the instance, then activates it and the panel. Destroy3DScene stops both coroutines
 * and destroys the instance, and it runs whenever the panel is disabled.
 */
using System;
using System.Collections;
using UnityEngine;

public class LiveEventRenderPanel : MonoBehaviour
{
	[SerializeField]
	private GameObject sceneContainer;

	private GameObject sceneGameObject;

	private Coroutine prepareCoroutine;

	private Coroutine showCoroutine;

	private string currentlyRenderedObjectPath;

	private string scenesPath = "Prefabs/LiveEvents/3DScenes/";

	public void SetTournament(Tournament tournament)
	{
		switch (tournament.gameMode)
		{
		case TournamentGameMode.HORDE:
			// Loaded from scenesPath plus this name, e.g.
			// "Prefabs/LiveEvents/3DScenes/HordeLiveEvent3DScene"; NONE loads nothing and any
			// unlisted mode throws.
			prepareLiveEventScene("HordeLiveEvent3DScene");
			break;
		case TournamentGameMode.KILLING_FEAST:
			prepareLiveEventScene("KillingFeastLiveEvent3DScene");
			break;
		case TournamentGameMode.CHALLENGE_RUSH:
			prepareLiveEventScene("ChallengeRushLiveEvent3DScene");
			break;
		default:
			throw new ArgumentOutOfRangeException();
		case TournamentGameMode.NONE:
			break;
		}
	}

	public void ShowWhenReadyToUse(Action renderLoaded)
	{
		// Coroutines run on GameData so they can start and continue while this panel is inactive,
		// which is why Destroy3DScene stops them explicitly.
		showCoroutine = GameData.Instance.StartCoroutine(showWhenReadyToUse(renderLoaded));
	}

	public void Destroy3DScene()
	{
		currentlyRenderedObjectPath = "";
		if (prepareCoroutine != null)
		{
			GameData.Instance.StopCoroutine(prepareCoroutine);
			prepareCoroutine = null;
		}
		if (showCoroutine != null)
		{
			GameData.Instance.StopCoroutine(showCoroutine);
			showCoroutine = null;
		}
		if (!(sceneGameObject == null))
		{
			UnityEngine.Object.Destroy(sceneGameObject);
		}
	}

	private void prepareLiveEventScene(string sceneName)
	{
		if (string.IsNullOrEmpty(sceneName))
		{
			return;
		}
		// Only one load runs at a time; a running load with an older name discards its result and
		// then loads this name.
		if (base.gameObject.activeInHierarchy && sceneGameObject != null)
		{
			currentlyRenderedObjectPath = sceneName;
			UnityEngine.Object.Destroy(sceneGameObject);
		}
		if (prepareCoroutine == null)
		{
			currentlyRenderedObjectPath = sceneName;
			prepareCoroutine = GameData.Instance.StartCoroutine(loadSceneAsync(sceneName));
		}
	}

	private IEnumerator loadSceneAsync(string sceneName)
	{
		ResourceRequest resourceRequest = Resources.LoadAsync(scenesPath + sceneName);
		while (!resourceRequest.isDone)
		{
			yield return null;
		}
		if (currentlyRenderedObjectPath != sceneName)
		{
			// Clearing the handle first lets the recursive call start a fresh load instead of
			// seeing one still running.
			prepareCoroutine = null;
			prepareLiveEventScene(currentlyRenderedObjectPath);
			yield break;
		}
		sceneGameObject = UnityEngine.Object.Instantiate((GameObject)resourceRequest.asset, Vector3.zero, Quaternion.identity, sceneContainer.transform);
		if (sceneGameObject == null)
		{
			sceneGameObject = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(scenesPath + sceneName), Vector3.zero, Quaternion.identity, sceneContainer.transform);
		}
		if (sceneGameObject != null)
		{
			// Stays inactive until showWhenReadyToUse activates it.
			sceneGameObject.SetActive(false);
		}
		prepareCoroutine = null;
	}

	private IEnumerator showWhenReadyToUse(Action renderLoaded)
	{
		// Polls once per frame; an instance Unity has destroyed also counts as missing.
		while (!sceneGameObject)
		{
			yield return null;
		}
		sceneGameObject.SetActive(true);
		base.gameObject.SetActive(true);
		showCoroutine = null;
		renderLoaded?.Invoke();
	}

	private void OnDisable()
	{
		// Hiding the panel, including from the popup's OnDisable, destroys the scene and cancels
		// pending loads.
		Destroy3DScene();
	}
}

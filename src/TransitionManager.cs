using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Moves between scenes behind a black screen. No scene holds it: the first Instance access creates
/// it, and it lives through scene loads.
/// </summary>
public class TransitionManager : Singleton<TransitionManager>
{
    [SerializeField]
    private GameObject blackScreen;

    /// <summary>
    /// The scene the game is in or heading to; set when a transition starts.
    /// </summary>
    public string activeScene;

    /// <summary>
    /// With MeshCombine.PortionMerge, the fade triggers of the loaded scene, initialized after its
    /// meshes were merged. Empty otherwise.
    /// </summary>
    public List<AlphaFadeTrigger> alphaFadeTriggers = new List<AlphaFadeTrigger>();

    private readonly List<MeshCombine> meshesToCombine = new List<MeshCombine>();
    private bool transitioning;

    public override void Awake()
    {
        base.Awake();
        activeScene = SceneManager.GetActiveScene().name;
        setBlackScreen(false);
    }

    public bool isTransitioning()
    {
        return transitioning;
    }

    public void setBlackScreen(bool visible)
    {
        if (blackScreen != null)
        {
            blackScreen.SetActive(visible);
        }
    }

    /// <summary>
    /// Registered by MeshCombine in Awake while PortionMerge is on; merged a few per frame behind
    /// the black screen once the scene has loaded.
    /// </summary>
    public void addMeshToCombine(MeshCombine meshCombine)
    {
        meshesToCombine.Add(meshCombine);
    }

    /// <summary>
    /// A call during a transition is ignored.
    /// </summary>
    public void transitionTo(string sceneName)
    {
        if (transitioning)
        {
            return;
        }

        StartCoroutine(transition(sceneName));
    }

    private IEnumerator transition(string sceneName)
    {
        transitioning = true;
        activeScene = sceneName;
        setBlackScreen(true);
        // One frame with the black screen up before the old scene goes.
        yield return null;

        meshesToCombine.Clear();
        alphaFadeTriggers.Clear();

        AsyncOperation loading = SceneManager.LoadSceneAsync(sceneName);
        while (!loading.isDone)
        {
            yield return null;
        }

        if (MeshCombine.PortionMerge)
        {
            yield return StartCoroutine(mergeInPortions());
        }

        setBlackScreen(false);
        transitioning = false;
    }

    private IEnumerator mergeInPortions()
    {
        const int meshesPerFrame = 4;
        for (int i = 0; i < meshesToCombine.Count; i++)
        {
            if (meshesToCombine[i] != null && MeshCombine.MergingEnabled)
            {
                meshesToCombine[i].PerformMerging();
            }

            if (i % meshesPerFrame == meshesPerFrame - 1)
            {
                yield return null;
            }
        }

        meshesToCombine.Clear();

        // The fade triggers wait for the merged meshes before they size themselves.
        foreach (AlphaFadeTrigger trigger in FindObjectsOfType<AlphaFadeTrigger>())
        {
            trigger.Initialize();
            alphaFadeTriggers.Add(trigger);
        }
    }
}

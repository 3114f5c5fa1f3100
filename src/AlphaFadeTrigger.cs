/*
 * Fades a set of mesh renderers see-through while the player is near them. On entry, every
 * renderer's materials are swapped for alpha-capable ones and a DOTween tween drives their _Alpha
 * to 0.25; ObjectsToDisable are switched on. On exit, the tween runs back to 1 and, once it
 * finishes, the saved shared materials come back and those objects are switched off. Initialize
 * must run before any trigger event: Start calls it unless MeshCombine.PortionMerge is set, in
 * which case it has to be called explicitly. Activate enables the collider that Initialize
 * disables.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class AlphaFadeTrigger : MonoBehaviour
{
    private static readonly int Alpha = Shader.PropertyToID("_Alpha");
    private static readonly int MainTex = Shader.PropertyToID("_MainTex");
    /// <summary>
    /// Last alpha written by the tween; each new tween starts from it, so reversing halfway
    /// continues from the current value instead of jumping.
    /// </summary>
    private float currentAlphaValue = 1.0f;
    /// <summary>
    /// Each unit adds 10 to the trigger's width in Initialize.
    /// </summary>
    public float overSizeModificator = 1.0f;
    public GameObject Renderers;
    public BoxCollider ParentCollider;

    [Tooltip("Collection of objects to make invisible when walking around")]
    public GameObject[] ObjectsToDisable;
    /// <summary>
    /// Static, so both alpha materials are loaded once and shared by every instance.
    /// </summary>
    private static Material globalMatAlpha;
    private static Material colorizableMatAlpha;
    private List<MeshRenderer> renderers;
    /// <summary>
    /// Kept index-parallel to renderers; any removal must happen in both lists at the same index.
    /// </summary>
    private List<Material[]> renderersInitialMaterials;
    private static GameObject player;

    private void Start()
    {
        if (!MeshCombine.PortionMerge)
            Initialize();
    }

    public void Initialize()
    {
        if (ParentCollider)
        {
            // Width is the diagonal of a square with the collider's x side, plus 10 per oversize
            // unit: x = 4 and modifier 1 give sqrt(32) + 10 ≈ 15.66.
            float xsize = Mathf.Sqrt(2 * (ParentCollider.size.x * ParentCollider.size.x)) + (overSizeModificator * 10);
            float ysize = ParentCollider.size.y * 2f;
            // Depth is twice the collider's height unless its z size is larger: y = 3 and z = 8
            // give 6, then 8.
            if (ysize < ParentCollider.size.z)
            {
                ysize = ParentCollider.size.z;
            }

            transform.rotation = Quaternion.Euler(0, 45, 0);
            GetComponent<BoxCollider>().size = new Vector3(xsize, 1, ysize);
            // The box is one unit tall, turned 45 degrees about Y, and its centre sits half the
            // depth ahead, so it runs from this object's origin forward along local z.
            GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, ysize * 0.5f);
            // Stays off until Activate is called.
            GetComponent<BoxCollider>().enabled = false;
        }

        // Both materials are assigned together, so checking one is enough to load them once.
        if (globalMatAlpha == null)
        {
            globalMatAlpha = Resources.Load("GlobalMatAlpha") as Material;
            colorizableMatAlpha = Resources.Load("ColorizableMatAlpha") as Material;
        }

        renderersInitialMaterials = new List<Material[]>();
        renderers = Renderers.GetComponentsInChildren<MeshRenderer>().ToList();
        MeshRenderer subRend = Renderers.GetComponent<MeshRenderer>();
        if (subRend != null) renderers.Add(subRend);
        // Walks backwards so RemoveAt doesn't shift unvisited entries; renderers whose name
        // contains "Glass" are left out of the fade.
        for (int i = renderers.Count - 1; i >= 0; i--)
        {
            if (renderers[i] != null)
                if (renderers[i].name.Contains("Glass")) renderers.RemoveAt(i);
        }

        for (int i = 0; i < renderers.Count; i++)
        {
            // Snapshot taken before any swap; restoreInitialShaders reapplies these arrays by the
            // same index.
            renderersInitialMaterials.Add(renderers[i].sharedMaterials);
        }

        if (player == null && LevelController.Instance != null) player = LevelController.Instance.player;
    }

    private void ChangeObjectsToDisable(bool enable)
    {
        for (int i = 0; i < ObjectsToDisable.Length; i++)
        {
            ObjectsToDisable[i].SetActive(enable);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Resolved again here in case Initialize ran before LevelController existed.
        if (player == null && LevelController.Instance != null) player = LevelController.Instance.player;
        if (other.gameObject != player)
            return;

        for (int i = renderers.Count - 1; i >= 0; i--)
        {
            // Destroyed renderers are dropped from both lists together to keep indices aligned.
            if (renderers[i] == null)
            {
                renderers.RemoveAt(i);
                renderersInitialMaterials.RemoveAt(i);
                continue;
            }

            // Slots whose material name contains "Color" get a fresh copy of the colorizable alpha
            // material that keeps the old main texture offset; every other slot gets the global
            // alpha material.
            Material[] mats = renderers[i].materials;
            for (int j = 0; j < renderers[i].materials.Length; j++)
            {
                if (mats[j].name.Contains("Color"))
                {
                    Vector2 offset = mats[j].GetTextureOffset(MainTex);
                    mats[j] = new Material(colorizableMatAlpha);
                    mats[j].SetTextureOffset(MainTex, offset);
                }
                else
                    mats[j] = globalMatAlpha;
            }

            // materials returns an array copy, so the edited array has to be assigned back.
            renderers[i].materials = mats;
        }

        // Kills any fade still running on this transform so entry and exit tweens never run
        // together.
        transform.DOKill();
        DOTween.To(updateAlphaValue, currentAlphaValue, 0.25f, 0.5f).SetEase(Ease.Linear).SetTarget(transform);

        ChangeObjectsToDisable(true);
    }

    void OnTriggerExit(Collider other)
    {
        // Exit is matched by the "Player" tag rather than by the cached player reference.
        if (!other.tag.Equals("Player"))
            return;

        transform.DOKill();
        // OnComplete runs only if the tween finishes; if a re-entry kills it first, the alpha
        // materials stay in place.
        DOTween.To(updateAlphaValue, currentAlphaValue, 1f, 0.5f).SetEase(Ease.Linear).SetTarget(transform)
        .OnComplete(restoreInitialShaders);
    }

    void restoreInitialShaders()
    {
        for (int i = 0; i < renderers.Count; i++)
        {
            renderers[i].materials = renderersInitialMaterials[i];
        }

        ChangeObjectsToDisable(false);
    }

    void updateAlphaValue(float value)
    {
        currentAlphaValue = value;
        // Runs on every tween step; destroyed renderers are pruned from both lists before alpha is
        // written to every material slot.
        for (int i = renderers.Count - 1; i >= 0; i--)
        {
            if (renderers[i] == null)
            {
                renderers.RemoveAt(i);
                renderersInitialMaterials.RemoveAt(i);
                continue;
            }

            Material[] mats = renderers[i].materials;
            for (int j = 0; j < renderers[i].materials.Length; j++)
            {
                mats[j].SetFloat(Alpha, currentAlphaValue);
            }
        }
    }

    public void Activate()
    {
        GetComponent<BoxCollider>().enabled = true;
    }
}

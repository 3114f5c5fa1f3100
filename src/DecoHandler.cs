/*
 * Attaches a seasonal decoration to the character's head bone and, inside a level, a particle
 * effect to this object, with the type read from a remote attribute in Start. Redecorate first
 * removes the previous instances, then builds new ones. It strips the head decoration's collider
 * while remembering the collider's type and bounds, and caches the player's HealthHandler. Update
 * then watches for the player's death and turns the head decoration into a free physics object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DecoHandler : MonoBehaviour
{
    #region Members

    #region Decores

    /// <summary>
    /// DecoNone means no decoration is spawned.
    /// </summary>
    public enum DecoType
    {
        DecoNone,
        DecoHaloween,
        DecoChristmas
    }

    /// <summary>
    /// Serializable so the Decorations list can be filled in the Inspector; Redecorate uses the
    /// first entry whose Type matches.
    /// </summary>
    [Serializable]
    public class Decoration
    {
        public DecoType Type;

        public GameObject HeadDecorationPrefab;
        public GameObject ParticleDecorationPrefab;

        public Vector3 HeadPivotOffset;
        public Vector3 HeadAdditionalRotation;
        public float HeadScaleMultiplier = 1f;
    }

    #endregion

    #region Fields

    private GameObject runtimeHeadDeco;
    private GameObject runtimeParticleDeco;
    /// <summary>
    /// Static, so every DecoHandler shares the type most recently set.
    /// </summary>
    private static DecoType currentType;

    private HealthHandler playerHealthHandler;
    private Bounds headColliderBounds;
    private Type colliderType;

    public List<Decoration> Decorations = new List<Decoration>();

    public Transform HeadBone;

    private void Awake()
    {
    }

    private void ChangeDeco(string str)
    {
        // Expects the numeric value of a DecoType, for example 2 for DecoChristmas.
        currentType = (DecoType)int.Parse(str);
        Redecorate();
    }

    #endregion

    #region Methods

    private void Start()
    {
        currentType = (DecoType)SWRVE.GetResourceAttribute<int>("Player", "Decoration", (int)DecoType.DecoNone);
        Redecorate();
    }

    private void Redecorate()
    {
        // Nothing is spawned or removed in the BaseBuilding scene.
        if (SceneManager.GetActiveScene().name == "BaseBuilding")
        {
            return;
        }

        // clean-up phase:          
        if (runtimeHeadDeco)
        {
            Destroy(runtimeHeadDeco);
        }

        if (runtimeParticleDeco)
        {
            Destroy(runtimeParticleDeco);
        }

        var decoType = GetCurrentDecorationType();
        if (decoType != DecoType.DecoNone)
        {
            var deco = Decorations.FirstOrDefault(x => x.Type == decoType);
            if (deco != null)
            {
                // Parented to HeadBone so it follows the head animation until Update detaches it.
                runtimeHeadDeco = Instantiate(deco.HeadDecorationPrefab, HeadBone);
                // The particle effect is only created when a LevelController exists.
                if (LevelController.Instance != null)
                {
                    runtimeParticleDeco = Instantiate(deco.ParticleDecorationPrefab, transform);
                    runtimeParticleDeco.transform.localPosition = Vector3.zero;
                }


                runtimeHeadDeco.transform.localPosition = deco.HeadPivotOffset;

                // Replaces the prefab's own scale with a uniform one.
                runtimeHeadDeco.transform.localScale = Vector3.one * deco.HeadScaleMultiplier;

                runtimeHeadDeco.transform.localRotation *= Quaternion.Euler(deco.HeadAdditionalRotation);

                //prepare clone object to be a rigidbody which fallows the physics parameters so that HTR go as a rigidbody with the collider component attached.
                // so that it will fall&collide as the MainBOnes would
                var collider = runtimeHeadDeco.GetComponent<Collider>();
                colliderType = collider.GetType();
                headColliderBounds = collider.bounds;
                // Collider.bounds is the world-space box at spawn time; the component is removed
                // so it does not collide while attached to the head.
                Destroy(collider);

            }
            else
                Debug.LogError($"No decoration of type {decoType} found!", this.gameObject);
        }
      
        // Looked up once and then kept; outside a level it stays null, so Update does nothing.
        if (LevelController.Instance != null && playerHealthHandler == null)
        {
            playerHealthHandler = LevelController.Instance.player.GetComponent<HealthHandler>();
        }
    }


    private DecoType GetCurrentDecorationType()
    {
        return currentType;
    }

    #endregion
    #region Update
    private void Update ()
    {
        // The parent check makes this run only once, because after SetParent(null) the condition
        // is false on later frames.
        if(runtimeHeadDeco != null && playerHealthHandler != null && playerHealthHandler.isDead() && runtimeHeadDeco.transform.parent != null)
        {
            //unparent the runtimeHeadDeco so that it do not blend or fly around
            runtimeHeadDeco.transform.SetParent(null);
            //create a new collider to HTR in the same area as the old one, a faster way to create shit collider
            var collider = runtimeHeadDeco.AddComponent(colliderType) as Collider;
            collider.bounds.SetMinMax(headColliderBounds.min, headColliderBounds.max);
            //we need a rigidbody do HTR be as the characters head
            runtimeHeadDeco.AddComponent<Rigidbody>();
        }
    }

    #endregion
    #endregion
}

/*
 * Persists across scenes as one detector that scans all active particle systems every frame. It
 * records a label for each system that has sub-emitters enabled. Scene objects are labelled by
 * scene name plus hierarchy path, and clones by their name plus a prefab marker. Each system is
 * tracked so it is checked once, and the labels are kept unique in subemitterStrings.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SubemitterParticleDetector : MonoBehaviour
{
    private static SubemitterParticleDetector _instance;

    private List<ParticleSystem> subemitterParticles = new List<ParticleSystem>();
    public List<string> subemitterStrings = new List<string>();
    private ParticleSystem[] particleSystems;

    public static SubemitterParticleDetector Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
        }
        else
        {
            _instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }

    /// <summary>
    /// Walks up to the root, prepending each parent's name; a child Sparks under Ship gives
    /// Ship/Sparks.
    /// </summary>
    private string GetPath(Transform transform)
    {
        string path = transform.name;
        while(transform.parent != null)
        {
            transform = transform.parent;
            path = transform.name + "/" + path;
        }
        return path;
    }
    
    private void Update()
    {
        particleSystems = FindObjectsOfType(typeof(ParticleSystem)) as ParticleSystem[];

        foreach (ParticleSystem hasSubemitters in particleSystems)
        {
            string originType;
            
            if (!hasSubemitters.name.Contains("(Clone)"))
            {
                originType = SceneManager.GetActiveScene().name + "/" + GetPath(hasSubemitters.transform);
            }
            else
            {
                originType = hasSubemitters.name + " < PREFAB";
            }
            
            if (hasSubemitters.subEmitters.enabled == true && !subemitterParticles.Contains(hasSubemitters))
            {
                subemitterParticles.Add(hasSubemitters);

                bool found = false;
                // Several systems can share a label, such as clones of one prefab, so a label is
                // appended only if it is not already present.
                foreach (var item in subemitterStrings)
                {
                    if (item == originType)
                    {
                        found = true;
                    }
                }

                if (!found)
                {
                    subemitterStrings.Add(originType);
                }
            }
        }
    }
}

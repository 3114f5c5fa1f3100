using UnityEngine;

public class ZALRINIXEnabler : MonoBehaviour
{
    /// <summary>
    /// The object persists across scene loads, and PELTAVIKManager is attached to it so it lives as
    /// long as this object.
    /// </summary>
    protected virtual void Awake()
    {
        DontDestroyOnLoad(gameObject);
        
        gameObject.AddComponent<PELTAVIKManager>();
    }
}

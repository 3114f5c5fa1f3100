using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the per-platform device settings components (AndroidSetting); the platform class applies
/// its own settings and calls these hooks, which hold nothing shared yet.
/// </summary>
public class MobileSetting : MonoBehaviour
{
    protected virtual void Awake()
    {
    }

    protected virtual IEnumerator Start()
    {
        yield break;
    }

    protected virtual void Update()
    {
    }
}

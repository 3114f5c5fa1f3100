using UnityEngine;
using System.Collections;

/// <summary>
/// Add to root of a Shuriken particle system.  Will destroy the gameobject when particle system has completed. (Shuriken particle effects do not destroy their gameObject by default).
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class CFX_AutoDestructShuriken : MonoBehaviour
{
    public bool OnlyDeactivate;
    
    void OnEnable()
    {
        ps = GetComponent<ParticleSystem>();
        // Started from OnEnable, so a pooled effect that is deactivated and enabled again starts
        // checking again.
        StartCoroutine("CheckIfAlive");
    }
    
    IEnumerator CheckIfAlive ()
    {
        // Checks twice a second, so the object can outlive its particles by up to half a second.
        WaitForSeconds WFS = new WaitForSeconds(0.5f);
        while(ps!=null)
        {
            yield return WFS;
            if(!ps.IsAlive(true))
            {
                if(OnlyDeactivate)
                {
					gameObject.SetActive(false);
                    break;
                }
                else
                {
                    Destroy(gameObject);
                    break;
                }
            }
        }
    }
    
    ParticleSystem ps;
}

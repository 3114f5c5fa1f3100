/*
 * Each enable restores the scale recorded in Awake and turns emission on. A coroutine then waits a
 * frame, sets the object's height to 0.1 and waits Delay seconds. It shrinks the object to zero
 * with a one-second DOTween, stops emission and deactivates the object 1.5 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class DelayedScaleAndDisable : MonoBehaviour
{
    public float Delay;
    public List<ParticleSystem> ParticleSystems;

    private Vector3 initialScale;

    private void Awake()
    {
        initialScale = transform.localScale;
    }

    private void OnEnable()
    {
        transform.localScale = initialScale;
        for (int i = 0; i < ParticleSystems.Count; i++)
        {
            var em = ParticleSystems[i].emission;
            em.enabled = true;
        }
        StartCoroutine(moveAndDisableCoroutine());
    }

    private IEnumerator moveAndDisableCoroutine()
    {
        yield return new WaitForEndOfFrame();
        transform.position = new Vector3(transform.position.x, 0.1f, transform.position.z);
        yield return new WaitForSeconds(Delay);
        transform.DOScale(Vector3.zero, 1);
        for (int i = 0; i < ParticleSystems.Count; i++)
        {
            var em = ParticleSystems[i].emission;
            em.enabled = false;
        }
        yield return new WaitForSeconds(1.5f);
        gameObject.SetActive(false);
    }
}

/*
 * Lets a particle wrapper play at the spawned object's position. PlaySpawnParticle unparents the
 * wrapper and places it relative to this object. OnDisable restores its original parent, position
 * and scale.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;

public class SpawnParticleHandler : MonoBehaviour
{
	public GameObject ParticleWrapper;

	private Transform particleParent = null;
	private Vector3 originalPosition;
	private Vector3 originalScale;

	public void PlaySpawnParticle()
	{
		if( ParticleWrapper != null )
		{
			ParticleWrapper.transform.parent = null;
			// originalPosition is the world position recorded at first enable, used here as an
			// offset from this object.
			ParticleWrapper.transform.position = gameObject.transform.position + originalPosition;
			ParticleWrapper.SetActive( true );
		}
	}

	private void OnEnable()
	{
		// A null particleParent marks the first enable, so the originals are captured once; a
		// wrapper that had no parent is recaptured on every enable.
		if( particleParent == null && ParticleWrapper != null )
		{
			originalPosition = ParticleWrapper.transform.position;
			originalScale = ParticleWrapper.transform.localScale;
			particleParent = ParticleWrapper.transform.parent;
		}
	}

	private void OnDisable()
	{
		if( ParticleWrapper != null )
		{
			ParticleWrapper.transform.parent = particleParent;
			ParticleWrapper.transform.position = originalPosition;
			if( ParticleWrapper.transform.localScale != originalScale )
			{
				ParticleWrapper.transform.localScale = originalScale;
			}
		}
	}
}

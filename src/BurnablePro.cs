/*
 * Runs a dissolve effect on a set of renderers by tweening one amount to 1 (burn) or to 0 (show)
 * and writing it into each renderer's material. Burn backs up the current materials, swaps in
 * burning ones and hides the renderers at the end. Show re-enables them and restores the backup
 * once the tween ends, so it needs an earlier Burn to have filled it.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System;
public class BurnablePro : MonoBehaviour
{
	public void SetAmount(float param) {
		amount = param;
		foreach (var renderer in renderers)
		{
			if (renderer != null) {
				// The same value drives both shader properties, so the dissolve edge size grows
				// with the amount.
				renderer.material.SetFloat("_Amount", amount);
				renderer.material.SetFloat("_DissSize", amount);
			}
		}
	}
	
	public float GetAmount () {
		return amount;
	}
	
	public void Burn (Action onBurnEnd=null) {
		BackupMaterials();
		SetMaterials();
		if (ptc != null)
			ptc.Play();
		// The tween starts from the current amount, so a burn begun halfway through a Show
		// continues from there.
		DOTween.To(GetAmount, SetAmount, 1, burnTime).OnComplete(() => {
			foreach (var renderer in renderers)
			{
				if (renderer != null) {
					renderer.enabled = false;
				}
			}
			if (onBurnEnd!=null)
				onBurnEnd.Invoke();
		});
	}
	public void Show () {
		foreach (var renderer in renderers)
		{
			if (renderer != null) {
				renderer.enabled = true;
			}
		}
		SetMaterials();
		if (ptc != null)
			ptc.Play();
		DOTween.To(GetAmount, SetAmount, 0, burnTime).OnComplete(() => {
			RestoreMaterials();
		});
	}

	public void SetMaterials () {
		int i = 0;
		foreach (var renderer in renderers)
		{
			if (renderer != null) {
				// Extra renderers reuse the last burning material: three renderers and two
				// materials get indices 0, 1, 1.
				renderer.material = burningMaterials[Mathf.Clamp(i, 0, burningMaterials.Length-1)];
			}
			i++;
		}
	}

	public void BackupMaterials ()
	{
		originalMaterials.Clear();
		foreach (var renderer in renderers)
			originalMaterials.Add(renderer != null ? renderer.material : null);
	}

	void RestoreMaterials () {
		if (originalMaterials.Count > 0) {
			int i=0;
			foreach (var renderer in renderers)
			{
				if (renderer != null) {
					renderer.material = originalMaterials[i];
				}
				i++;
			}
		}
	}

	#region PROPERTIES
	[SerializeField] [ContextMenuItem("Burn", "Burn")] [ContextMenuItem("Show", "Show")] Renderer[] renderers;
	[SerializeField] Material[] burningMaterials;
	[SerializeField] ParticleSystem ptc;


	float amount;
	
	List<Material> originalMaterials = new List<Material>();
	private float burnTime = 1f;
	#endregion
}

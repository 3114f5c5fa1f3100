/*
 * Burns renderers away and brings them back by swapping in per-renderer burning materials and
 * tweening a shared amount toward 1 or 0 with DOTween, playing the particle system if one is set.
 * Burn backs up the current materials before the swap, and Show restores that backup once its
 * reverse tween ends, so Show returns the originals only after at least one Burn.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class BurnableAdvanced : MonoBehaviour
{
    [SerializeField]
    [ContextMenuItem("Burn", nameof(Burn))]
    [ContextMenuItem("Show", nameof(Show))]
    private Renderer[] renderers;
    [SerializeField]
    private Material[] burningMaterials;
    [SerializeField]
    private ParticleSystem ptc;

    List<Material> originalMaterials = new List<Material>();

    float amount = 0f;

    public float GetAmount()
    {
        return amount;
    }

    public void SetAmount(float param)
    {
        amount = param;

        foreach (var renderer in renderers)
        {
            if (renderer != null)
            {
                renderer.material.SetFloat("_Cutoff", amount);
                // Tints from white toward half-strength red, alpha included: at 0.5 the color is
                // (0.75, 0.5, 0.5, 0.75).
                renderer.material.SetColor("Emission Color", Color.Lerp(Color.white, Color.red* 0.5f, amount));
            }
        }
    }

    public void Burn(System.Action onBurnEnd = null, float burnTime = 1f)
    {
        BackupMaterials();

        SetMaterials();

        if (ptc != null)
        {
            ptc.Play();
        }

        // The tween starts from whatever amount holds now, not from 0, and the burning materials
        // stay in place after it ends.
        DOTween.To(GetAmount, SetAmount, 1f, burnTime).OnComplete(() =>
        {
            foreach (var renderer in renderers)
            {
                if (renderer != null)
                {
                    renderer.enabled = false;
                }

            }
            if (onBurnEnd != null)
            {
                onBurnEnd();
            }
        });
    }

    public void Show(float showTime = 1)
    {
        foreach (var renderer in renderers)
        {
            if (renderer != null)
            {
                renderer.enabled = true;
            }
        }

        SetMaterials();

        if (ptc != null)
        {
            ptc.Play();
        }

        DOTween.To(GetAmount, SetAmount, 0f, showTime).OnComplete(() =>
        {
            RestoreMaterials();
        });
    }

    public void SetMaterials()
    {
        int index = 0;
        foreach (var renderer in renderers)
        {
            if (renderer != null)
            {

                // Renderers past the end of burningMaterials reuse its last entry: with 3
                // materials and 5 renderers, renderers 3 and 4 both get material 2.
                renderer.material = burningMaterials[Mathf.Clamp(index, 0, burningMaterials.Length - 1)];

            }
            index++;
        }
    }

    public void BackupMaterials()
    {
        originalMaterials.Clear();
        foreach (var renderer in renderers)
        {
            // A null slot is stored for a missing renderer so backup indices stay aligned with the
            // renderers array that RestoreMaterials walks.
            originalMaterials.Add(renderer != null ? renderer.material : null);
        }
    }

    public void RestoreMaterials()
    {
        if (originalMaterials.Count > 0)
        {
            int index = 0;
            foreach (var renderer in renderers)
            {
                if (renderer != null)
                {
                    renderer.material = originalMaterials[index];
                }
                index++;
            }
        }
    }
}

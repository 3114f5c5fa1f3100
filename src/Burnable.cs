/*
 * Dissolves renderers out of view (Burn) or back in (Show) by giving each the dissolve material
 * and tweening one shared amount through DOTween. Both calls store their array in renders, which
 * SetAmount writes to on each tween step, so the latest call decides which renderers any still
 * running tween updates.
 */
using UnityEngine;
using DG.Tweening;

public class Burnable : MonoBehaviour
{
    public Material dissolve;
    Renderer[] renders;

    float amount = 0f;
    Material original;

    float GetAmount()
    {
        return amount;
    }

    /// <summary>
    /// Writes the amount into three shader values on every non-null renderer; at 0.5, _Cutoff is
    /// 0.5, _Emit is 50 and _Range is 5, and below 0.01 the clamp holds _Emit at 1.
    /// </summary>
    void SetAmount(float param)
    {
        amount = param;


        foreach (Renderer item in renders)
        {
            if (item != null)
            {
                item.material.SetFloat("_Cutoff", amount);
                item.material.SetFloat("_Emit", Mathf.Clamp(amount * 100f, 1f, 100f));
                item.material.SetFloat("_Range", amount * 10f);

            }

        }
    }

    public void Burn(Renderer[] meshes, float time = 0.5f, System.Action onBurned = null)
    {
        renders = meshes;
        foreach (Renderer item in meshes)
        {
            if (item != null)
            {
                item.material = dissolve;
            }
        }
        SetAmount(0);
        DOTween.To(GetAmount, SetAmount, 1f, time).OnComplete(() =>
        {
            SetAmount(1);
            foreach (Renderer item in meshes)
            {
                if (item != null)
                {
                    item.enabled = false;
                }

            }
            if (onBurned != null)
            {
                onBurned();
            }
        });
    }

    public void Show(Renderer[] meshes, float time = 0.5f, System.Action onShowed = null)
    {
        renders = meshes;
        foreach (Renderer item in meshes)
        {
            if (item != null)
            {
                item.enabled = true;
                item.material = dissolve;

            }

        }
        SetAmount(1);
        DOTween.To(GetAmount, SetAmount, 0f, time).OnComplete(() =>
        {
            SetAmount(0);

            if (onShowed != null)
            {
                onShowed();
            }
        });
    }
}

/*
 * Plays a pickup animation on a set of objects when the linked objective raises
 * ObjectiveCompletedEvent: each object rises, turns grey, spins and shrinks, and all of them are
 * destroyed afterwards. Awake gives every renderer its own material copy so the colour tween
 * changes only these objects.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class PickupObjectiveEffect : MonoBehaviour
{
    [SerializeField]
    private GameObject[] objectsThatShouldBeAffected;
    [SerializeField]
    private Objective objective;

    /// <summary>
    /// Holds one material array per affected object, in the same order as
    /// objectsThatShouldBeAffected.
    /// </summary>
    private System.Collections.Generic.List<Material[]> materials;

    private void Awake()
    {
        initializeMaterials();
    }
    
    private void Start()
    {
        objective.ObjectiveCompletedEvent += () => {StartCoroutine(startPickupEffect());};
    }

    private IEnumerator startPickupEffect()
    {
        // Rebuilds the material list if it is missing or empty when the effect starts.
        if (materials == null || materials.Count == 0)
        {
            initializeMaterials();
        }

        Color newMaterialColor = new Color(0.7f, 0.7f, 0.7f);
        for (int i = 0; i < objectsThatShouldBeAffected.Length; i++)
        {
            var sequence = DOTween.Sequence();
            var index = i;
            sequence.Append(objectsThatShouldBeAffected[i].transform.DOBlendableMoveBy(Vector3.up, 0.5f).SetEase(Ease.OutCirc));
            for (int j = 0; j < materials[index].Length; j++)
            {
                sequence.Join(materials[index][j].DOColor(newMaterialColor, 0.5f));
            }
            // Timeline per object: the rise and grey tint run from 0 to 0.5 s, a pause lasts until
            // 0.75 s, and the spin runs from 0.75 to 3.0 s.
            sequence.AppendInterval(0.25f);
            // A spin of 5400 degrees is 15 full turns; FastBeyond360 keeps the rotation from being
            // reduced to a short path.
            sequence.Append(objectsThatShouldBeAffected[i].transform.DOBlendableRotateBy(5400f * Vector3.up, 2.25f, RotateMode.FastBeyond360));
            // Inserted at the absolute time of 1 s, the shrink runs from 1.0 to 2.75 s and
            // overlaps the spin.
            sequence.Insert(1f, objectsThatShouldBeAffected[i].transform.DOScale(0f, 1.75f).SetEase(Ease.InOutElastic));
            // Each object's sequence starts one short wait after the previous object's, so the
            // animations run staggered.
            yield return CoroutineUtils.General.WaitFor200Ms;
        }
        yield return CoroutineUtils.General.WaitFor3500Ms;
        foreach (var go in objectsThatShouldBeAffected)
        {
            // Objects are destroyed only after the final wait, so the sequences have time to play
            // before their targets disappear.
            Destroy(go);
        }

    }

    private void initializeMaterials()
    {
        materials = new System.Collections.Generic.List<Material[]>(objectsThatShouldBeAffected.Length);
        for(int i = 0; i < objectsThatShouldBeAffected.Length; i++)
        {
            materials.Add(objectsThatShouldBeAffected[i].GetComponentsInChildren<MeshRenderer>()
                .Select(x =>
                {
                    // Each renderer receives a new copy of its material, and the copy is what gets
                    // tinted.
                    x.material = new Material(x.material);
                    return x.material;
                }).ToArray());  
        }
    }
}

/*
 * Shows a supply box being packed as capture progress rises. The children of stageGameObjects,
 * taken stage by stage, pop in one at a time as progress crosses equal steps. PackStuffEndCallback
 * then plays a closing DOTween sequence that swings the lid, grows the harness, shrinks the
 * parachute, and lifts the box before hiding it.
 */
using DG.Tweening;
using UnityEngine;

public class CaptureAreaPackStuff : CaptureArea
{
    [SerializeField]
    private GameObject[] stageGameObjects;
    [SerializeField]
    private GameObject parachuteGameObject;
    [SerializeField]
    private GameObject lidGameObject;
    [SerializeField]
    private GameObject harnessGameObject;
    [SerializeField]
    private GameObject boxGameobject;

    private int childsCount;
    private int lastIndex;

    protected override void objectiveStart()
    {
        base.objectiveStart();

        lastIndex = -1;

        foreach (GameObject gameObject in stageGameObjects)
        {
            // Total number of children across all stages, which sets the number of progress steps.
            childsCount += gameObject.transform.childCount;
        }
    }

    protected override void objectiveUpdate()
    {
        base.objectiveUpdate();

        // Example with 8 children: Lerp gives -1 + 8 × progress, and the int cast truncates toward
        // zero, so any progress above 0 already shows child 0, progress 0.5 shows children 0 to 3,
        // and 1 shows all eight.
        var index = (int)Mathf.Lerp(-1, childsCount - 1, ObjectiveProgress);

        if(index == lastIndex)
        {
            return;
        }

        lastIndex = index;

        updateObjects();
    }

    public void PackStuffEndCallback()
    {
        // Timeline: the lid swings at once over 1.5 s, the harness grows at 1.75 s, the parachute
        // shrinks to half size from 2 s, and the box rises 15 units from 3.25 s over 5 s before
        // deactivateBox hides it.
        parachuteGameObject.transform.DOScale(Vector3.one * 0.5f, 1.5f).SetEase(Ease.InOutCirc).SetDelay(2.0f);
        harnessGameObject.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack).SetDelay(1.75f);
        lidGameObject.transform.DOBlendableLocalRotateBy(Vector3.right * 110, 1.5f, RotateMode.WorldAxisAdd).SetEase(Ease.OutBounce);
        boxGameobject.transform.DOMoveY(boxGameobject.transform.position.y + 15, 5.0f).SetEase(Ease.InSine).SetDelay(3.25f).OnComplete(deactivateBox);
    }

    private void updateObjects()
    {
        int currentTransformIndex = 0;
        int currentChildIndex = 0;

        // Walks child indices 0 to lastIndex across stages, moving to the next stage when one runs
        // out. It only activates children, so lower progress never hides any.
        for (int i = 0; i <= lastIndex; i++)
        {
            activateChildIfNotActive(stageGameObjects[currentTransformIndex].transform, currentChildIndex++);

            if (currentChildIndex == stageGameObjects[currentTransformIndex].transform.childCount)
            {
                currentTransformIndex++;
                currentChildIndex = 0;
            }
        }
    }

    /// <summary>
    /// Pops a child in from zero to its authored scale over 0.25 s; children that are already
    /// active are skipped, so each pop plays only once.
    /// </summary>
    private static void activateChildIfNotActive(Transform transform, int childIndex)
    {
        if (transform.GetChild(childIndex).gameObject.activeSelf)
        {
            //Early exit.
            return;
        }

        Transform child = transform.GetChild(childIndex);
        child.gameObject.SetActive(true);

        var scale = child.localScale;
        child.localScale = Vector3.zero;

        child.DOScale(scale, 0.25f).SetEase(Ease.OutExpo);
    }

    private void deactivateBox()
    {
        boxGameobject.SetActive(false);
    }
}

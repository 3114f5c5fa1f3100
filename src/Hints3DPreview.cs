/*
 * Shows only the child of ObjectsParent whose name equals the hint id; if none matches, every
 * child is hidden.
 */
using UnityEngine;

public class Hints3DPreview : MonoBehaviour
{
    public Transform ObjectsParent;

    public void SetMission(string hintId)
    {
        for (int i = 0; i < ObjectsParent.childCount; i ++)
        {
            var child = ObjectsParent.GetChild(i);
            child.gameObject.SetActive(child.name.Equals(hintId));
        }
    }
}

/*
 * Shows one objective's name in a UI Text that is assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionDetailsObjective : MonoBehaviour
{
    [SerializeField]
    Text objectiveName;

    public void SetObjectiveName(string objName)
    {
        objectiveName.text = objName;
    }
}

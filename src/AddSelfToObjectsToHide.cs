/*
 * On Awake, hands its own GameObject to LiveEventModeController.Instance.AddObjectToHide.
 */
using UnityEngine;

public class AddSelfToObjectsToHide : MonoBehaviour
{
    private void Awake()
    {
        LiveEventModeController.Instance.AddObjectToHide(gameObject);
    }
}

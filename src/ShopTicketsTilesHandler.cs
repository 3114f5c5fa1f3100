/*
 * Keeps this shop tile visible only while a special event is running and the tutorial is
 * completed. Otherwise it moves the tile under ParentForInactiveState and deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopTicketsTilesHandler : MonoBehaviour
{
    private bool objectsMovedToLeft;

    [SerializeField]
    protected Transform ParentForInactiveState;

    void OnEnable()
    {
        activeOnlyIfSpecialEventInProgress();
    }

    private void activeOnlyIfSpecialEventInProgress()
    {
        if (GameData.Instance.IsSpecialEventInProgress() && GameData.Instance.isTutorialCompleted())
        {
            if (objectsMovedToLeft)
            {
                objectsMovedToLeft = false;
                gameObject.SetActive(true);
            }
        }
        else
        {
            // The flag makes the reparenting and deactivation happen once, until both conditions
            // hold again.
            if (!objectsMovedToLeft)
            {
                objectsMovedToLeft = true;
                transform.SetParent(ParentForInactiveState);
                gameObject.SetActive(false);
            }
        }
    }
}

/*
 * Keeps this shop tile visible only while CoinsDoublerController reports the feature as enabled.
 * Otherwise it moves the tile under ParentForInactiveState and deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopCoinsDoublerTilesHandler : MonoBehaviour
{
    private bool objectsMovedToLeft;

    [SerializeField]
    protected Transform ParentForInactiveState;

    void OnEnable()
    {
        activeOnlyIfCoinsDoublerIsEnabledOnSwrve();
    }

    private void activeOnlyIfCoinsDoublerIsEnabledOnSwrve()
    {
        if(CoinsDoublerController.Instance.IsFeatureEnabled())
        {
            if(objectsMovedToLeft)
            {
                objectsMovedToLeft = false;
                gameObject.SetActive(true);
            }
        }
        else
        {
            // The flag makes the reparenting and deactivation happen once, until the feature is
            // seen enabled again.
            if(!objectsMovedToLeft)
            {
                objectsMovedToLeft = true;
                transform.SetParent(ParentForInactiveState);
                gameObject.SetActive(false);
            }
        }
    }
}

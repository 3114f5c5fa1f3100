/*
 * Initializes the battle-pass manager whenever this object is enabled, and hides the object if the
 * manager then reports itself disabled.
 */
using UnityEngine;

public class DisableIfBattlePassManagerIsDisabled : MonoBehaviour
{
    private void OnEnable()
    {
        BattlePassManager.Instance.Initialize();

        if (!BattlePassManager.Instance.IsEnabled())
        {
            gameObject.SetActive(false);
        }
    }
}

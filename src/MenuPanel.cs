using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Script for the main menu panels
/// </summary>
public class MenuPanel : MonoBehaviour
{
    private bool isShown = false;

    public List<GameObject> ObjectsVisibleWithThisPanel;

    public ShopKeysTilesHandler ShopKeysTilesHandlerRef;

    //Using animations for panels was decided against due to a mix of panels with transforms and xmove animators and more testing required
    public void Show()
    {
        if (!isShown)
        {
            // Companion objects are turned on before the panel itself.
            for(int i=0;i< ObjectsVisibleWithThisPanel.Count;i++)
            {
                ObjectsVisibleWithThisPanel[i].SetActive(true);
            }

            gameObject.SetActive(true);

            isShown = true;
           
            // A rank-dependent shop refresh runs only through Show, not through
            // ShowWithoutAnimation.
            if (ShopKeysTilesHandlerRef != null)
            {
                ShopKeysTilesHandlerRef.ShowOrHideDependingOnRank();
            }
        }
    }

    public void ShowWithoutAnimation()
    {
        if (isShown)
        {
            return;
        }

        //Generic method to show without anim for shop and classic menu
        foreach (var obj in ObjectsVisibleWithThisPanel)
        {
            obj.SetActive(true);
        }

        gameObject.SetActive(true);

        // Stop any transform tween so it can't move the panel once it is shown.
        transform.DOKill();

        isShown = true;
    }

    public void Hide()
    {
        // The isShown guard makes repeated Hide or Show calls do nothing; an object activated
        // directly stays out of step with this flag.
        if (!isShown)
        {
            return;
        }

        foreach (var obj in ObjectsVisibleWithThisPanel)
        {
            obj.SetActive(false);
        }

        // Kill tweens before deactivating so none is left pending on a hidden panel.
        transform.DOKill();

        isShown = false;

        gameObject.SetActive(false);
    }
}

/*
 * Shows the rating popup in one of two looks, chosen by a platform-specific remote attribute. The
 * popup is marked as seen and saved whether the player rates or closes it.
 */
using UnityEngine;

public class RateUsPopupHandler : MonoBehaviour
{
    public GameObject PopupContainer;
    public GameObject LessThanFiveStarsButtonObjectRef;
    public GameObject AntiGuidelineFiveStarsObjectRef;
    public GameObject GuidelineFiveStarsObjectRef;

    protected virtual void OnEnable()
    {
        GameData.Instance.setAndroidBackButtonAction(closePopup);
        
        // Defaults to true. Without the attribute, only the guideline five-star element is shown
        // and the under-five-stars button is hidden.
        var reviewMode = SWRVE.GetPlatformSpecificResourceAttribute<bool>("RateUs", "GuidlineReadyLookAndFeel", true);
        
        LessThanFiveStarsButtonObjectRef.SetActive(!reviewMode);
        AntiGuidelineFiveStarsObjectRef.SetActive(!reviewMode);
        GuidelineFiveStarsObjectRef.SetActive(reviewMode);
    }


    void OnDisable()
    {
        GameData.Instance.setAndroidBackButtonAction(null);
    }

    public void RateUsButtonClicked()
    {
        Application.OpenURL(GameData.GetStoreGameURL());
        closePopup();
    }

    public void CloseButtonClicked()
    {        
        closePopup();
    }

    void closePopup()
    {
        GameData.Instance.SawRateUsPopup = true;
        GameData.Instance.savePlayerData();
        PopupContainer.SetActive(false);
    }
}

/*
 * Runs a two-step tutorial on the chest screen. It sends the chest lottery analytics, highlights
 * the continue button until it is clicked, and then hides the background fade. Start wires both
 * steps before executing the first.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialChestOpening : MonoBehaviour
{

    public GameObject ContinueButton;


    virtual protected void Start()
    {
        var step1_clickContinue = new TutorialStep();
        var step2_selectCard = new TutorialStep();

        TutorialManager.Instance.BackgroundFade.gameObject.SetActive(true);

        SWRVE.SendEvent("tutorial.chestLottery");
        SWRVE.SendUserAttributes();

        step1_clickContinue.AddOnExecuteAction(() =>
        {

            step1_clickContinue.SetEndButton(ContinueButton.GetComponent<Button>(), () => { step2_selectCard.Execute(); });

            TutorialManager.Instance.HighlightUIElement(ContinueButton, true);

        });

        step2_selectCard.AddOnExecuteAction(() =>
        {
            TutorialManager.Instance.BackgroundFade.gameObject.SetActive(false);
        });

        step1_clickContinue.Execute();


    }

}

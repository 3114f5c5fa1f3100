/*
 * Hides its own GameObject when the live events controller raises a tournament request, and
 * listens only while enabled.
 */
using UnityEngine;

public class TicketsMiniShopButtonHandler : MonoBehaviour
{
    private void OnEnable()
    {
        LiveEventsController.Instance.onTournamentRequestAction += CloseOnTournamentRequestAction;
    }

    private void OnDisable()
    {
        LiveEventsController.Instance.onTournamentRequestAction -= CloseOnTournamentRequestAction;
    }

    private void CloseOnTournamentRequestAction()
    {
        this.gameObject.SetActive(false);
    }
}

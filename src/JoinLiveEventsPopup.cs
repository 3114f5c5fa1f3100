/*
 * Shows the join-live-events popup. It gives the render panel a new HORDE tournament, sends
 * analytics events, and registers the popup on the window stack and the Android back button, and
 * it undoes both registrations when disabled.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class JoinLiveEventsPopup : SerializedMonoBehaviour
{
    public LiveEventRenderPanel renderPanel;
    public GameObject inputBlocker;

    void OnDisable()
    {
        // If the render panel is still active it is only deactivated; otherwise its 3D scene is
        // destroyed directly.
        if (renderPanel.gameObject.activeSelf)
        {
            renderPanel.gameObject.SetActive(false);
        }
        else
        {
            renderPanel.Destroy3DScene();
        }

        // When GameData is missing, the window-stack and back-button cleanup are skipped.
        if (!GameData.Instance)
        {
            return;
        }

        GameData.Instance.setAndroidBackButtonAction(null);
        GameData.Instance.popLastWindowFromStack();
    }

    public void SendJoinAnalytics()
    {
        SWRVE.SendEvent("menu.joinLiveEventsButtonClicked", null);
    }

    public void ShowPopup()
    {
        Tournament t = new Tournament();
        t.gameMode = TournamentGameMode.HORDE;
        renderPanel.SetTournament(t);

        SWRVE.SendEvent("liveEvent.joinLiveEventsPopup", null);

        gameObject.SetActive(true);
        inputBlocker.SetActive(false);

        renderPanel.ShowWhenReadyToUse(null);

        GameData.Instance.pushWindowOnStack(gameObject);
        GameData.Instance.setAndroidBackButtonAction(() => { gameObject.SetActive(false); });
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tile for one tournament in the live events panel: shows its mode and the player's best score,
/// marks the mode the server suggests, and opens the event popup from the enter button.
/// </summary>
public class LiveEventTile : MonoBehaviour
{
    public Button enterButton;
    public LiveEventPopup liveEventPopup;
    public Text titleText;
    public Text bestScoreText;
    public GameObject highlight;

    private Tournament tournament;

    private void Awake()
    {
        enterButton.onClick.AddListener(EnterClicked);
    }

    /// <summary>
    /// A tournament never played shows a best score of zero.
    /// </summary>
    public void SetTournament(Tournament newTournament, bool isHighlighted)
    {
        tournament = newTournament;
        titleText.text = Localizer.text(tournament.gameMode.ToString());
        int bestScore = Mathf.Max(0, GameData.Instance.getTournamentHighScore(tournament.tournamentId));
        bestScoreText.text = LiveEventModeController.GetProgressRepresentation(tournament.gameMode, bestScore);
        highlight.SetActive(isHighlighted);
    }

    public Tournament GetTournament()
    {
        return tournament;
    }

    public void EnterClicked()
    {
        liveEventPopup.ShowPopup(tournament);
    }
}

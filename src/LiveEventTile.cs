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
    /// The best of the event's own mode (timed or quick, the first score slot) whatever mode was played last; a tournament never
    /// played shows a best score of zero.
    /// </summary>
    public void SetTournament(Tournament newTournament, bool isHighlighted)
    {
        tournament = newTournament;
        titleText.text = Localizer.text(tournament.gameMode.ToString());
        TournamentProgress progress = GameData.Instance.Player.tournamentProgress.Find(p => p.tournamentId == tournament.tournamentId);
        int bestScore = Mathf.Max(0, progress == null ? 0 : progress.highscore);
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

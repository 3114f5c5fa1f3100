/*
 * Holds a serialized leaderboard ID and exposes achievements and leaderboard methods for UI
 * events; both method bodies are empty.
 */
using UnityEngine;

public class GooglePlayButton : MonoBehaviour
{
    [SerializeField] private string leaderboardID;
    public void ShowAchievements()
    {
        
    }

    public void ShowLeaderboard()
    {
        
    }
}

/*
 * Shows one leaderboard row's position, name and score, and uses the highlighted background color
 * when the row belongs to the local player.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoardPlayerScoreItem : MonoBehaviour
{
    public Text playerPosition;
    public Text playerName;
    public Text playerScore;
    public Image background;
    public Color backgroundColor;
    public Color backgroundHighlightedColor;

    public void SetPlayerScore(string position, string name, string score, bool isPlayer)
    {
        playerPosition.text = position;
        playerName.text = name;
        playerScore.text = score;
        background.color = isPlayer ? backgroundHighlightedColor : backgroundColor;
    }
    
}

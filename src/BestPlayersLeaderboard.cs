/*
 * Shows a leaderboard popup with a score icon. It fills the board either by asking its
 * BoardHandler to fetch scores by leaderboard id, or by passing in leaderboard data that also
 * carries up to three chest rewards. While the popup is enabled, the Android back button only
 * hides it, and disabling clears that action again.
 */
using static ZalviToServer;
using UnityEngine;
using UnityEngine.UI;

public class BestPlayersLeaderboard : MonoBehaviour
{
    public BoardHandler boardHandler;
    public Image scoreIcon;

    public RawImage[] chestTextures;
    public GameObject[] glows;
    public Text[] descs;

    void OnEnable()
    {
        GameData.Instance.setAndroidBackButtonAction(() => { gameObject.SetActive(false); });
    }

    void OnDisable()
    {
        GameData.Instance.setAndroidBackButtonAction(null);
    }


    public void ShowPopup(int leaderboardId, Sprite scoreIcon, string swrveEventName)
    {
        // Fetches by id with the fixed arguments 50 and 10 and leaves the chest slots as they
        // were.
        boardHandler.GetScores(leaderboardId, 50, 10);
        this.scoreIcon.sprite = scoreIcon;
        gameObject.SetActive(true);
    }


    public void ShowPopup(LeaderboardData leaderboardData, Sprite scoreIcon)
    {
        // All three slots are cleared first, so slots without a reward stay hidden and show no
        // label; each array needs at least three entries.
        chestTextures[0].gameObject.SetActive(false);
        glows[0].SetActive(false);
        descs[0].text = "";
        chestTextures[1].gameObject.SetActive(false);
        glows[1].SetActive(false);
        descs[1].text = "";
        chestTextures[2].gameObject.SetActive(false);
        glows[2].SetActive(false);
        descs[2].text = "";

        var j = 0;
        // Rewards fill slots in list order through j, so the list can hold no more rewards than
        // there are slots. A chest type other than bigbox or midbox still turns on the slot and
        // its glow, but the slot keeps its previous texture and an empty label.
        leaderboardData.rewards.ForEach(reward =>
        {
            chestTextures[j].gameObject.SetActive(true);
            glows[j].SetActive(true);

            if (reward.chesttype == "bigbox")
            {
                chestTextures[j].texture = GiftNaviBar.inst.bigChestTexture;
                descs[j].text = Localizer.Instance.getLocalizedText("LARGE_CHEST");
            }
            else if (reward.chesttype == "midbox")
            {
                chestTextures[j].texture = GiftNaviBar.inst.midChestTexture;
                descs[j].text = Localizer.Instance.getLocalizedText("MEDIUM_CHEST");
            }
            j++;
        });


        boardHandler.SetScores(leaderboardData.leaderboard);
        this.scoreIcon.sprite = scoreIcon;
        gameObject.SetActive(true);
    }
}

/*
 * Shows the rank a chapter needs when it is locked by rank, and hides itself for unlocked chapters
 * and for chapters past the number the campaign currently exposes.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockedChapterInfoHandler : MonoBehaviour
{
	public Image RankIcon;
	public Text DescriptionText;

    public void SetChapter(int chapterNumber)
    {
        GalaxyCampaign campaign = GameData.Instance.getCampaign();

        // Chapters beyond the campaign's count have nothing to show.
        if (chapterNumber > campaign.GetChaptersAmount())
        {
            this.gameObject.SetActive(false);
            return;
        }

        var chapter = campaign.GetChapter(chapterNumber);
		bool locked = chapter.IsLockedByRank();

		if (locked)
		{
			// Set only when locked, because otherwise the object is hidden right after.
			DescriptionText.text = "REACH RANK " + chapter.RankNeededToUnlock;
		}

		this.gameObject.SetActive(locked);
    }
}

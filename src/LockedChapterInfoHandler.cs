using UnityEngine;
using UnityEngine.UI;

public class LockedChapterInfoHandler : MonoBehaviour
{
	public Image RankIcon;
	public Text DescriptionText;

    public void SetChapter(int chapterNumber)
    {
        GalaxyCampaign campaign = GameData.Instance.getCampaign();

        // This deactivation is overridden by the final SetActive below.
        if (chapterNumber > campaign.GetChaptersAmount())
        {
            this.gameObject.SetActive(false);
        }

        var chapter = campaign.GetChapter(chapterNumber);
		bool locked = chapter.IsLockedByRank();

		if (locked)
		{
			DescriptionText.text = "REACH RANK " + chapter.RankNeededToUnlock;
		}

		this.gameObject.SetActive(locked);
    }
}

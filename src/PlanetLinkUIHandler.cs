/*
 * Draws the line between map nodes as solid when the node it leads to has been reached and dotted
 * otherwise, checked either per mission or per chapter.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlanetLinkUIHandler : MonoBehaviour {

	public Image LineImage;
	public Sprite FullLineSprite;
	public Sprite DottedLineSprite;
	private RectTransform rectTransform;

	public void SetEndMission(int missionNumber){
		bool fullState = GameData.Instance.isLevelAvailable(missionNumber - 1);
		setLineState(fullState);
	}

	public void SetEndChapter(int chapterNumber){
		// The highest completed level is zero-based, so the first +1 gives its mission number and
		// the second gives the next mission; for example, 4 leads to mission 6, and that mission's
		// chapter and all earlier ones are drawn solid.
		int currentChapterNumber = GameData.Instance.getCampaign().GetMissionChapterNumber(GameData.Instance.getHighestCompletedLevel() + 1 + 1);
		bool fullState = chapterNumber <= currentChapterNumber;
		setLineState (fullState);
	}

	private void setLineState(bool fullState){
		if (fullState) {
			LineImage.sprite = FullLineSprite;
		} else {
			LineImage.sprite = DottedLineSprite;
		}
	}

	public RectTransform GetRectTransform(){
		// The component is looked up once and then cached.
		if (rectTransform == null) {
			rectTransform = GetComponent<RectTransform> ();
		}
		return rectTransform;
	}

}

/*
 * Shows one navigation dot per defined chapter with the current one lit, plus left and right
 * arrows, and switches to an endless indicator past the defined chapters. Awake builds the dots
 * from the campaign, so it must run before SetChapter.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChaptersNavigationDots : MonoBehaviour
{
    public Image DotTemplate;
    public Transform DotsParent;

    public GameObject DotsLeftArrow;
    public GameObject DotsRightArrow;
    public GameObject NavigationDots;
    public GameObject NavigationEndless;
    private int maxChapter = 3;


    System.Collections.Generic.List<NavigationDot> dots;


    public void Awake()
    {
        var campaign = GameData.Instance.getCampaign();
        dots = new System.Collections.Generic.List<NavigationDot>();

        dots.Add(DotTemplate.GetComponent<NavigationDot>());
        var definedChaptersAmount = campaign.GetDefinedChaptersAmount();
        for (int i = 0; i < definedChaptersAmount-1; i++)
        {
            dots.Add(Instantiate(DotTemplate, DotsParent).GetComponent<NavigationDot>());
        }

        for (int i = 0; i < dots.Count; i++)
        {
            dots[i].name = "Dot " + (i + 1);
        }
        
        maxChapter = GameData.Instance.getCampaign().GetDefinedChaptersAmount();
    }

    public void SetChapter(int chapterNumber)
    {
        // Chapters past the last dot keep the last dot lit.
        var currentDot = Mathf.Min(chapterNumber, dots.Count);
        for (int i = 0; i < dots.Count; i++)
        {
            dots[i].SetActive(currentDot == i + 1);
        }

        // Beyond the defined chapters, the endless indicator replaces the dots.
        var isInDefinedChapter = chapterNumber <= maxChapter;
        NavigationDots.SetActive(isInDefinedChapter);
        NavigationEndless.SetActive(!isInDefinedChapter);
        DotsLeftArrow.SetActive(chapterNumber != 1);
        // The right arrow is hidden from the last defined chapter onward, and the left arrow only
        // on chapter 1.
        DotsRightArrow.SetActive(chapterNumber < maxChapter);
    }
}

using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// UI element with links between end of previous chapter and beggining og current chapter
/// provides methods for getting position of first and last planet of current chapter and setting position of UI handler object
/// provides method definig position offset from link and map objects
/// </summary>
public class ChaptersLinksUIHandler : MonoBehaviour
{
    public RectTransform ChaptersLinkTemplate;
    private List<RectTransform> ChaptersLinks;
    private List<PlanetLinkUIHandler> ChapterLinksHandlers;
    private Vector2 mapElementsOffset;
    private Vector2 mapWidth;

    /// <summary>
    /// Creating of new object that hold position for link between two chapters and creating list of all chapters
    /// </summary>
    private void Awake()
    {
        ChaptersLinks = new List<RectTransform>();
        ChaptersLinks.Add(ChaptersLinkTemplate);
        ChapterLinksHandlers = new List<PlanetLinkUIHandler>();
        // The template is link 1 and three clones make four links: prev2-prev1, prev1-this,
        // this-next1, next1-next2.
        for (int i = 0; i < 4; i++)
        {
            if (i < 3)
            {
                ChaptersLinks.Add(Instantiate(ChaptersLinkTemplate, ChaptersLinkTemplate.parent));
            }

            ChaptersLinks[i].name = "ChapterLink" + (i + 1);
            ChapterLinksHandlers.Add(ChaptersLinks[i].GetComponent<PlanetLinkUIHandler>());
        }
    }
    /// <summary>
    /// Setting the position on telly for 4 chapter links
    /// </summary>
    public void SetLinksPositions(int chapterNumber)
    {
        var positionsPrev_2 = GetChapterEdgePlanetsPositions(chapterNumber-2);
        var positionsPrev_1 = GetChapterEdgePlanetsPositions(chapterNumber-1);
        var positionsThis = GetChapterEdgePlanetsPositions(chapterNumber);
        var positionsNext_1 = GetChapterEdgePlanetsPositions(chapterNumber+1);
        var positionsNext_2 = GetChapterEdgePlanetsPositions(chapterNumber+2);

        // A null result means that chapter does not exist, so its link is hidden.
        bool isPrev2 = positionsPrev_2 != null;
        bool isPrev = positionsPrev_1 != null;
        bool isNext = positionsNext_1 != null;
        bool isNext2 = positionsNext_2 != null;
        //Setting what links can exist
        ChaptersLinks[0].gameObject.SetActive(isPrev2);
        ChaptersLinks[1].gameObject.SetActive(isPrev);
        ChaptersLinks[2].gameObject.SetActive(isNext);
        ChaptersLinks[3].gameObject.SetActive(isNext2);

        //Set appropriate link position
        if (isPrev2)
        {
            // Each chapter's own positions are centred on its map, so neighbours are shifted by
            // whole map widths to their place in the strip.
            setLinkPosition(0, positionsPrev_2[1] - mapWidth - mapWidth, positionsPrev_1[0] - mapWidth);
        }

        if (isPrev)
        {
            setLinkPosition(1, positionsPrev_1[1] - mapWidth, positionsThis[0]);
        }

        if (isNext)
        {
            setLinkPosition(2, positionsThis[1], positionsNext_1[0] + mapWidth);
        }

        if (isNext2)
        {
            setLinkPosition(3, positionsNext_1[1] + mapWidth, positionsNext_2[0] + mapWidth + mapWidth);
        }

        for (int i = 0; i < ChapterLinksHandlers.Count; i++)
        {
            // Link i ends at chapter number - 1 + i, e.g. chapter 5 gives 4, 5, 6, 7, matching the
            // four links.
            ChapterLinksHandlers[i].SetEndChapter(chapterNumber - 1 + i);
        }
    }

    private void setLinkPosition(int linkIndex, Vector2 positionA, Vector2 positionB)
    {
        Vector2 linkPosition = (positionA + positionB)*0.5f;
        float distance = Vector2.Distance(positionA, positionB);
        float angle = Vector2.Angle(positionB - positionA, Vector2.right);
        if (Vector3.Cross(positionB - positionA, Vector2.right).z > 0)
            angle = 360 - angle;

        // Trimmed by 50 units so the line does not overlap the planets; at planets under 50 units
        // apart the width goes negative.
        ChaptersLinks[linkIndex].sizeDelta = new Vector2(distance - 50f, ChaptersLinks[linkIndex].sizeDelta.y);
        ChaptersLinks[linkIndex].rotation = Quaternion.Euler(0, 0, angle);
        // Fixed z of 500 places chapter links at a set depth behind the maps.
        ChaptersLinks[linkIndex].localPosition = new Vector3(linkPosition.x, linkPosition.y, 500);
    }

    /// <summary>
    /// Give exact value of chapter first and last planets for which chapter should be created one link
    /// </summary>
    /// <param name="chapterNumber">Number of chapter which calls this method</param>
    /// <returns>Positions of first and last planet</returns>
    public Vector2[] GetChapterEdgePlanetsPositions(int chapterNumber)
    {
        // Returns null outside 1..chapter count; callers use that as "no chapter".
        if (chapterNumber < 1 || chapterNumber > GameData.Instance.getCampaign().GetChaptersAmount())
        {
            return null;
        }

        var planetsPositions = ChapterMapUIHandler.GetPlanetsLocalPositions(chapterNumber);

        Vector2 positionFirst = planetsPositions[0] + mapElementsOffset;
        Vector2 positionLast = planetsPositions[planetsPositions.Length - 1] + mapElementsOffset;

        return new Vector2[] { positionFirst, positionLast };
    }

    /// <summary>
    /// Set MapElementsOffset from sent parameter
    /// </summary>
    /// <param name="elementsOffset">Offset for chapter map parent</param>
    public void SetMapElementsOffset(Vector2 elementsOffset)
    {
        mapElementsOffset = elementsOffset;
    }

    /// <summary>
    /// Creating the offset for link between two last and two first planets of the chapters
    /// </summary>
    /// <param name="size">Size of the ChapterMap UI element in the scroll list</param>
    public void SetMapSize(Vector2 size)
    {
        mapWidth = new Vector2(size.x, 0);
    }
}

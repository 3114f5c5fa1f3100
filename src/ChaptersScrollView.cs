using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// Handles all UI whats shows chapter with planets
/// Provides functions for getting position of planet on chapter UI handlers
/// Provides functions for scrolling through separate chapters and handling limitation
/// </summary>
public class ChaptersScrollView : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public ScrollRect ScrollRect;
    public RectTransform ScrollContent;
    public RectTransform ChapterContainerLeft;
    public RectTransform ChapterContainerCenter;
    public RectTransform ChapterContainerRight;
    public List<RectTransform> ChapterMapContainers;

    public GameObject ChapterUIControlTemplate;

    public event Action<int> ChapterChanged;
    public event Action<int> ChapterGoingToChange;
    public event Action<Mission, int> PlanetSelected;
    public event Action UnavailablePlanetSelected;

    private List<ChapterMapUIHandler> chaptersUIControls;
    private RectTransform rectTransform;
    private float dragBeginX;

    // Scrolling animation variables
    private float scrollTime = 0.25f;

    // Scrolling logic variables
    private int currentChapter;
    private int scrollDirection;
    private bool isScrollAnimating;

    // Set in Awake
    private Vector2 mapElementsOffset;
    private Vector2 mapSize;

    /// <summary>
    /// Initialize of all variables and control classes
    /// </summary>
    public void Awake()
    {
        // set size of chapter container parents based on device resolution
        rectTransform = GetComponent<RectTransform>();
        float width = rectTransform.rect.width;

        // All three use the centre container's height.
        ChapterContainerLeft.sizeDelta = new Vector2(width, ChapterContainerCenter.sizeDelta.y);
        ChapterContainerCenter.sizeDelta = new Vector2(width, ChapterContainerCenter.sizeDelta.y);
        ChapterContainerRight.sizeDelta = new Vector2(width, ChapterContainerCenter.sizeDelta.y);

        // Containers are one view width apart, which is also the scroll distance for one chapter.
        ChapterContainerLeft.anchoredPosition = new Vector2(-width, 0);
        ChapterContainerCenter.anchoredPosition = new Vector2(0, 0);
        ChapterContainerRight.anchoredPosition = new Vector2(width, 0);


        chaptersUIControls = new List<ChapterMapUIHandler>();

        // Instantiate this
        chaptersUIControls.Add(Instantiate(ChapterUIControlTemplate, ChapterMapContainers[0], false).GetComponent<ChapterMapUIHandler>());
        // Use template
        chaptersUIControls.Add(ChapterUIControlTemplate.GetComponent<ChapterMapUIHandler>());
        // Instantiate this
        chaptersUIControls.Add(Instantiate(ChapterUIControlTemplate, ChapterMapContainers[2], false).GetComponent<ChapterMapUIHandler>());


        for (int i = 0; i < chaptersUIControls.Count; i++)
        {
            chaptersUIControls[i].name = "ChapterMap";
            chaptersUIControls[i].Initialize();
            chaptersUIControls[i].PlanetSelected += (mission, missionNumber) =>
            {
                if (PlanetSelected != null) PlanetSelected(mission, missionNumber);
            };

            chaptersUIControls[i].UnavailablePlanetSelected += () =>
            {
                if (UnavailablePlanetSelected != null) UnavailablePlanetSelected();
            };
        }

        // Taken from the centre map only, which is always the current chapter.
        mapElementsOffset = chaptersUIControls[1].GetMapElementsRelativeOffset(ScrollContent);
        mapSize = rectTransform.rect.size;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragBeginX = eventData.position.x;
    }

    /// <summary>
    /// Method for setting scrolling direction and playing proper animations during dragging end
    /// </summary>
    /// <param name="eventData">Position of dragging</param>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (ScrollRect.enabled)
        {
            float speedMin = 3f;   //minimum dragging speed
            scrollDirection = 0;

            // A swipe counts if it covers more than half the screen or its last frame delta
            // exceeds 3 pixels. Dragging right, with a positive position change, goes to the
            // previous chapter.
            if ((dragBeginX - eventData.position.x < -Screen.width * 0.5f || eventData.delta.x > speedMin) && !isEdgeChapter(-1))
            {
                scrollDirection = -1;
            }
            else if ((dragBeginX - eventData.position.x > Screen.width * 0.5f || eventData.delta.x < -speedMin) && !isEdgeChapter(1))
            {
                scrollDirection = 1;
            }

            // Runs even with direction 0, so a short drag animates back to the centre.
            startScrollAnimation();
        }
    }

    /// <summary>
    /// Give copy of MapElementsOffset value
    /// </summary>
    /// <returns>Value of offset for chapter map parent</returns>
    public Vector2 GetMapElementsOffset()
    {
        return mapElementsOffset;
    }

    /// <summary>
    /// Give copy of mapSize value
    /// </summary>
    /// <returns>Value with size of the ChapterMap UI element in the scroll list</returns>
    public Vector2 GetMapSize()
    {
        return mapSize;
    }

    /// <summary>
    /// Setting the currentChapter in the ChapterView, anc recreating all visible chapters
    /// </summary>
    /// <param name="chapter"></param>
    public void ForceSetCurrentChapter(int chapter)
    {
        currentChapter = chapter;
        ChapterMapContainers[0].GetChild(0).GetComponent<ChapterMapUIHandler>().SetChapter(chapter - 1);
        ChapterMapContainers[1].GetChild(0).GetComponent<ChapterMapUIHandler>().SetChapter(chapter);
        ChapterMapContainers[2].GetChild(0).GetComponent<ChapterMapUIHandler>().SetChapter(chapter + 1);

        if (ChapterChanged != null)
        {
            ChapterChanged(currentChapter);
        }
    }

    public void RefreshChapters()
    {
        chaptersUIControls[0].RefreshChapter();
        chaptersUIControls[1].RefreshChapter();
        chaptersUIControls[2].RefreshChapter();

        if (ChapterChanged != null)
        {
            ChapterChanged(currentChapter);
        }
    }

    /// <summary>
    /// Moving UI ChapterScrollView satisfaction and reparent objects of ChapterView
    /// </summary>
    private void startScrollAnimation()
    {
        // The edge check is repeated here because ForceStartScroll skips the ScrollRect.enabled
        // test.
        if (!isEdgeChapter(scrollDirection))
        {
            float position = 0;
            if (ChapterGoingToChange != null)
            {
                ChapterGoingToChange(currentChapter + scrollDirection);
            }
            // Moving forward slides content to the left container's x (-width), bringing the right
            // map into view.
            if (scrollDirection > 0)
            {
                position = ChapterContainerLeft.anchoredPosition.x;
            }
            else if (scrollDirection < 0)
            {
                position = ChapterContainerRight.anchoredPosition.x;
            }

            // Disabled during the tween so dragging cannot start mid-animation; scrollAnimEnd
            // turns it back on.
            ScrollRect.enabled = false;
            isScrollAnimating = true;

            DOTween.To(updateScrollAnimPosition, ScrollContent.anchoredPosition.x, position, scrollTime)
            .SetEase(Ease.OutCubic)
            .OnComplete(scrollAnimEnd);
        }
    }

    /// <summary>
    /// public function for scrolling 1 chapter during external upgrade
    /// perform function based on direction value
    /// </summary>
    /// <param name="direction">Scroll direction, -1 or 1</param>
    public void StartScroll(int direction)
    {
        var isEdge = isEdgeChapter(direction);

        if (ScrollRect.enabled && !isEdge)
        {
            scrollDirection = direction;
            startScrollAnimation();
        }
    }


    /// <summary>
    /// Public function, for forcing scroll, where scrollRect is overridden. Used in the UI for scrolling to the next chapter
    /// </summary>
    /// <param name="direction">Scroll direction</param>
    public void ForceStartScroll(int direction)
    {
        if (isScrollAnimating) return;
        scrollDirection = direction;
        startScrollAnimation();
    }

    /// <summary>
    /// Confirm if it can scroll to next chapter or go from next planet to current chapter based on value of direction
    /// </summary>
    /// <param name="direction">Scroll direction, -1 or 1</param>
    /// <returns>True if it is most left or right chapter and value of direction is equal to +1 or -1. False for other cases</returns>
    private bool isEdgeChapter(int direction)
    {
        return isFirstChapterEdge(direction) || isEndlessChapterEdge(direction);
    }
    /// <summary>
    /// Confirm if the last defined chapter is reached
    /// </summary>
    /// <param name="direction">+1 for left, -1 for right</param>
    /// <returns>True if current chapter is last defined on the main campaign</returns>
    private bool isEndlessChapterEdge(int direction)
    {
        // Forward scrolling is limited by GetChaptersAmount, not the defined-chapter count the
        // dots use.
        return direction == 1 && currentChapter + direction > GameData.Instance.getCampaign().GetChaptersAmount();
    }
    /// <summary>
    /// Confirm if the first chapter is reached
    /// </summary>
    /// <param name="direction">-1</param>
    /// <returns>True if we are on the first chapter</returns>
    private bool isFirstChapterEdge(int direction)
    {
        return direction == -1 && currentChapter == 1;
    }

    /// <summary>
    /// Update current chapter and scrollbar reset position
    /// Call reparentAndUpdateChaptersView
    /// </summary>
    private void scrollAnimEnd()
    {
        // The order matters: the chapter number is updated first, then content resets to zero
        // while the maps are reparented, so the view does not visibly jump.
        currentChapter += scrollDirection;
        ScrollRect.enabled = true;
        isScrollAnimating = false;
        ScrollContent.anchoredPosition = new Vector2(0, 0);
        reparentAndUpdateChaptersView();

        if (scrollDirection != 0 && ChapterChanged != null)
        {
            ChapterChanged(currentChapter);
        }
    }

    /// <summary>
    /// Possibility to change objects location during animation
    /// </summary>
    private void reparentAndUpdateChaptersView()
    {
        // Forward: centre moves to left, right to centre, and the old left map is reused as the
        // new right, loaded with the next chapter. Backward is the mirror image.
        if (scrollDirection > 0)
        {
            Transform edgeChild = ChapterMapContainers[0].GetChild(0);
            ChapterMapContainers[1].GetChild(0).SetParent(ChapterMapContainers[0], false);
            ChapterMapContainers[2].GetChild(0).SetParent(ChapterMapContainers[1], false);
            edgeChild.SetParent(ChapterMapContainers[2], false);
            edgeChild.GetComponent<ChapterMapUIHandler>().SetChapter(currentChapter + 1);
        }
        else if (scrollDirection < 0)
        {
            Transform edgeChild = ChapterMapContainers[2].GetChild(0);
            ChapterMapContainers[1].GetChild(0).SetParent(ChapterMapContainers[2], false);
            ChapterMapContainers[0].GetChild(0).SetParent(ChapterMapContainers[1], false);
            edgeChild.SetParent(ChapterMapContainers[0], false);
            edgeChild.GetComponent<ChapterMapUIHandler>().SetChapter(currentChapter - 1);
        }
    }

    /// <summary>
    /// Move the scroll content on UI level
    /// </summary>
    /// <param name="position">Value for next scroll bar position</param>
    private void updateScrollAnimPosition(float position)
    {
        ScrollContent.anchoredPosition = new Vector2(position, 0);
    }
    public void SetScrollEaseParameters(float scrollTime)
    {
        this.scrollTime = scrollTime;
    }

    /// <summary>
    /// Works only for planets in the three loaded chapters; others return the zero vector. Slot
    /// index is the chapter offset + 1, e.g. the previous chapter is slot 0.
    /// </summary>
    public Vector3 Get3DPlanetPosition(int planetNumber)
    {
        var campaign = GameData.Instance.getCampaign();
        var chapter = campaign.GetMissionChapterNumber(planetNumber);
        var firstPlanetNumber = campaign.GetChapterFirstPlanetNumber(chapter);
        var relativePlanetNumber = planetNumber - firstPlanetNumber + 1;

        if (chapter == currentChapter || chapter == currentChapter-1 || chapter == currentChapter+1)
        {
            var chapterMapNumber = chapter - currentChapter + 1;
            var planetHandler = ChapterMapContainers[chapterMapNumber].GetChild(0).GetComponent<ChapterMapUIHandler>().GetPlanetHandler(relativePlanetNumber);
            return planetHandler.transform.position;
        }
        
        return new Vector3(0,0,0);
    }
}

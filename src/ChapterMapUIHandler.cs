/*
 * Lays out one chapter of the mission map. Initialize builds a fixed pool of eight planet objects
 * and seven link objects once. SetChapter then shows as many of them as the chapter has missions,
 * places them along a seeded zigzag and gives each its mission, its global planet number and a
 * shuffled city miniature. Initialize must run first, because it fills the pools and sets the
 * static bounds that GetPlanetsLocalPositions reads. Clicks on planets are re-raised through this
 * object's own events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ChapterMapUIHandler : MonoBehaviour
{
    public GameObject PlanetTemplate;
    public GameObject PlanetLinkTemplate;
    public LockedChapterInfoHandler LockedChapterInfo;

    public event Action<Mission, int> PlanetSelected;
    public event Action UnavailablePlanetSelected;

    // Chapter setting variables
    private Chapter currentChapter;
    /// <summary>
    /// Stored even when the number is outside the campaign, so RefreshChapter re-applies that same
    /// number.
    /// </summary>
    private int currentChapterNumber;

    // Defined in Initialize()
    private List<PlanetUIHandler> planetsUIHandlers;
    private List<PlanetLinkUIHandler> planetLinks;
    /// <summary>
    /// Static, so it is written by every Initialize call and read by the static
    /// GetPlanetsLocalPositions; the last map to be initialized sets the layout area for all
    /// callers.
    /// </summary>
    private static Rect planetsBounds;

    public void Initialize()
    {
        // Chapters with more missions than this only show their first eight planets and seven
        // links.
        var maxMissionsAmount = 8;

        // Create objects
        {
            planetsUIHandlers = new List<PlanetUIHandler>();
            planetsUIHandlers.Add(PlanetTemplate.GetComponent<PlanetUIHandler>());

            // The template sits at index 0, and each pass up to the seventh adds one clone before
            // naming index i. By the last pass (i = 7) all eight exist, named Planet 1 to Planet
            // 8.
            for (int i = 0; i < maxMissionsAmount; i++)
            {
                if (i < maxMissionsAmount - 1)
                {
                    var newObject = Instantiate(PlanetTemplate, transform, false);
                    planetsUIHandlers.Add(newObject.GetComponent<PlanetUIHandler>());
                }

                planetsUIHandlers[i].name = "Planet " + (i + 1);
            }

            for (int i = 0; i < planetsUIHandlers.Count; i++)
            {
                planetsUIHandlers[i].PlanetSelected += (mission, missionNumber) =>
                {
                    if (PlanetSelected != null) PlanetSelected(mission, missionNumber);
                };

                planetsUIHandlers[i].UnavailablePlanetSelected += () =>
                {
                    if (UnavailablePlanetSelected != null) UnavailablePlanetSelected();
                };
            }
        }

        {
            planetLinks = new List<PlanetLinkUIHandler>();
            planetLinks.Add(PlanetLinkTemplate.GetComponent<PlanetLinkUIHandler>());

            // The template plus six clones gives seven links, one for each gap between eight
            // planets. They stay hidden until SetChapter needs them.
            for (int i = 0; i < maxMissionsAmount - 1; i++)
            {
                if (i < maxMissionsAmount - 2)
                {
                    var newObject = Instantiate(PlanetLinkTemplate.gameObject, transform, false);
                    planetLinks.Add(newObject.GetComponent<PlanetLinkUIHandler>());
                }

                planetLinks[i].name = "PlanetLink " + (i + 1);
                planetLinks[i].gameObject.SetActive(false);
                planetLinks[i].transform.SetAsFirstSibling(); // put links under planet UI objects (every planet should have its index)
            }
        }

        var thisRectTransform = GetComponent<RectTransform>();
        var aspectratio = 4.0f / 3.0f;
        // Widens the map on screens wider than 4:3 and leaves the height as it is; 1920x1080 gives
        // 1.778 / 1.333 = 1.333, so a width of 900 becomes 1200.
        var scalingFactor = ((float)Screen.width / Screen.height) / aspectratio;
        thisRectTransform.sizeDelta = new Vector2(thisRectTransform.sizeDelta.x * scalingFactor, thisRectTransform.sizeDelta.y);
        LockedChapterInfo.transform.SetAsLastSibling();
        // Read after the resize, so planet positions span the widened area.
        planetsBounds = thisRectTransform.rect;
    }

    /// <summary>
    /// The shuffle is seeded with the chapter number, so a chapter always gets the same sprite
    /// order. Sprite i goes to slot permutation[i], and any slot without a sprite stays null.
    /// </summary>
    Sprite[] getCityMiniatureSprites(int chapterNumber)
    {
        var campaign = GameData.Instance.getCampaign();
        var missionsAmount = campaign.GetChapterMissionsCount(chapterNumber);
        var permutation = randomPermutation(chapterNumber, missionsAmount);
        var allSprites = campaign.CityMiniatures;
        var spritesToUse = new Sprite[missionsAmount];

        // Loops over sprites but stops at the chapter's mission count, so sprites beyond it are
        // left unused.
        for (int i = 0; i < Math.Min(allSprites.Count, missionsAmount); i++)
        {
            spritesToUse[permutation[i]] = allSprites[i];
        }

        return spritesToUse;
    }

    /// <summary>
    /// Fisher–Yates shuffle on the reseeded global UnityEngine.Random. For 3 missions it starts
    /// from [0,1,2], swaps index 2 with an index in 0..2, then swaps index 1 with one in 0..1;
    /// Range(int,int) excludes its maximum, hence n + 1.
    /// </summary>
    int[] randomPermutation(int randomSeed, int missionsCount)
    {
        UnityEngine.Random.InitState(randomSeed);
        int N = missionsCount;
        int[] perm = new int[N];
        for (int n = 0; n < perm.Length; n++)
        {
            perm[n] = n;
        }

        for (int n = N - 1; n > 0; n--)
        {
            int k = UnityEngine.Random.Range(0, n + 1);
            int tmp = perm[n];
            perm[n] = perm[k];
            perm[k] = tmp;
        }
        return perm;
    }

    public void SetChapter(int chapterNumber)
    {
        currentChapterNumber = chapterNumber;

        // A chapter outside 1..ChaptersAmount skips all layout, and the whole map is hidden below.
        var isChapterDefined = chapterNumber > 0 && chapterNumber <= GameData.Instance.getCampaign().GetChaptersAmount();
        if (isChapterDefined)
        {
            // Get mission info
            var campaign = GameData.Instance.getCampaign();
            currentChapter = campaign.GetChapter(chapterNumber);
            var chapterMissionsAmount = currentChapter.Missions.Count;

            // Set planet position
            var firstPlanet = campaign.GetChapterFirstPlanetNumber(chapterNumber);
            var planetsLocalPositions = GetPlanetsLocalPositions(chapterNumber);
            var citySprites = getCityMiniatureSprites(chapterNumber);

            // Planets past the mission count are hidden. Shown planets are numbered globally,
            // starting at the chapter's first planet number.
            for (int i = 0; i < planetsUIHandlers.Count; i++)
            {
                planetsUIHandlers[i].gameObject.SetActive(i < chapterMissionsAmount);
                if (i < chapterMissionsAmount)
                {
                    planetsUIHandlers[i].transform.localPosition = planetsLocalPositions[i];
                    planetsUIHandlers[i].SetMission(currentChapter.Missions[i], firstPlanet + i);
                    planetsUIHandlers[i].SetCityMiniatureSprite(citySprites[i]);
                }
            }

            for (int i = 0; i < planetLinks.Count; i++)
            {
                var activeLink = i < chapterMissionsAmount - 1;
                planetLinks[i].gameObject.SetActive(activeLink);
                if (activeLink)
                {
                    var posA = (Vector2)planetsUIHandlers[i].transform.localPosition;
                    var posB = (Vector2)planetsUIHandlers[i + 1].transform.localPosition;
                    var linkTransformCached = planetLinks[i].transform.localPosition;
                    Vector3 linkPosition = (posA + posB) * 0.5f;
                    linkPosition.z = linkTransformCached.z;
                    planetLinks[i].transform.localPosition = linkPosition;
                    float distance = Vector2.Distance(posA, posB);

                    // Vector2.Angle is unsigned (0 to 180), and the z of this cross product equals
                    // -(posB - posA).y, so a link that goes downward gets 360 minus the angle. A
                    // step of (100, -100) gives 45, which becomes 315.
                    float angle = Vector2.Angle(posB - posA, Vector2.right);
                    if (Vector3.Cross(posB - posA, Vector2.right).z > 0)
                        angle = 360 - angle;

                    // Shortened by 120 so that, centred between the two planets, the link stops 60
                    // units short of each.
                    planetLinks[i].GetRectTransform().sizeDelta = new Vector2(distance - 120f, planetLinks[i].GetRectTransform().sizeDelta.y);
                    planetLinks[i].GetRectTransform().rotation = Quaternion.Euler(0, 0, angle);
                    planetLinks[i].SetEndMission(firstPlanet+i+1);
                }
            }

            LockedChapterInfo.SetChapter(chapterNumber);
        }

        gameObject.SetActive(isChapterDefined);
    }

    public void RefreshChapter()
    {
        SetChapter(currentChapterNumber);
    }

    /// <summary>
    /// Deterministic per chapter, since the seeds depend only on the chapter number and the planet
    /// index. Other callers therefore get the same layout that SetChapter uses for the same bounds.
    /// </summary>
    public static Vector2[] GetPlanetsLocalPositions(int chapterNumber)
    {
        int planetsAmount = GameData.Instance.getCampaign().GetChapterMissionsCount(chapterNumber);
        Vector2[] planetsPositions = new Vector2[planetsAmount];
        float distanceBetweenX = planetsBounds.width / (planetsAmount - 1);

        UnityEngine.Random.InitState(chapterNumber*1234);
        planetsPositions [0] = new Vector2 (
            0,
            UnityEngine.Random.Range (0, planetsBounds.height)
        );

        for (int i = 1; i < planetsPositions.Length; i++)
        {
            UnityEngine.Random.InitState (chapterNumber + i * 1234);

            // Each planet sits at least 150 above or below the previous one. The free space on
            // each side is reduced by that minimum and clamped at zero.
            float minOffset = 150;
            float bottomHalfSpace = planetsPositions [i - 1].y;
            float topHalfSpace = planetsBounds.height - planetsPositions [i - 1].y;

            // Minimalize free space
            bottomHalfSpace = Mathf.Max (0, bottomHalfSpace - minOffset);
            topHalfSpace = Mathf.Max (0, topHalfSpace - minOffset);

            bool offsetUp = false;

            // No room below forces the planet up, and no room above forces it down. Otherwise up
            // is chosen with probability top / (bottom + top). With height 600 and a previous y of
            // 100, bottom is 0 and top is 350, so the new y falls in 250..600.
            if (bottomHalfSpace <= 0) {
                offsetUp = true;
            } else if (topHalfSpace <= 0) {
                offsetUp = false;
            } else {
                offsetUp = UnityEngine.Random.Range (0f, bottomHalfSpace + topHalfSpace) > bottomHalfSpace;
            }

            float planetY;
            if (offsetUp)
                planetY = planetsPositions [i - 1].y + minOffset + UnityEngine.Random.Range (0, topHalfSpace);
            else
                planetY = planetsPositions [i - 1].y - minOffset - UnityEngine.Random.Range (0, bottomHalfSpace);

            planetsPositions [i] = new Vector2 (distanceBetweenX * i, planetY);
        }

        // Moves the origin to the centre of the bounds, so x runs from -width/2 to +width/2.
        float half_x = planetsBounds.width * 0.5f;
        float half_y = planetsBounds.height * 0.5f;
        float newPositionSum = 0;
        for (int i = 0; i < planetsPositions.Length; i++)
        {
            planetsPositions [i] -= new Vector2 (half_x, half_y);
            newPositionSum += planetsPositions [i].y;
        }

        // Shifts every y by minus the mean so the planets are centred vertically; centred y values
        // of -100, 50 and 200 sum to 150, so each drops by 50.
        float newPositionAverage = -newPositionSum / planetsAmount;
        for (int i = 0; i < planetsPositions.Length; i++)
        {
            planetsPositions [i] += new Vector2 (0, newPositionAverage);
        }

        return planetsPositions;
    }

    /// <summary>
    /// Sums local positions from this transform up through its parents, stopping before
    /// targetParent or after ten levels. The rotation and scale of those parents are not applied.
    /// </summary>
    public Vector3 GetMapElementsRelativeOffset(Transform targetParent)
    {
        var nextParent = this.transform;
        int maxIterations = 10;
        Vector3 offset = Vector3.zero;
        while (nextParent != targetParent && maxIterations > 0)
        {
            offset += nextParent.localPosition;
            nextParent = nextParent.parent;
            maxIterations--;
        }
        return offset;
    }

    /// <summary>
    /// GetPlanetHandler
    /// </summary>
    /// <param name="planetNumber">
    /// Minimal value: 1
    /// </param>
    public PlanetUIHandler GetPlanetHandler(int planetNumber)
    {
        // The number counts within this chapter, so planet 1 is index 0 and only values up to the
        // pool size of eight are in range.
        return planetsUIHandlers[planetNumber - 1];
    }
   
}

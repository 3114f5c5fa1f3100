/*
 * Builds an isometric city map for one chapter as a grid of tile views inside a UI container,
 * marks each mission as finished, playable or locked, and opens the mission popup when a tile is
 * clicked. Every enable starts from the player's current chapter. The next and previous buttons
 * switch between that chapter and the one after it through a fade to black, and the map is rebuilt
 * while the screen is fully dark. currentTween works as a lock: it stays set through both halves
 * of a fade and only CompleteTween clears it, so clicks and chapter switches are ignored while a
 * fade runs.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using DG.Tweening;
using UnityEngine.UI;

public class CityMapPanel : MonoBehaviour
{
    [SerializeField] private CityTileTypeSettings cityMapSettings;
    [SerializeField] private CityTileView tilePrefab;
    [SerializeField] private Text chapterText;
    [SerializeField] private RectTransform mapContainer;
    [SerializeField] private MissionDetailsPopup missionDetailsPopup;
    [SerializeField] private Image background;
    [SerializeField] private GameObject nextChapterButton;
    [SerializeField] private GameObject prevChapterButton;
    [SerializeField] private Image fade;
    [SerializeField] private Map3DEffectsHandler map3DEffectsHandler;
    [SerializeField] private CityMapZoom cityMapZoom;

    private static readonly Vector2Int[] NEIGHBOURS =
        new Vector2Int[] {Vector2Int.left, Vector2Int.right, Vector2Int.up, Vector2Int.down};

    /// <summary>
    /// currentChapter is the player's progress chapter; displayedChapter is the one on screen, and
    /// the two differ while the next chapter is being previewed.
    /// </summary>
    private Chapter currentChapter;
    private Chapter displayedChapter;
    private Tweener currentTween;
    private Material grayedOutMaterial;

    private void Awake()
    {
        grayedOutMaterial = Resources.Load("SpritesGrayedOut") as Material;
    }

    private void OnEnable()
    {
        // Assets are reloaded and the chapter is read again on each enable, so reopening the panel
        // leaves any preview and returns to the current chapter.
        GameData.Instance.getCampaign().ReloadAssets();
        currentChapter = GameData.Instance.GetCurrentChapter();
        ShowChapter(currentChapter);
    }

    private void ShowChapter(Chapter chapter, bool fromScroll = false)
    {
        // This must be set before any tile is created, because IsMissionPlayable reads the start
        // tile and neighbours from displayedChapter.
        displayedChapter = chapter;
        
        chapterText.text = Localizer.text("ZONE") + " " + GameData.Instance.GetChapterNumber(chapter);

        if (fromScroll)
        {
            chapterText.transform.localScale = Vector3.one;
            chapterText.transform.DOComplete();
            chapterText.transform.DOPunchScale(Vector3.one * 0.2f, 0.25f, 1).SetEase(Ease.OutExpo);
        }

        // Destroy is deferred to the end of the frame, so the old tiles briefly exist alongside
        // the new ones created below.
        ClearMap();

        Vector2Int mapSize = chapter.GetMapSize();
        var tileSize = cityMapSettings.tileSize;
        var tileOffset = cityMapSettings.tileOffset;
        //background creation
        if (cityMapSettings.backgrounds.dictionary.ContainsKey(mapSize))
        {
            background.sprite = cityMapSettings.backgrounds.dictionary[mapSize];
            background.SetNativeSize();
            background.rectTransform.anchoredPosition = cityMapSettings.centerPosition;
        }
        else
        {
            Debug.LogError("No background found for size " + mapSize);
        }

        //sort the tiles according to the base level size
        int biggest = Math.Max(mapSize.x, mapSize.y);
        //first level of sorting is up to mapsize
        for (int i = 0; i < biggest; i++)
        {
            // Tiles are created in order of increasing x + y. This loop covers the sums 0 to
            // biggest - 1 and the next loop covers biggest to 2 * biggest - 2. Later siblings draw
            // on top, so tiles lower on screen overlap the ones behind them. For a 3 by 2 map,
            // biggest is 3, and cells such as (0, 2) lie outside the map and are skipped by
            // CreateTile.
            for (int j = 0; j <= i; j++)
            {
                CreateTile(j, i - j, tileSize, tileOffset, mapSize, chapter);
            }
        }

        //second sorting is the rest
        for (int i = 1; i < biggest; i++)
        {
            float diff = biggest - i;
            for (int j = 0; j < diff; j++)
            {
                // Here x + y equals i + biggest - 1, so each pass walks one lower diagonal. For
                // biggest 3 this gives (1, 2), then (2, 1), then (2, 2).
                CreateTile(i + j, biggest - j - 1, tileSize, tileOffset, mapSize, chapter);
            }
        }

        cityMapZoom.ZoomMap(biggest);

        // Next is offered only from the current chapter and Previous only while previewing, so the
        // panel never shows more than one chapter ahead.
        nextChapterButton.SetActive(displayedChapter == currentChapter);
        prevChapterButton.SetActive(displayedChapter != currentChapter);
    }

    /// <summary>
    /// x - y sets the horizontal position and x + y the vertical one, which lays the grid out as a
    /// diamond. The half difference of the map sides centres it, and float division keeps the half
    /// step when the sides differ by an odd amount. For a 3 by 3 map, cell (0, 0) is the top
    /// corner, at x 0 and y (tileSize.y + tileOffset) - tileSize.y / 2.
    /// </summary>
    private void CreateTile(float x, float y, Vector2 tileSize, float tileOffset, Vector2 mapSize, Chapter chapter)
    {
        if (x >= mapSize.x || y >= mapSize.y)
            return;
        Vector2 tilePosition = new Vector2();
        tilePosition.x = (x - y + ((mapSize.y - mapSize.x) / 2)) * ((tileSize.x / 2) + tileOffset);
        tilePosition.y = ((mapSize.y - 1 - x - y - ((mapSize.y - mapSize.x) / 2)) * (tileSize.y + tileOffset)) / 2 -
                         tileSize.y / 2;

        CityTileView tile =
            Instantiate(tilePrefab, mapContainer);
        tile.name = "Tile_" + x + "_" + y;
        (tile.transform as RectTransform).anchoredPosition = tilePosition;
        CityTile tileData = chapter.tileArray[(int) x, (int) y];

        // A tile with no mission counts as closed, so it shows the rebuilt art just as a completed
        // one does.
        bool closed = tileData.mission == null || GameData.Instance.IsMissionComplete(tileData.mission);

        bool playable = currentChapter == displayedChapter && IsMissionPlayable(tileData);

        tile.SetImage(closed ? tileData.tileType?.rebuild : tileData.tileType?.destroyed);
        tile.Init(closed, playable);
        tile.AddDecorations(tileData.decorations, tileSize, tileOffset);
        tile.onCityTileSelected += () => OnCityTileClicked(tile, tileData);

        // Locked tiles, which are open but not reachable, get no effects. Closed tiles get the
        // rebuilt effects and playable tiles get the destroyed effects.
        if (playable || closed)
        {
            var effects = closed ? tileData.tileType?.rebuildEffects : tileData.tileType?.destroyedEffects;
            if (effects != null)
            {
                tile.AddEffects(effects);
                map3DEffectsHandler.Show(effects);
            }
        }
    }

    private void OnCityTileClicked(CityTileView tile, CityTile tileData)
    {
        if (tileData?.mission == null)
            return;

        if (currentTween != null)
            return;

        missionDetailsPopup.gameObject.SetActive(true);
        missionDetailsPopup.RegisterGreyOutMaterial(grayedOutMaterial);
        missionDetailsPopup.SetMission(tileData.mission);
        missionDetailsPopup.SetMissionPlayable(currentChapter == displayedChapter && IsMissionPlayable(tileData));
    }

    /// <summary>
    /// A mission is playable when it exists and is not complete, and it is either on the chapter's
    /// start tile or has an orthogonal neighbour that is the start tile with no mission or holds a
    /// completed mission. With the start at (0, 0) and no mission there, (1, 0) is playable at
    /// once, while (2, 0) opens only after (1, 0) is completed.
    /// </summary>
    private bool IsMissionPlayable(CityTile tileData)
    {
        var startTile = displayedChapter.GetStartingTile();

        if (tileData == null || tileData.mission == null || GameData.Instance.IsMissionComplete(tileData.mission))
            return false;
        //if not complete, is startMission or one of its neighbours is complete/startMission
        if (tileData.position == startTile.position && !GameData.Instance.IsMissionComplete(tileData.mission))
            return true;

        var pos = tileData.position;
        foreach (var n in NEIGHBOURS)
        {
            var neighbourPos = pos + n;
            if (displayedChapter.IsPositionValid(neighbourPos))
            {
                var neighbourTile = displayedChapter.tileArray[neighbourPos.x, neighbourPos.y];
                if (neighbourTile != null)
                {
                    //neighbourtile could be startTile
                    if (neighbourTile.mission == null &&
                        neighbourTile.position == startTile.position)
                        return true;
                    if (neighbourTile.mission != null &&
                        GameData.Instance.IsMissionComplete(neighbourTile.mission))
                        return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// The next chapter is taken from currentChapter, not from the displayed one, so this can only
    /// preview one chapter ahead. The screen fades to black over 0.75 seconds, and ShowNextMap
    /// rebuilds the map once it is fully dark.
    /// </summary>
    public void OnShowNextMap()
    {
        if (currentTween != null)
            return;

        var nextChapter = GameData.Instance.GetNextChapter(currentChapter);
        fade.gameObject.SetActive(true);
        fade.color = new Color(0, 0, 0, 0);
        if (nextChapter)
        {
            currentTween = DOTween.To(UpdateFade, 0f, 1f, 0.75f).SetEase(Ease.Linear).SetTarget(transform)
                .OnComplete(ShowNextMap);
        }
    }

    private void ShowNextMap()
    {
        var nextChapter = GameData.Instance.GetNextChapter(currentChapter);
        ShowChapter(nextChapter, true);
        // Assigning the fade-in tween keeps the lock held until CompleteTween runs at its end.
        currentTween = DOTween.To(UpdateFade, 1f, 0f, 0.75f).SetEase(Ease.Linear).SetTarget(fade)
            .OnComplete(CompleteTween);
    }

    public void OnShowCurrentMap()
    {
        if (currentTween != null)
            return;

        fade.gameObject.SetActive(true);
        currentTween = DOTween.To(UpdateFade, 0f, 1f, 0.75f).SetEase(Ease.Linear).SetTarget(transform)
            .OnComplete(ShowCurrentMap);
    }

    private void ShowCurrentMap()
    {
        fade.gameObject.SetActive(true);
        ShowChapter(currentChapter, true);
        currentTween = DOTween.To(UpdateFade, 1f, 0f, 0.75f).SetEase(Ease.Linear).SetTarget(fade)
            .OnComplete(CompleteTween);
    }


    private void UpdateFade(float value)
    {
        fade.color = new Color(0, 0, 0, value);
    }

    private void CompleteTween()
    {
        currentTween = null;
        fade.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        // Killing skips OnComplete, so the tween state is cleared here after a disable mid-fade.
        currentTween?.Kill();
        CompleteTween();
    }

    private void ClearMap()
    {
        foreach (Transform child in mapContainer)
        {
            Destroy(child.gameObject);
        }
    }
}

/*
 * Renders one city tile in the UI: its sprite, decoration views laid out along the tile, and
 * effect views. The add methods first clear earlier child views, then instantiate a prefab for
 * each non-null definition. Init picks the tile's material from the mission state, and OnSelected
 * forwards a click to onCityTileSelected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CityTileView : MonoBehaviour
{
    public Action onCityTileSelected;

    [SerializeField]
    CityTileDecorationView decorationViewPrefab;
    [SerializeField]
    Image image;
    [SerializeField]
    RectTransform decorations;
    [SerializeField]
    CityTileEffectView cityTileEffectViewPrefab;
    [SerializeField]
    RectTransform effects;

    [SerializeField]
    Color rebuildColor;
    [SerializeField]
    Color destroyedColor;
    [SerializeField]
    Color inactiveColor;

    [SerializeField]
    Material glowRebuildMaterial;
    [SerializeField]
    Material glowDestroyedMaterial;
    [SerializeField]
    Material inactiveMaterial;

    public void SetImage(Sprite sprite)
    {
        image.sprite = sprite;
        image.SetNativeSize();
        // Raycasts only hit pixels with alpha of at least 0.2, so transparent parts of the sprite
        // don't take clicks.
        image.alphaHitTestMinimumThreshold = 0.2f;
    }

    public void AddDecorations(RoadDecorationDefinition[] decorationDefinitions, Vector2 tileSize, float tileOffset)
    {
        (transform as RectTransform).sizeDelta = tileSize;

        foreach (Transform t in decorations.transform)
            Destroy(t.gameObject);
        
        // The array index is the slot and sets the position; null slots are skipped but keep their
        // place.
        for (int i = 0; i < decorationDefinitions.Length; i++)
        {
            if (decorationDefinitions[i] != null)
            {
                var decorationView = Instantiate(decorationViewPrefab, decorations);
                // Only slots past the middle index 3 are flipped, and only for decorations that
                // opt in with flipWhenOnSide.
                decorationView.SetSprite(decorationDefinitions[i].image, i > 3 && decorationDefinitions[i].flipWhenOnSide);
                (decorationView.transform as RectTransform).anchoredPosition = GetDecorationPosition(i, tileSize, tileOffset);
            }
        }
    }

    public void AddEffects(CityMapTileEffect[] effectDefinitions)
    {
        foreach (Transform t in effects.transform)
            Destroy(t.gameObject);

        for (int i = 0; i < effectDefinitions.Length; i++)
        {
            if(effectDefinitions[i] != null)
            {
                var effectView = Instantiate(cityTileEffectViewPrefab, effects);
                effectView.SetEffectDefinition(effectDefinitions[i]);
                (effectView.transform as RectTransform).anchoredPosition = effectDefinitions[i].position;
            }
        }
    }

    public void OnSelected() => onCityTileSelected?.Invoke();

    public void Init(bool isMissionComplete, bool isMissionPlayable)
    {
        TileStatus tileStatus;
        // A completed mission shows as rebuilt whether or not it is playable; incomplete ones are
        // greyed out when not playable and shown destroyed when playable.
        if (!isMissionPlayable && !isMissionComplete)
            tileStatus = TileStatus.GreyedOut;
        else if (isMissionComplete)
            tileStatus = TileStatus.Rebuild;
        else
            tileStatus = TileStatus.Destroyed;

        switch(tileStatus)
        {
            case TileStatus.GreyedOut:
                image.material = inactiveMaterial;
                break;
            case TileStatus.Rebuild:
                image.material = glowRebuildMaterial;
                break;
            case TileStatus.Destroyed:
                image.material = glowDestroyedMaterial;
                break;
        }
    }

    /// <summary>
    /// Slots form a V centered on index 3: x moves a sixth of the tile width per step from 3, and y
    /// rises by a sixth of the height per step from a base of minus two thirds of tileOffset. With
    /// size (120, 60) and offset 30, slot 0 is (-60, 10), slot 3 is (0, -20) and slot 6 is (60,
    /// 10).
    /// </summary>
    Vector2 GetDecorationPosition(int i, Vector2 tileSize, float tileOffset)
    {
        Vector2 result = Vector2.zero;
        result.x = ((i - 3) * tileSize.x / 6f);
        result.y = -0.6666667f * tileOffset + Math.Abs(i - 3) * tileSize.y / 6f;
        return result;
    }

    private enum TileStatus
    {
        Destroyed,
        Rebuild,
        GreyedOut
    }
}

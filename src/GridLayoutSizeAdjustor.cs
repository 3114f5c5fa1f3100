using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Resizes GridLayoutGroup cells to fit the rect, using padding and spacing read once at Start.
/// </summary>
public class GridLayoutSizeAdjustor : MonoBehaviour
{
    public bool dynamic = false;
    public bool adjustableX = false;
    public bool adjustableY = false;
    
    public int rows;
    public int columns;

    private float                   width;
    private float                   height;

    GridLayoutGroup                 gridLayoutGroup;
    RectTransform                   rectTransform;
    Vector2                         cachedCellSize;
    Vector2                         cachedSpacing;
    RectOffset                      cachedPadding;

	// Use this for initialization
	void Start ()
    {
        gridLayoutGroup = this.gameObject.GetComponent<GridLayoutGroup>();
        rectTransform = this.gameObject.GetComponent<RectTransform>();

        cachedCellSize = gridLayoutGroup.cellSize;
        cachedSpacing = gridLayoutGroup.spacing;
        cachedPadding = gridLayoutGroup.padding;

        if (adjustableX || adjustableY)
        {
            UpdateGridSizes();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // With dynamic set the size is worked out every frame, following resizes of the rect.
        if (dynamic)
        {
            if (adjustableX || adjustableY)
            {
                UpdateGridSizes();
            }
        }
    }

    private void UpdateGridSizes()
    {
        float x = 0.0f;
        float y = 0.0f;

        width = rectTransform.rect.width;
        height = rectTransform.rect.height;

        if (adjustableX)
        {
            // Padding and the spacing between columns are taken out and the rest split over the
            // columns; e.g. width 500, padding 20, 4 columns, spacing 11 gives (480 − 33) / 4 =
            // 111.75.
            x = (width - (cachedPadding.left + cachedPadding.right) - (columns - 1) * cachedSpacing.x) / columns;
        }
        else
        {
            x = cachedCellSize.x;
        }
        if (adjustableY)
        {
            // Row height takes out the spacing between rows in the same way; zero rows or
            // columns give infinite sizes.
            y = (height - (cachedPadding.top + cachedPadding.bottom) - (rows - 1) * cachedSpacing.y) / rows;
        }
        else
        {
            y = cachedCellSize.y;
        }
        Vector2 newCellSizes = new Vector2(x, y);

        gridLayoutGroup.cellSize = newCellSizes;
    }
}

/*
 * Holds one map tile's grid position, mission, tile type and road decorations, and can swap its
 * asset references for resource paths and back. ReleaseMemory records each asset's resourcePath
 * and nulls the references; ReloadAssets loads them again through Resources from those paths. The
 * memoryReleased flag makes the two calls alternate, since each returns early unless the other ran
 * last.
 */
using System;
using UnityEngine;


[Serializable]
public class CityTile
{
    public Vector2Int position;
    public Mission mission;
    [Sirenix.OdinInspector.PreviewField()]
    public CityTileTypeDefinition tileType;
    public RoadDecorationDefinition[] decorations;

    string tileDefinitionPath;
    string[] decorationPaths;
    bool memoryReleased;

    public CityTile() { }
    public CityTile(Vector2Int position) => this.position = position;

    /// <summary>
    /// Without the early return, a second call would read the already-nulled fields and overwrite
    /// the saved paths with empty strings.
    /// </summary>
    public void ReleaseMemory()
    {
        if (memoryReleased) return;

        // Null assets are stored as empty strings, which ReloadAssets treats as nothing to load.
        tileDefinitionPath = tileType ? tileType.resourcePath : "";
        if (decorations != null)
        {
            decorationPaths = new string[decorations.Length];
            for (int i = 0; i < decorations.Length; i++)
                decorationPaths[i] = decorations[i] ? decorations[i].resourcePath : "";
        }
        else
            decorationPaths = null;
        tileType = null;
        decorations = null;
        memoryReleased = true;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (tileType != null)
                Debug.LogError("HAS DATA!");
        }
    }

    public void ReloadAssets()
    {
        // Fields are only rebuilt from saved paths after a release; otherwise the current
        // references are kept.
        if (!memoryReleased) return;

        // With an empty path, tileType keeps the null set by ReleaseMemory.
        if (!string.IsNullOrEmpty(tileDefinitionPath))
            tileType = Resources.Load<CityTileTypeDefinition>(tileDefinitionPath);
        // With no saved decoration paths, decorations becomes an array of seven null entries
        // rather than staying null.
        if (decorationPaths == null)
            decorations = new RoadDecorationDefinition[7];
        else
        {
            decorations = new RoadDecorationDefinition[decorationPaths.Length];
            for (int i = 0; i < decorationPaths.Length; i++)
                decorations[i] = string.IsNullOrEmpty(decorationPaths[i]) ? null : Resources.Load<RoadDecorationDefinition>(decorationPaths[i]);
        }
        // Clearing the flag lets a later ReleaseMemory save paths again.
        memoryReleased = false;
    }
}

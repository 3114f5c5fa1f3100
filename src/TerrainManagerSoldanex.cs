/*
 * Keeps a grid of square tiles, cloned from a prefab, around the player on the XZ plane. Start
 * builds the 3x3 block around the reference terrain's tile. Each frame, Update finds the player's
 * tile, deactivates the ring two tiles away, and activates or creates the 3x3 block around it.
 * Tiles are stored by integer grid coordinates and are reused rather than destroyed.
 */
using Utility;
using UnityEngine;

public class TerrainManagerSoldanex : MonoBehaviour
{

    public GameObject playerGameObject;
    public GameObject referenceTerrain;
    public GameObject PrefabDistibutor;

    private Vector3 referencePosition;
    private Vector2 referenceSize;
    private Quaternion referenceRotation;
    /// <summary>
    /// Tile edge length in world units, used for both X and Z spacing.
    /// </summary>
    public int TerrainSize = 100;

    /// <summary>
    /// Every tile ever created, keyed by grid x and z index.
    /// </summary>
    DoubleKeyDictionary<int, int, GameObject> terrainUsageData;
    /// <summary>
    /// The player's tile index, [0] along X and [1] along Z, rewritten every frame.
    /// </summary>
    int[] currentTerrainID;

    // Start is called before the first frame update
    void Start()
    {
        currentTerrainID = new int[2];
        terrainUsageData = new DoubleKeyDictionary<int, int, GameObject>();
        referencePosition = referenceTerrain.transform.position;
        referenceRotation = referenceTerrain.transform.rotation;
        referenceSize = new Vector2(TerrainSize, TerrainSize);

        for (int i = -1; i < 2; i++)
        {
            for (int j = -1; j < 2; j++)
            {
                
                GameObject prefabGameObject = Instantiate(PrefabDistibutor, new Vector3(0, 0, 0), Quaternion.identity);
                prefabGameObject.name = "Terrain [" + i + "." + j + "]";
                // Tile (i, j) sits i and j tile lengths from the reference terrain along X and Z,
                // keeping its height and rotation.
                prefabGameObject.gameObject.transform.position = new Vector3(referencePosition.x + i * referenceSize.x, referencePosition.y, referencePosition.z + j * referenceSize.y);
                prefabGameObject.gameObject.transform.rotation = referenceRotation;
                prefabGameObject.gameObject.SetActive(true);

                terrainUsageData[i, j] = prefabGameObject;
            }
        }

        
    }

    private void TerrainIDFromPosition(ref int[] currentTerrainID, ref Vector3 position)
    {
        // Flooring keeps negative positions in the right tile: with reference x 0 and size 100, x
        // -30 gives tile -1, not 0.
        currentTerrainID[0] = Mathf.FloorToInt((position.x - referencePosition.x) / referenceSize.x);
        currentTerrainID[1] = Mathf.FloorToInt((position.z - referencePosition.z) / referenceSize.y);
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 playerposition = playerGameObject.transform.position;
        TerrainIDFromPosition(ref currentTerrainID, ref playerposition);

        for (int i = -2; i < 3; i++)
        {
            for (int j = -2; j < 3; j++)
            {
                if (terrainUsageData.ContainsKey(i + currentTerrainID[0], j + currentTerrainID[1]))
                {
                    // Only the outer ring of the 5x5 window is hidden; the inner 3x3 is switched
                    // on by the next loop.
                    if (i == -2 || i == 2 || j == -2 || j == 2)
                    {
                        terrainUsageData[i + currentTerrainID[0], j + currentTerrainID[1]].SetActive(false);
                    }
                }

            }
        }


        for (int i = -1 + currentTerrainID[0]; i < 2+ currentTerrainID[0]; i++)
        {
            for (int j = -1 + currentTerrainID[1]; j < 2+ currentTerrainID[1]; j++)
            {
                if (terrainUsageData.ContainsKey(i, j))
                {
                    terrainUsageData[i, j].SetActive(true);
                }
                else
                {
                    // A missing neighbour tile is created on first visit and kept in the
                    // dictionary afterwards.
                    GameObject prefabGameObject = Instantiate(PrefabDistibutor, new Vector3(0, 0, 0), Quaternion.identity);
                    prefabGameObject.name = "Terrain [" + i + "." + j + "]";
                    prefabGameObject.gameObject.transform.position = new Vector3(referencePosition.x + i * referenceSize.x, referencePosition.y, referencePosition.z + j * referenceSize.y);
                    prefabGameObject.gameObject.transform.rotation = referenceRotation;
                    prefabGameObject.gameObject.SetActive(true);

                    terrainUsageData[i, j] = prefabGameObject;
                }

            }
        }




    }
}

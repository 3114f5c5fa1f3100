/*
 * Asset of prefab references and brushes that the map generator draws from. The Inspector groups
 * them by headers for roads, bridges, sidewalks, buildings, water, walls, trash and supplies.
 * OnEnable calls Initialize on four of the weighted containers. The road details placer then calls
 * GetRandomPrefab on those containers and instantiates the result directly.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewMapGeneratorPrefabs", menuName = "Config/MapGenerator/PrefabsList")]
public class MapGeneratorPrefabs : ScriptableObject {
  [Header("Roads and cars")]
  public WeightedFrequencyPrefabsContainer RoadPrefabs;
  public WeightedFrequencyPrefabsContainer CarsPrefabs;
  public GameObject RoadTreesDividerPrefab;
  public GameObject GiveWaySignPrefab;
  public WeightedFrequencyPrefabsContainer SidewalksDecorationPrefabs;

  [Header("Bridges")]
  public GameObject BridgeStartPrefab;
  public GameObject BridgeEdgePrefab;
  public GameObject BridgeSupportPrefab;
  
  [Header("Sidewalks")]
  public MapGeneratorBrush SidewalkBrush;
  public GameObject PedestrianCrossingPrefab;
  public WeightedFrequencyPrefabsContainer RoadDividerLinesPrefabs;
  public GameObject ForwardDirectionArrowPrefab;
  public GameObject ChangeDirectionArrowPrefab;
  public GameObject ParkingLinesPrefab;
  public GameObject DistortedRoadPrefab;
  public GameObject TrafficLights;
  
  [Header("Buildings")]
  public List<BuildingsGroup> BuildingsGroups;
  public MapGeneratorBrush ApartmentsBrush;
  public MapGeneratorBrush TallApartmentsBrush;
  
  [Header("Water")]
  public MapGeneratorBrush WaterEdgesBrush;
  public GameObject WaterSurfacePrefab;
  public GameObject NavMeshModifierCollider;
  
  [Header("Walls")]
  public MapGeneratorBrush WallsBrush;
  public GameObject MapEdgeGradientPrefab;

  [Header("Trash")]
  public List<GameObject> TrashPrefabs;

  [Header("Supplies")]
  public List<GameObject> SuppliesPrefabs;
  
  public GameObject CampaignDropBox;

  /// <summary>
  /// Unity runs this when the asset is loaded or enabled. Only these four weighted containers are
  /// prepared here; the plain lists and single prefabs are used as set in the Inspector.
  /// </summary>
  private void OnEnable() {
    RoadPrefabs.Initialize();
    CarsPrefabs.Initialize();
    RoadDividerLinesPrefabs.Initialize();
    SidewalksDecorationPrefabs.Initialize();
  }
}

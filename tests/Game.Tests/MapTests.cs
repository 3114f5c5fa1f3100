using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MapTests : GameTest
{
    // The Game scene's parts the map generator works with: the level controller's player, the mission
    // controller the objectives go under, and the objective prefab the mission names.
    static void BuildMissionParts()
    {
        MapScene.BuildPrefabs();
        MissionScene.BuildKillObjective();
        new GameObject("TargetAimJoystickActiveElement");
        GameScenes.Add("LevelController", "LevelController");
        GameScenes.Add("Mission", "MissionController");
    }

    // The map object with its spawn points and generator; it wakes (and generates) once the callback has a listener.
    static MapGenerator GenerateMap(SimpleCallback onGenerated)
    {
        var map = new GameObject("Map");
        map.SetActive(false);
        var born = new GameObject("BornPoint").transform;
        born.position = new Vector3(100, 0, 100);
        map.AddComponent<MapPosManager>().bornPoses = Enumerable.Repeat(born, System.Enum.GetValues(typeof(GameMode)).Length).ToArray();
        var generator = map.AddComponent<MapGenerator>();
        GameScenes.Fill(generator);
        generator.MapGeneratedCallback += onGenerated;
        map.SetActive(true);
        return generator;
    }

    static int[,] Grid(MapGenerator map) =>
        MissionScene.Get<int[,]>(map, "mapData");

    // The map's placed objects by prefab name, each with its world x/z.
    static ILookup<string, Vector2> Placed(Component map) =>
        map.GetComponentsInChildren<Transform>(true).Where(t => t.name.EndsWith("(Clone)"))
            .ToLookup(t => t.name.Replace("(Clone)", ""), t => new Vector2(t.position.x, t.position.z));

    [Fact]
    public void TheCityMapIsGeneratedFromTheSessionSeedWithItsPlacersAndCallback()
    {
        StartToMainMenu();
        Mission mission = Resources.Load<Mission>("Config/Missions/Mission1");
        GameData.Instance.setSessionDataForLevel(7, mission);
        BuildMissionParts();
        bool generated = false;
        MapGenerator map = GenerateMap(() => generated = true);

        Assert.Empty(EngineLoop.Exceptions);
        Assert.True(generated);
        int[,] grid = Grid(map);
        int width = grid.GetLength(0), height = grid.GetLength(1), wall = 4;
        ILookup<string, Vector2> placed = Placed(map);
        foreach (string prefab in new[] { "Road", "Sidewalk", "WaterEdge", "WaterSurface", "BridgeStart", "BridgeEdge", "Building", "Car", "NavMeshModifierCollider" })
            Assert.True(placed[prefab].Any(), prefab + " placed");

        // Water or bridge road all around; the walls stand on the ring just inside it; the map rect is what the walls enclose.
        for (int i = 0; i < width; i++)
            for (int j = 0; j < height; j++)
                if (i < wall || j < wall || i >= width - wall || j >= height - wall)
                    Assert.True(grid[i, j] == MapGenerator.WALLS_MARKER || grid[i, j] == 4, "water at " + i + "," + j);
        var ring = new HashSet<Vector2>();
        for (int i = wall; i < width - wall; i++)
            for (int j = wall; j < height - wall; j++)
                if (i == wall || j == wall || i == width - wall - 1 || j == height - wall - 1)
                    ring.Add(new Vector2(i, j) * MapGenerator.GridCellSize);
        Assert.True(ring.SetEquals(placed["Wall"]));
        Rect rect = map.GetMapRect();
        Assert.Equal(new Rect(22.5f, 22.5f, (width - 10) * 5f, (height - 10) * 5f), rect);

        // Each bridge carries a two-lane road that runs on into the map.
        foreach (Vector2 start in placed["BridgeStart"])
        {
            Vector2 at = start / MapGenerator.GridCellSize;
            Vector2Int lane = new Vector2Int(Mathf.FloorToInt(at.x), Mathf.FloorToInt(at.y));
            Vector2Int other = new Vector2Int(Mathf.CeilToInt(at.x), Mathf.CeilToInt(at.y));
            Assert.Equal(4, grid[lane.x, lane.y]);
            Assert.Equal(4, grid[other.x, other.y]);
            Assert.True(RoadReaches(grid, lane, t => rect.Contains((Vector2)t * MapGenerator.GridCellSize)));
        }

        // The objectives wait at the player's spawn point inside the map.
        Assert.NotEmpty(mission.ObjectivesData);
        foreach (ObjectiveData objective in mission.ObjectivesData)
        {
            Vector3 position = objective.ObjectiveGameObject.transform.position;
            Assert.True(rect.Contains(new Vector2(position.x, position.z)));
        }

        // The same seed gives the same map, another seed another one.
        MapGenerator again = GenerateMap(() => { });
        Assert.Equal(grid, Grid(again));
        Assert.Equal(placed["Building"], Placed(again)["Building"]);
        GameData.Instance.setSessionDataForLevel(8, mission);
        Assert.NotEqual(grid, Grid(GenerateMap(() => { })));
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Theory]
    [InlineData(2, 2, -1, -1, 1, true)]   // sidewalk all around
    [InlineData(0, 0, -1, -1, 1, true)]   // the map's edge counts as nothing in the way
    [InlineData(2, 2, 2, 2, 1, false)]    // the tile itself taken by something else
    [InlineData(2, 2, 3, 3, 4, false)]    // a road on a corner
    [InlineData(2, 2, 2, 1, 2, false)]    // water beside it
    [InlineData(2, 2, 2, 2, 4, false)]    // the tile is road
    public void APlazaTileIsFreeSidewalkWithSidewalkAllAround(int x, int y, int otherX, int otherY, int otherValue, bool plaza)
    {
        int[,] grid = new int[5, 5];
        for (int i = 0; i < 5; i++)
            for (int j = 0; j < 5; j++)
                grid[i, j] = 1;
        bool[,] blocked = new bool[5, 5];
        if (otherX >= 0 && otherValue == 1) blocked[otherX, otherY] = true;
        else if (otherX >= 0) grid[otherX, otherY] = otherValue;

        Assert.Equal(plaza, MapGenerator.IsPlazaTile(grid, blocked, x, y));
    }

    [Fact]
    public void RoadPiecesCoverTheRoadsButNotTheBridgesAndCrossingsSpanTheTwoLanes()
    {
        // A 14x14 grid: a vertical road on columns 6-7 crossing a horizontal one on rows 6-7; the first
        // two tiles of the vertical road lie over water (a bridge).
        int[,] grid = new int[14, 14];
        int[,] directions = new int[14, 14];
        bool[,] replaced = new bool[14, 14];
        for (int i = 0; i < 14; i++)
            for (int j = 0; j < 14; j++)
            {
                grid[i, j] = i == 6 || i == 7 || j == 6 || j == 7 ? 4 : 1;
                directions[i, j] = -1;
            }
        replaced[6, 0] = replaced[7, 0] = true;
        var markers = new[] { "intersections", "exitRoads", "parkings", "narrowRoadsEnds", "narrowRoadsStarts", "distortions", "bridges" }
            .ToDictionary(k => k, k => new List<Vector2Int>());
        markers["intersections"].Add(new Vector2Int(6, 6));
        var cells = new Transform[3, 3];
        var map = new GameObject("Map");
        for (int i = 0; i < 3; i++)
            for (int j = 0; j < 3; j++)
                (cells[i, j] = new GameObject("Cell").transform).SetParent(map.transform);

        new MapGeneratorRoadDetailsPlacer().PlaceTiles(Resources.Load<MapGeneratorSettings>("Map/MapGeneratorSettings"),
            Resources.Load<MapGeneratorPrefabs>("Map/MapGeneratorPrefabs"), grid, directions, new bool[14, 14], replaced, markers, 1, cells);

        ILookup<string, Vector2> placed = Placed(map.transform);
        Assert.Equal(4 * 14 - 4 - 2, placed["Road"].Count());
        Assert.DoesNotContain(new Vector2(30, 0), placed["Road"]);
        // Each of the four roads meeting at the crossing gets a two-piece pedestrian crossing and its traffic lights.
        Assert.Equal(8, placed["PedestrianCrossing"].Count());
        Assert.Equal(4, placed["TrafficLights"].Count());
        Assert.Contains(new Vector2(30, 25), placed["PedestrianCrossing"]);
        Assert.Contains(new Vector2(35, 25), placed["PedestrianCrossing"]);
    }

    [Fact]
    public void ABridgeRunsFromTheMapEdgeToTheCoastWithEdgesOnBothSidesOfTheRoad()
    {
        var map = new GameObject("Map");
        new MapGeneratorBridgesPlacer().PlaceTiles(Resources.Load<MapGeneratorPrefabs>("Map/MapGeneratorPrefabs"),
            new List<Vector2Int> { new Vector2Int(5, 0), new Vector2Int(5, 3) }, map.transform);

        ILookup<string, Vector2> placed = Placed(map.transform);
        // The road's two lanes are columns 6 and 7: the bridge's edges stand on columns 5 and 8, rows 0 to 3.
        Assert.Equal(new[] { 25f, 40f }, placed["BridgeEdge"].Select(p => p.x).Distinct().OrderBy(x => x));
        Assert.Equal(8, placed["BridgeEdge"].Count());
        Assert.Equal(new Vector2(32.5f, 15), Assert.Single(placed["BridgeStart"]));
        Assert.Equal(2, placed["BridgeSupport"].Count());
    }

    [Fact]
    public void TheConsolesLoadLevelPlaysTheShippedLevelFileInTheGameScene()
    {
        StartToMainMenu();

        VGConsole.WakeUp().RunCommand("loadLevel Level01");
        RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Game" && LevelController.Instance.player.activeSelf, what: "the level");

        // The level sits under the level controller at z 500: its floor entity sized from the file's data, its lighting the mission's.
        Transform level = LevelController.Instance.transform.Find("LevelContainer");
        Assert.Equal(new Vector3(0, 0, 500), level.position);
        Transform floor = level.Find("Entities").Cast<Transform>().Single();
        Assert.Equal(new Vector3(15, 1, 15), floor.GetComponent<BoxCollider>().size);
        DayTimeConfig light = GameData.Instance.GetCurrentMission().DayTimeConfig;
        Assert.Equal((RainType.None, LightType.DirectionalLight, false), (light.RainType, light.LightType, light.IsNight));
        Assert.Equal(new Vector3(50, -30, 0), light.Rotation);
        Assert.DoesNotContain(Object.FindObjectOfType<MapGenerator>().GetComponentsInChildren<Transform>(), t => t.name == "MapContainer");
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void TheByteBufferWritesLittleEndianSignedWordsNullEndedStringsAndCountedBytes()
    {
        var b = new ByteBuffer();
        b.WriteInt16(0x1234);
        b.WriteInt16(-2);
        b.WriteString("Lvl");
        b.WriteBytes(new byte[] { 7, 8, 9 });
        b.WriteColor(new Color(1, 0.5f, 0, 0.25f));

        Assert.Equal(new byte[] { 0x34, 0x12, 0xFE, 0xFF, (byte)'L', (byte)'v', (byte)'l', 0, 3, 0, 7, 8, 9, 255, 127, 0 }, b.buffer.Take(b.size));
        Assert.Equal(0x1234, b.ReadInt16());
        Assert.Equal(-2, b.ReadInt16());
        Assert.Equal("Lvl", b.ReadString());
        Assert.Equal(new byte[] { 7, 8, 9 }, b.ReadBytes());
        // Alpha is not stored: the colour reads back opaque.
        Assert.Equal(new Color(1, 127 / 255f, 0, 1), b.ReadColor());
    }

    [Fact]
    public void TheByteBufferGrowsPastItsBlockSavesOnlyWhatWasWrittenStopsAtTheLoadedEndAndAppendsAfterIt()
    {
        var b = new ByteBuffer();
        for (int i = 0; i < 5000; i++) b.WriteByte((byte)i);
        string file = System.IO.Path.Combine(DataPath, "buffer.bytes");
        b.SaveBuffer(file);

        var loaded = new ByteBuffer();
        loaded.LoadBuffer(file);
        byte last = 0;
        for (int i = 0; i < 5000; i++) last = loaded.ReadByte();
        Assert.Throws<System.IndexOutOfRangeException>(() => loaded.ReadByte());
        loaded.WriteByte(42);

        Assert.Equal(5000, new System.IO.FileInfo(file).Length);
        Assert.Equal(5001, loaded.size);
        Assert.Equal((byte)(4999 % 256), last);
        Assert.Equal(42, loaded.buffer[5000]);
    }

    [Fact]
    public void ACityTileReleasesItsAssetsAndReloadsThemFromTheirResourcePaths()
    {
        var hq = Resources.Load<CityTileTypeDefinition>("Config/City/CityTileHQ");
        var decoration = Resources.Load<RoadDecorationDefinition>("Config/City/RoadDecoration");
        var tile = new CityTile(new Vector2Int(1, 2)) { tileType = hq, decorations = new[] { decoration, null } };
        var bare = new CityTile(Vector2Int.zero);

        tile.ReleaseMemory();
        bare.ReleaseMemory();
        Assert.Null(tile.tileType);
        tile.ReloadAssets();
        bare.ReloadAssets();

        Assert.Same(hq, tile.tileType);
        Assert.Equal(new[] { decoration, null }, tile.decorations);
        Assert.Null(bare.tileType);
        Assert.Equal(7, bare.decorations.Length);
    }

    static bool RoadReaches(int[,] grid, Vector2Int from, System.Func<Vector2Int, bool> goal)
    {
        var seen = new HashSet<Vector2Int> { from };
        var open = new Queue<Vector2Int>(seen);
        while (open.Count > 0)
        {
            Vector2Int tile = open.Dequeue();
            if (goal(tile)) return true;
            foreach (Vector2Int next in new[] { tile + Vector2Int.up, tile + Vector2Int.down, tile + Vector2Int.left, tile + Vector2Int.right })
                if (!next.IsOutOfBounds(grid) && grid[next.x, next.y] == 4 && seen.Add(next)) open.Enqueue(next);
        }
        return false;
    }
}

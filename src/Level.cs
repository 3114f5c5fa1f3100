/*
 * Reads binary level files and builds the scene from them. LoadLevel creates a container hierarchy
 * and calls LoadLevelData, which parses the file in a fixed order: header, tiles, objects,
 * entities, then lighting. LoadLevelData instantiates prefabs under the matching containers and
 * can merge meshes into grid cells. Enemies are not instantiated directly while playing. They are
 * queued in a static list for SpawnEnemies. After loading, LoadLevel stores the lighting settings
 * in the current mission, chains the objectives found in the scene, and places the player.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;

/// <summary>
/// Parsed level contents. Rotation bytes use 256 steps per full turn.
/// </summary>
public class LevelData
{
	public class LevelTile
	{
		public short tileId;
		public byte rotation;
	}

	public class LevelObject
	{
		public short objectId;
		public float positionX, positionY, positionZ;
		public byte rotationX, rotationY, rotationZ;
		public float scaleX, scaleY, scaleZ;
	}

	public class LevelEntity
	{
		public short entityId;
		public float positionX, positionZ;
		public byte rotationY;
		public byte[] serializedData;
	}

	public int mapWidth, mapHeight;
	public int mapOriginX, mapOriginZ;
	public byte campaignDropBoxes;
	public string[] tilePrefabFilenames;
	public string[] objectPrefabFilenames;
	public string[] entityPrefabFilenames;
	public LevelTile[,] tiles;
	public LevelObject[] objects;
	public LevelEntity[] entities;
	public DayTimeConfig dayTimeConfig;
}

public class Level : MonoBehaviour
{
	public const float TILE_WIDTH = 5;
	public const float TILE_HEIGHT = 5;

	/// <summary>
	/// This must equal the format byte that follows the magic word; otherwise LoadLevelData returns
	/// null.
	/// </summary>
	public const int FILE_VERSION = 1;
	/// <summary>
	/// The precision passed to ReadUnsignedFloat8 for object scale bytes, one sixty-fourth.
	/// </summary>
	public const float SCALE_PRECISION = 1 / 64.0f;

	/// <summary>
	/// LoadLevelData replaces this list, and SpawnEnemies reads it, so SpawnEnemies needs a load to
	/// have run first.
	/// </summary>
	static List<EnemySpawnInfo> _enemiesToSpawn;
	private class EnemySpawnInfo
	{
		public EnemyIds enemyId;
		public Vector3 spawnPosition;
		public bool isElite;

		public EnemySpawnInfo(EnemyIds enemyId, Vector3 spawnPosition, bool isElite)
		{
			this.enemyId = enemyId;
			this.spawnPosition = spawnPosition;
			this.isElite = isElite;
		}
	}

	/// <summary>
	/// Reads only the header. It skips the three magic bytes and the version byte, then returns the
	/// drop-box byte without checking the magic word. A null or empty path, or an empty buffer,
	/// gives 0.
	/// </summary>
	public static int GetCampaignDropBoxesCount(string levelFilePath)
	{
		if (string.IsNullOrEmpty(levelFilePath))
		{
			return 0;
		}

		ByteBuffer b = new ByteBuffer();
		b.LoadBufferFromAsset(levelFilePath);
		if (b.size == 0)
		{
			return 0;
		}

		// skip 4 bytes
		for (int i = 0; i < 4; i++)
		b.ReadByte();

		return b.ReadInt8();
	}

	public static void LoadLevel(string levelFilePath)
	{
		// LoadLevel builds the hierarchy LevelContainer > Tiles, Objects, Buildings, Entities.
		GameObject lc = new GameObject("LevelContainer");
		lc.transform.SetParent(LevelController.Instance.transform);

		GameObject tc = new GameObject("Tiles");
		tc.transform.SetParent(lc.transform);
		tc.layer = LayerMask.NameToLayer("TerrainPlane");

		GameObject oc = new GameObject("Objects");
		oc.transform.SetParent(lc.transform);

		GameObject bc = new GameObject("Buildings");
		bc.transform.SetParent(lc.transform);
		// Everything parented under Buildings is given the "Not Walkable" navigation area.
		NavMeshModifier bcmod = bc.AddComponent<NavMeshModifier>();
		bcmod.overrideArea = true;
		bcmod.area = NavMesh.GetAreaFromName("Not Walkable");
		
		GameObject ec = new GameObject("Entities");
		ec.transform.SetParent(lc.transform);

		// The whole level is offset by 500 on z, so world positions used later, such as mesh
		// bounds and enemy spawn points, include this shift.
		lc.transform.position = new Vector3(0, 0, 500);

		LevelData levelData = LoadLevelData(levelFilePath, tc.transform, oc.transform, bc.transform, ec.transform, lc.transform);
		// Objectives are initialised after loading, so objectives instantiated from the file are
		// found.
		GameData.Instance.GetCurrentMission().DayTimeConfig = levelData.dayTimeConfig;
		InitLevelObjectives();
		InitPlayer(lc);
	}

	public static LevelData LoadLevelData(string levelFilePath, Transform tilesContainer, Transform objectsContainer, Transform bldContainer, Transform entitiesContainer, Transform levelContainer)
	{
		// prepace byte buffer with level file contents
		ByteBuffer b = new ByteBuffer();
		// A path containing "/" is loaded through LoadBuffer; any other path is loaded as an
		// asset.
		if (levelFilePath.Contains("/")) {
			b.LoadBuffer(levelFilePath);
		}
		else {
			b.LoadBufferFromAsset(levelFilePath);
		}


		// check magic word before loading further
		// magic word consists of 3 bytes: 'L', 'v', 'l'
		// 3 bytes - magic word characters
		if (b.size < 4 || b.ReadChar() != 'L' || b.ReadChar() != 'v' || b.ReadChar() != 'l')
			return null;

		// 1 byte - format version
		if (b.ReadInt8() != FILE_VERSION)
			return null;

		// prepare LevelData
		LevelData l = new LevelData();

		// 1 byte - campaign drop boxes
		b.ReadInt8();

		// 2 bytes - number of tiles by X
		l.mapWidth  = (int)b.ReadInt16();

		// 2 bytes - number of tiles by Z
		l.mapHeight = (int)b.ReadInt16();

		// 2 bytes - map origin by X
		l.mapOriginX = (int)b.ReadInt16();

		// 2 bytes - map origin by Z
		l.mapOriginZ = (int)b.ReadInt16();

		// 2 bytes - number of entries in tile prefab filenames
		l.tilePrefabFilenames = new string[(int)b.ReadInt16()];

		// N * string (null-terminated) - tile prefab filenames
		for (int i = 0; i < l.tilePrefabFilenames.Length; ++i) {
			// Tile ids are 1-based into this table, and id 0 marks an empty cell.
			l.tilePrefabFilenames[i] = b.ReadString();
		}

		// hashmap for storing loaded prefabs
		Dictionary<int, GameObject> loadedPrefabs = new Dictionary<int, GameObject>();


		// The bounds are in truncated world coordinates. The max values start at 0, so they never
		// drop below 0.
		int minX = int.MaxValue;
		int maxX = 0;
		int minZ = int.MaxValue;
		int maxZ = 0;


		// mapWidth * mapHeight * (2 + 1) bytes - level tiles, X-Z
		l.tiles = new LevelData.LevelTile[l.mapWidth, l.mapHeight];
		// The file stores tiles row by row, with x changing fastest within each z row.
		for (int z = 0; z < l.mapHeight; ++z) {
			for (int x = 0; x < l.mapWidth; ++x) {
				l.tiles[x,z] = new LevelData.LevelTile();

				// 2 bytes - tile id
				l.tiles[x,z].tileId = (short)b.ReadInt16();

				// 1 byte - tile rotation
				l.tiles[x,z].rotation = b.ReadByte();


				// tileId = 0 means cell is empty
				if (l.tiles[x,z].tileId > 0) {
					// For example, tileId 3 uses tilePrefabFilenames[2].
					string tilePrefabFilename = l.tilePrefabFilenames[l.tiles[x,z].tileId - 1];
					// Prefabs are cached by filename hash, so each file is loaded from Resources
					// once.
					int tilePrefabFilenameHash = tilePrefabFilename.GetHashCode();

					GameObject tileObject;

					// check if this tile has been loaded already
					if (loadedPrefabs.ContainsKey(tilePrefabFilenameHash)) {
						tileObject = (GameObject)Object.Instantiate(loadedPrefabs[tilePrefabFilenameHash], tilesContainer);
					}
					else {
						GameObject tilePrefab = Resources.Load<GameObject>(tilePrefabFilename);
						loadedPrefabs.Add(tilePrefabFilenameHash, tilePrefab);
						tileObject = (GameObject)Object.Instantiate(tilePrefab, tilesContainer);
					}

					// For example, with mapOriginX -2 and x = 3, the local x is (3 - 2) * 5 = 5.
					tileObject.transform.localPosition = new Vector3((x + l.mapOriginX) * TILE_WIDTH, 0, (z + l.mapOriginZ) * TILE_HEIGHT);

					// track bounds to combine meshes of tiles
					maxX = Mathf.Max((int)tileObject.transform.position.x, maxX);
					maxZ = Mathf.Max((int)tileObject.transform.position.z, maxZ);

					minX = Mathf.Min((int)tileObject.transform.position.x, minX);
					minZ = Mathf.Min((int)tileObject.transform.position.z, minZ);
					
					// A rotation byte of 64 gives 64 * 360 / 256 = 90 degrees.
					tileObject.transform.rotation = Quaternion.Euler(new Vector3(0, l.tiles[x,z].rotation * 360.0f / 256.0f, 0));
				}
			}
		}
		// The cache is cleared so the object pass cannot hit a tile prefab's hash, which has no
		// entry in buildingLoaded.
		loadedPrefabs.Clear();


		// 2 bytes - number of entries in object prefab filenames
		l.objectPrefabFilenames = new string[(int)b.ReadInt16()];

		// N * string (null-terminated) - object prefab filenames
		for (int i = 0; i < l.objectPrefabFilenames.Length; ++i) {
			l.objectPrefabFilenames[i] = b.ReadString();
		}

		// 2 bytes - number of objects to place
		l.objects = new LevelData.LevelObject[(int)b.ReadInt16()];

		// additional hashmap to store information about buildings
		Dictionary<int, bool> buildingLoaded = new Dictionary<int, bool>();


		// Each object record is a 2-byte id, three 2-byte positions, three rotation bytes and
		// three scale bytes.
		for (int i = 0; i < l.objects.Length; ++i) {
			LevelData.LevelObject obj = new LevelData.LevelObject();
			l.objects[i] = obj;

			// 2 bytes - object id
			obj.objectId = (short)b.ReadInt16();

			// 3 * 2 bytes - object position
			obj.positionX = b.ReadFloat16(0.01f);
			obj.positionY = b.ReadFloat16(0.01f);
			obj.positionZ = b.ReadFloat16(0.01f);

			// 3 bytes - object rotation, packed angle per axis
			obj.rotationX = b.ReadByte();
			obj.rotationY = b.ReadByte();
			obj.rotationZ = b.ReadByte();

			// 3 * 1 byte - object scale, with 0.015625 precision
			obj.scaleX = b.ReadUnsignedFloat8(SCALE_PRECISION);
			obj.scaleY = b.ReadUnsignedFloat8(SCALE_PRECISION);
			obj.scaleZ = b.ReadUnsignedFloat8(SCALE_PRECISION);


			// Object ids index the table directly, with no -1 as tiles have. An empty filename
			// skips placement, but its record has already been read.
			string objectPrefabFilename = l.objectPrefabFilenames[obj.objectId];
			if (objectPrefabFilename != "") {
				int objectPrefabFilenameHash = objectPrefabFilename.GetHashCode();
				bool isBuilding;

				GameObject objectPrefab;
				if (!loadedPrefabs.TryGetValue(objectPrefabFilenameHash, out objectPrefab)) {
					GameObject loadedPrefab = Resources.Load<GameObject>(objectPrefabFilename);
					loadedPrefabs.Add(objectPrefabFilenameHash, loadedPrefab);

					// Prefabs tagged "DC" go under the not-walkable Buildings container, and the
					// result is cached per prefab.
					isBuilding = loadedPrefab.tag.Equals("DC");
					buildingLoaded.Add(objectPrefabFilenameHash, isBuilding);

					objectPrefab = loadedPrefab;
				}
				else {
					isBuilding = buildingLoaded[objectPrefabFilenameHash];
				}

				// The variable now holds the instance, not the prefab.
				objectPrefab = (GameObject)Object.Instantiate(objectPrefab, isBuilding ? bldContainer : objectsContainer);
				
				// Removes the "(Clone)" suffix that Instantiate adds.
				objectPrefab.name = objectPrefab.name.Replace("(Clone)", "");
				
				objectPrefab.transform.localPosition = new Vector3(obj.positionX, obj.positionY, obj.positionZ);
				// Position is set locally, but rotation is set in world space.
				objectPrefab.transform.rotation = Quaternion.Euler(new Vector3(AngleFromInt8(obj.rotationX), AngleFromInt8(obj.rotationY), AngleFromInt8(obj.rotationZ)));
				objectPrefab.transform.localScale = new Vector3(obj.scaleX, obj.scaleY, obj.scaleZ);

				// track bounds to combine meshes of tiles and objects
				maxX = Mathf.Max((int)objectPrefab.transform.position.x, maxX);
				maxZ = Mathf.Max((int)objectPrefab.transform.position.z, maxZ);

				minX = Mathf.Min((int)objectPrefab.transform.position.x, minX);
				minZ = Mathf.Min((int)objectPrefab.transform.position.z, minZ);
			}
		}
		loadedPrefabs.Clear();

		// Meshes are merged only when a level container is given.
		if (levelContainer != null)
			mergeMeshes(minX, maxX, minZ, maxZ, levelContainer);

		// 2 bytes - number of entries in entity prefab filenames
		{
			int numberOfEntities = (int)b.ReadInt16();
			GameObject[] trueGameObjects = new GameObject[numberOfEntities];

			// N * string (null-terminated) - entity prefab filenames
			l.entityPrefabFilenames = new string[numberOfEntities];
			for (int i = 0; i < l.entityPrefabFilenames.Length; ++i) {
				string entityPrefabFilename = b.ReadString();
				l.entityPrefabFilenames[i] = entityPrefabFilename;
				// Prefabs with an IEntity are deactivated, so their instances start inactive and
				// can be deserialised before they are enabled.
				trueGameObjects[i] = Resources.Load<GameObject>(entityPrefabFilename);

				if (trueGameObjects[i].GetComponent<IEntity>() != null) {
					trueGameObjects[i].SetActive(false);
				}
			}


			// Recreated on every load, so enemies queued by an earlier load are discarded.
			_enemiesToSpawn = new List<EnemySpawnInfo>();
			// 2 bytes - number of entities to place
			l.entities = new LevelData.LevelEntity[(int)b.ReadInt16()];
			for (int i = 0; i < l.entities.Length; ++i) {
				// Each entity record is a 2-byte prefab index, x and z positions, a y rotation
				// byte and a byte array of serialized data.
				int idOfGameObject = (int)b.ReadInt16();
				l.entities[i] = new LevelData.LevelEntity();
				l.entities[i].entityId = (short)idOfGameObject;
				l.entities[i].positionX = b.ReadFloat16(0.01f);
				l.entities[i].positionZ = b.ReadFloat16(0.01f);
				l.entities[i].rotationY = b.ReadByte();
				l.entities[i].serializedData = b.ReadBytes();
				Vector3 position = new Vector3(l.entities[i].positionX, 0, l.entities[i].positionZ);

				var aiController = trueGameObjects[idOfGameObject].GetComponent<AIController>();
				// In play mode, prefabs with an AIController are only queued for SpawnEnemies.
				// Outside play mode they are instantiated like any other entity.
				if (aiController && Application.isPlaying) {
					bool isElite = trueGameObjects[idOfGameObject].name.Contains("Elite");
					// The queued position is in world space. For example, local (10, 0, 20) with
					// the container at (0, 0, 500) gives (10, 0, 520).
					_enemiesToSpawn.Add(new EnemySpawnInfo(aiController.enemyId, position + entitiesContainer.position, isElite));
				} else {
					GameObject entityPrefab = (GameObject)Object.Instantiate(trueGameObjects[idOfGameObject], entitiesContainer);
					entityPrefab.transform.localPosition = position;
					entityPrefab.transform.rotation = Quaternion.Euler(0, AngleFromInt8(l.entities[i].rotationY), 0);
					entityPrefab.name = entityPrefab.name.Replace("(Clone)", "");
					var entity = entityPrefab.GetComponent<IEntity>();
					if (entity != null) {
						// Empty serialized data leaves the entity's prefab defaults in place.
						if (l.entities[i].serializedData.Length > 0) {
							entity.DeserializeEntityObject(l.entities[i].serializedData);
						}

						// Enabled only after deserialization, since the instance was created
						// inactive.
						entityPrefab.SetActive(true);
					}
				}
			}


			// Restores the active state of the prefab assets that were deactivated above.
			for (int i = 0; i < l.entityPrefabFilenames.Length; ++i) {
				if (trueGameObjects[i].GetComponent<IEntity>() != null) {
					trueGameObjects[i].SetActive(true);
				}
			}
		}

		// Lighting is read last, and the read order here must match the file layout exactly.
		DayTimeConfig dayTimeconfig = new DayTimeConfig();
		dayTimeconfig.SkyColor = b.ReadColor();
		dayTimeconfig.EquatorColor = b.ReadColor();
		dayTimeconfig.GroundColor = b.ReadColor();
		dayTimeconfig.RainType = (RainType)b.ReadByte();
		dayTimeconfig.LightType = (LightType)b.ReadByte();
		dayTimeconfig.Color = b.ReadColor();
		dayTimeconfig.Intensity = b.ReadFloat16(0.01f);
		dayTimeconfig.Rotation = new Vector3(
			b.ReadFloat16(0.01f),
			b.ReadFloat16(0.01f),
			b.ReadFloat16(0.01f)
		);
		dayTimeconfig.Range = b.ReadFloat16(0.01f);
		dayTimeconfig.SpotAngle = b.ReadFloat16(0.01f);
		// Any non-zero byte means night.
		dayTimeconfig.IsNight = b.ReadByte() > 0;
		l.dayTimeConfig = dayTimeconfig;

		return l;
	}

	/// <summary>
	/// Spawns each queued enemy. An enemy is elite when its prefab name contains "Elite".
	/// </summary>
	public static void SpawnEnemies()
	{
		for (int i = 0; i < _enemiesToSpawn.Count; i++)
		{
			EnemyMode enemyMode = _enemiesToSpawn[i].isElite ? EnemyMode.Elite : EnemyMode.Normal;
			SpawnerUtils.SpawnEnemy(_enemiesToSpawn[i].spawnPosition, _enemiesToSpawn[i].enemyId, enemyMode);
		}
	}

	/// <summary>
	/// For example, 90 degrees becomes 64. Angles are expected in the range 0 to under 360.
	/// </summary>
	public static byte AngleToInt8(float angle)
	{
		return (byte)(angle * 256.0f / 360.0f);
	}

	/// <summary>
	/// The inverse of AngleToInt8: 128 becomes 180 degrees.
	/// </summary>
	public static float AngleFromInt8(int angle)
	{
		return angle * 360.0f / 256.0f;
	}

	/// <summary>
	/// Rebuilds the mission's objective list from the Objective components in the scene, taken in
	/// reverse of the found order. Each objective depends on the next, so N objectives give N - 1
	/// links and zero or one objective gives none. Objectives without a game object are then
	/// created from their main prefab.
	/// </summary>
	static void InitLevelObjectives()
	{
		Mission m = GameData.Instance.GetCurrentMission();

		Objective[] objectives = GameObject.FindObjectsOfType<Objective>();
		m.ObjectivesData = new List<ObjectiveData>();

		for (int i = objectives.Length - 1; i >= 0; --i)
		{
			ObjectiveData objData = new ObjectiveData();

			objData.ObjectiveDataAsset = new ObjectiveDataAsset();
			objData.ObjectiveDataAsset.MainPrefab = objectives[i].gameObject;

			m.ObjectivesData.Add(objData);
		}

		m.ObjectivesDependencies = new List<ObjectiveDependency>();
		for (int i = 0; i < m.ObjectivesData.Count-1; ++i)
		{
			m.ObjectivesDependencies.Add(new ObjectiveDependency(i, i+1));
		}

		List<ObjectiveData> objsData = m.ObjectivesData;

		for (int i = 0; i < objsData.Count; ++i)
		{
			if(objsData[i].ObjectiveGameObject == null)
				objsData[i].CreateObjective(objsData[i].ObjectiveDataAsset.MainPrefab);
		}
	}
	
	/// <summary>
	/// Moves the player to the spawn point and removes any PlayerEnemySpawner. A parachute landing
	/// handler is added when the spawn point has no PlayerSpawnerEntity. The player is activated
	/// last.
	/// </summary>
	static void InitPlayer(GameObject levelContainer) {
		GameObject player = LevelController.Instance.player;

		GameObject bornPos = MapPosManager.inst.GetBornPos().gameObject;
		if (bornPos) {
			player.transform.position = bornPos.transform.position;
			player.transform.rotation = bornPos.transform.rotation;
			if (!bornPos.GetComponent<PlayerSpawnerEntity>()) {
				player.AddComponent<ParachuteLandingAnimationHandler>();
			}
		}

		PlayerEnemySpawner spawner = player.GetComponent<PlayerEnemySpawner>();
		if (spawner) {
			Destroy(spawner);
		}

		player.SetActive(true);
	}

	/// <summary>
	/// Splits the bounded area into cells 9 units wide on x and 7 on z. Each tile and object is
	/// moved into its cell, and each cell gets a MeshCombine. For example, a width of 45 gives (45
	/// + 8) / 9 = 5 columns.
	/// </summary>
	static void mergeMeshes(int minX, int maxX, int minZ, int maxZ, Transform levelContainer) {
		int width = maxX - minX;
		int height = maxZ - minZ;

		GameObject[,] containers = new GameObject[(width + 9 - 1) / 9, (height + 7 - 1) / 7];

		//create all merge containers
		var containersToDestroy = new GameObject("ContainersToMerge");
		containersToDestroy.transform.SetParent(levelContainer);
		// Merged geometry is given the "Not Walkable" navigation area.
		NavMeshModifier botsSwitch = containersToDestroy.AddComponent<NavMeshModifier>();
		botsSwitch.overrideArea = true;
		botsSwitch.area = NavMesh.GetAreaFromName("Not Walkable");
		for (int x = 0; x < containers.GetLength(0); x++) {
			for (int z = 0; z < containers.GetLength(1); z++) {
				containers[x, z] = new GameObject("MergedContainer" + x + "_" + z);
				containers[x, z].transform.SetParent(containersToDestroy.transform);
			}
		}
		int shiftX = -minX;
		int shiftZ = -minZ;
		
		//put all tiles to separate containers	
		Transform tileContainer = GameObject.Find("Tiles").transform;
		// Child 0 is taken each time because reparenting removes it from this container, and the
		// loop ends when the container is empty.
		while (tileContainer.childCount > 0) {
			Transform child = tileContainer.GetChild(0);
			Vector3 pos = child.position;
			// For example, a child 10 units past minX gives (int)9 / 9 = column 1. A child at minX
			// gives -1 / 9 = 0.
			int indexX = (int)(pos.x + shiftX - 1) / 9;
			int indexZ = (int)(pos.z + shiftZ - 1) / 7;
			
			child.parent = containers[indexX, indexZ].transform;
		}

		//put all objects to separate containers
		Transform objectContainer = GameObject.Find("Objects").transform;
		while (objectContainer.childCount > 0) {
			Transform child = objectContainer.GetChild(0);
			Vector3 pos = child.position;
			int indexX = (int)(pos.x + shiftX - 1) / 9;
			int indexZ = (int)(pos.z + shiftZ - 1) / 7;

			child.parent = containers[indexX, indexZ].transform;
		}
		
		for (int i = 0; i < containers.GetLength(0); i++) {
			for (int j = 0; j < containers.GetLength(1); j++) {
				// MeshCombine is added only after every cell is filled.
				containers[i, j].AddComponent<MeshCombine>();
			}
		}
	}
}

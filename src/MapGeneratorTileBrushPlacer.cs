/*
 * Places a prefab on each map tile that has a target bit set and whose 3x3 neighbourhood fits a
 * brush rule pattern. The constructor expands every brush pattern into four quarter-turn variants
 * held in one list. ApplyBrush visits each tile not flagged as replaced, and the first fitting
 * variant in list order picks the prefab and rotation. Tiles sit 5 world units apart.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Applies a <see cref="MapGeneratorBrush"/> to a given set of map tiles.
/// </summary>
public class MapGeneratorTileBrushPlacer
{
	private List<MapGeneratorRuleRotation> allPatternsList = new List<MapGeneratorRuleRotation>();

	private readonly int targetTileRule;

	private readonly int neighbourTileRule;

	private readonly MapGeneratorBrush mapGeneratorBrush;

	/// <summary>
	/// Keys 0, 90, 180 and 270 cover both the stored variant angles and the random pick in
	/// instantiateMatchingTile, so lookups never miss.
	/// </summary>
	private readonly Dictionary<int, Quaternion> cachedQuaternions;

	public List<Object> ObjectList;

	public MapGeneratorTileBrushPlacer(int targetTileRule, int neighbourTileRule, MapGeneratorBrush mapGeneratorBrush)
	{
		this.targetTileRule = targetTileRule;
		this.neighbourTileRule = neighbourTileRule;
		this.mapGeneratorBrush = mapGeneratorBrush;
		if (mapGeneratorBrush != null)
		{
			for (int i = 0; i < mapGeneratorBrush.BrushPrefabsPatterns.Count; i++)
			{
				addPatternsRotations(allPatternsList, mapGeneratorBrush.BrushPrefabsPatterns[i]);
			}
		}
		cachedQuaternions = new Dictionary<int, Quaternion>
		{
			{ 0, Quaternion.identity },
			{ 90, Quaternion.Euler(0f, 90f, 0f) },
			{ 180, Quaternion.Euler(0f, 180f, 0f) },
			{ 270, Quaternion.Euler(0f, 270f, 0f) }
		};
	}

	private void addPatternsRotations(List<MapGeneratorRuleRotation> patternsList, BrushPrefabsPattern brushPrefabsPattern)
	{
		TileRule[,] tileRulesGrid = brushPrefabsPattern.Pattern.TileRulesGrid;
		// The grid is turned before each add, so the variants tagged 0, 90, 180 and 270 hold one
		// to four quarter-turns of the source grid, and the last one equals the source.
		for (int i = 0; i <= 3; i++)
		{
			tileRulesGrid = rotatePattern(tileRulesGrid);
			patternsList.Add(new MapGeneratorRuleRotation
			{
				Rotation = i * 90,
				RulePattern = tileRulesGrid,
				Prefabs = brushPrefabsPattern.PrefabsContainer,
				RandomRotation = brushPrefabsPattern.AllowAnyRotation
			});
		}
	}

	/// <summary>
	/// Builds result[r, c] = pattern[2 - c, r] and expects a 3x3 input; for example the rule at
	/// [0,0] moves to [0,2], and the centre [1,1] stays put.
	/// </summary>
	private TileRule[,] rotatePattern(TileRule[,] pattern)
	{
		return new TileRule[3, 3]
		{
			{
				pattern[2, 0],
				pattern[1, 0],
				pattern[0, 0]
			},
			{
				pattern[2, 1],
				pattern[1, 1],
				pattern[0, 1]
			},
			{
				pattern[2, 2],
				pattern[1, 2],
				pattern[0, 2]
			}
		};
	}

	private bool isTileMatchingTarget(int[,] mapData, int x, int y)
	{
		// The target test is bitwise, so a tile with several flags matches when any one of them is
		// in targetTileRule.
		return (mapData[x, y] & targetTileRule) != 0;
	}

	private bool isTileMatchingPattern(int[,] mapData, int x, int y, TileRule[,] pattern)
	{
		for (int i = 0; i < 3; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				// DontCare cells are ignored; an out-of-bounds cell fails only a Match rule, so
				// DontMatch patterns still fit along the map edge.
				if (pattern[i, j] == TileRule.DontCare)
				{
					continue;
				}
				int neighbourX = i + x - 1;
				int neighbourY = j + y - 1;
				if (MathUtils.IsOutOfBounds(new Vector2Int(neighbourX, neighbourY), mapData))
				{
					if (pattern[i, j] == TileRule.Match)
					{
						return false;
					}
					continue;
				}
				// Unlike the target test, a Match neighbour must equal neighbourTileRule exactly,
				// not just share a bit with it.
				if (pattern[i, j] == TileRule.Match && mapData[neighbourX, neighbourY] != neighbourTileRule)
				{
					return false;
				}
				if (pattern[i, j] == TileRule.DontMatch && mapData[neighbourX, neighbourY] == neighbourTileRule)
				{
					return false;
				}
			}
		}
		return true;
	}

	public GameObject[,] ApplyBrush(int[,] mapData, bool[,] replacedTiles, Transform parent = null, Transform[,] mergedCellsGrid = null)
	{
		GameObject[,] placedTiles = new GameObject[mapData.GetLength(0), mapData.GetLength(1)];
		ObjectList = new List<Object>();
		for (int i = 0; i < mapData.GetLength(0); i++)
		{
			for (int j = 0; j < mapData.GetLength(1); j++)
			{
				if (mergedCellsGrid != null)
				{
					// Parents group 5x5 tiles: tile (12, 7) goes under mergedCellsGrid[2, 1]. When
					// this grid is given, it overrides the parent argument.
					int cellColumn = i / 5;
					int cellRow = j / 5;
					parent = mergedCellsGrid[cellColumn, cellRow];
				}
				// Flagged tiles are skipped and stay null in the result, as do tiles where no
				// variant fits.
				if (!replacedTiles[i, j])
				{
					placedTiles[i, j] = instantiateMatchingTile(mapData, i, j, parent);
				}
			}
		}
		return placedTiles;
	}

	private GameObject instantiateMatchingTile(int[,] mapData, int x, int y, Transform parent = null)
	{
		if (isTileMatchingTarget(mapData, x, y))
		{
			for (int i = 0; i < allPatternsList.Count; i++)
			{
				if (isTileMatchingPattern(mapData, x, y, allPatternsList[i].RulePattern))
				{
					// AllowAnyRotation picks one of the four angles at random instead of using the
					// variant's own angle.
					Quaternion rotation = (allPatternsList[i].RandomRotation ? cachedQuaternions[Random.Range(0, 4) * 90] : cachedQuaternions[allPatternsList[i].Rotation]);
					GameObject randomPrefab = allPatternsList[i].Prefabs.GetRandomPrefab();
					// Tile (3, 4) lands at world (15, 0, 20).
					return Object.Instantiate(position: new Vector3((float)x * 5f, 0f, (float)y * 5f), original: randomPrefab, rotation: rotation, parent: parent);
				}
			}
		}
		return null;
	}
}

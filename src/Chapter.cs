/*
 * Holds one chapter's map setup as a ScriptableObject asset: a grid of CityTile cells edited as a
 * table matrix, a starting tile, decoration settings and the chapter's missions. At runtime,
 * GetAllMissions gathers missions from the grid and caches them, while IsPositionValid and
 * GetMapSize read bounds from the array itself rather than from mapSize. GetStartingTile falls
 * back to cell [0,0] when startingTile lies outside mapSize. IsLockedByRank combines campaign
 * progress from GameData with a rank requirement read through SWRVE.GetResourceAttribute.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
[CreateAssetMenu(fileName = "Chapter", menuName = "Config/Galaxy/Chapter")]
public class Chapter : SerializedScriptableObject
{
	[Sirenix.OdinInspector.OnValueChanged("UpdateMapSize")]
	[SerializeField]
	private Vector2Int mapSize = new Vector2Int(3, 3);

	[Sirenix.OdinInspector.ValidateInput("ValidateStartTile", "Start tile must fall within mapSize size", InfoMessageType.Error)]
	[SerializeField]
	private Vector2Int startingTile = Vector2Int.zero;

	[PropertyOrder(10)]
	[Sirenix.OdinInspector.TableMatrix(SquareCells = true, DrawElementMethod = "DrawCityTile")]
	[Sirenix.OdinInspector.OnValueChanged("NotifyTilesChanged")]
	public CityTile[,] tileArray = new CityTile[3, 3];

	[PropertyOrder(13)]
	protected static bool _showDecorations = true;

	[Sirenix.OdinInspector.OnValueChanged("SetShowDecorations")]
	[PropertyOrder(12)]
	[SerializeField]
	private bool showDecorations = true;

	[SerializeField]
	[PropertyOrder(14)]
	private int maxDecorationsPerTile = 3;

	[SerializeField]
	[PropertyOrder(15)]
	private float noDecorationChance = 0.5f;

	[HideInInspector]
	public Action onTilesUpdated;

	public int RankNeededToUnlock;

	public List<Mission> Missions;

	public int chapterNumber;

	private List<Mission> cachedMissions;

	public void ReleaseSerializedData()
	{
		BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		// The field is looked up by name on the Odin base class, and nothing happens if it is not
		// found.
		FieldInfo field = typeof(SerializedScriptableObject).GetField("serializationData", bindingFlags);
		if (!(field == null))
		{
			// Assigning the default SerializationData drops whatever the Odin serializer stored on
			// this asset.
			field.SetValue(this, default(SerializationData));
		}
	}

	public bool IsLockedByRank()
	{
		GalaxyCampaign campaign = GameData.Instance.getCampaign();
		// A positive chapterNumber is 1-based; otherwise the index comes from this chapter's
		// position in campaign.Chapters. For example, chapterNumber 3 gives index 2.
		int chapterIndex = ((chapterNumber > 0) ? (chapterNumber - 1) : campaign.Chapters.IndexOf(this));
		int chapterFirstPlanetNumber = campaign.GetChapterFirstPlanetNumber(chapterIndex + 1);
		int nextLevelNumber = GameData.Instance.getHighestCompletedLevel() + 1;
		bool firstPlanetReached = chapterFirstPlanetNumber <= nextLevelNumber;
		int claimedLevelNumber = GameData.Instance.getPlayerProgressionClaimedLevelNumber();
		// RankNeededToUnlock is overwritten with the value looked up under key ZoneRank{n}, and
		// the serialized value is passed as the last argument.
		RankNeededToUnlock = SWRVE.GetResourceAttribute("Campaign", $"ZoneRank{chapterIndex + 1}", RankNeededToUnlock);
		// Reaching the chapter's first planet unlocks it whatever the rank. For example, with
		// first planet 11 and highest completed level 10, the next level is 11, so the chapter is
		// reached and not locked.
		return RankNeededToUnlock > claimedLevelNumber && !firstPlanetReached;
	}

	public List<Mission> GetAllMissions()
	{
		// The list is rebuilt only while empty, so a chapter with no missions rescans on every
		// call, and tiles changed after the first fill are not picked up.
		if (cachedMissions == null || cachedMissions.Count == 0)
		{
			cachedMissions = new List<Mission>();
			CityTile[,] tileArray = this.tileArray;
			int upperBound = tileArray.GetUpperBound(0);
			int upperBound2 = tileArray.GetUpperBound(1);
			for (int i = tileArray.GetLowerBound(0); i <= upperBound; i++)
			{
				for (int j = tileArray.GetLowerBound(1); j <= upperBound2; j++)
				{
					CityTile cityTile = tileArray[i, j];
					if (cityTile != null && cityTile.mission != null)
					{
						cachedMissions.Add(cityTile.mission);
					}
				}
			}
		}
		return cachedMissions;
	}

	public bool IsPositionValid(Vector2Int position)
	{
		return IsPositionValid(position.x, position.y);
	}

	public bool IsPositionValid(int x, int y)
	{
		if (x >= 0 && y >= 0 && x < tileArray.GetLength(0))
		{
			return y < tileArray.GetLength(1);
		}
		return false;
	}

	public Vector2Int GetMapSize()
	{
		return new Vector2Int(tileArray.GetLength(0), tileArray.GetLength(1));
	}

	public CityTile GetStartingTile()
	{
		// The start tile is checked against mapSize, not against the array's actual length.
		if (!ValidateStartTile(startingTile))
		{
			return tileArray[0, 0];
		}
		return tileArray[startingTile.x, startingTile.y];
	}

	private bool ValidateStartTile(Vector2Int position)
	{
		return position.x < mapSize.x && position.y < mapSize.y;
	}
}

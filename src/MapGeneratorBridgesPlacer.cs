/*
 * Builds bridge geometry from pairs of grid markers, markers[0] with [1], [2] with [3] and so on,
 * so the list needs an even count. For each pair it places one start piece, edge pieces along both
 * sides for every tile from start to end, and supports below the deck.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapGeneratorBridgesPlacer
{
	public void PlaceTiles(MapGeneratorPrefabs prefabs, List<Vector2Int> markers, Transform parent)
	{ 
		GameObject bridgesContainer = new GameObject("BridgesContainer");
		bridgesContainer.transform.parent = parent;
		
		for(int i = 0; i < markers.Count; i+=2)
		{
			Vector2Int start = markers[i];
			Vector2Int end = markers[i+1];
			Vector2Int dir = end - start;
			
			
			Vector2Int crossDir = MathUtils.NormalizeDirection(dir);
			// sideDir is crossDir turned 270 degrees; the second edge row sits 3 tiles along it
			// and the start piece 1.5 tiles along it, halfway across.
			Vector2Int sideDir = MathUtils.RotateVector2Int(crossDir, 270);
			
			Vector2 roadBordersOffset = new Vector2(sideDir.x * 1.5f, sideDir.y * 1.5f);
			Vector2 startRotatedOffsetPos = (end + roadBordersOffset) * MapGenerator.GridCellSize;
			
			Quaternion edgeRotation = Quaternion.Euler(0, MathUtils.Vector2IntToRotation(crossDir), 0);
			Quaternion edge2Rotation = Quaternion.Euler(0, MathUtils.Vector2IntToRotation(crossDir * -1), 0);
			Quaternion supportRotation = Quaternion.Euler(0, MathUtils.Vector2IntToRotation(crossDir), 0);
			
			GameObject.Instantiate(prefabs.BridgeStartPrefab, new Vector3(startRotatedOffsetPos.x, 0, startRotatedOffsetPos.y), edgeRotation, bridgesContainer.transform);
			
			// Inclusive tile count. Example: start (2,5) and end (2,9) give 4 + 1 = 5 tiles.
			int bridgeLength = (int)System.Math.Max(System.Math.Abs(dir.x), System.Math.Abs(dir.y)) + 1;
			for(int j = 0; j < bridgeLength; j++)
			{
				Vector2Int startPos = start + crossDir * j;
				
				Vector2Int bridgePos = startPos + sideDir * 3;
				
				Vector3 bridgeEdgePos = new Vector3(startPos.x, 0, startPos.y) * MapGenerator.GridCellSize;
				Vector3 edge2Pos = new Vector3(bridgePos.x, 0, bridgePos.y) * MapGenerator.GridCellSize;
				
				GameObject.Instantiate(prefabs.BridgeEdgePrefab, edge2Pos, edgeRotation, bridgesContainer.transform);
				GameObject.Instantiate(prefabs.BridgeEdgePrefab, bridgeEdgePos, edge2Rotation, bridgesContainer.transform);
				
				// Supports go on tiles j = 0, 3, 6 and so on, each stepped back from the end-based
				// offset by 1.5 + j cells.
				if(j % 3 == 0)
				{
					Vector2 supportOffset = startRotatedOffsetPos - (Vector2)crossDir * 1.5f * MapGenerator.GridCellSize - (Vector2)(crossDir * j) * MapGenerator.GridCellSize;
					GameObject.Instantiate(prefabs.BridgeSupportPrefab, new Vector3(supportOffset.x, -3.35f, supportOffset.y), supportRotation, bridgesContainer.transform);
				}
			}
		}
	}
}

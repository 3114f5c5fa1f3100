/*
 * Decorates a laid-out tile grid with road details: road tiles, pedestrian crossings with traffic
 * lights, turn and forward arrows, give way signs, skewed road pieces, lane divider lines with
 * trees, sidewalk decorations and parking lines. PlaceTiles seeds Unity's Random and then runs the
 * placers in a fixed order. A seed therefore repeats a layout only while that order, and the
 * number of Random calls in each method, stay the same. Tile (i, j) maps to world position (i*5,
 * 0, j*5), and each instance is parented to the merged cell covering its tile's 5x5 block.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class MapGeneratorRoadDetailsPlacer {
  /// <summary>
  /// Height for painted markings (crossings, arrows, divider and parking lines), which lifts them
  /// just above the y = 0 plane where road tiles and props are placed.
  /// </summary>
  private float roadPaintVerticalPosition = 0.05f;
  
  private MapGeneratorPrefabs prefabs;
  private MapGeneratorSettings settings;
  
  /// <summary>
  /// The markers dictionary must hold the keys intersections, narrowRoadsEnds, narrowRoadsStarts,
  /// distortions, exitRoads and parkings, or the lookup throws KeyNotFoundException. The
  /// blockedTiles and replacedTiles grids are only read here.
  /// </summary>
  public void PlaceTiles(MapGeneratorSettings settings, MapGeneratorPrefabs prefabs, int[,] mapData, int[,] roadDirectionMap, 
  bool[,] blockedTiles, bool[,] replacedTiles, Dictionary<string, List<Vector2Int>> markers, int randomSeed, Transform[,] mergedCellsGrid) {
    Random.InitState(randomSeed);

    // Same size as mapData. placePedestrianCrossings marks intersection areas in it, and the
    // divider and sidewalk passes read it as occupied tiles, so crossings must run before them.
    bool[,] crossingsTiles = new bool[mapData.GetLength(0), mapData.GetLength(1)];
    // Each entry gives a crossing's first tile relative to an intersection marker, plus the step
    // to its second tile. The first two entries are reused to start divider lines.
    PositionDirection[] possibleCrossings = new [] {
      new PositionDirection { Position = new Vector2Int(0, -1), Direction = Vector2Int.right},  //West
      new PositionDirection { Position = new Vector2Int(-1, 1), Direction = Vector2Int.down},  //North
      new PositionDirection { Position = new Vector2Int(2, 0), Direction = Vector2Int.up},  //South
      new PositionDirection { Position = new Vector2Int(1, 2), Direction = Vector2Int.left},  //East
    };

    this.prefabs = prefabs;
    this.settings = settings;

    placeRoadTiles(mapData, replacedTiles, mergedCellsGrid);
    placePedestrianCrossings(mapData, blockedTiles, crossingsTiles, markers["intersections"], possibleCrossings, mergedCellsGrid);
    placeNarrowRoadsEndsArrows(mapData, roadDirectionMap, markers["narrowRoadsEnds"], mergedCellsGrid);
    placeNarrowRoadsStartsArrows(roadDirectionMap, markers["narrowRoadsStarts"], mergedCellsGrid);
    placeSkewedRoads(markers["distortions"], mergedCellsGrid);
    placeRoadDividerLines(mapData, crossingsTiles, blockedTiles, markers["intersections"], markers["exitRoads"], possibleCrossings, mergedCellsGrid);
    placeSidewalkDecorations(mapData, crossingsTiles, blockedTiles, mergedCellsGrid);
    // Runs last: it marks parking rectangles in crossingsTiles, and nothing after it in PlaceTiles
    // reads that grid.
    placeParkingLines(markers["parkings"], crossingsTiles, mergedCellsGrid);
  }
  
  private void placeRoadTiles(int[,] mapData, bool[,] replacedTiles, Transform[,] mergedCellsGrid) {
    //Placing roads
    for (int i = 0; i < mapData.GetLength(0); i++) {
      for (int j = 0; j < mapData.GetLength(1); j++) {
        // Tests the road bit with a mask, whereas the later passes compare mapData with 4 exactly.
        // A tile with other bits set as well gets a road tile here but no crossings, dividers or
        // decorations.
        if ((mapData[i, j] & 4) != 0 && !replacedTiles[i, j]) {
          var parent = getMergedCellsGridParent(mergedCellsGrid, i, j);
          var prefab = prefabs.RoadPrefabs.GetRandomPrefab();
          // Random.Range with int bounds excludes the maximum, so each tile is turned by 0, 90,
          // 180 or 270 degrees.
          Object.Instantiate(
              prefab,
              new Vector3(i*5, 0, j*5),
              Quaternion.Euler(0, 90*Random.Range(0, 4), 0),
              parent);
        }
      }
    }
  }
  
  /// <summary>
  /// Maps a tile to the merged cell holding its 5x5 tile block; for example, tile (12, 7) goes to
  /// mergedCellsGrid[2, 1]. Some callers pass fractional tile positions truncated to ints.
  /// </summary>
  private static Transform getMergedCellsGridParent(Transform[,] mergedCellsGrid, int i, int j) {
    var block_i = i/5;
    var block_j = j/5;
    var parent = mergedCellsGrid[block_i, block_j];
    return parent;
  }

  /// <summary>
  /// Markers come in pairs, and each pair spans one distorted road piece. The list length must be
  /// even, or the i+1 read runs past the end.
  /// </summary>
  private void placeSkewedRoads(List<Vector2Int> distortionMarkers, Transform[,] mergedCellsGrid) {
    for (int i = 0; i < distortionMarkers.Count; i+=2) {
      Vector2 markerCenterCoord = (Vector2)(distortionMarkers[i] + distortionMarkers[i+1])/2f;
      Vector2 markerCenterWorldCoord = (markerCenterCoord * 5f);

      int xDiff = distortionMarkers[i+1].x - distortionMarkers[i].x;
      int yDiff = distortionMarkers[i+1].y - distortionMarkers[i].y;
      // Example: markers (10, 10) and (11, 12) give xDiff 1 and yDiff 2. The product is positive
      // and |xDiff| == 1, so notSkewed is true and the piece is rotated 90 degrees and mirrored on
      // x. It is centred at tile (10.5, 11), which is world (52.5, 0, 55).
      bool notSkewed = Mathf.Abs(xDiff) == 1 && xDiff * yDiff > 0 || Mathf.Abs(xDiff) != 1 && xDiff * yDiff < 0;

      var prefabRotation = Mathf.Abs(xDiff) == 1 ? Quaternion.Euler(0, 90, 0) : Quaternion.identity;
      var prefabScale = notSkewed ? new Vector3(-1, 1, 1) : new Vector3(1, 1, 1);

      var parent = getMergedCellsGridParent(mergedCellsGrid, (int)markerCenterCoord.x, (int)markerCenterCoord.y);
      var prefab = Object.Instantiate(
          prefabs.DistortedRoadPrefab, 
          new Vector3(markerCenterWorldCoord.x, 0, markerCenterWorldCoord.y),
          prefabRotation,
          parent);
      
      prefab.transform.localScale = prefabScale;
    }
  }

  private void placeRoadDividerLines(int[,] mapData, bool[,] occupiedTiles, bool[,] blockedTiles, List<Vector2Int> intersectionMarkers, List<Vector2Int> exitRoadsMarkers, 
  PositionDirection[] possibleCrossings, Transform[,] mergedCellsGrid) {

    var listOfCrossings = possibleCrossings[..2]; //Looking only in two directions stops lines from stopping in front of crossings

    // Each of the two directions starts a line with an 80% chance. The roll is taken for every
    // intersection and direction, whether or not a line follows.
    for (int i = 0; i < intersectionMarkers.Count; i++) {
      for (int k = 0; k < listOfCrossings.Length; k++) {
        if (Random.Range(0f, 1f) > 0.2f) {
          Vector2Int lineDirection = listOfCrossings[k].Direction.RotateVector2Int(-90);
          // The line starts one step along its own direction from the crossing's first tile.
          Vector2Int currentPoint = intersectionMarkers[i] + listOfCrossings[k].Position + lineDirection;

          placeRoadDividersInDirection(mapData, occupiedTiles, blockedTiles, currentPoint, lineDirection, mergedCellsGrid);
        }
      }
    }

    for (int i = 0; i < exitRoadsMarkers.Count; i+=2) {
      // Only exit roads whose first marker lies on the last column or last row (x == width-1 or y
      // == height-1) can get a line; pairs on the other two map edges are skipped.
      if (exitRoadsMarkers[i].x != mapData.GetLength(0)-1 && exitRoadsMarkers[i].y != mapData.GetLength(1)-1) {
        continue;
      }

      // Each remaining exit road gets a line with a 90% chance. The line runs at a right angle to
      // the step from the second marker to the first.
      if (Random.Range(0f, 1f) > 0.1f) {
        Vector2Int lineDirection = (exitRoadsMarkers[i] - exitRoadsMarkers[i+1]).RotateVector2Int(90);
        Vector2Int currentPoint = exitRoadsMarkers[i];

        placeRoadDividersInDirection(mapData, occupiedTiles, blockedTiles, currentPoint, lineDirection, mergedCellsGrid);
      }
    }
  }

  private void placeSidewalkDecorations(int[,] mapData, bool[,] occupiedTiles, bool[,] blockedTiles, Transform[,] mergedCellsGrid) {
    Vector2Int[] directions = new [] {
      new Vector2Int(0, -1),
      new Vector2Int(-1, 0),
      new Vector2Int(0, 1),
      new Vector2Int(1, 0),
    };

    // Border rows and columns are skipped, so the neighbour reads in canPlaceSidewalkDecoration
    // stay inside the array.
    for (int i = 1; i < mapData.GetLength(0) - 1; i++) {
      for (var j = 1; j < mapData.GetLength(1) - 1; j++) {
        // Each interior tile has a 20% chance to be tested. The roll comes before any tile check,
        // so every interior tile uses one Random value.
        if (Random.Range(0f, 1f) <= 0.8f) {
          continue;
        }

        if (!canPlaceSidewalkDecoration(mapData, i, j, occupiedTiles, blockedTiles, directions, out var decoDirection)) continue;

        var prefabRotation = Quaternion.Euler(0, global::MathUtils.Vector2IntToRotation(decoDirection), 0);
        var parent = getMergedCellsGridParent(mergedCellsGrid, i, j);
        var prefab = Object.Instantiate(
            prefabs.SidewalksDecorationPrefabs.GetRandomPrefab(), 
            new Vector3(i*5, 0, j*5),
            prefabRotation,
            parent);
      }
    }
  }

  /// <summary>
  /// A tile qualifies only if it equals 1, is neither blocked nor occupied, and has exactly one
  /// free road neighbour (value 4, not blocked, not occupied). decoDirection returns the step
  /// toward that road. A second road neighbour, as at a corner, rejects the tile.
  /// </summary>
  private bool canPlaceSidewalkDecoration(int[,] mapData, int x, int y, bool[,] occupiedTiles, bool[,] blockedTiles, Vector2Int[] directions, out Vector2Int decoDirection) {
    decoDirection = new Vector2Int();
    var foundAdjacentRoadTile = false;
    if (mapData[x, y] == 1
        && !blockedTiles[x, y] && !occupiedTiles[x, y]) {
        
      for (int d = 0; d < directions.Length; d++) {
        int adjacentX = x + directions[d].x;
        int adjacentY = y + directions[d].y;
        if (mapData[adjacentX, adjacentY] == 4
            && !blockedTiles[adjacentX, adjacentY] && !occupiedTiles[adjacentX, adjacentY]) {

          if (foundAdjacentRoadTile) {
            return false;
          }

          foundAdjacentRoadTile = true;
          decoDirection = new Vector2Int(directions[d].x, directions[d].y);
        }
      }
    }

    return foundAdjacentRoadTile;
  }

  /// <summary>
  /// Walks from currentPoint along roadDirection and collects each tile whose neighbour at
  /// lineToCarDirection is also road. Every collected tile gets two paint pieces, one on the tile
  /// and one on that neighbour. Trees are added only when the line never jogged sideways and has a
  /// suitable length.
  /// </summary>
  private void placeRoadDividersInDirection(int[,] mapData, bool[,] occupiedTiles, bool[,] blockedTiles, Vector2Int currentPoint, Vector2Int roadDirection, Transform[,] mergedCellsGrid) {
    Vector2Int lineToCarDirection = roadDirection.RotateVector2Int(90);
    List<Vector2Int> dividersToPlace = new List<Vector2Int>();
    bool canPlaceTrees = true;

    //Checking current and next points for bounds and forbidden roads positions
    if (!currentPoint.IsOutOfBounds(mapData) && !(currentPoint + lineToCarDirection).IsOutOfBounds(mapData) && 
        mapData[currentPoint.x, currentPoint.y] == 4 && mapData[currentPoint.x + lineToCarDirection.x, currentPoint.y + lineToCarDirection.y] == 4) {

      // Stops at the map edge or at a tile marked occupied, such as an intersection area marked by
      // placePedestrianCrossings.
      while (!currentPoint.IsOutOfBounds(mapData) && !occupiedTiles[currentPoint.x, currentPoint.y]) {
        Vector2Int pivotPoint = currentPoint + lineToCarDirection;
        bool isCurrentTileRoad = mapData[currentPoint.x, currentPoint.y] == 4 && !occupiedTiles[currentPoint.x, currentPoint.y];
        bool isPivotTileRoad = mapData[pivotPoint.x, pivotPoint.y] == 4 && !occupiedTiles[pivotPoint.x, pivotPoint.y];
        bool isTile2StepsLeftOfPivotRoad = mapData[pivotPoint.x + lineToCarDirection.x, pivotPoint.y + lineToCarDirection.y] == 4 && 
                                           !occupiedTiles[pivotPoint.x + lineToCarDirection.x, pivotPoint.y + lineToCarDirection.y];
        bool isTileRightOfCurrentPointRoad = mapData[currentPoint.x - lineToCarDirection.x, currentPoint.y - lineToCarDirection.y] == 4 && 
                                             !occupiedTiles[currentPoint.x - lineToCarDirection.x, currentPoint.y - lineToCarDirection.y];

        bool isStillRoad = isCurrentTileRoad && isPivotTileRoad;
        
        bool shouldPlaceTree = true;
        // When the two-tile road strip shifts sideways by one tile, the walk jogs with it.
        // currentPoint moves one tile across, the last collected divider is dropped, this step
        // adds none, and trees are disabled for the whole line. Example: the current tile is road
        // and the pivot is not, but the tile on the far side of current is road, so current moves
        // one tile against lineToCarDirection.
        if (!isStillRoad) {
          if (isCurrentTileRoad && !isPivotTileRoad && isTileRightOfCurrentPointRoad) {
            currentPoint = currentPoint - lineToCarDirection;
            isStillRoad = true;
            dividersToPlace.RemoveAt(dividersToPlace.Count-1);
            shouldPlaceTree = false;
            canPlaceTrees = false;
          }
          else if (!isCurrentTileRoad && isPivotTileRoad && isTile2StepsLeftOfPivotRoad) {
            currentPoint = currentPoint + lineToCarDirection;
            isStillRoad = true;
            dividersToPlace.RemoveAt(dividersToPlace.Count-1);
            shouldPlaceTree = false;
            canPlaceTrees = false;
          }
        }

        if (!isStillRoad) {
          break;
        }

        if (shouldPlaceTree) {
          dividersToPlace.Add(currentPoint);
        }

        currentPoint += roadDirection;
      }
    }

    // The second piece of each pair sits on the neighbouring tile toward lineToCarDirection and is
    // turned a further 180 degrees, so the two face opposite ways. Both pieces use the parent of
    // the first tile.
    var currentRoadRotation = Quaternion.Euler(0f, global::MathUtils.Vector2IntToRotation(roadDirection), 0);
    var carPointedRoadRotation = Quaternion.Euler(0f, 180f + global::MathUtils.Vector2IntToRotation(roadDirection), 0);
    for (int i = 0; i < dividersToPlace.Count; i++) {
      var roadLinePrefab = prefabs.RoadDividerLinesPrefabs.GetRandomPrefab();
      var carPointedRoadLinePrefab = prefabs.RoadDividerLinesPrefabs.GetRandomPrefab();

      var parent = getMergedCellsGridParent(mergedCellsGrid, dividersToPlace[i].x, dividersToPlace[i].y);

      Object.Instantiate(
          roadLinePrefab, 
          new Vector3(dividersToPlace[i].x*5, roadPaintVerticalPosition, dividersToPlace[i].y*5), 
          currentRoadRotation,
          parent);

      Object.Instantiate(
          carPointedRoadLinePrefab, 
          new Vector3((dividersToPlace[i].x+lineToCarDirection.x)*5, roadPaintVerticalPosition, (dividersToPlace[i].y+lineToCarDirection.y)*5), 
          carPointedRoadRotation,
          parent);
    }

    // True for 2, 5, 8 and so on dividers. C# keeps the sign in %, so counts 0 and 1 give -2 and
    // -1 and fail. With 5 dividers, trees go at indices 0 and 3, and the second tree spans
    // dividers 3 and 4, so the last tree ends with the line.
    var isLineLongEnough = (dividersToPlace.Count - 2) % 3 == 0;
    if (canPlaceTrees && isLineLongEnough) {
      //Placing trees
      Vector2Int offset = lineToCarDirection + roadDirection;
      Vector2 offsetCenter = (Vector2)(offset) / 2;

      for (int i = 0; i < dividersToPlace.Count - 1; i+=3) {
        // A tree is skipped if its divider tile or the diagonal tile is blocked.
        if (blockedTiles[dividersToPlace[i].x, dividersToPlace[i].y]) {
          continue;
        }

        if (blockedTiles[dividersToPlace[i].x + offset.x, dividersToPlace[i].y + offset.y]) {
          continue;
        }

        var parent = getMergedCellsGridParent(mergedCellsGrid, (int)(dividersToPlace[i].x+offsetCenter.x), (int)(dividersToPlace[i].y+offsetCenter.y));
        var prefab = Object.Instantiate(
            prefabs.RoadTreesDividerPrefab, 
          new Vector3((dividersToPlace[i].x+offsetCenter.x)*5, 0, (dividersToPlace[i].y+offsetCenter.y)*5), 
          currentRoadRotation,
          parent);
      }
    }
  }

  /// <summary>
  /// Markers are corner pairs of a parking strip. Lines go every two tiles along the strip,
  /// starting half a tile in from the first corner. The whole rectangle between the corners is then
  /// marked occupied.
  /// </summary>
  private void placeParkingLines(List<Vector2Int> parkingMarkers, bool[,] occupiedTiles, Transform[,] mergedCellsGrid) {
    for (int i = 0; i < parkingMarkers.Count; i+=2) {
      var firstCorner = parkingMarkers[i];
      var secondCorner = parkingMarkers[i+1];
      var diff = secondCorner - firstCorner;
      // Strip length in tiles, counting both corners. Example: corners (4, 10) and (4, 15) give
      // diff (0, 5) and a length of 6, so diffLength/2 gives 3 lines. If the normalized direction
      // is (0, 1), the lines land at y = 10.5, 12.5 and 14.5.
      var diffLength = Math.Max(Math.Abs(diff.x), Math.Abs(diff.y)) + 1;
      var roadDirection = diff.NormalizeDirection();
      // Adds 90 degrees so each line lies across the strip rather than along it.
      var roadRotation = global::MathUtils.Vector2IntToRotation(roadDirection) + 90;
      var roadDirectionRotation = global::MathUtils.Vector2IntToRotation(roadDirection);
      var roadRotationQuaternion = Quaternion.Euler(0f, roadRotation, 0);
      
      for (int j = 0; j < diffLength/2; j++) {
        var lineCoords = new Vector2(
            parkingMarkers[i].x + roadDirection.x*j*2 + roadDirection.x*0.5f, 
            parkingMarkers[i].y + roadDirection.y*j*2 + roadDirection.y*0.5f);
        var parent = getMergedCellsGridParent(mergedCellsGrid, (int)lineCoords.x, (int)lineCoords.y);
        var prefab = Object.Instantiate(
            prefabs.ParkingLinesPrefab, 
            new Vector3(lineCoords.x*5, roadPaintVerticalPosition, lineCoords.y*5),
            roadRotationQuaternion,
            parent);
      }
      
      var lineStart = new Vector2Int(Math.Min(firstCorner.x, secondCorner.x), Math.Min(firstCorner.y, secondCorner.y));
      var lineEnd = new Vector2Int(Math.Max(firstCorner.x, secondCorner.x), Math.Max(firstCorner.y, secondCorner.y));
      for (int x = lineStart.x; x <= lineEnd.x; x++) {
        for (int y = lineStart.y; y <= lineEnd.y; y++) {
          occupiedTiles[x, y] = true;
        }
      }
    }
  }
  
  private void placeNarrowRoadsStartsArrows(int[,] roadDirectionMap, List<Vector2Int> narrowRoadStartsMarkers, Transform[,] mergedCellsGrid) {
    for (int i = 0; i < narrowRoadStartsMarkers.Count; i++) {
      // roadDirectionMap values are used directly as yaw angles in degrees.
      var roadDirection = roadDirectionMap[narrowRoadStartsMarkers[i].x, narrowRoadStartsMarkers[i].y];
      var parent = getMergedCellsGridParent(mergedCellsGrid, narrowRoadStartsMarkers[i].x, narrowRoadStartsMarkers[i].y);
      var newArrow = Object.Instantiate(
          prefabs.ForwardDirectionArrowPrefab,
          new Vector3(narrowRoadStartsMarkers[i].x * 5, roadPaintVerticalPosition, narrowRoadStartsMarkers[i].y * 5),
          Quaternion.Euler(0, roadDirection, 0),
          parent);
    }
  }
  
  private void placeNarrowRoadsEndsArrows(int[,] mapData, int[,] roadDirectionMap, List<Vector2Int> narrowRoadEndsMarkers, Transform[,] mergedCellsGrid) {
    // Markers come in pairs: the arrow goes on the first tile and points toward the second. Pairs
    // whose second tile lies outside the map are skipped.
    for (int i = 0; i < narrowRoadEndsMarkers.Count; i+=2) {
      if (narrowRoadEndsMarkers[i+1].IsOutOfBounds(mapData)) {
        continue;
      }
      
      var mainRoadDirection = roadDirectionMap[narrowRoadEndsMarkers[i].x, narrowRoadEndsMarkers[i].y];
      var narrowRoadDirection = roadDirectionMap[narrowRoadEndsMarkers[i+1].x, narrowRoadEndsMarkers[i+1].y];
      var directionAngleDiff = mainRoadDirection - narrowRoadDirection;
      // Pairs whose directions differ by something other than a multiple of 90 degrees, such as
      // 45, get no arrow.
      if (directionAngleDiff % 90 != 0) {
        continue;
      }

      var arrowRotation = global::MathUtils.Vector2IntToRotation(narrowRoadEndsMarkers[i+1] - narrowRoadEndsMarkers[i]);
      var parent = getMergedCellsGridParent(mergedCellsGrid, narrowRoadEndsMarkers[i].x, narrowRoadEndsMarkers[i].y);
      var newArrow = Object.Instantiate(
          prefabs.ChangeDirectionArrowPrefab,
          new Vector3(narrowRoadEndsMarkers[i].x*5, roadPaintVerticalPosition, narrowRoadEndsMarkers[i].y*5),
          Quaternion.Euler(0, arrowRotation, 0),
          parent);

      // Differences of 90 and -270 are the same turn (for example 180 against 90, or 0 against
      // 270), so only that turn mirrors the arrow on x. Differences of 0, 180, -90 and 270 keep
      // the arrow unmirrored.
      if (directionAngleDiff == 90 || directionAngleDiff == -270) {
        newArrow.transform.localScale = new Vector3(-1, 1, 1);
      }

      
      //Place give way sign near arrow
      if (Random.Range(0f, 1f) > 0.1f) {
        // The roll is taken only for arrows actually placed and gives a 90% chance. The sign
        // stands on the arrow's tile at ground level, with the arrow's rotation.
        var newGiveWaySign = Object.Instantiate(
            prefabs.GiveWaySignPrefab,
            new Vector3(narrowRoadEndsMarkers[i].x*5, 0, narrowRoadEndsMarkers[i].y*5),
            Quaternion.Euler(0, arrowRotation, 0),
            parent);
      }
    }
  }

  /// <summary>
  /// For each intersection marker, tries the four candidate crossings in possibleCrossings. It then
  /// marks the 4x4 tiles from marker-1 to marker+2 in crossingsTiles, so later passes skip the
  /// intersection.
  /// </summary>
  private void placePedestrianCrossings(int[,] mapData, bool[,] blockedTiles, bool[,] crossingsTiles, List<Vector2Int> intersectionMarkers, 
    PositionDirection[] possibleCrossings, Transform[,] mergedCellsGrid) {
    
    for (int i = 0; i < intersectionMarkers.Count; i++) {
      //Rotate all 4 directions
      for (int j = 0; j < possibleCrossings.Length; j++) {
        var lineToCarDirection = possibleCrossings[j].Direction.RotateVector2Int(-90);
        // With P as the crossing's first tile and D as its step, the tiles are P-D, P, P+D and
        // P+2D across the road, then P-D and P+2D each shifted one tile toward lineToCarDirection.
        var tilesToCheck = new Vector2Int[] {
          intersectionMarkers[i] + possibleCrossings[j].Position - possibleCrossings[j].Direction,
          intersectionMarkers[i] + possibleCrossings[j].Position,
          intersectionMarkers[i] + possibleCrossings[j].Position + possibleCrossings[j].Direction,
          intersectionMarkers[i] + possibleCrossings[j].Position + possibleCrossings[j].Direction*2,
          intersectionMarkers[i] + possibleCrossings[j].Position - possibleCrossings[j].Direction + lineToCarDirection,
          intersectionMarkers[i] + possibleCrossings[j].Position + possibleCrossings[j].Direction*2 + lineToCarDirection,
        };
        
        var isBlocked = false;
        for (int t = 0; t < tilesToCheck.Length; t++) {
          if (blockedTiles[tilesToCheck[t].x, tilesToCheck[t].y]) {
            isBlocked = true;
            break;
          }
        }

        // A crossing needs exactly two road tiles (P and P+D) between non-road tiles at P-D and
        // P+2D, plus non-road at both shifted tiles. Any blocked tile among the six rules it out.
        if (!isBlocked && mapData[tilesToCheck[0].x, tilesToCheck[0].y] != 4
            && mapData[tilesToCheck[1].x, tilesToCheck[1].y] == 4
            && mapData[tilesToCheck[2].x, tilesToCheck[2].y] == 4
            && mapData[tilesToCheck[3].x, tilesToCheck[3].y] != 4
            && mapData[tilesToCheck[4].x, tilesToCheck[4].y] != 4
            && mapData[tilesToCheck[5].x, tilesToCheck[5].y] != 4) {

          // Example: P = (20, 9) and D = (1, 0) put the crossings at world (100, 45) and (105,
          // 45). The traffic lights go midway at (102.5, 45), turned to D rotated by 90.
          var crossingCoords = (Vector2)tilesToCheck[1]*5;
          var secondCrossingCoords = crossingCoords + (Vector2)possibleCrossings[j].Direction*5;
          var trafficLightsCoords = (crossingCoords + secondCrossingCoords) * 0.5f;
          var carDirection = possibleCrossings[j].Direction.RotateVector2Int(90);

          var perpendicularRotation = Quaternion.Euler(0, global::MathUtils.Vector2IntToRotation(carDirection), 0);
          var parallelRotation = Quaternion.Euler(0, global::MathUtils.Vector2IntToRotation(possibleCrossings[j].Direction), 0);
          
          var parent = getMergedCellsGridParent(mergedCellsGrid, tilesToCheck[1].x, tilesToCheck[1].y);
          // The second crossing may fall in a different 5x5 block, so it gets its own parent; the
          // traffic lights use the first crossing's parent.
          var parent2 = getMergedCellsGridParent(mergedCellsGrid, tilesToCheck[1].x + possibleCrossings[j].Direction.x, tilesToCheck[1].y + possibleCrossings[j].Direction.y);
          var pedestrianCrossing = Object.Instantiate(
              prefabs.PedestrianCrossingPrefab,
              new Vector3(crossingCoords.x, roadPaintVerticalPosition, crossingCoords.y),
              parallelRotation,
              parent);

          var secondPedestrianCrossing = Object.Instantiate(
              prefabs.PedestrianCrossingPrefab,
              new Vector3(secondCrossingCoords.x, roadPaintVerticalPosition, secondCrossingCoords.y),
              parallelRotation,
              parent2);
          
          var trafficLights = Object.Instantiate(
              prefabs.TrafficLights,
              new Vector3(trafficLightsCoords.x, 0, trafficLightsCoords.y),
              perpendicularRotation,
              parent);
        }
      }

      //Mark intersection tiles
      for (int intersectionX = intersectionMarkers[i].x-1; intersectionX < intersectionMarkers[i].x+3; intersectionX++) {
        for (int intersectionY = intersectionMarkers[i].y-1; intersectionY < intersectionMarkers[i].y+3; intersectionY++) {
          crossingsTiles[intersectionX, intersectionY] = true;
        }
      }
    }
  }
}

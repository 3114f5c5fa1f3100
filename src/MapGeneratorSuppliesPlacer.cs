/*
 * Scatters supply props by sampling Perlin noise on a coarse grid, with one cell per 1/0.3 tiles.
 * Each cell whose noise exceeds 0.5 gets a random prefab. The prefab is jittered within its cell,
 * given a random yaw, and placed only if a physics box check there hits nothing. Mathf.PerlinNoise
 * is sampled at fixed coordinates with no seed offset, so maps of equal size share the same cell
 * pattern.
 */
using UnityEngine;

public class MapGeneratorSuppliesPlacer {
  float perlinResolution = 0.3f;

  public void PlaceTiles(MapGeneratorPrefabs prefabs, int[,] mapData, Transform parent) {
    if (prefabs.SuppliesPrefabs.Count <= 0) return;

    int width = mapData.GetLength(0);
    int height = mapData.GetLength(1);

    float scale = 3.5f;
    var suppliesContainer = new GameObject("SuppliesContainer").transform;
    suppliesContainer.transform.parent = parent;
    // Example: a width of 40 gives x below 12, so there are 12 columns. Cell centres fall at (x +
    // 0.5) * 5 / 0.3, which puts column 0 at about 8.33 world units.
    for (int x = 0; x < width * perlinResolution; x++) {
      for (int y = 0; y < height * perlinResolution; y++) {
        float xCoord = x / scale;
        float yCoord = y / scale;

        if (Mathf.PerlinNoise(xCoord, yCoord) > 0.5f) {
          instantiateSupplies(prefabs, suppliesContainer, (x + 0.5f) * 5 / perlinResolution, (y + 0.5f) * 5 / perlinResolution);
        }
      }
    }
  }

  private void instantiateSupplies(MapGeneratorPrefabs prefabs, Transform parent, float posX, float posZ) {
    // Half a cell, about 8.33 units, so the jitter stays inside the cell. The prefab must carry a
    // PrefabBoundingBox, whose size sets the overlap box tested just above the ground.
    var offsetLimit = 5 / perlinResolution / 2f;
    posX += Random.Range(-offsetLimit, offsetLimit);
    posZ += Random.Range(-offsetLimit, offsetLimit);

    var suppliesPrefab = prefabs.SuppliesPrefabs[Random.Range(0, prefabs.SuppliesPrefabs.Count)];
    var boundingBoxSize = suppliesPrefab.GetComponent<PrefabBoundingBox>().Size;

    var rotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);
    if (!Physics.CheckBox(new Vector3(posX, boundingBoxSize.y / 2 + 0.01f, posZ), boundingBoxSize / 2, rotation)) {
      var clone = Object.Instantiate(suppliesPrefab, parent);
      clone.transform.localPosition = new Vector3(posX, 0f, posZ) - clone.transform.parent.localPosition;
      clone.transform.localRotation = rotation;
    }
  }
}

// The main menu's campaign map, chests, redeem code panel and first-run tutorial as the editor wired them.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class MenuScene
{
    public static void Build(MenuStateManager menu)
    {
        BuildCityMap(menu.galaxyMapPanel.GetComponent<CityMapPanel>());
    }

    // The city map's tile prefab (under an inactive object, as a prefab is out of the scene): a tile's tap selects it.
    // The mission details popup's play button plays the chosen mission, its close button hides it.
    static void BuildCityMap(CityMapPanel cityMap)
    {
        var prefabs = new GameObject("CityMapPrefabs");
        prefabs.SetActive(false);
        var tile = GameScenes.Add("CityTile", "UnityEngine.UI.Image, Stubs", "UnityEngine.UI.Button, Stubs", "CityTileView").GetComponent<CityTileView>();
        tile.transform.SetParent(prefabs.transform, false);
        tile.GetComponent<Button>().onClick.AddPersistentListener(tile, nameof(CityTileView.OnSelected));
        MissionScene.Set(cityMap, "tilePrefab", tile);
        var details = Get<MissionDetailsPopup>(cityMap, "missionDetailsPopup");
        details.playButton.onClick.AddListener(details.ButtonPlayPressed);
    }

    static T Get<T>(object owner, string field) =>
        (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
}

/*
 * Mirrors the player and registered enemies onto a minimap image. Start picks the map sprite and
 * scale for the current game mode. Each frame, Update maps every tracked world position, measured
 * from the spawn point, onto its marker. AddEnemy and RemoveEnemy keep the enemy list and the
 * dictionary from each enemy to its cloned marker in step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MiniMap : MonoBehaviour
{
    public static MiniMap inst;
    public Transform realPlayer;
    public Transform player;
    public Transform enemy;

    public Image map;
    public Sprite map1;
    public Sprite map2;
    public Sprite map3;

    private Transform bornPos;
    private List<Transform> realEnemies = new List<Transform>();
    private Dictionary<Transform, Transform> enemies = new Dictionary<Transform, Transform>();

    private float proportion1 = 2.7f;
    private float proportion2 = 2.7f;
    private float proportion3 = 3.7f;
    /// <summary>
    /// Minimap units per world unit: quick and other modes use 2.7, endless and practice modes use
    /// 3.7.
    /// </summary>
    private float proportion = 2.7f;

    private void Awake()
    {
        inst = this;
    }

    private void Start()
    {
        bornPos = MapPosManager.inst.GetPos();
        if (ObvaTixGameConfigs.mode == GameMode.QuickMode)
        {
            map.sprite = map2;
            proportion = proportion2;
        }
        else if (ObvaTixGameConfigs.mode == GameMode.EndlessMode ||
                 ObvaTixGameConfigs.mode == GameMode.PracticeMode)
        {
            map.sprite = map3;
            proportion = proportion3;
        }
        else
        {
            map.sprite = map1;
            proportion = proportion1;
        }
    }

    private void Update()
    {
        // World x and z become marker x and y, so at scale 2.7 an offset of (10, any height, -4)
        // puts the marker at (27, -10.8).
        var relative = realPlayer.position - bornPos.position;
        player.localPosition = new Vector3(relative.x, relative.z, 0) * proportion;

        realEnemies.ForEach(e =>
        {
            var r = e.position - bornPos.position;
            if (enemies.ContainsKey(e))
            {
                enemies[e].localPosition = new Vector3(r.x, r.z, 0) * proportion;
            }
        });
    }

    public void AddEnemy(Transform e)
    {
        realEnemies.Add(e);
        Transform en = Instantiate(enemy, enemy.parent);
        en.gameObject.SetActive(true);
        // Dictionary.Add throws on a key that is already present, so each enemy transform must be
        // registered only once at a time.
        enemies.Add(e, en);
    }

    public void RemoveEnemy(Transform e)
    {
        realEnemies.Remove(e);
        // The null check also skips markers Unity has already destroyed, because destroyed objects
        // compare equal to null.
        if (enemies.ContainsKey(e) && enemies[e] != null)
        {
            Destroy(enemies[e].gameObject);
        }

        enemies.Remove(e);
    }
}

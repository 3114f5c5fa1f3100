/*
 * Marks an enemy as part of a swarm. While enabled, it scales the enemy up and attaches a skull
 * sprite. On disable, it restores the original scale, destroys the sprite and removes itself.
 */
using UnityEngine;

public class SwarmEnemyHandler : MonoBehaviour
{
    private float    _sizeGrowth = 1.2f;
    private GameObject _skullSprite;
    private Vector3 _orginalScale;

    void Awake()
    {
        _orginalScale = transform.localScale;
    }

    void OnEnable()
    {
        setSizeGrowth(_sizeGrowth);
        _skullSprite = Instantiate(Resources.Load("Prefabs/LevelPieces/Objectives/SwarmSkullSprite"), transform) as GameObject;
        // The skull is divided by the growth so it keeps its own size inside the enlarged parent;
        // growth 1.2 with skull scale 1 gives about 0.83.
        _skullSprite.transform.localScale = _skullSprite.transform.localScale / _sizeGrowth;
    }

    void OnDisable()
    {
        transform.localScale = _orginalScale;
        Destroy(_skullSprite);
        // Because the component destroys itself, it must be added again for the next swarm use.
        Destroy(this);
    }

    public void setSizeGrowth(float size)
    {
        _sizeGrowth = size;
        transform.localScale = _orginalScale * _sizeGrowth;
    }
}

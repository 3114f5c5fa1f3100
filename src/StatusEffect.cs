using UnityEngine;

/// <summary>
/// Holds information about one status effect
/// </summary>
[System.Serializable]
public class StatusEffect
{
    public StatusEffectIds id;
    public GameObject effectPrefab;
    public DamageType damageType;
    [Range(0f, 1)]
    [Tooltip("Reduces dps and duration")]
    public float resistance;
    public Vector3 offset;
    public Vector3 scale = new Vector3(1, 1, 1);

    float _timestamp;
    float _dps;

    [HideInInspector]
    public GameObject effect;
    [HideInInspector]
    public bool shouldFinish;
    [HideInInspector]
    public float slowdownFactor;

    public bool isActive()
    {
        return Time.time < _timestamp;
    }

    /// <summary>
    /// Keeps the strongest dps and the latest end time; while active, a new application never shortens the effect
    /// or lowers its damage.
    /// </summary>
    public void start(float duration, float dps)
    {
        if (dps > _dps || !isActive())
        {
            _dps = dps;
        }
        if (_timestamp < Time.time + duration * (1 - resistance))
        {
            // Resistance shortens duration; e.g. 4 s at 0.25 resistance lasts 3 s.
            _timestamp = Time.time + duration * (1 - resistance);
        }
        shouldFinish = true;
    }

    public void end()
    {
        slowdownFactor = 0;
        _timestamp = 0;
        // Any positive dps after end replaces -1.
        _dps = -1;
    }

    public float getTotalDps()
    {
        // Resistance cuts damage too; e.g. 10 dps at 0.25 gives 7.5.
        return _dps * (1 - resistance);
    }
}

/*
 * Makes an enemy elite for as long as the component stays enabled. OnEnable enlarges it by
 * ScaleModifier, scales its max health and AI damage by GameData's difficulty multipliers and
 * slows the animator's MovementSpeed by the same factor. It also swaps in a copy of the elite
 * material and parents an aura effect. OnDisable reverses the scale, speed and material, destroys
 * the aura and removes the component.
 */
using UnityEngine;

public class EliteEnemyHandler : MonoBehaviour
{
    private HealthHandler _healthHandler;
    private AttackHandler _attackHandler;

    private Material _initialMaterial;

    private GameObject eliteEffect;

    private float _damageMultiplier = 3;
    private float _healthMultiplier = 10;

    public float ScaleModifier = 1.75f;

    private static readonly int movementSpeedAnimatorHash = Animator.StringToHash("MovementSpeed");
    private bool _scaleRestarted;

    private Animator _animator;

    /// <summary>
    /// Undoes the enlargement early; the flag stops OnDisable from dividing the scale a second
    /// time.
    /// </summary>
    public void restartScale()
    {
        changeScale(1 / ScaleModifier);
        _scaleRestarted = true;
    }
    private void OnEnable()
    {
        _healthHandler = GetComponent<HealthHandler>();
        _animator = GetComponent<Animator>();
        _scaleRestarted = false;
        changeScale(ScaleModifier);
        LevelInfo.Instance.register(gameObject);
        
        
        float eliteHealthDifficultyMultiplier = GameData.Instance.getEliteHealthDifficultyMultiplier();
        _healthHandler.setMaxHealth((int)(_healthHandler.getMaxHealth() * eliteHealthDifficultyMultiplier));
        
        // At the default 1.75 this sets MovementSpeed to about 0.57.
        _animator.SetFloat(movementSpeedAnimatorHash, 1 / ScaleModifier);

        var attackHandler = GetComponent<AIAttackHandler>();
        if (attackHandler)
        {
            float eliteDamageDifficultyMultiplier = GameData.Instance.getEliteDamageDifficultyMultiplier();
            float damageDifficultyMultiplier = GameData.Instance.getDamageDifficultyMultiplier();
            attackHandler.SetDifficultyDamageMultiplier(damageDifficultyMultiplier * eliteDamageDifficultyMultiplier);
        }

        _initialMaterial = GetComponentInChildren<Renderer>().material;
        GetComponentInChildren<Renderer>().material = Instantiate(Resources.Load("EliteMaterial") as Material);

        eliteEffect = Instantiate(Resources.Load("Effects/Particles/VFX_Elite_MagicAura_A", typeof(GameObject))) as GameObject;
        eliteEffect.transform.position = transform.position;
        eliteEffect.transform.position += Vector3.up * 0.4f;
        eliteEffect.transform.parent = transform;
    }

    protected virtual void OnDisable()
    {
        if (!_scaleRestarted)
        {
            changeScale(1 / ScaleModifier);
        }
        _animator.SetFloat(movementSpeedAnimatorHash, 1);
        
        GetComponentInChildren<Renderer>(true).material = _initialMaterial;

        Destroy(eliteEffect);
        Destroy(this);
    }

    /// <summary>
    /// BoxCollider size and center are in local space, so dividing their y by the factor keeps the
    /// collider's world height and centre height while x and z grow. At 1.75, a height of 2 becomes
    /// about 1.14 locally, still 2 in the world.
    /// </summary>
    private void changeScale(float scale)
    {
        transform.localScale *= scale;
        var boxCollider = GetComponent<BoxCollider>();
        if (boxCollider)
        {
            boxCollider.size = new Vector3(boxCollider.size.x, boxCollider.size.y / scale, boxCollider.size.z);
            boxCollider.center = new Vector3(boxCollider.center.x, boxCollider.center.y / scale, boxCollider.center.z);
        }
    }
}

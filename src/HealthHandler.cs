/*
 * Tracks one object's health and applies incoming damage, with hit flashes, stacked floating
 * damage numbers, timed invulnerability and death handling. getHit is the main entry point: it
 * lets onHitAction change the damage, plays hit feedback, applies the stun multiplier and god
 * mode, clamps health between _minHealth and the maximum, and on reaching zero records the fatal
 * hit and runs either kill or onDeath. reset restores full health and display state so that pooled
 * objects can be reused. Update removes expired god-mode entries and advances the damage text, and
 * LateUpdate shows or hides the bar and decays the hit rotation.
 */
#pragma warning disable 0649
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Events;

public class HealthHandler : MonoBehaviour,  IResetable {

    public HealthType type;
    public float healthBase;
    public bool healthScalesWithDifficulty;
    /// <summary>
    /// Awake and reset overwrite this with getInitialHealth, and only encryptedMaxHealth is read
    /// after that.
    /// </summary>
    [Tooltip("This value will be calculated from minDifficultyHealth and maxDifficulty health based on current planet level.")]
    public int maxHealth;
    [Tooltip("Must be assigned if displayDamageText or hideBarAtFullHealth is true." )]
    public GameObject healthBarRoot;
    [Tooltip("Drag the filled image assigned as the health bar here.")]
    public HealthBar healthBar;
    [Tooltip("If this sound is set, it will be played instead of the default bullet hit sound. !!Setting this to NONE will still play a sound!!")]
    public SoundIds bulletHitSound;
    /// <summary>
    /// Used only when bulletHitSound is SOUND_NONE and the event has persistent listeners assigned
    /// in the inspector.
    /// </summary>
    public UnityEvent BulletHitSoundMethodToCall;
    public SoundIds meleeHitSound;
    public UnityEvent MeleeHitSoundMethodToCall;
    public bool displayDamage;
    [Tooltip("healthBarRoot must be assigned for this to work.")]
    public bool hideBarAtFullHealth;
    [Tooltip("If enabled, HealthHandler will set this object inactive and display deathEffect. If disabled, set this object inactive manually after isDead() returns true.")]
    public bool useGenericDeath;

    public float displayDamageYOffset = 0.5f;
    public bool hideHealthBarOnDeath = true;

    private GameObject DeathEffectObject;
    public PoolIds deathEffect;
    public PoolIds PooledZombieExplosion = PoolIds.POOLED_PLAIN_ZOMBIE_EXPLOSION;
    public float deathEffectScale = 1f;
    public SoundIds BasicDeathSound = SoundIds.SOUND_NONE;
    public SoundIds AdditionalDeathSound = SoundIds.SOUND_NONE;
    public delegate void DeathCallback(GameObject gameObject);

    /// <summary>
    /// damage is passed by ref, so a handler can raise, lower or zero the damage before getHit
    /// applies it.
    /// </summary>
    public delegate void OnHitDelegate(GameObject gameObject, ref float damage);
    public event OnHitDelegate onHitAction;

    public AttackedCallback attackedCallback;

    public ParticleSystem hitParticleEffect;
    [Tooltip("Optional. This transform will be randomly rotated when character is hit.")]
    public Transform hitAnimationBone;
    public float hitRotationAmount;
    public Vector3 hitRotationAxis;
    /// <summary>
    /// Set to hitRotationAmount on a hit and decayed toward zero in LateUpdate.
    /// </summary>
    protected float _hitRotation;

    private StatusEffectHandler _effectHandler;

    /// <summary>
    /// Stays null until the first callback is added; onDeath and OnDisable set it back to null, so
    /// callbacks fire at most once per life.
    /// </summary>
    private List<DeathCallback> _onDeathCallbacks = null;
    private SimpleCallback onDisableCallback = null;

    [Tooltip("Set this if force should be applied to the hit body")]
    public Rigidbody affectedBody;

    public Skill healthIncreaseSkill;

    public float StunModeHitDamageMultiplier { 
        get { return InStunModeHitDamageMultiplier; }
        set { InStunModeHitDamageMultiplier = value; }
    }
    private float InStunModeHitDamageMultiplier =1f;

    /// <summary>
    /// Holds the integer maximum as an ObscuredFloat; getMaxHealth truncates it back to int.
    /// </summary>
    public ObscuredFloat encryptedMaxHealth;
    protected ObscuredFloat _health;
    /// <summary>
    /// isDead returns false until Start has run, even while health is zero.
    /// </summary>
    private bool _hasStarted = false;

    private float _hitEffectTimestamp;
    
    private Animator _animator;
    private int _gotHitAnimationId;
    
    public Color hitColor;
    protected Color _color;
    protected Renderer _renderer;
    protected Collider _collider;
    protected MaterialPropertyBlock _materialBlock;
    private int _colorId;

    private List<GodModeTimedElement> _godModeTimedElements = new List<GodModeTimedElement> ();
    private bool _godMode;

    /// <summary>
    /// Floor for health in getHit; at its default of zero it does not stop death.
    /// </summary>
    private float _minHealth;

    private float _totalDamageFromGear;
    private float _totalDamage;

    private WeaponIds fatalHitWeaponId = WeaponIds.NOT_SET;
    private string fatalHitSourceStringId = "";
    private string fatalHitSource = "";
    private Vector3 fatalHitVector = Vector3.zero;

    private FloatingTextDisplayer _damageFloatingText = null;
    /// <summary>
    /// Damage summed across hits since the current floating text started; displayStackedDamage
    /// shows it and clears it.
    /// </summary>
    private float _damageToDisplay = 0f;
    private float _damageToDisplayYOffset = 0f;
    private string _damageToDisplaySource = "";
    private float _damageTimestamp;
    /// <summary>
    /// Throttles text updates to one every 0.2 seconds.
    /// </summary>
    private float _displayNextDamageTime;
    /// <summary>
    /// Set to -1 when a text is released, so the next stack never matches it and is shown.
    /// </summary>
    private float _lastDisplayedDamage;
    public bool isLastDamageFromPlayer = false;

    private LevelController levelController;

    public BurnableAdvanced burner;
    
    protected virtual void Awake() {
        if(ObvaTixGameConfigs.mode == GameMode.PracticeMode) {
            maxHealth = 30;
        }
        // reset, called below, replaces this value with getInitialHealth.
        encryptedMaxHealth = maxHealth;
        if (healthBar)
        {
            healthBar.InitializeStartWidths();
        }
        // reset runs before _renderer and _materialBlock are fetched, so its colour reset only
        // takes effect on later calls.
        reset();
        _effectHandler = GetComponent<StatusEffectHandler>();
        _renderer = GetComponentInChildren<Renderer>();
        _collider = GetComponent<Collider>();
        _colorId = Shader.PropertyToID("_HitColor");
        _color = Color.white;
        _materialBlock = new MaterialPropertyBlock();
        levelController = LevelController.Instance;

        _animator = GetComponent<Animator>();
        if (_animator)
        {
            _gotHitAnimationId = Animator.StringToHash("GotHit");
        }
    }

    protected virtual void Start() {
        _hasStarted = true;
        if(LevelInfo.Instance != null) {
            LevelInfo.Instance.register(gameObject);
        }
    }

    /// <summary>
    /// Duplicate delegates are ignored, so each callback runs once per death.
    /// </summary>
    public void addOnDeathCallback(DeathCallback callback) {
        if (_onDeathCallbacks == null) {
            _onDeathCallbacks = new List<DeathCallback>();
        }
        if (_onDeathCallbacks.Contains(callback)) {
            return;
        }
        _onDeathCallbacks.Add(callback);
    }

    /// <summary>
    /// Multicast delegate with no duplicate check: adding the same method twice invokes it twice.
    /// </summary>
    public void addOnDisableCallback(SimpleCallback callback) {
        onDisableCallback += callback;
    }
    public void AddOnHitCallback(OnHitDelegate callback) {
        onHitAction += callback;
    }

    public string GetFatalHitSource() { return fatalHitSource; }
    public void removeOnDeathCallbacks() {
        _onDeathCallbacks = null;
    }

    public void removeOnDeathCallback(DeathCallback callback) {
        if (_onDeathCallbacks == null) {
            return;
        }
        if (!_onDeathCallbacks.Contains(callback)) {
            return;
        }
        _onDeathCallbacks.Remove(callback);
    }

    /// <summary>
    /// Truncates to int and refills health; for example a 100 maximum with modifier 1.25 gives 125
    /// health.
    /// </summary>
    public void increaseMaxHealth(float modifier) {
        encryptedMaxHealth = (int)(getMaxHealth() * modifier);
        _health = getMaxHealth();
    }

    /// <summary>
    /// Refills health to the new maximum and syncs the bar when one is assigned.
    /// </summary>
    public void setMaxHealth(int health) {
        encryptedMaxHealth = health;
        _health = getMaxHealth();
        if (!healthBar)
        {
            return;
        }
        healthBar.SetMaxHealth(getMaxHealth());
        healthBar.SetActualHealth(_health);
    }

    /// <summary>
    /// The skill value is divided by healthBase and multiplied back, so with a skill the result is
    /// the skill value times the difficulty factor. Example: healthBase 100 and difficulty 1.5 give
    /// 150; with a skill value of 120 they give 100 × 1.5 × 1.2 = 180.
    /// </summary>
    public virtual int getInitialHealth()
    {
        float hardcoreMult = 1.0f;
        if (healthScalesWithDifficulty) {
            hardcoreMult = GameData.Instance.getHealthDifficultyMultiplier();
        }

        float healthMult = 1.0f;
        if (healthIncreaseSkill) {
            healthMult = GameData.Instance.getSkillValue(healthIncreaseSkill.Id, 0, GameData.Instance.getSkills().ArmourIncreaseUpgrade) / healthBase;
        }

        return Mathf.RoundToInt(healthBase * hardcoreMult * healthMult);
    }

    /// <summary>
    /// The return value tells the caller whether a custom sound played, so it can fall back to a
    /// default sound when it gets false.
    /// </summary>
    public bool playBulletHitSound() {
        if (bulletHitSound != SoundIds.SOUND_NONE) {
            AudioManager.Instance.playSoundAtPosition(bulletHitSound, gameObject.transform.position, 7.5f, 40f);
            return true;
        }
        if (BulletHitSoundMethodToCall.GetPersistentEventCount() > 0)
        {
            BulletHitSoundMethodToCall.Invoke();
            return true;
        }
        return false;
    }

    public void playMeleeHitSound() {
        if (meleeHitSound != SoundIds.SOUND_NONE)
        {
            AudioManager.Instance.playSoundAtPosition(meleeHitSound, gameObject.transform.position, 7.5f, 40f);
        }
        else if (MeleeHitSoundMethodToCall.GetPersistentEventCount() > 0) { 
            MeleeHitSoundMethodToCall.Invoke();
        }
    }

    /// <summary>
    /// Restores full health and clears the damage display and counters so that a pooled object
    /// starts fresh.
    /// </summary>
    public virtual void reset() {
        _damageFloatingText = null;
        _damageToDisplay = 0f;
        _damageTimestamp = 0f;
        _displayNextDamageTime = Time.time;
        _lastDisplayedDamage = 0f;
        setMaxHealth(getInitialHealth());
        // When both flags are set, the bar is active after this method; LateUpdate then hides it
        // while health is full.
        if (hideBarAtFullHealth && healthBarRoot) {
            healthBarRoot.SetActive(false);
        }
        if (hideHealthBarOnDeath && healthBarRoot)
        {
            healthBarRoot.SetActive(true);
        }
        _totalDamageFromGear = 0f;
        _totalDamage = 0f;
        if (_renderer != null && _materialBlock != null) {
            _color = Color.white;
        }
        InStunModeHitDamageMultiplier = 1f;

        if (hitParticleEffect) {
            hitParticleEffect.Stop();
        }

        if (burner != null) {
            burner.RestoreMaterials();
        }
    }

    /// <summary>
    /// Updates only the bar's current value and skips the min/max clamping that getHit applies.
    /// </summary>
    public void setHealth(float health) {
        _health = health;
        if (healthBar) {
            healthBar.SetActualHealth(health);
        }
    }

    public float getHealth() {
        return _health;
    }

    public int getMaxHealth() {
        return (int)(float)encryptedMaxHealth;
    }

    /// <summary>
    /// Returns 0 instead of dividing when the maximum is zero or below.
    /// </summary>
    public float getHealthPercentage() {
        if (getMaxHealth() > 0) {
            return getHealth() / getMaxHealth();
        }
        return 0.0f;
    }

    public void setMinHealth(float minHealth) {
        _minHealth = minHealth;
    }

    public float getTotalDamageFromGear() {
        return _totalDamageFromGear;
    }

    public float getTotalDamage() {
        return _totalDamage;
    }

    /// <summary>
    /// Shows accumulated damage in one pooled floating text. A new text uses size multiplier 2.25
    /// and later updates use 0.55. Updates happen only when the total changed and 0.2 seconds have
    /// passed, unless forced. The text is released to float away after 0.5 seconds without new
    /// damage, or immediately when forced.
    /// </summary>
    private void displayStackedDamage(bool forceDisplay) {
        if(_damageToDisplay <= 0f) {
            return;
        }

        if ((forceDisplay || (_lastDisplayedDamage != _damageToDisplay && Time.time >= _displayNextDamageTime))) {

            float multiplier = _damageFloatingText == null ? 2.25f : 0.55f;

            if (_damageFloatingText == null) {
                GameObject go = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_FLOATING_TEXT_DISPLAYER);
                _damageFloatingText = go.GetComponent<FloatingTextDisplayer>();
            }

            Color textColor = Color.red;
            if(_damageToDisplaySource == "STATUS_EFFECT_FROZEN") {
                textColor = Color.cyan;
            }

            // Shown as tenths of a unit, at least 1: 0.34 damage shows 3, and 0.02 rounds to 0 and
            // shows 1.
            int textValue = Mathf.Max(1, Mathf.RoundToInt(_damageToDisplay * 10f));

            _damageFloatingText.ShowText(transform.position + (Vector3.up * _damageToDisplayYOffset), NumberToStringPool.Get[textValue], textColor, false, 0.75f, multiplier);
            _displayNextDamageTime = Time.time + 0.2f;
            _lastDisplayedDamage = _damageToDisplay;

        }

        if (forceDisplay || Time.time > _damageTimestamp + 0.5f) {
            if (_damageFloatingText) {
                _damageFloatingText.StartFloating();
                _damageFloatingText = null;
                _lastDisplayedDamage = -1f;
            }
            _damageToDisplay = 0f;
        }
    }

    /// <summary>
    /// Ignored once dead or while the level is not running. Negative damage heals, because the
    /// god-mode check zeroes only non-negative values and health is capped at the maximum.
    /// </summary>
    public virtual void getHit(Vector3 force, float damage, DamageType damageType, GameObject attacker, bool isDamageFromGear = false, string sourceId = "", WeaponIds weaponId = WeaponIds.NOT_SET) {

        if(isDead() || !levelController.gameRunning) {
            return;
        }

        if(gameObject == LevelController.Instance.player) {
            GameData.Instance.increaseSessionPlayerGotHitCount();
        }

        // Runs before any other processing, so handlers see the raw damage and can change
        // everything that follows.
        onHitAction?.Invoke(attacker, ref damage);

        isLastDamageFromPlayer = attacker == LevelController.Instance.player && !isDamageFromGear;

        // The flash and rotation restart at most once every 0.25 seconds, and poison ticks never
        // trigger them.
        if (damage > 0f && Time.time - _hitEffectTimestamp > 0.25f && damageType != DamageType.TYPE_POISON) {
            _color = hitColor;
            _hitRotation = hitRotationAmount;
            _hitEffectTimestamp = Time.time;
        }

        if (damage > 0f) {
            if (hitParticleEffect) {
                hitParticleEffect.Play();
            }
            if (_animator) {
                _animator.SetTrigger(_gotHitAnimationId);
            }
            
        }

        // Applied after the hit feedback, so feedback depends on the pre-multiplier damage; with
        // health 50, damage 10 and multiplier 2, health drops to 30.
        damage *= InStunModeHitDamageMultiplier;

        if (attackedCallback != null && damageType != DamageType.TYPE_AOE) {
            attackedCallback(attacker);

        }

        // The shown total includes the stun multiplier but is added before god mode zeroes the
        // damage.
        if (displayDamage) {
            _damageToDisplayYOffset = displayDamageYOffset + _collider.bounds.extents.y * 2.5f;
            _damageTimestamp = Time.time;
            _damageToDisplay += damage;
            _damageToDisplaySource = sourceId;
        }
        
        if (_godMode && damage >= 0f) {
            damage = 0f;
        }

        float healthBeforeDamage = _health;

        // In practice mode a hit on the player removes a flat 0.1 health whatever the damage,
        // while the damage totals below still count the full amount.
        if(ObvaTixGameConfigs.mode == GameMode.PracticeMode && gameObject == LevelController.Instance.player && damage >= 0f) {
            _health -= 0.1f;
        }
        else {
            _health -= damage;
        }

        if (_health > getMaxHealth()) {
            _health = getMaxHealth();
        }
        if (_health < _minHealth) {
            _health = _minHealth;
        }
        // The bar receives the actual change after clamping, which is positive for damage and
        // negative for healing.
        if(healthBar && healthBeforeDamage != _health) {
            healthBar.ChangeHealth(healthBeforeDamage - _health);
        }

        if(damage > 0f) {
            _totalDamage += damage;
            if (isDamageFromGear) {
                _totalDamageFromGear += damage;
            }
        }

        if (_health <= 0f) {

            EliteEnemyHandler elite = GetComponent<EliteEnemyHandler>();
            if (elite)
            {
                elite.restartScale();
            }

            _health = 0f;

            if(healthBarRoot && hideHealthBarOnDeath) {
                healthBarRoot.gameObject.SetActive(false);
            }
            fatalHitWeaponId = weaponId;
            fatalHitSource = sourceId;
            fatalHitVector = force;

            // Gear hits are credited to their sourceId, and other hits to the player's currently
            // active weapon.
            string usedHitSourceStringId = isDamageFromGear ? sourceId : GameData.Instance.getActiveWeapon().id.ToString();
            fatalHitSourceStringId = usedHitSourceStringId;

            // When the chosen id is empty, the attacker's AttackIdentifier provides the stored id,
            // but the event below still receives the empty string.
            if(usedHitSourceStringId == "") {
                AttackIdentifier attackIdentifier = attacker.GetComponent<AttackIdentifier>();
                if(attackIdentifier != null) {
                    fatalHitSourceStringId = attackIdentifier.AttackSkillId.Id;
                }
            }

            // kill runs onDeath itself and also plays effects and deactivates the object; without
            // generic death only the callbacks and sounds run.
            if (useGenericDeath) {
                kill();
            } else {
                onDeath();
            }
            
            if(type == HealthType.TYPE_HOSTILE) {
                LevelController.Instance.onEnemyDeath?.Invoke(gameObject, attacker, usedHitSourceStringId, isDamageFromGear);
            }
        }
    }

    protected virtual float getStaggerChance() {
        return 0.0f;
    }

    public bool hasTakenDamage() {
        return _health < getMaxHealth();
    }

    /// <summary>
    /// Plays the death effects and shuts down movement and AI. When a burner is present,
    /// deactivation waits for the burn to finish, and the AI, collider and bar are re-enabled on
    /// the inactive object so that it can come back from the pool ready to use.
    /// </summary>
    public void kill() {
        onDeath();

        if (deathEffect != PoolIds.POOLED_UNNASSIGNED) {
            GameObject deathEffect = ListConfig<PoolSpecs, PoolIds>.getFromPool(this.deathEffect);
            if (deathEffect) {
                // The effect is placed at ground height 0.1 under the object.
                deathEffect.transform.position = new Vector3(transform.position.x, 0.1f, transform.position.z); ;
                if (deathEffectScale != 1f)
                {
                    ScaleableEffect scaleableEffect = deathEffect.GetComponent<ScaleableEffect>();
                    if (scaleableEffect)
                    {
                        scaleableEffect.setScale(deathEffectScale);
                    }
                }
            }
        }

        GameObject zombieExplosion = ListConfig<PoolSpecs, PoolIds>.getFromPool(PooledZombieExplosion);
        if (zombieExplosion)
        {
            zombieExplosion.transform.position = transform.position;
            AddExplosionForce explosion = zombieExplosion.GetComponent<AddExplosionForce>();
            if (explosion)
            {
                explosion.SetFatalHitPower(fatalHitVector, fatalHitSource, fatalHitWeaponId);
                var elite = GetComponent<EliteEnemyHandler>();
                if (elite)
                {
                    zombieExplosion.transform.localScale = zombieExplosion.transform.localScale * elite.ScaleModifier;
                }
            }
        }

        // Clears all hit listeners, so they must be added again after the object is reused.
        onHitAction = null;

        if (healthBarRoot) {
            healthBarRoot.SetActive(false);
        }
        _collider.enabled = false;
        UnityEngine.AI.NavMeshAgent agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
        if(agent != null) {
            agent.enabled = false;
        }
        AIAttackHandler ai = GetComponent<AIAttackHandler>();
        if (ai != null) {
            ai.enabled = false;
        }
        AIController aic = GetComponent<AIController>();
        if (aic != null) {
            aic.enabled = false;
        }
        ChaseAIAction caa = GetComponent<ChaseAIAction>();
        if (caa != null) {
            caa.enabled = false;
        }
        if (_animator) {
            _animator.Play("Die");
        }
        if (burner != null)
        {
            burner.Burn(() => {

                gameObject.SetActive(false);
                burner.Show(1f);
                if (ai != null)
                {
                    ai.enabled = true;
                }
                if (aic != null)
                {
                    aic.enabled = true;
                }
                if (caa != null)
                {
                    caa.enabled = true;
                }
                _collider.enabled = true;
                if (healthBarRoot)
                {
                    healthBarRoot.SetActive(true);
                }
            }, 1f);
        }
        else {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Flushes pending damage text and clears both callback lists, so listeners must register again
    /// after each reactivation. The disable callback is skipped while a transition is running.
    /// </summary>
    private void OnDisable() {
        if (displayDamage) {
            displayStackedDamage(true);
        }
        if(_damageFloatingText != null) {
            _damageFloatingText.StartFloating();
        }
        if (onDisableCallback != null && !TransitionManager.Instance.isTransitioning()) {
            onDisableCallback.Invoke();
        }
        onDisableCallback = null;
        _onDeathCallbacks = null;
    }

    /// <summary>
    /// Callbacks run in the order they were added, then the list is dropped so that a later death
    /// does not repeat them.
    /// </summary>
    private void onDeath() {
        for (int i = 0; _onDeathCallbacks != null && i < _onDeathCallbacks.Count; i++) {
            _onDeathCallbacks[i](gameObject);
        }
        _onDeathCallbacks = null;

        if (BasicDeathSound != SoundIds.SOUND_NONE) {
            AudioManager.Instance.playSoundAtPosition(BasicDeathSound, gameObject.transform.position, 7.5f, 40f);
        }

        if (AdditionalDeathSound != SoundIds.SOUND_NONE) {
            AudioManager.Instance.playSoundAtPosition(AdditionalDeathSound, gameObject.transform.position, 7.5f, 40f);
        }
    }

    /// <summary>
    /// Health at or below zero counts as dead only after Start has run.
    /// </summary>
    public bool isDead() {
        if (_health <= 0 && _hasStarted) {
            return true;
        }
        return false;
    }

    public WeaponIds getFatalHitWeaponId()
    {
        return fatalHitWeaponId;
    }

    public string getFatalHitSourceStringId()
    {
        return fatalHitSourceStringId;
    }

    /// <summary>
    /// Reflects the list as of the last pruning, which happens in Update or in SetGodMode.
    /// </summary>
    public bool isGodModeActive()
    {
        return _godModeTimedElements.Count > 0;
    }

    /// <summary>
    /// Each id is a separate invulnerability source, and god mode stays on while any source
    /// remains. A timeAmount of zero or less gives end time -1, which never expires until it is
    /// disabled. Example: enabling "shield" for 3 seconds at time 10 sets its end to 13, and
    /// enabling the same id again replaces that end time.
    /// </summary>
    public void SetGodMode(bool enable, string id, float timeAmount = -1f)
    {
        float endTime = (timeAmount > 0) ? Time.time + timeAmount : -1f;
        int activeIndex = _godModeTimedElements.FindIndex(x => x.ElementId == id);
        if (activeIndex >= 0)
        {
            if (enable)
            {
                _godModeTimedElements[activeIndex].EndTime = endTime;
            }
            else
            {
                _godModeTimedElements.RemoveAt(activeIndex);
            }
        }
        else if (enable)
        {
            _godModeTimedElements.Add(new GodModeTimedElement(id, endTime));
        }
        GodModeCheck();
    }

    public bool getGodMode() {
        return _godMode;
    }

    /// <summary>
    /// Iterates backwards so that RemoveAt does not skip entries.
    /// </summary>
    private void GodModeCheck()
    {
        for (int i = _godModeTimedElements.Count - 1; i >= 0; i--)
        {
            if (_godModeTimedElements[i].EndTime > 0 && Time.time >= _godModeTimedElements[i].EndTime)
            {
                _godModeTimedElements.RemoveAt(i);
            }
        }

        _godMode = _godModeTimedElements.Count > 0;
    }

    protected virtual void Update() {
        GodModeCheck();
        if (displayDamage) {
            displayStackedDamage(false);
        }

    }

    void LateUpdate() {
        if(hideBarAtFullHealth && healthBarRoot != null) {
            if(_health == getMaxHealth() && healthBarRoot.activeInHierarchy) {
                healthBarRoot.SetActive(false);
            }
            else if(_health < getMaxHealth() && !healthBarRoot.activeInHierarchy) {
                if(!isDead())
                {
                    healthBarRoot.SetActive(true);
                }
                else
                {
                    healthBarRoot.SetActive(false);
                }

            }
        }

        // Uses unscaled time, so the wobble decays even when the game is paused or slowed.
        _hitRotation = Mathf.Lerp(_hitRotation, 0f, Time.unscaledDeltaTime * 5f);

        // Rotate adds to the current rotation each frame, so the bone turns by the decaying amount
        // every frame and is not set to an absolute angle.
        if (hitAnimationBone && !_effectHandler.isEffectActive(StatusEffectIds.STATUS_FROZEN)) {
                hitAnimationBone.Rotate(hitRotationAxis.x * _hitRotation, hitRotationAxis.y * _hitRotation, hitRotationAxis.z * _hitRotation);
        }
    }

    void OnDestroy() {
        if(LevelInfo.Instance) {
            LevelInfo.Instance.remove(gameObject);
        }
    }
}

/// <summary>
/// An EndTime of -1 means the entry never expires on its own.
/// </summary>
public class GodModeTimedElement
{
    public string ElementId;
    public float EndTime = -1f;

    public GodModeTimedElement(string id, float endTime)
    {
        ElementId = id;
        EndTime = endTime;
    }
}

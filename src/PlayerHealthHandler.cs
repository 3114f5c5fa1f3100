/*
 * Manages the player's health on top of HealthHandler. Awake turns skill values into a
 * regeneration fraction and a life-leech fraction, and both become heals by calling getHit with
 * negative damage, the same entry point enemies use to hurt the player. getHit adds player-only
 * reactions before passing the hit to the base class: melee hit sounds, blood particles and a
 * timer that stops them. Each frame Update also drives the red vignette from either an external
 * hit intensity or the health fraction, plays a one-time low-health voice line and records the
 * lowest health fraction in GameData. On death it shows blood at the body and, through a
 * coroutine, a puddle on the ground, which reset clears again.
 */
using System.Collections;
using UnityEngine;
using ThirdPerson = UnityStandardAssets.Characters.ThirdPerson;

public class PlayerHealthHandler : HealthHandler
{
    public int autoHealTickRate;
    public bool isBloodDeathEffectVisible;
    public float fatalDamage;
    public Collider bodyPosition;
    public UnityEngine.ParticleSystem deathBloodEffect;
    public UnityEngine.ParticleSystem deathBloodPuddle;
    public UnityEngine.ParticleSystem hitBloodEffect;

    [Header("Body Hit Sound")]
    public AudioSourceAndClips BodyHitAudioSourceAndClips;
    private int lastBodyHitSoundId;
    private int nextBodyHitSoundId;

    [Header("Body Hit Sound From Melee Attack")]
    public AudioSourceAndClips BodyHitFromMeleeAudioSourceAndClips;
    private int lastBodyHitFromMeleeSoundId;
    private int nextBodyHitFromMeleeSoundId;

    [HideInInspector]
    public Vector3 fatalDamageDirection;
    protected Material _material;

    private float _healTimestamp;
    private bool _soundPlayed;
    private bool _setBloodOnce;

    private float _underAttackStamp;

    private float _passiveHealthRegenPercentage;
    private float _passiveDamageReturnPercentage;
    private float _passiveLifeLeechValue;

    private Coroutine _showBloodPuddleCoroutine;

    private ThirdPerson.ThirdPersonCharacter _character;
    private bool _showLowHPEffect = true;

    private UnityEngine.UI.Image _gameHitCameraEffect;
    private Color _hitCameraEffectColor;
    private SkinnedMeshRenderer _playerRenderer;
    private float _hitEffectIntensity;
    private float _healthPercentage;
        
    protected override void Awake()
    {
        base.Awake();
        PioneerSkills pioneerSkills = GameData.Instance.getSkills();
        // Twice the maximum health, e.g. 150 gives 300.
        fatalDamage = getMaxHealth() * 2;
        _healTimestamp = Time.time;
        _soundPlayed = false;
        // Puts the last under-attack time far in the past, so the first positive hit passes the 10
        // second check in getHit.
        _underAttackStamp = -1000;
        _materialBlock = null;
        _character = GetComponent<ThirdPerson.ThirdPersonCharacter>();
        _gameHitCameraEffect = GameObject.Find("VignetteEffect").GetComponent<UnityEngine.UI.Image>();
        _hitCameraEffectColor = new Color(1f, 0, 0, 0);

        // Skill values are percentages; dividing by 100 gives the fraction of maximum health
        // healed per tick in Update, e.g. 5 becomes 0.05.
        _passiveHealthRegenPercentage = GameData.Instance.getSelectedCharacterSkillValue(pioneerSkills.HealthRegenerationUpgrade) / 100f;
        _passiveDamageReturnPercentage = 0;
        _passiveLifeLeechValue = GameData.Instance.getSelectedCharacterSkillValue(pioneerSkills.LifeLeechUpgrade) / 100f;
        // Subscribes only when the leech is positive, so without the skill enemy deaths trigger no
        // callback here.
        if (_passiveLifeLeechValue > 0f)
        {
            LevelController.Instance.onEnemyDeath += activateLifeLeech;
        }
    }

    /// <summary>
    /// Health is the health skill value scaled by the global boost and truncated to an int: a skill
    /// value of 100 with playerHPBoost 0.25 gives (int)(100 * 1.25) = 125.
    /// </summary>
    public override int getInitialHealth()
    {
        PioneerSkills pioneerSkills = GameData.Instance.getSkills();
        float bonusFromBase = GameData.Instance.getSelectedCharacterSkillValue(pioneerSkills.IncreasedHealthUpgrade);
        float percentageBonus = 1f + GameData.Instance.playerHPBoost;
        return (int)(bonusFromBase * percentageBonus);
    }

    public void PlayBodyHitSound()
    {
        // The ids go by reference so PlaySound can advance the clip choice and remember the last
        // one between calls; melee hits keep their own pair.
        AudioSourceAndClips.PlaySound(BodyHitAudioSourceAndClips, ref nextBodyHitSoundId, ref lastBodyHitSoundId);
    }

    public void PlayBodyHitSoundFromMelee()
    {
        AudioSourceAndClips.PlaySound(BodyHitFromMeleeAudioSourceAndClips, ref nextBodyHitFromMeleeSoundId, ref lastBodyHitFromMeleeSoundId);
    }

	protected override void Start()
    {
        base.Start();

        this._playerRenderer = this.GetComponentInChildren<SkinnedMeshRenderer>();
        _material = _playerRenderer.GetComponentInChildren<Renderer>().material;
    }

    public override void reset() 
    {
        // Stops a pending puddle coroutine and clears _setBloodOnce, so after the next death
        // Update can start a new puddle; the death effects stay hidden and stopped until then.
        base.reset();

        if (_showBloodPuddleCoroutine != null)
        {
            StopCoroutine(_showBloodPuddleCoroutine);
            _showBloodPuddleCoroutine = null;
        }

        _setBloodOnce = false;
        deathBloodEffect.gameObject.SetActive(false);
        deathBloodPuddle.gameObject.SetActive(false);

        hitBloodEffect.Stop();
        deathBloodEffect.Stop();
        deathBloodPuddle.Stop();
    }
	
	protected override void Update()
    {
        base.Update();

        // A regeneration tick runs once more than autoHealTickRate seconds have passed, and the
        // timestamp is refreshed even when there is nothing to heal. With regen 0.05 and max
        // health 200, each tick heals 10.
        if (Time.time - _healTimestamp > autoHealTickRate)
        {
            float tickHealthPercentage = _passiveHealthRegenPercentage;
            _healTimestamp = Time.time;
            if (tickHealthPercentage > 0)
            {
                // Var -maxhealth * xxx is the damage given. It's a negative value, because the "get damage" functionality is used to heal. 
                getHit(Vector3.zero, -getMaxHealth() * tickHealthPercentage, DamageType.TYPE_HEAL, null);
            }

        }

        // While dead, the blood burst follows the body collider every frame, and the puddle
        // coroutine starts only once: the stored handle blocks repeats while it runs, and
        // _setBloodOnce after it has placed the puddle.
        if (isDead() == true)
        {
            healthBarRoot.SetActive(false);

            if ((isBloodDeathEffectVisible == true) && (GameData.Instance.GetPlayerBloodVisible() == true))
            {
                deathBloodEffect.gameObject.SetActive(true);
                deathBloodEffect.transform.position = bodyPosition.transform.position;

                if (_setBloodOnce == false && _showBloodPuddleCoroutine == null)
                {
                    _showBloodPuddleCoroutine = StartCoroutine(ShowBloodPuddle());
                }
            }
        }

        if (_showLowHPEffect == true)
        {
            _healthPercentage = _health / (float)getMaxHealth();

            // Shows or hides the vignette from the alpha computed last frame, so the image
            // switches one frame after its alpha changes.
            if (_hitCameraEffectColor.a == 0)
            {
                _gameHitCameraEffect.gameObject.SetActive(false);
            }
            else
            {
                _gameHitCameraEffect.gameObject.SetActive(true);
            }

            // An intensity set through setHitEffectIntensity overrides the health tint. Otherwise
            // below 30% health alpha is 0.5 minus the fraction: 0.15 gives 0.35, 0.29 gives 0.21,
            // and at 0.3 or above it drops to 0.
            if (_hitEffectIntensity > 0)
            {
                _hitCameraEffectColor.a = _hitEffectIntensity;
            }
            else
            {
                if (_healthPercentage < 0.3f)
                {
                    _hitCameraEffectColor.a = 0.5f - _healthPercentage;
                }
                else
                {
                    _hitCameraEffectColor.a = 0;
                }
            }

            _gameHitCameraEffect.color = _hitCameraEffectColor;

            // Nothing in this class clears _soundPlayed, so the voice does not repeat after
            // healing.
            if (_healthPercentage < 0.2f && _soundPlayed == false)
            {
                AudioManager.Instance.playSoundAtPosition(SoundIds.SOUND_VOICE_LOW_HP, gameObject.transform.position, 7.5f, 40f);
                _soundPlayed = true;
            }
        }

        CheckLowestHP();
    }

    private IEnumerator ShowBloodPuddle()
    {
        // Waits 1.5 s of real time before the puddle appears; resetting time replays its particles
        // from the start.
        yield return CoroutineUtils.Realtime.WaitFor1500Ms;

        deathBloodPuddle.time = 0;

        deathBloodPuddle.gameObject.SetActive(true);

        // Placed at the body's x and z with y fixed at 0.
        if (_setBloodOnce == false)
        {
            var tempPos = new Vector3();
            tempPos.x = bodyPosition.transform.position.x;
            tempPos.z = bodyPosition.transform.position.z;
            tempPos.y = 0;
            
            deathBloodPuddle.transform.position = tempPos;
            _setBloodOnce = true;
        }
    }

    /// <summary>
    /// Used directly as vignette alpha in Update while above 0; setting 0 hands control back to the
    /// health-based tint.
    /// </summary>
    public void setHitEffectIntensity(float intensity)
    {
        _hitEffectIntensity = intensity;
    }

    /// <summary>
    /// Stops Update from touching the vignette and the low-health voice; nothing here turns it back
    /// on.
    /// </summary>
    public void disableLowHPEffect()
    {
        _showLowHPEffect = false;
    }

    public override void getHit(Vector3 force, float damage, DamageType type, GameObject attacker, bool isDamageFromGear = false, string sourceId = "", WeaponIds weaponId = WeaponIds.NOT_SET)
    {
        // A disabled handler ignores every hit, heals included.
        if (!enabled)
        {
            return;
        }
        fatalDamageDirection = force;

        // Positive damage from an attacker whose AIAttackHandler reports a melee attack plays the
        // melee hit sound and, when the return fraction is above 0, sends damage * fraction back
        // to that attacker.
        if (attacker != null && damage > 0)
        {
            AIAttackHandler aiAttackHandler = attacker.GetComponent<AIAttackHandler>();
            if (aiAttackHandler && aiAttackHandler.WasMeleeAttack())
            {
                if (_passiveDamageReturnPercentage > 0)
                {
                    attacker.GetComponent<HealthHandler>().getHit(Vector3.zero, damage * _passiveDamageReturnPercentage, DamageType.TYPE_DEFAULT, gameObject);
                }
                PlayBodyHitSoundFromMelee();
            }
        }

        // Blood shows only while alive, for real damage and when blood is enabled in GameData;
        // ClearHitColor stops it 200 ms later, and one such coroutine starts on every call, heals
        // included.
        if (_health > 0 && damage > 0 && GameData.Instance.GetPlayerBloodVisible() == true)
        {
            hitBloodEffect.Play();
        }
        StartCoroutine(ClearHitColor());

        // Only force, damage, type and attacker reach the base class; the other parameters take
        // their defaults there.
        base.getHit(force, damage, type, attacker);

        // The under-attack time is refreshed at most once per 10 seconds, for positive damage, and
        // only while health is above 20% or the low-health voice has already played.
        if (Time.time - _underAttackStamp > 10)
        {
            if ((_health / (float)getMaxHealth()) > 0.2f || _soundPlayed)
            {
                if (damage > 0)
                {
                    _underAttackStamp = Time.time;
                }
                
            }
        }
    }

    /// <summary>
    /// Only ever lowers the stored lowest fraction, never raises it.
    /// </summary>
    private void CheckLowestHP()
    {
        float lowestHealthPercent = GameData.Instance.getLowestHealthPercentage();
        float thisHealthPercentage = _health / (float)getMaxHealth();

        if (thisHealthPercentage < lowestHealthPercent)
        {
            GameData.Instance.setLowestHealthPercentage(thisHealthPercentage);
        }
    }

    private IEnumerator ClearHitColor()
    {
        yield return CoroutineUtils.Realtime.WaitFor200Ms;
        hitBloodEffect.Stop();
    }

    /// <summary>
    /// Heals when this player made the kill with non-gear damage: with max health 200 and leech
    /// 0.05, each such kill heals 10.
    /// </summary>
    private void activateLifeLeech(GameObject enemy, GameObject attacker, string sourceId, bool isDamageFromGear)
    {
        if (!isDamageFromGear && attacker == gameObject)
        {
            getHit(Vector3.zero, -getMaxHealth() * _passiveLifeLeechValue, DamageType.TYPE_HEAL, null);
        }
    }
}

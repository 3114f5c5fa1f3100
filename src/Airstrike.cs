/*
 * Aims a bombing run at a chosen point and, as each bomb goes off, plays a sound, hides that bomb,
 * alerts AI and damages hostiles within a radius. getSpawnPosition has to run before activate,
 * because it stores the target point that activate uses to turn the strike from the player toward
 * it. Awake subscribes one handler to each AirstrikeBombExplosion, which raises it when its object
 * is enabled. All handlers share one enemy list and the last-played clip index.
 * _suppressAirplaneAnimation is read in Awake and activate, so setting it after those run does not
 * change what they already did.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Airstrike : Activatable {

    /// <summary>
    /// Starts at -1, which no real clip index matches, so the first explosion may pick any clip.
    /// </summary>
    private int lastExplosionSoundIndex = -1; //logic to play explosion sound clips at different times

    [SerializeField]
    private float singleExplosionRadius;

    [SerializeField]
    private float singlExplosionDamge;

    /// <summary>
    /// When set, this skill replaces singlExplosionDamge as the damage source; see
    /// getExplosionDamage.
    /// </summary>
    [SerializeField] // damage boostable by skill
    private Skill damageIncreaseSkill;

    [SerializeField]
    private AirstrikeBombExplosion[] airStrikeBombExplosions;

    [SerializeField]
    private Renderer[] bombs;

    /// <summary>
    /// One list, created in Awake with capacity 20, is passed to getObjectsInArea on every
    /// explosion instead of allocating a new one each time.
    /// </summary>
    private List<ObjectInfo> _enemiesInRangeList;
    private Vector3 _manualTargetPosition;
    private AISoundSource _aiSoundSource;
    private bool _suppressHealthPointsInHealthHandler = false;
    private bool _suppressAirplaneAnimation = false;

    [Header("Audio")] //audio
    public AudioSource PlaneAudioSource; //audio source to play when the plane flys
    public AudioClip[] BombExplosionSoundClips; //clips to play when the explosion happens, every time different

    public GameObject Plane;

    public override void activate(float end) {
        // Points the strike along the line from the player to the stored target; this vector
        // includes any height difference between them.
        transform.forward = _manualTargetPosition - LevelController.Instance.player.transform.position;
        base.activate(end);
        if (!_suppressAirplaneAnimation) {
            PlaneAudioSource.Play();
            for (int i = 0; i < airStrikeBombExplosions.Length; i++) {
                bombs[i].enabled = true;
                // Each explosion's parent is set to scale zero and then tweened to full size over
                // 0.5 seconds by DOTween.
                airStrikeBombExplosions[i].gameObject.transform.parent.transform.localScale = Vector3.zero;
                airStrikeBombExplosions[i].gameObject.transform.parent.transform.DOScale(Vector3.one * 1f, 0.5f);
            }
        }
    }

    protected override void Awake() {
        base.Awake();
        if (_suppressAirplaneAnimation) {
            transform.position = LevelController.Instance.player.transform.position;
        }

        _enemiesInRangeList = new List<ObjectInfo>(20);
        _aiSoundSource = GetComponent<AISoundSource>();

        for (int i = 0; i < airStrikeBombExplosions.Length; i++) {
            // Copied into a local so each lambda captures its own renderer rather than the loop
            // variable.
            var bomb = bombs[i];
            bomb.enabled = true;
            airStrikeBombExplosions[i].OnBombExplosion += (position, objScript) => {
                int randomSoundClipIndex;
                //make sure the same clip isnt played twice (hacky, but ussable for 2 sounds)
                do {
                    randomSoundClipIndex = UnityEngine.Random.Range(0, BombExplosionSoundClips.Length);
                } while (lastExplosionSoundIndex == randomSoundClipIndex && BombExplosionSoundClips.Length > 1);

                objScript.BombExplosionAudioSource.PlayOneShot(BombExplosionSoundClips[randomSoundClipIndex]);
                bomb.enabled = false;
                lastExplosionSoundIndex = randomSoundClipIndex;
                
                if (_aiSoundSource) {
                    _aiSoundSource.GenerateAISoundSource(position);
                }

                // Gathers every object within singleExplosionRadius of this bomb's position into
                // the shared list.
                LevelInfo.Instance.getObjectsInArea(position, singleExplosionRadius, _enemiesInRangeList);

                for (int j = 0; j < _enemiesInRangeList.Count; j++) {
                    if (_enemiesInRangeList[j].healthHandler) {
                        // Only hostile health types take damage, so the player and other types
                        // inside the blast are skipped.
                        if (_enemiesInRangeList[j].healthHandler.type == HealthType.TYPE_HOSTILE) {

                            if (_suppressHealthPointsInHealthHandler) {
                                // Turns off damage numbers on that enemy's handler; nothing here
                                // turns them back on.
                                _enemiesInRangeList[j].healthHandler.displayDamage = false;
                            }
                            // Knockback points from the blast to the enemy and is scaled by 500.
                            // The hit tag becomes "AIRSTRIKE_VISUAL" when health points are
                            // suppressed.
                            Vector3 attackDirection = (_enemiesInRangeList[j].obj.transform.position - position).normalized;

                            _enemiesInRangeList[j].healthHandler.getHit(attackDirection * 500,
                                getExplosionDamage(), DamageType.TYPE_CRITICAL, null, true,
                                _suppressHealthPointsInHealthHandler ? "AIRSTRIKE_VISUAL" : "AIRSTRIKE");
                        }
                    }
                }

            };
        }

        if (_suppressAirplaneAnimation) {
            Plane.SetActive(false);
        }
    }

    public override void deactivate() {
        gameObject.SetActive(false);
    }

    public override Vector3[] getSpawnPosition(Vector3 spawnPosition, Vector3 manualTargetPosition) {
        _manualTargetPosition = manualTargetPosition;
        // Vector3.zero means no manual target, so the player's own position is used and returned
        // as the single spawn point.
        if (_manualTargetPosition == Vector3.zero) {
            _manualTargetPosition = LevelController.Instance.player.transform.position;
        }
        return new Vector3[] { _manualTargetPosition };
    }

    private float getExplosionDamage() {
        // With a damage skill assigned, the value comes from the skill's DamageIncreaseUpgrade.
        // SetSingleExplosionDamage then has no effect on damage.
        if (damageIncreaseSkill) {
            return GameData.Instance.getSkillValue(damageIncreaseSkill.Id, 0, GameData.Instance.getSkills().DamageIncreaseUpgrade);
        } else {
            return singlExplosionDamge;
        }
    }

    //alternated by heartbeat
    public void SetSingleExplosionRadius(float value) {
        singleExplosionRadius = value;
    }

    //alternated by heartbeat
    public void SetSingleExplosionDamage(float value) {
        singlExplosionDamge = value;
    }

    public void SuppressHealthPointsInHealthHandler() {
        _suppressHealthPointsInHealthHandler = true;
    }

    public void SuppressAirplaneAnimation() {
        _suppressAirplaneAnimation = true;
    }

    /// <summary>
    /// Runs the same scale-in as activate, but without the plane sound or any change of facing.
    /// </summary>
    public void ActivateScaleIn() {
        for (int i = 0; i < airStrikeBombExplosions.Length; i++) {
            bombs[i].enabled = true;
            airStrikeBombExplosions[i].gameObject.transform.parent.transform.localScale = Vector3.zero;
            airStrikeBombExplosions[i].gameObject.transform.parent.transform.DOScale(Vector3.one * 1f, 0.5f);
        }
    }

}

/*
 * A melee attack skill that does all its work in Start; activate only plays a sound. Start takes
 * control of the player: it makes them invulnerable, blocks attacks and tap-to-move, and disables
 * every skill button. It also attaches itself to a hand bone, fires the attack animation trigger,
 * mutes the Hands layer and hides the normal weapon. Two name-based Invokes then schedule
 * EndAnimation, which gives control back, and EndPrefabSpawn, which spawns the end prefab.
 * Whichever of the two runs later destroys this object and clears SkillSlot.isAnyItemActive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MaleeSkill : Activatable
{

    [Header("Properties (may be set)")]
    [Tooltip("Set name of bone to bind weapon to")]
    public string PioneerLeftHandPivotName = "Biped_Shadow:LMiddle1";
    [Tooltip("Set name of bone to bind weapon to")]
    public string PioneerRightHandPivotName = "Biped_Shadow:RMiddle1";
    [Tooltip("Set arm, from attack will be introduced")]
    public MaleeHand AttackFrom = MaleeHand.Right;
    [Tooltip("Pioneer trigger parameter that will trigger attack")]
    public string AttackAnimationTriggerName = "PutNameFromAnimatorHere";
    public float AnimationLengthSeconds = 2;
    public float SpawnEndPrefabAfterSeconds = 1;
    public float WeaponScale = 1;

    [Header("Additional effects")]
    [Tooltip("Prefab (with additional logic) that will be spawned on the begin of the hit")]
    public GameObject PrefabSpawnedOnBegin;
    [Tooltip("If checked, the above prefab will be spawned as child of skill gameobject")]
    public bool ShouldParentBeginPrefab;
    [Tooltip("Forward/backward offset related to pioneer transform, to spawn prefab with")]
    public float PrefabSpawnedOnBeginFrontOffset = 1f;
    [Tooltip("Prefab (with additional logic) that will be spawned on the end of the hit")]
    public GameObject PrefabSpawnedOnEnd;
    [Tooltip("If checked, the above prefab will be spawned as child of skill gameobject")]
    public bool ShouldParentEndPrefab;
    [Tooltip("Forward/backward offset related to pioneer transform, to spawn prefab with")]
    public float PrefabSpawnedOnEndFrontOffset = 1f;


    [Header("Runtime references (dont set)")]
    public GameObject RuntimePioneerLeftHand;
    public GameObject RuntimePioneerRightHand;
    /// <summary>
    /// Delay in seconds before the begin prefab is spawned by a coroutine in Start.
    /// </summary>
    public float BeginPrefabSpawnDelay;
    public Vector3 WeaponRotation;
    public Vector3 WeaponOffset;

    private Animator playerAnimator;
    private GameObject playerObject;
    private bool playingAnim = false;
    private GameObject weapon;
    private MovementHandler playerMovement;
    private AttackHandler attackHandler;
    private TapToMove tapToMoveHandler;
    private HealthHandler healthHandler;

    public enum MaleeHand
    {
        Left,
        Right,
        Both,
        None
    }

    public override void deactivate()
    {
        // We cant remove skills before they time out
    }

    public override void activate(float end)
    {
        if (activatedSound != SoundIds.SOUND_NONE) {
            AudioManager.Instance.playSound(activatedSound);
        }
    }

    public override Vector3[] getSpawnPosition(Vector3 spawnPosition, Vector3 manualTargetPosition)
    {
        return new Vector3[] { Vector3.zero };
    }

    public override bool isBlockingOtherActivations() {
        return true;
    }

    protected virtual void Start()
    {
        playerObject = LevelController.Instance.player;
        playerMovement = playerObject.GetComponent<MovementHandler>();
        // Bones and the "weapon" child are found by name anywhere in the player hierarchy, so the
        // names must match the rig exactly.
        RuntimePioneerLeftHand = playerObject.transform.FindDeepChild(PioneerLeftHandPivotName).gameObject;
        RuntimePioneerRightHand = playerObject.transform.FindDeepChild(PioneerRightHandPivotName).gameObject;
        weapon = playerObject.transform.FindDeepChild("weapon").gameObject;
        playerAnimator = playerObject.GetComponent<Animator>();
        attackHandler = playerObject.GetComponent<AttackHandler>();
        tapToMoveHandler = playerObject.GetComponent<TapToMove>();
        healthHandler = playerObject.GetComponent<HealthHandler>();

        // God mode is keyed by "MaleeSkill" and switched off with the same key in EndAnimation.
        healthHandler.SetGodMode(true, "MaleeSkill", -1);
        attackHandler.preventAttacks = true;
        tapToMoveHandler.setEnabled(false);
        tapToMoveHandler.stop(true);

        LevelController.Instance.SetAllSkillsInteractable(false);

        if (AttackFrom == MaleeHand.Right)
        {
            transform.SetParent(RuntimePioneerRightHand.transform);

        }
        else if(AttackFrom == MaleeHand.Left)
        {
            transform.SetParent(RuntimePioneerLeftHand.transform);
        }
        // Offset, scale and rotation are applied in the parent's local space, which is the hand
        // bone for Left or Right.
        transform.localPosition = WeaponOffset;
        transform.localScale = Vector3.one * WeaponScale;
        transform.localRotation = Quaternion.Euler(WeaponRotation);
        playerAnimator.SetTrigger(AttackAnimationTriggerName);
        // The Hands layer stays at weight 0 for the whole attack and is set back to 1 in
        // EndAnimation.
        playerAnimator.SetLayerWeight(playerAnimator.GetLayerIndex("Hands"), 0f);
        playingAnim = true;
        weapon.SetActive(false);
        // Invoke finds these methods by name string, so renaming either method silently stops it
        // from being called. With the defaults of 2 and 1, the end prefab spawns at 1 second and
        // EndAnimation runs and destroys the object at 2 seconds.
        Invoke("EndAnimation", AnimationLengthSeconds);
        Invoke("EndPrefabSpawn", SpawnEndPrefabAfterSeconds); //example spawn end prefab 1 seconds before animation end
        if (PrefabSpawnedOnBegin != null) {
            StartCoroutine(SpawnBeginPrefab(BeginPrefabSpawnDelay));
        }
    }

    /// <summary>
    /// Waits the given delay, spawns the begin prefab either as a child at this transform or at its
    /// world position, then moves it forward along the player's facing.
    /// </summary>
    IEnumerator SpawnBeginPrefab(float delay) {
        yield return new WaitForSeconds(delay);
        GameObject prefabInstance = Instantiate(PrefabSpawnedOnBegin);
        if (ShouldParentBeginPrefab)
        {
            prefabInstance.transform.SetParent(transform);
            prefabInstance.transform.localPosition = Vector3.zero;
        }
        else
        {
            prefabInstance.transform.position = transform.position;
        }
        // The forward offset is added in world space after parenting, so a child prefab still ends
        // up in front of the player.
        prefabInstance.transform.position = prefabInstance.transform.position + playerObject.transform.forward * PrefabSpawnedOnBeginFrontOffset;
        // The y component of the player's forward is dropped, so the prefab faces along the
        // ground.
        prefabInstance.transform.forward = new Vector3(playerObject.transform.forward.x, 0, playerObject.transform.forward.z);
    }

    void ChangeTimeScale(float val)
    {
        Time.timeScale = val;
    }

    void EndAnimation()
    {
        playerAnimator.SetLayerWeight(playerAnimator.GetLayerIndex("Hands"), 1f);
        playingAnim = false;
        weapon.SetActive(true);
        attackHandler.preventAttacks = false;
        healthHandler.SetGodMode(false, "MaleeSkill", -1);
        tapToMoveHandler.setEnabled(true);
        LevelController.Instance.SetAllSkillsInteractable(true);
        // Destroys here only when the animation ends at or after the end prefab spawn. For
        // example, lengths 2 and 1 destroy at 2 seconds, while lengths 2 and 3 leave destruction
        // to EndPrefabSpawn.
        if (AnimationLengthSeconds >= SpawnEndPrefabAfterSeconds) // if animation and prefab spawn time is equal, so no need points needed in special damage etc
        {
            Destroy(gameObject);
            SkillSlot.isAnyItemActive = false; //setting a variable with a class instead of referencing the Get is not nice but more performant
        }
    }
    void EndPrefabSpawn()
    {
        // Nothing is spawned if the player has died by now, but the destroy check below still
        // runs.
        if (PrefabSpawnedOnEnd != null && !LevelController.Instance.player.GetComponent<HealthHandler>().isDead() )
        {
            GameObject prefabInstance = Instantiate(PrefabSpawnedOnEnd);
            if (ShouldParentEndPrefab)
            {
                prefabInstance.transform.SetParent(transform); //we only need and have a child object for special damage
                prefabInstance.transform.localPosition = Vector3.zero; //always on player position
            }
            else
            {
                prefabInstance.transform.position = transform.position;
            }
            prefabInstance.transform.position = prefabInstance.transform.position + playerObject.transform.forward * PrefabSpawnedOnEndFrontOffset;

        }
        // This is the mirror of the check in EndAnimation, so exactly one of the two callbacks
        // destroys the skill.
        if (AnimationLengthSeconds < SpawnEndPrefabAfterSeconds)// if animation is shorter than prefab spawn time, destroy skill after prefab spawn
        {
            Destroy(gameObject);
            SkillSlot.isAnyItemActive = false; //setting a variable with a class instead of referencing the Get is not nice but more performant
        }
    }
}

/*
 * A pickup item that pops upward when enabled, falls to a height of 1 and then bobs, spinning all
 * the while. Once the player is within 4 units and the pickup delay has passed, it slides toward
 * the player with growing speed and is picked up when close enough. Pickup can add the item to the
 * player's CarriedItemsHandler, plays a punch-scale tween and a sound, then after 0.5 s runs the
 * registered callbacks and deactivates or destroys the object. OnEnable resets every per-use
 * field, so a deactivated item can be enabled again and behave as new.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class CollectHandler : MonoBehaviour
{
    public bool CheckCarriedItemsHandlerForCapacityBeforeCollecting;

    public bool UpdateCarriedItemsHandlerOnCollecting;

    public SoundIds CollectedSound;

    [Tooltip("When true, sound of clip reload will be played based on the main weapon equipped if AudioSource is set")]
    public bool IsAmmoClip;

    /// <summary>
    ///  Only checked if IsAmmoClip is set to true
    /// </summary>
    public AudioSource AmmoClipAudioSource;

    /// <summary>
    /// Initial upward speed of the pop; Awake copies it into initialVerticalForce because Update
    /// spends it, and OnEnable restores it from that copy.
    /// </summary>
    [SerializeField] private float verticalForce = 3;

    [Tooltip("Time that needs to pass before item can be picked up")]
    public float PickupDelayTime;

    public bool ShouldDestroyOnCollect = true;

    private float initialVerticalForce;

    private Transform playerTransform;

    private SimpleCallback collectCallback;

    private bool collected;

    private bool startedFloating;

    private Vector3 initialScale;

    private float attractionSpeed;

    private const float initialAttractionSpeed = 4f;

    private const float attractionAcceleration = 12;

    private bool _canBePickedUp = false;

    private CarriedItemsHandler _carriedItemsHandler;

    public void AddOnCollectCallback(SimpleCallback callback)
    {
        // Callbacks are combined into one delegate, so adding the same one twice runs it twice;
        // they run in DelayedCollect, not at the moment of pickup.
        collectCallback += callback;
    }

    private void Awake()
    {
        playerTransform = LevelController.Instance.player.transform;
        initialVerticalForce = verticalForce;
        initialScale = transform.localScale;
        _carriedItemsHandler = LevelController.Instance.player.GetComponent<CarriedItemsHandler>();
    }

    private void OnEnable()
    {
        // The delay restarts on each enable; a disable stops the coroutine, and OnDisable clears
        // _canBePickedUp, so a reused item waits the full PickupDelayTime again.
        StartCoroutine(PickupDelayRoutine());
        verticalForce = initialVerticalForce;
        collected = false;
        startedFloating = false;
        transform.localScale = initialScale;
        attractionSpeed = initialAttractionSpeed;
    }

    private void OnDisable()
    {
        _canBePickedUp = false;
    }

    private void Update()
    {
        transform.Rotate(0, Time.deltaTime * 180f, 0);

        if (!startedFloating)
        {
            // Height is clamped to 1..10 while verticalForce drops by 7 per second; with the
            // default 3 the item rises for about 0.43 s, then falls until it rests at 1 and
            // floating begins.
            transform.position = new Vector3(transform.position.x, Mathf.Clamp(transform.position.y + verticalForce * Time.deltaTime, 1, 10), transform.position.z);
            verticalForce -= Time.deltaTime * 7f;
            if (transform.position.y <= 1)
            {
                startedFloating = true;
            }
        }
        else if (DOTween.IsTweening(transform) == false)
        {
            // Bobbing is skipped while any DOTween tween runs on this transform, so it does not
            // fight the punch-scale tween.
            transform.position = new Vector3(transform.position.x, transform.position.y + Mathf.Sin(Time.time * 4f) * Time.deltaTime * 0.3f, transform.position.z);
        }

        float sqrDistance = (playerTransform.position - transform.position).sqrMagnitude;

        // 16 is 4 units squared; items farther away are neither attracted nor collected.
        if (sqrDistance > 16) return;

        if (CheckCarriedItemsHandlerForCapacityBeforeCollecting && !_carriedItemsHandler.CanCarryMoreItems())
        {
            // A full player is not attracted; only within about 1.22 units (1.5 squared) is the
            // full state flagged on the handler.
            if (sqrDistance <= 1.5f)
            {
                _carriedItemsHandler.MarkFullCapacity();
            }
            return;
        }
        if (!_canBePickedUp) return;

        Vector3 playerToSelf = (playerTransform.position - transform.position).normalized;
        // Y is zeroed so the item is pulled only horizontally, keeping its own height.
        playerToSelf.y = 0;
        // Speed starts at 4 and grows by 12 per second, so after 0.5 s of attraction it moves at
        // 10 units per second.
        attractionSpeed += attractionAcceleration * Time.deltaTime;
        transform.position += Time.deltaTime * attractionSpeed * playerToSelf;

        // 1.3 squared is about 1.14 units.
        if (sqrDistance <= 1.3f)
        {
            Pickup();
        }
    }

    private void Pickup()
    {
        // Update keeps calling Pickup during the 0.5 s animation; the collected flag makes the
        // pickup happen once.
        if (collected) return;
        if (!_canBePickedUp) return;

        if (UpdateCarriedItemsHandlerOnCollecting)
        {
            _carriedItemsHandler.AddItem(gameObject);
            _carriedItemsHandler.UpdateText("");
        }

        collected = true;
        transform.DOKill();
        transform.DOPunchScale(transform.localScale * 1.5f, 0.5f, 1, 1f).SetEase(Ease.OutExpo);
        // The 0.5 s delay matches the punch-scale duration, so the item disappears when the tween
        // ends.
        Invoke(nameof(DelayedCollect), 0.5f);

        if (!IsAmmoClip)
        {
            AudioManager.Instance.playSound(CollectedSound);
        }
        else if (AmmoClipAudioSource != null)
        {
            // For ammo clips, the reload sound comes from the specs of the player's active weapon
            // instead of CollectedSound.
            WeaponSpecs weaponSpecs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(GameData.Instance.getActiveWeapon().id);
            if (weaponSpecs != null && weaponSpecs.ingameClipInSound != null)
            {
                AmmoClipAudioSource.PlayOneShot(weaponSpecs.ingameClipInSound);
            }
        }
    }

    private void DelayedCollect()
    {
        if (collectCallback != null)
        {
            collectCallback();
        }

        // The object is deactivated before the optional Destroy; when destruction is off it stays
        // inactive and can be enabled again.
        gameObject.SetActive(false);

        if (ShouldDestroyOnCollect)
        {
            Destroy(gameObject);
        }
    }

    IEnumerator PickupDelayRoutine()
    {
        yield return new WaitForSeconds(PickupDelayTime);
        _canBePickedUp = true;
    }
}

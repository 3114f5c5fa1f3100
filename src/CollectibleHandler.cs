/*
 * Drives a dropped currency pickup. On its first Update it picks a floating-text label and colour,
 * then tweens a jump to a nearby NavMesh point. It then waits until the player is within a
 * squared-distance threshold and glides into them, after which it records the currency, plays a
 * sound, shows floating text for coins, and disables or destroys itself. The flags isAttracted and
 * isJumpEnded can become true in either order; whichever comes second calls memorizeAttractionData
 * so the glide starts from where the item rests. The threshold is set in reset, halved for the
 * jump, doubled in jumpEnded, and replaced by fixed values for enemy drops and when the mandatory
 * objectives finish.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;

public class CollectibleHandler : MonoBehaviour, IResetable
{
    private const int spreadTries = 4;
    
    public CoinsSources coinSource;
    public GameCurrency currencyType;
    
    public SoundIds pickupSoundId = SoundIds.SOUND_NONE;

    public int currencyAmount = 1;
    
    [HideInInspector]
    public bool DestroyInsteadOfDisabling = false;

    /// <summary>
    /// Linear distance; reset squares it, so 3 becomes 9, or 300 becomes 90000 after Awake applies
    /// the auto-collect factor.
    /// </summary>
    private float baseAttractionSqrDistance = 3;
    private string collectText;
    private Color textColor;
    
    private GameObject player;
    
    private Vector3 attractionPosition;
    private bool isJumpEnded;
    private bool isAttracted;
    private bool wasInitialized;

    private float attractionTimestamp;
    private float attractionSqrDistance;

    private float attractionDuration;
    /// <summary>
    /// Shared by all collectibles, so each new drop jumps at a different angle from the one before
    /// it.
    /// </summary>
    private static int jumpAngle;
    /// <summary>
    /// Shared offset that cycles 0.5, 1, 1.5, 0, so texts from quick successive pickups appear at
    /// heights 2, 2.5, 3 and 1.5 instead of overlapping.
    /// </summary>
    private static float floatingTextYOffset;

    private void Awake()
    {
        bool autoCollect = SWRVE.GetResourceAttribute<bool>("Gameplay", "AutoCollectCoins", true);
        if (autoCollect)
        {
            baseAttractionSqrDistance *= 100;
        }
    }

    void Start()
    {
        MissionController.Instance.ObjectivesStatusChanged += onObjectivesStatusChanged;
    }

    /// <summary>
    /// Restores the pre-spawn state so a pooled instance runs initialize again on its next Update;
    /// player is fetched here, and Update needs it for the distance check.
    /// </summary>
    public void reset()
    {
        isJumpEnded = false;
        isAttracted = false;
        wasInitialized = false;
        attractionPosition = Vector3.zero;
        player = LevelController.Instance.player;
        attractionSqrDistance = baseAttractionSqrDistance * baseAttractionSqrDistance;
    }
    
    private void onObjectivesStatusChanged()
    {
        if (MissionController.Instance.AreAllMandatoryObjectivesCompleted())
        {
            // Unlike reset, this value is used as already squared, so it attracts within 10 units.
            attractionSqrDistance = 100;
        }
    }

    void Update()
    {
        // Setup waits for the first Update, so an object that has been reset jumps again each time
        // it becomes active.
        if (!wasInitialized)
        {
            initialize();
        }

        transform.Rotate(0, 180 * Time.deltaTime, 0);

        if (!isAttracted)
        {
            var currentPosition = transform.position;
            var playerPosition = player.transform.position;
            if ((currentPosition - playerPosition).sqrMagnitude < attractionSqrDistance)
            {
                // If the jump is still running, jumpEnded captures the start point later.
                isAttracted = true;
                if (isJumpEnded)
                {
                    memorizeAttractionData();
                }
            }
            else
            {
                return;
            }
        }

        // An item attracted mid-jump waits here, so the tween and the glide never move it at the
        // same time.
        if (!isJumpEnded) return;

        // smoothly attract to player's position
        transform.position = Vector3.Lerp(attractionPosition, player.transform.position + Vector3.up / 2, (Time.time - attractionTimestamp) / (attractionDuration + 0.15f));
        // t is elapsed time over duration plus 0.15, so collection happens before t reaches 1:
        // with duration 0.2, t is about 0.57 when collect runs, and the item disappears short of
        // the point half a unit above the player.
        if (Time.time > attractionTimestamp + attractionDuration)
        {
            collect();
        }
    }

    private void initialize()
    {
        wasInitialized = true;
        
        initializeText();
        
        doJump();
        
        // This overwrite comes after the halving in doJump, so once jumpEnded doubles it, an enemy
        // drop ends up at 300.
        if (coinSource == CoinsSources.SOURCE_ENEMY)
        {
            attractionSqrDistance = 150;
        }

        // A random glide length staggers items that are collected together.
        attractionDuration = Random.Range(0.2f, 0.35f);
    }

    private void initializeText()
    {
        collectText = '+' + NumberToStringPool.Get[currencyAmount];
        textColor = new Color(1f, 0.93f, 0f);
        if (currencyType == GameCurrency.GEMS)
        {
            collectText = '+' + NumberToStringPool.Get[currencyAmount];
            textColor = new Color(0.08f, 0.82f, 0.18f);
        }
    }
    
    private void doJump()
    {
        Transform thisTransform = transform;
        
        thisTransform.rotation = Quaternion.Euler(0, Random.Range(0f, 360f), 0);

        // The angle is read before the shared counter moves on by 30 to 119 degrees.
        float radJumpAngle = jumpAngle * Mathf.Deg2Rad;
        jumpAngle += Random.Range(30,120) % 360;
        
        attractionSqrDistance /= 2;

        for (int i = 0; i < spreadTries; i++)
        {
            var relativeTargetPosition = new Vector2(Mathf.Cos(radJumpAngle),Mathf.Sin(radJumpAngle)) * 1.5f;
            if (coinSource != CoinsSources.SOURCE_ENEMY)
            {
                // Non-enemy drops jump 3 units away instead of 1.5.
                relativeTargetPosition *= 2;
            }
            
            var targetPosition = thisTransform.position + new Vector3(relativeTargetPosition.x, 0, relativeTargetPosition.y);
            
            // Accepts a NavMesh point within 1.25 units of the target, and the height is then
            // forced to 0.5 so the item rests at that height.
            if (NavMesh.SamplePosition(targetPosition, out var hit, 1.25f, NavMesh.AllAreas))
            {
                targetPosition = hit.position;
                targetPosition.y = 0.5f;

                transform.DOJump(targetPosition, 1, 1, 1).SetEase(Ease.Linear).onComplete = jumpEnded;
                return;
            }
        }
        
        // If no NavMesh point is found, the item jumps in place.
        var currentPosition = transform.position;
        currentPosition.y = 0.5f;
        transform.DOJump(currentPosition, 1, 1, 1).SetEase(Ease.Linear).onComplete = jumpEnded;
    }        

    private void jumpEnded()
    {
        isJumpEnded = true;
        attractionSqrDistance *= 2;

        if (isAttracted)
        {
            memorizeAttractionData();
        }
    }
    
    private void memorizeAttractionData()
    {
        attractionTimestamp = Time.time;
        attractionPosition = transform.position;
    }

    private void collect()
    {
        GameData.Instance.recordCollectible(currencyType, currencyAmount, coinSource);

        if (pickupSoundId != SoundIds.SOUND_NONE)
        {
            AudioManager.Instance.playSoundAtPosition(pickupSoundId, gameObject.transform.position);
        }
        
        if (currencyType == GameCurrency.COINS)
        {
            var floatingTextDisplayerInstance =  
                PoolConfig.getFromPool(PoolIds.POOLED_FLOATING_TEXT_DISPLAYER).GetComponent<FloatingTextDisplayer>();

            if (floatingTextDisplayerInstance)
            {
                floatingTextYOffset = (floatingTextYOffset + 0.5f) % 2;
                var textPosition = new Vector3(transform.position.x, 1.5f + floatingTextYOffset, transform.position.z);
                floatingTextDisplayerInstance.ShowText(textPosition, collectText, textColor, true);
            }
        }
        
        // Disabling lets a pool reuse the object; the flag is hidden from the Inspector, so code
        // has to set it.
        if (DestroyInsteadOfDisabling)
        {
            Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}

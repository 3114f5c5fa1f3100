/*
 * Plays randomised zombie audio: idle sounds on a timer while no player is in range, throttled
 * attack sounds while one is, and spawn, hit, throw and swing sounds when callers ask for them.
 * Awake subscribes to player-in-range and attack events from AI components on this object or its
 * parents, and OnDestroy removes those subscriptions. The static fields are shared by every
 * handler, so the last clip index and last play time of each category apply across all zombies at
 * once. Each category draws a clip index that differs from the shared last one, then randomises
 * volume and pitch before PlayOneShot.
 */
using UnityEngine;

public class ZombieAudioHandler : MonoBehaviour, IResetable
{
    [Header("Idle")]
    public AudioSource IdleAudioSource;
    public AudioClip[] IdleAudioClips;
    public float MinNextIdleSoundTimeGap;
    public float MaxNextIdleSoundTimeGap;
    
    public float MinVolumeRange;
    public float MaxVolumeRange;
    public float MinPitchRange;
    public float MaxPitchRange;
    /// <summary>
    /// Static, so it holds the idle clip index last chosen by any handler; -1 means none has been
    /// chosen yet, so the first draw accepts any index.
    /// </summary>
    public static int LastIdleSoundClipIndex = -1;
    
    /// <summary>
    /// Shared time of the last idle play by any handler; Update turns down an idle play if another
    /// handler played one less than 0.5 s earlier.
    /// </summary>
    public static float LastTimeIdleAudioHasBeenPlayed = 0;
    /// <summary>
    /// Time.time at which this handler may next play idle; 0 is a sentinel that makes
    /// RandomizeNextIdleSound schedule 0.1 instead of a random gap.
    /// </summary>
    private float nextIdleSoundPlayTime;
    private int idleSoundIndexToPlay;
    
    [Header("Attack")]
    public AudioSource AttackAudioSource;
    public AudioClip[] AttackAudioClips;
    public static float LastTimeAttackAudioHasBeenPlayed = 0;
    public static float LastTimeChaseAudioHasBeenPlayed = 0;
    public static float LastTimeSpawnAudioHasBeenPlayed = 0;
    public float MinimumAttackSoundGap;
    public float MinAttackPitchRange;
    public float MaxAttackPitchRange;
    public static int LastAttackSoundClipIndex = -1;

    private bool idleStateReady = false;
    private bool attackStateReady = false;
    private bool playerInRange = false;
    /// <summary>
    /// Starts true, so a first "not in range" report counts as a change and reschedules idle, while
    /// a first "in range" report does not trigger an attack sound.
    /// </summary>
    private bool lastPlayerInRange = true;
    
    private float nextAttackSoundPlayTime;
    private int attackSoundIndexToPlay;
    private int spawnSoundIndexToPlay;
    private int bulletHitSoundIndexToPlay;
    private int meleeHitSoundIndexToPlay;
    private int bulletHitAddOnSoundIndexToPlay;
    private int knifeThrowSoundIndexToPlay;
    private int brickThrowSoundIndexToPlay;
    private int meleeSwingSoundIndexToPlay;
    
    [Header("Spawn")]
    public AudioSource SpawnAudioSource;
    public AudioClip[] SpawnAudioClips;
    public static int LastSpawnSoundClipIndex = -1;
    /// <summary>
    /// Shared count of spawn requests accepted in the last 0.2 s; PlaySpawnSound turns down
    /// requests while it is 3.
    /// </summary>
    public static int NumberOfConcurrentSpawnClips = 0;
    public float MinimumSpawnSoundGap;
    /// <summary>
    /// The spawn, bullet-hit and melee-hit volume and pitch ranges default to 1..1, which gives no
    /// variation until they are set in the inspector.
    /// </summary>
    public float MinSpawnVolumeRange = 1;
    public float MaxSpawnVolumeRange = 1;
    public float MinSpawnPitchRange = 1;
    public float MaxSpawnPitchRange = 1;

    
    [Header("Knife Throw")]
    public AudioSourceAndClips KnifeThrowAudioSourceAndClips;
    public static int LastKnifeThrowSoundClipIndex = -1;
    
    [Header("Brick Throw")]
    public AudioSourceAndClips BrickThrowAudioSourceAndClips;
    public static int LastBrickThrowSoundClipIndex = -1;
    
    [Header("Melee Swing")]
    public AudioSourceAndClips MeleeSwingAudioSourceAndClips;
    public static int LastMeleeSwingClipIndex = -1;
    
    [Header("BulletHit")]
    public AudioSource BulletHitAudioSource;
    public AudioSource BulletHitAddonAudioSource;
    public AudioClip[] BulletHitAudioClips;
    public AudioClip[] BulletHitAddonAudioClips;
    public static int LastBulletHitSoundClipIndex = -1;
    public static int LastMeleeHitSoundClipIndex = -1;
    public static int LastBulletHitAddonSoundClipIndex = -1;
    public float MinBulletHitVolumeRange = 1;
    public float MaxBulletHitVolumeRange = 1;
    public float MinBulletHitPitchRange = 1;
    public float MaxBulletHitPitchRange = 1;
    /// <summary>
    /// Chance from 0 to 1 that an add-on clip is layered over a bullet hit; 0.33 gives roughly one
    /// hit in three.
    /// </summary>
    public float BulletHitAddonProbability = 0.33f;
    public float MinBulletHitAddonVolumeRange = 1;
    public float MaxBulletHitAddonVolumeRange = 1;
    public float MinBulletHitAddonPitchRange = 1;
    public float MaxBulletHitAddonPitchRange = 1;
    
    [Header("MeleeHit")]
    public AudioSource MeleeHitAudioSource;
    public AudioClip[] MeleeHitAudioClips;
    public float MinMeleeHitVolumeRange = 1;
    public float MaxMeleeHitVolumeRange = 1;
    public float MinMeleeHitPitchRange = 1;
    public float MaxMeleeHitPitchRange = 1;

    private void Awake()
    {
        // GetComponentInParent checks this object and then its parents; each AI component may be
        // absent, and each one that is found is subscribed on its own.
        ChaseAIAction chaseAIAction = GetComponentInParent<ChaseAIAction>();
        if (chaseAIAction)
        {
            chaseAIAction.PlayerInRangeSetAction += OnPlayerInRangeSetAction;
        }

        AIAttackHandler aIAttackHandler = GetComponentInParent<AIAttackHandler>();
        if (aIAttackHandler)
        {
            aIAttackHandler.PlayerInRangeSetAction += OnPlayerInRangeSetAction;
            aIAttackHandler.AttackAction += OnAttackAction;
        }

        WanderingAIAction wanderingAIAction = GetComponentInParent<WanderingAIAction>();
        if (wanderingAIAction)
        {
            wanderingAIAction.PlayerInRangeSetAction += OnPlayerInRangeSetAction;
        }
    }

    private void OnDestroy()
    {
        // Looks up the same components as Awake and unsubscribes, so their events stop calling
        // into this destroyed handler.
        ChaseAIAction chaseAIAction = gameObject.GetComponentInParent<ChaseAIAction>();
        AIAttackHandler aiAttackHandler = gameObject.GetComponentInParent<AIAttackHandler>();
        WanderingAIAction wanderingAIAction = gameObject.GetComponentInParent<WanderingAIAction>();
        
        if (chaseAIAction != null)
        {
            gameObject.GetComponentInParent<ChaseAIAction>().PlayerInRangeSetAction -= OnPlayerInRangeSetAction;
        }
        
        if (aiAttackHandler != null)
        {
            gameObject.GetComponentInParent<AIAttackHandler>().PlayerInRangeSetAction -= OnPlayerInRangeSetAction;
            gameObject.GetComponentInParent<AIAttackHandler>().AttackAction -= OnAttackAction;
        }
        
        if (wanderingAIAction != null)
        {
            gameObject.GetComponentInParent<WanderingAIAction>().PlayerInRangeSetAction -= OnPlayerInRangeSetAction;
        }
    }

    /// <summary>
    /// Stores the flag on every report but acts only on a change, so several AI components
    /// reporting the same state trigger nothing extra: leaving range reschedules idle, and entering
    /// range tries an attack sound.
    /// </summary>
    private void OnPlayerInRangeSetAction(bool newPlayerInRange)
    {
        playerInRange = newPlayerInRange;

        if (lastPlayerInRange != newPlayerInRange)
        {
            if (!newPlayerInRange)
            {
                RandomizeNextIdleSound();
            }
            else
            {
                PlayAttackSound();
            }

            lastPlayerInRange = newPlayerInRange;
        }
    }

    /// <summary>
    /// Attack events still pass through PlayAttackSound's shared minimum gap.
    /// </summary>
    private void OnAttackAction()
    {
        PlayAttackSound();
    }

    /// <summary>
    /// Readiness flags gate Update: without an idle source or clips no idle plays, and without an
    /// attack source or clips PlayChaseSound is never called from Update.
    /// </summary>
    private void Start()
    {
        idleStateReady = true;
        if (IdleAudioSource == null || IdleAudioClips.Length == 0)
        {
            Debug.LogWarning("ZombieAudioHandler: IdleState Audio not prepared. AudioSource not connected or no sounds added.");
            idleStateReady = false;
        }

        attackStateReady = true;
        if (AttackAudioSource == null || AttackAudioClips.Length == 0)
        {
            Debug.LogWarning("ZombieAudioHandler: AttackState Audio not prepared. AudioSource not connected or no sounds added.");
            attackStateReady = false;
        }

        if (idleStateReady)
        {
            // The timer is still 0 here, so the first idle is scheduled for time 0.1; a zombie
            // spawned at Time.time 42 plays idle on its first Update unless another handler played
            // idle within 0.5 s.
            RandomizeNextIdleSound();
        }
    }

    void Update()
    {
        if (playerInRange == false && idleStateReady) // Idle actions
        {
            if (Time.time >= nextIdleSoundPlayTime)
            {
                // Probabilities go over the top, so this forces a gap in playing of the same sound
                if (Time.time > LastTimeIdleAudioHasBeenPlayed + 0.5f)
                {
                    PlayIdleSound();
                }
                else
                {
                    // Rescheduling with a fresh random gap and clip makes a blocked handler wait a
                    // whole gap instead of retrying on every frame.
                    RandomizeNextIdleSound();
                }
            }
        }
        else if (playerInRange && attackStateReady) // Attack actions
        {
            // Called every frame while the player is in range; PlayChaseSound's own timers keep
            // this from playing every frame.
            PlayChaseSound();
        }
    }

    private void PlayIdleSound()
    {
        // Plays the index already chosen by the last RandomizeNextIdleSound, then draws the next
        // time and clip before stamping the shared time.
        IdleAudioSource.volume = Random.Range(MinVolumeRange, MaxVolumeRange);  
        IdleAudioSource.pitch = Random.Range(MinPitchRange, MaxPitchRange);

        IdleAudioSource.PlayOneShot(IdleAudioClips[idleSoundIndexToPlay]);
        
        RandomizeNextIdleSound();

        LastTimeIdleAudioHasBeenPlayed = Time.time;
    }

    public void PlaySpawnSound()
    {
        // Caps accepted requests at 3 per 0.2 s window, and each accepted request is undone by the
        // delayed Invoke. If four zombies spawn in one frame, the fourth is dropped, and the other
        // three still face PlaySpawnSoundClip's shared gap.
        if (NumberOfConcurrentSpawnClips < 3)
        {
            NumberOfConcurrentSpawnClips++;
            Invoke(nameof(LowerNumberOfConcurrentSpawnSounds), 0.2f);
            
            PlaySpawnSoundClip();
        }
    }
    private void LowerNumberOfConcurrentSpawnSounds()
    {
        NumberOfConcurrentSpawnClips--;
    }

    public void PlayBulletHitSound()
    {
        if (BulletHitAudioClips.Length != 0 && BulletHitAudioSource.isActiveAndEnabled)
        {
            RandomizeNextBulletHitSound();
            
            BulletHitAudioSource.volume = Random.Range(MinBulletHitVolumeRange, MaxBulletHitVolumeRange);
            BulletHitAudioSource.pitch = Random.Range(MinBulletHitPitchRange, MaxBulletHitPitchRange);

            BulletHitAudioSource.PlayOneShot(BulletHitAudioClips[bulletHitSoundIndexToPlay]);
        }

        // The add-on is rolled separately from the main hit: with probability 0.33 a roll of 0.2
        // adds it and a roll of 0.5 does not.
        if (BulletHitAddonAudioClips.Length != 0 && BulletHitAudioSource.isActiveAndEnabled && Random.Range(0f,1f) <= BulletHitAddonProbability)
        {
            RandomizeNextBulletHitAddonSound();
            
            BulletHitAddonAudioSource.volume = Random.Range(MinBulletHitAddonVolumeRange, MaxBulletHitAddonVolumeRange);
            BulletHitAddonAudioSource.pitch = Random.Range(MinBulletHitAddonPitchRange, MaxBulletHitAddonPitchRange);
            
            BulletHitAddonAudioSource.PlayOneShot(BulletHitAddonAudioClips[bulletHitAddOnSoundIndexToPlay]);
        }
    }
    /// <summary>
    /// Unlike the bullet hit, this plays whenever melee clips exist, without checking whether the
    /// source is active.
    /// </summary>
    public void PlayMeleeHitSound()
    {
        if (MeleeHitAudioClips.Length != 0)
        {
            RandomizeNextMeleeHitSound();    
            
            MeleeHitAudioSource.volume = Random.Range(MinMeleeHitVolumeRange, MaxMeleeHitVolumeRange);
            MeleeHitAudioSource.pitch = Random.Range(MinMeleeHitPitchRange, MaxMeleeHitPitchRange);
            
            MeleeHitAudioSource.PlayOneShot(MeleeHitAudioClips[meleeHitSoundIndexToPlay]);
            
        }
    }

    /// <summary>
    /// Two gates apply. The strict "&gt;" against the shared chase time blocks a second handler in
    /// the same frame, and the per-handler timer is pushed 2x to 4x MinimumAttackSoundGap ahead.
    /// With a gap of 1 at t=10, the next chase falls between 12 and 14. Both timers advance even if
    /// PlayAttackSound's shared gap suppresses the clip.
    /// </summary>
    private void PlayChaseSound()
    {
        float currentTime = Time.time;
        
        // Keeps encounters sound from overlapping with attack sounds that are currently happening
        if (currentTime > LastTimeChaseAudioHasBeenPlayed)
        {
            // Most common response, used to keep zombies from "hammering" attack sound constantly.
            if (currentTime >= nextAttackSoundPlayTime)
            {
                nextAttackSoundPlayTime = currentTime + Random.Range(MinimumAttackSoundGap * 2, MinimumAttackSoundGap * 4);
                
                RandomizeNextAttackSound();
                PlayAttackSound();
                
                LastTimeChaseAudioHasBeenPlayed = currentTime;
            }
        }
    }

    /// <summary>
    /// Indices go by ref, so the helper can update both this handler's index and the shared last
    /// index.
    /// </summary>
    public void PlayMeleeSwingSound()
    {
        AudioSourceAndClips.PlaySound(MeleeSwingAudioSourceAndClips, ref meleeSwingSoundIndexToPlay, ref LastMeleeSwingClipIndex);
    }
    
    public void PlayBrickThrowSound()
    {
        AudioSourceAndClips.PlaySound(BrickThrowAudioSourceAndClips, ref brickThrowSoundIndexToPlay, ref LastBrickThrowSoundClipIndex);
    }
    
    public void PlayKnifeThrowSound()
    {
        AudioSourceAndClips.PlaySound(KnifeThrowAudioSourceAndClips, ref knifeThrowSoundIndexToPlay, ref LastKnifeThrowSoundClipIndex);
    }

    /// <summary>
    /// With more than one clip, it redraws until the index differs from the shared last one; the
    /// int Random.Range excludes the maximum. With 3 clips and a last index of 1, only 0 or 2 is
    /// accepted. With one clip, the index is always 0 and repeats are allowed.
    /// </summary>
    private void RandomizeNextMeleeHitSound()
    {
        if (MeleeHitAudioClips.Length > 1)
        {
            do
            {
                meleeHitSoundIndexToPlay = Random.Range(0, MeleeHitAudioClips.Length);
            } while (meleeHitSoundIndexToPlay == LastMeleeHitSoundClipIndex);
        }
        else
        {
            meleeHitSoundIndexToPlay = 0;
        }
        
        LastMeleeHitSoundClipIndex = meleeHitSoundIndexToPlay;
    }
    /// <summary>
    /// Same repeat-avoiding draw as the melee picker, over the bullet-hit clips.
    /// </summary>
    private void RandomizeNextBulletHitSound()
    {
        if (BulletHitAudioClips.Length > 1)
        {
            do
            {
                bulletHitSoundIndexToPlay = Random.Range(0, BulletHitAudioClips.Length);
            } while (bulletHitSoundIndexToPlay == LastBulletHitSoundClipIndex);
        }
        else
        {
            bulletHitSoundIndexToPlay = 0;
        }
        
        LastBulletHitSoundClipIndex = bulletHitSoundIndexToPlay;
    }
    /// <summary>
    /// Same draw over the add-on clips, tracked by its own shared last index.
    /// </summary>
    private void RandomizeNextBulletHitAddonSound()
    {
        if (BulletHitAddonAudioClips.Length > 1)
        {
            do
            {
                bulletHitAddOnSoundIndexToPlay = Random.Range(0, BulletHitAddonAudioClips.Length);
            } while (bulletHitAddOnSoundIndexToPlay == LastBulletHitAddonSoundClipIndex);
        }
        else
        {
            bulletHitAddOnSoundIndexToPlay = 0;
        }
        
        LastBulletHitAddonSoundClipIndex = bulletHitAddOnSoundIndexToPlay;
    }

    /// <summary>
    /// Same draw over the spawn clips.
    /// </summary>
    private void RandomizeNextSpawnSound()
    {
        if (SpawnAudioClips.Length > 1)
        {
            do
            {
                spawnSoundIndexToPlay = Random.Range(0, SpawnAudioClips.Length);
            } while (spawnSoundIndexToPlay == LastSpawnSoundClipIndex);
        }
        else
        {
            spawnSoundIndexToPlay = 0;
        }

        LastSpawnSoundClipIndex = spawnSoundIndexToPlay;
    }

    private void RandomizeNextIdleSound()
    {
        // After Start or reset the timer is 0, so the first schedule is the absolute time 0.1
        // rather than now plus a random gap.
        if (nextIdleSoundPlayTime == 0)
        {
            nextIdleSoundPlayTime = 0.1f;
        }
        else
        {
            nextIdleSoundPlayTime = Time.time + Random.Range(MinNextIdleSoundTimeGap, MaxNextIdleSoundTimeGap);                
        }

        if (IdleAudioClips.Length > 1)
        {
            // Avoid same sound repeat
            do
            {
                idleSoundIndexToPlay = Random.Range(0, IdleAudioClips.Length);
            }
            while (idleSoundIndexToPlay == LastIdleSoundClipIndex);
        }
        else
        {
            idleSoundIndexToPlay = 0;
        }

        LastIdleSoundClipIndex = idleSoundIndexToPlay;
    }

    /// <summary>
    /// Same draw over the attack clips; PlayChaseSound and PlayAttackSound both call it, so the
    /// index drawn last is the one that plays.
    /// </summary>
    private void RandomizeNextAttackSound()
    {
        if (AttackAudioClips.Length > 1)
        {
            // Avoid same sound repeat  
            do
            {
                attackSoundIndexToPlay = Random.Range(0, AttackAudioClips.Length);
            }
            while (attackSoundIndexToPlay == LastAttackSoundClipIndex);
        }
        else
        {
            attackSoundIndexToPlay = 0;
        }

        LastAttackSoundClipIndex = attackSoundIndexToPlay;
    }

    public void PlayAttackSound()
    {
        // The gap is shared by every handler and checked with a strict ">": with a gap of 0.8 and
        // the last play at 5.0, calls up to 5.8 play nothing. Only pitch is randomised here, and
        // volume stays as set on the source.
        if (Time.time > LastTimeAttackAudioHasBeenPlayed + MinimumAttackSoundGap)
        {
            RandomizeNextAttackSound();

            AttackAudioSource.pitch = Random.Range(MinAttackPitchRange, MaxAttackPitchRange);
            
            AttackAudioSource.PlayOneShot(AttackAudioClips[attackSoundIndexToPlay]);

            LastTimeAttackAudioHasBeenPlayed = Time.time;
        }
    }

    private void PlaySpawnSoundClip()
    {
        // Shared gap across all handlers, checked after the concurrency cap in PlaySpawnSound.
        if (Time.time > LastTimeSpawnAudioHasBeenPlayed + MinimumSpawnSoundGap)
        {
            RandomizeNextSpawnSound();

            SpawnAudioSource.volume = Random.Range(MinSpawnVolumeRange, MaxSpawnVolumeRange);
            SpawnAudioSource.pitch = Random.Range(MinSpawnPitchRange, MaxSpawnPitchRange);
            
            SpawnAudioSource.PlayOneShot(SpawnAudioClips[spawnSoundIndexToPlay]);

            LastTimeSpawnAudioHasBeenPlayed = Time.time;
        }
    }

    /// <summary>
    /// With the timer at 0 and the player out of range, the next Update plays clip 0 at once,
    /// subject to the shared 0.5 s gap, and the following reschedule takes the 0.1 path.
    /// lastPlayerInRange is not reset, so later reports are compared with the state from before the
    /// reset.
    /// </summary>
    public void reset()
    {
        nextIdleSoundPlayTime = 0;
        idleSoundIndexToPlay = 0;

        playerInRange = false;
    }
}

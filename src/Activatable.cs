using UnityEngine;

public abstract class Activatable : MonoBehaviour
{
    //Effect shown over orbit when activatable is equipped
    public GameObject durationFillBase;
    //Fill slider used to know how much time left until deactivation   
    public UnityEngine.UI.Image durationFill;
    public PoolIds activationEffect;
    public AudioSource activatedSoundAudioSourceToUse;
    public SoundIds activatedSound;
    //If this is set to true the object will be dropped from orbit after activating, preventing reactivation
    public bool dropFromOrbit;

    public bool resetOnDropComplete = true;

    //keeps track when ability was activated
    protected float _startTime;
    protected float _endTime;
    protected GameObject _effect;
    //If it returns true the player will not be able to select other activatables until this one is over. If false, player will be able to activate other abilities at the same time
    private bool _isActivated;
    private bool isPoolCreated;

    //Ability need to know his owner (as referncing to gamecontroler everytimes is quite expansive)
    protected GameObject _owner;

    //Responsible for clean-ups after ability is deactivated.
    public abstract void deactivate();

    //Last column of result is for manual target case.
    public abstract Vector3[] getSpawnPosition(Vector3 spawnPosition, Vector3 manualTargetPosition);

    //Activation logic: store activation time (different from game timer that is user configurable), play sound, show fill effect, etc..
    public virtual void activate(float end)
    {
        _isActivated = true;
        // This uses scaled game time. The fill and the deactivation check in Update measure
        // against the same clock.
        _startTime = Time.time;
        _endTime = end;
        if (activatedSound != SoundIds.SOUND_NONE && GameData.Instance.isSoundEnabled())
        {
            if (activatedSoundAudioSourceToUse != null)
            {
                activatedSoundAudioSourceToUse.PlayOneShot(ListConfig<SoundSpecs, SoundIds>.getSpecs(activatedSound).sounds[0]);
            }
            else
            {
                AudioManager.Instance.playSoundAtPosition(activatedSound, gameObject.transform.position);
            }
        }
        //Sets activation effect position in case the ability is attached to the hero.
        if (PoolIds.POOLED_UNNASSIGNED != activationEffect && isPoolCreated)
        {
            _effect = ListConfig<PoolSpecs, PoolIds>.getFromPool(activationEffect);
            _effect.transform.position = transform.position;
        }
    }

    // Performs the ability initial setup in case the pool is not rendered and activated yet
    protected virtual void Awake()
    {
        if (!isPoolCreated && activationEffect != PoolIds.POOLED_UNNASSIGNED)
        {
            var poolSpecs = ListConfig<PoolSpecs, PoolIds>.getSpecs(activationEffect);
            // An existing pool for these specs is reused, so abilities that share an effect create
            // it only once.
            if (!ListConfig<PoolSpecs, PoolIds>.PoolExists(poolSpecs))
            {
                poolSpecs.poolSize = poolSpecs.initialPoolSize;
                ListConfig<PoolSpecs, PoolIds>.AddNewElementsToPool(poolSpecs);
            }
            isPoolCreated = true;
        }
    }

    protected virtual void Start()
    {
        if (durationFillBase)
        {
            durationFillBase.SetActive(false);
        }
    }

    protected virtual void Update()
    {
        if (durationFill)
        {
            // The fill runs from 1 down to 0 across the window. For example, with start 10 and end
            // 15, at 12.5 it reads 0.5.
            durationFill.fillAmount = Mathf.Clamp(1 - ((Time.time - _startTime) / (_endTime - _startTime)), 0, 1);
        }

        //update activation effect if used over hero
        if (_effect != null && _effect.activeSelf)
        {
            _effect.transform.position = transform.position;
        }

        //check if it's time to deactivate the ability
        if (_endTime > 0 && Time.time > _endTime && _isActivated)
        {
            // The flag is cleared before deactivate runs, so deactivate is called once per
            // activation.
            _isActivated = false;
            deactivate();
        }

        if (durationFillBase)
        {
            durationFillBase.SetActive(_isActivated);
        }
    }

    void onDestroy()
    {
        //make sure to kill all running coroutines
        StopAllCoroutines();
    }

    /// <summary>
    /// Changing the end time while active rescales the fill against the original start time.
    /// </summary>
    public virtual void setEndTime(float endTime)
    {
        _endTime = endTime;
    }

    //setter method for owner
    public virtual void setOwner(GameObject owner)
    {
        _owner = owner;
    }

    public virtual bool isBlockingOtherActivations()
    {
        return false;
    }

}

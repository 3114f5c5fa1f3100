/*
 * Drives one equipment skill button. init loads cooldown, duration, use count and placement rules
 * from the specs. activated picks a spawn point and starts the cooldown, and handleDropItem then
 * onDropComplete place and activate a pooled item after the activation delay, optionally easing it
 * down from above with DOTween. Update turns elapsed time into fill amounts and icon tint and
 * expires used instances of multi-use skills. Cooldown reductions add up in _cooldownReductionTime
 * and are cleared on each activation and on revive. The static isAnyItemActive flag is shared by
 * all slots.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One recorded use. tempStamp and ownCooldown stay -1 until the instance ahead of it expires; from
/// then on they time this instance's own fill.
/// </summary>
public class SkillInstance
{
    public float timestamp;
    public GameObject skillObject;
    public float tempStamp = -1;
    public float ownCooldown = -1;
    public bool isDead;
}

public class SkillSlot : MonoBehaviour
{
	private List<SkillInstance> _instances = new List<SkillInstance>();
    /// <summary>
    /// For multi-use skills with uses left, the overlay shows this 3-second span since the latest
    /// use instead of the cooldown.
    /// </summary>
    private float _durationBetweenUsages = 3f;

	public int skillIndex;
	public GameObject cooldownBase;
	public Image cooldownImage;
	public ProgressCover cover;
	public Image cooldownImageFlasher;
	public Image iconImage;
	public GameObject instanceCountBase;
    public Image instanceCountFill;
	public Text instanceCountText;
	public EquipmentIds id;
	public HealthHandler playerHealthHandler;
	public Color cooldownIconColor;

    public bool DisabledByAiming = false;

	private GameObject _skillOwner;
	private float _cooldownTime;
	private float _skillDuration;
	private float _skillDelay;
	private int _maxInstanceCount;
	private float _timestamp;
    private float _targetFillAmount;
    private SkillSlotAimedButton _button;
    private bool _buttonInteractable;
    private int _currentInstanceCount;
    private bool _aimable;
    private bool _throwableFromTo;
    private float _placementRange;
    private bool _canBePlacedAtPlayerPosition;
    private bool _findsClosestEnemyOnAutoAim;
    private ShootingHandler _playersShootingHandler;
    private Collider _playerCollider;
    private float _cooldownReductionTime;
    /// <summary>
    /// Static, so all slots share one flag; Start resets it to false.
    /// </summary>
    public static bool isAnyItemActive = false;


	private float _previousTimeDisplayed = -1;

    private void Awake()
	{
		GameData.Instance.PlayerRevived += OnPlayerRevived;
	}

	// Use this for initialization
	private void Start()
	{
        _playersShootingHandler = playerHealthHandler.gameObject.GetComponent<ShootingHandler>();
        _playerCollider = playerHealthHandler.gameObject.GetComponent<Collider>();
		_button = GetComponent<SkillSlotAimedButton>();
		_buttonInteractable = true;
		SkillSlot.isAnyItemActive = false;
	}

	// Update is called once per frame
	private void Update()
	{
		// t is the fraction of the current wait that has passed, and it stays 1 (ready) when
		// _maxInstanceCount is 0, as before init, or when a multi-use slot has no instances.
		// Single use example: 5 s into a 20 s cooldown gives t = 0.25 and a fill of 0.75.
		float t = 1;
		float timeLeft = _previousTimeDisplayed;

        // if instance count equals 1
        if (_maxInstanceCount == 1)
        {
            t = (Time.time - _timestamp) / getCurrentCooldown();

            if (t > 1) t = 1;
            timeLeft = getCurrentCooldown() - (Time.time - _timestamp);
        }
        // if there are several instances
        else if (_maxInstanceCount != 0)
        {
            // if all instances are activated
            if (_instances.Count == _maxInstanceCount)
            {
                // All uses taken: the wait follows the oldest instance, whose expiry frees the
                // next use.
                t = (Time.time - _instances[0].timestamp) / getCurrentCooldown();
                timeLeft = getCurrentCooldown() - (Time.time - _instances[0].timestamp);
            }
            else if (_instances.Count > 0)
            {
                // Uses left: progress since the newest use, e.g. 1.5 s after a use gives t = 0.5.
                t = (Time.time - _instances[_instances.Count-1].timestamp) / _durationBetweenUsages;
                timeLeft = _durationBetweenUsages - (Time.time - _instances[_instances.Count-1].timestamp);
            }
        }

		if (timeLeft < 0)
		{
			timeLeft = 0;
		}

        if (t > 1)
        {
            t = 1;
        }


        if (cooldownImage)
        {
            cooldownImage.fillAmount = 1 - t;
        }

        if (cover != null)
        {
            cover.SetProgress(1f - t, getCurrentCooldown());
        }

        if (cooldownImageFlasher)
        {
            cooldownImageFlasher.fillAmount = 1 - t;
        }

        if (cooldownBase)
        {
            // activated checks cooldownBase's visibility, so the slot is usable again only after a
            // frame in which t reached 1.
            if (t >= 1)
            {
                if (cooldownBase.activeSelf)
                {
                    cooldownBase.SetActive(false);
                }

                // Only RGB is changed, so the icon keeps its alpha.
                Color iconColor = iconImage.color;

                iconColor.r = 1f;
                iconColor.g = 1f;
                iconColor.b = 1f;

                iconImage.color = iconColor;
            }
            else
            {
                if (!cooldownBase.activeSelf)
                {
                    cooldownBase.SetActive(true);
                }

                Color iconColor = iconImage.color;

                iconColor.r = cooldownIconColor.r;
                iconColor.g = cooldownIconColor.g;
                iconColor.b = cooldownIconColor.b;

                iconImage.color = iconColor;
            }
        }


		if (_instances != null && _instances.Count > 0)
		{
            // Walks backwards so RemoveAt skips nothing. The instance sliding into the freed index
            // gets tempStamp now and ownCooldown set to what remains of its cooldown. With a 10 s
            // cooldown and uses at 0 s and 4 s, the first expires just after 10 s and the second
            // gets about 4 s, so the count fill restarts from empty.
            for (int i = _instances.Count-1; i >= 0; i--)
            {
                if (Time.time - _instances[i].timestamp > getCurrentCooldown())
                {
                    updateInstanceCount(-1);
                    _instances.RemoveAt(i);

                    if (_instances.Count > i)
                    {
                        _instances[i].tempStamp = Time.time;
                        _instances[i].ownCooldown = getCurrentCooldown() - (_instances[i].tempStamp - _instances[i].timestamp);
                    }
                }

            }
		}

        if (instanceCountFill)
		{
			if (_instances != null && _instances.Count > 0)
			{
				if (_instances[0].tempStamp != -1)
				{
					// Fill follows the oldest instance, using its own remaining cooldown once it
					// has a tempStamp.
					_targetFillAmount = (Time.time - _instances[0].tempStamp) / _instances[0].ownCooldown;
				}
				else
				{
					_targetFillAmount = (Time.time - _instances[0].timestamp) / getCurrentCooldown();
				}

				instanceCountFill.fillAmount = _targetFillAmount;
			}
			else
			{
				instanceCountFill.fillAmount = 1;
			}
		}

	}

	/// <summary>
	/// Based only on the latest activation; a _timestamp of -10000 counts as out of cooldown for
	/// any cooldown under 10000 s.
	/// </summary>
	public bool isInCooldown()
	{
		return Time.time - _timestamp < getCurrentCooldown();
	}

	public void setOnCancelButtonEnabling(bool enabling)
	{
		if (_button)
		{
			_button.SetOnCancelButtonEnabling(enabling);
		}
	}

	/// <summary>
	/// While every use is taken, the button stays non-interactable even when interactable is
	/// requested.
	/// </summary>
	public void setButtonInteractable(bool interactable)
	{
		_buttonInteractable = interactable;
		// check if the button is null to make sure it is added to the scene, not prefab
		if (_button)
		{
			if (_buttonInteractable)
			{
				if (_instances.Count == _maxInstanceCount)
				{
					_button.SetInteractable(false);
				}
				else
				{
					_button.SetInteractable(true);
				}
			}
			else
			{
				_button.SetInteractable(false);
			}
		}
	}

	/// <summary>
	/// With null specs nothing is loaded and only the count text is refreshed.
	/// </summary>
	public void init(EquipmentSpecs specs, GameObject skillOwner)
	{
		if (specs != null)
		{
			_skillOwner = skillOwner;
			// Practice mode uses a fixed 10-second cooldown.
			if (ObvaTixGameConfigs.mode == GameMode.PracticeMode)
			{
				_cooldownTime = 10;
			}
			else
			{
				_cooldownTime = specs.GetCooldown();
			}
			_skillDuration = specs.Duration;

            // In case if there is a skill duration increase upgrade
            var skillUpgradeType = GameData.Instance.getSkills().DurationIncreaseUpgrade;
            // The upgrade replaces the specs duration instead of adding to it.
            if (specs.Skill.HasUpgradeType(skillUpgradeType))
            {
                _skillDuration = specs.Skill.GetSkillValue(skillUpgradeType);
            }


            _skillDelay = specs.ActivationDelay;
			_maxInstanceCount = specs.NumberOfUses;
			// call the below constructor always
			// because we still need another list to get activated instances
			_instances = new List<SkillInstance>();
			if (instanceCountBase != null)
			{
				// The remaining-uses badge is shown only for multi-use skills.
				if (_maxInstanceCount == 1)
				{
					instanceCountBase.SetActive(false);
				}
				else
				{
					instanceCountBase.SetActive(true);
				}
			}
			id = specs.id;
			// Puts the last activation far in the past, so the slot starts ready.
			_timestamp = -10000;
			_aimable = specs.Aimable;
            _throwableFromTo = specs.ThrowableFromTo;
            _placementRange = specs.SkillPlacementRange;
            _canBePlacedAtPlayerPosition = specs.CanBePlacedAtPlayerPosition;
            _findsClosestEnemyOnAutoAim = specs.FindsClosestEnemyOnAutoAim;
            _cooldownReductionTime = 0;
        }
        updateInstanceCount(0); // just to update text
	}


	public void setSkillDelay(float delay)
	{
		_skillDelay = delay;
	}

	private void updateInstanceCount(int amount)
	{
		// Clamped at zero; the text shows uses left, e.g. 3 uses with 1 taken shows 2.
		_currentInstanceCount += amount;

		if (_currentInstanceCount < 0)
		{
			_currentInstanceCount = 0;
		}

		if (instanceCountText)
		{
			instanceCountText.text = "" + (_maxInstanceCount - _currentInstanceCount);
		}
	}

	public int getInstanceCount()
	{
		return _currentInstanceCount;
	}

	public void activatedWithPosition(Vector3 position)
	{

	}

	public void activated(Vector3 targetPosition = default)
	{
		// Needs no blocking item active in any slot and, when cooldownBase exists, its overlay
		// hidden plus a living player active in the hierarchy.
		if (!isAnyItemActive)
		{
			if (cooldownBase == null || (!cooldownBase.activeSelf && !playerHealthHandler.isDead() && playerHealthHandler.gameObject.activeInHierarchy))
			{
				// This pooled object stays inactive and is used to read the skill's settings; the
				// object placed in the world is taken from the pool again by the coroutines.
				GameObject newObject = ListConfig<EquipmentSpecs, EquipmentIds>.getFromPool(id);
				newObject.SetActive(false);
				Activatable newActivatable = newObject.GetComponent<Activatable>();

				newActivatable.setOwner(_skillOwner);

				bool success = false;

				// Raised before a spawn point is known and lowered again below if none is found.
				if (newActivatable.isBlockingOtherActivations())
				{
					SkillSlot.isAnyItemActive = true;
				}

				// Adjustment for skills that are thrown from the player to game world
				if (_throwableFromTo && targetPosition == Vector3.zero && !_canBePlacedAtPlayerPosition)
                {
					// A zero target means no aim was given, so the target becomes _placementRange
					// ahead of the player. When auto-aim targets enemies, the nearest
					// priority-adjusted hostile in range is used instead, searched from the
					// collider centre shifted along world forward by its z extent.
					targetPosition = LevelController.Instance.player.transform.position + LevelController.Instance.player.transform.forward * _placementRange;

                    if (_findsClosestEnemyOnAutoAim)
                    {
                        var playerCenterCollides = _playerCollider.bounds.center + Vector3.forward * _playerCollider.bounds.extents.z;
		                var closestHostile = LevelInfo.Instance.findClosestPriorityAdjusted(playerCenterCollides, true, 
                            HealthType.TYPE_HOSTILE, _placementRange);

		                if (closestHostile != null)
                        {
                            targetPosition = closestHostile.transform.position;
                        }
                    }
				}

				//thrown by default, if the item is thrown but from a drop position, pass a starting position to offset the distance of the throw
				Vector3[] spawnPositions = newActivatable.getSpawnPosition(_throwableFromTo ? Vector3.zero : targetPosition,
                    _throwableFromTo ? targetPosition : Vector3.zero );
				Vector3? position = null;

				if (newActivatable.dropFromOrbit) //careful with usage. Intended for skills/awesomeness that have been thrown from air
				{
					// Tries candidates in order, casting a 0.5-radius sphere down 5 units from 3
					// units above each. A candidate is kept only if every hit is on the
					// TerrainPlane layer or nothing is hit. If none pass, position stays null.
					for (var i = 0; !position.HasValue && i < spawnPositions.Length; i++)
					{
					    var ray = new Ray(spawnPositions[i] + Vector3.up * 3, Vector3.down);
                        var hits = Physics.SphereCastAll (ray, 0.5f, 5);
                        var terrainPlaneLayer = LayerMask.NameToLayer ("TerrainPlane");
                        
                        position = spawnPositions[i];
                        
						// For each hit check for collisions with possibly invalidating objects
                        foreach (var hit in hits)
                        {
                            if (hit.collider.gameObject.layer != terrainPlaneLayer)
                            {
                                position = null;
                                break;
                            }
                        }
                    }
				}
				else if (spawnPositions.Length > 0)
				{
					// An empty array leaves position null and nothing spawns.
					position = spawnPositions[0];
				}

				if (position.HasValue)
				{
					// A fresh cooldown starts and any reduction earned during the previous one is
					// cleared.
					_timestamp = Time.time;
				    _cooldownReductionTime = 0;
					updateInstanceCount(1);

                    if (newActivatable.dropFromOrbit)
                    {
                        // The beacon marks the landing point and is given the activation delay.
                        var beacon = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_ITEM_BEACON);
                        beacon.transform.position = position.Value;
                        beacon.GetComponent<ItemBeacon>().init(_skillDelay);
                    }

					SkillInstance i = new SkillInstance();

					// The instance is handed to the coroutines even when not listed, so they can
					// store the spawned object on it.
					if (_skillDuration > 0)
					{
						i.isDead = false;
						i.timestamp = Time.time;
						_instances.Add(i); // removes instances only when there is some time.
					}

					// The item appears after _skillDelay, plus 0.5 s for orbit drops.
					StartCoroutine(handleDropItem(_skillDelay, newActivatable.dropFromOrbit, position.Value, i));
					GameData.Instance.recordItemUsed(skillIndex);
				}
				else if (newActivatable.isBlockingOtherActivations())
				{
					SkillSlot.isAnyItemActive = false;
				}


			}
		}

	}

	/// <summary>
	/// Takes a pooled object if none was passed and resets its IResetable children when asked. It
	/// then places, enables and activates the object with an absolute end time: an 8 s duration at
	/// Time.time 50 passes 58, and no duration passes -1.
	/// </summary>
	private IEnumerator onDropComplete(float delay, Activatable item, Vector3 position, SkillInstance inst)
	{
		yield return new WaitForSeconds(delay);


		if (item == null)
		{
			GameObject newObject = ListConfig<EquipmentSpecs, EquipmentIds>.getFromPool(id);
			item = newObject.GetComponent<Activatable>();
			inst.skillObject = newObject;
		}

		if (item.resetOnDropComplete)
		{
			var resettableObjects = item.GetComponentsInChildren<IResetable>();
			foreach (var resettableObject in resettableObjects)
			{
				resettableObject.reset();
			}
		}

		item.gameObject.transform.position = position;
		item.gameObject.SetActive(true);
		float duration = -1f;

		if (_skillDuration > 0)
		{
			duration = Time.time + _skillDuration;
		}

		item.activate(duration);

		var lineRenderer = item.GetComponent<LineRenderer>();
		if ( lineRenderer && item.dropFromOrbit)
		{
			lineRenderer.enabled = false;
		}
	}


	/// <summary>
	/// Orbit items are enabled 100 units above the target and eased down over 0.5 s, after which
	/// onDropComplete snaps and activates the same item. Other items go straight to onDropComplete,
	/// which fetches its own object.
	/// </summary>
	private IEnumerator handleDropItem(float delay, bool isDropped, Vector3 position, SkillInstance inst)
	{
		yield return new WaitForSeconds(delay);
		if (isDropped)
		{
			GameObject newObject = ListConfig<EquipmentSpecs, EquipmentIds>.getFromPool(id);
			Activatable item = newObject.GetComponent<Activatable>();
			inst.skillObject = newObject;

			float dropDuration = 0.5f;
			item.gameObject.SetActive(true);
			item.gameObject.transform.position = position + Vector3.up * 100;
			item.transform.DOMove(position, dropDuration).SetEase(Ease.OutExpo);
			StartCoroutine(onDropComplete(dropDuration, item, position, inst));
		}
		else
		{
			StartCoroutine(onDropComplete(0, null, position, inst));
		}
	}

	

    /// <summary>
    /// Read-only views of the placement settings loaded by init.
    /// </summary>
    public bool GetAimable()
    {
        return _aimable;
    }

    public bool GetThrowableFromTo()
    {
        return _throwableFromTo;
    }

    public float GetPlacementRange()
    {
        return _placementRange;
    }

    public bool GetCanBePlacedAtPlayerPosition()
    {
        return _canBePlacedAtPlayerPosition;
    }

    public bool GetFindsClosestEnemyOnAutoAim()
    {
        return _findsClosestEnemyOnAutoAim;
    }

    /// <summary>
    /// Time.time minus -10000 exceeds any realistic cooldown, ending the current one at once.
    /// </summary>
    public void ResetCooldownTimer()
    {
        _timestamp = -10000;
    }

    public void ResetCooldownReductionTimer()
    {
        _cooldownReductionTime = 0;
    }

    /// <summary>
    /// After a revive the slot is usable at once, whatever cooldown was left.
    /// </summary>
    private void OnPlayerRevived()
    {
        ResetCooldownTimer();
        ResetCooldownReductionTimer();
    }

	private void OnDestroy()
	{
		// The null check lets this run when GameData.Instance is already null.
		if (GameData.Instance != null)
		{
			GameData.Instance.PlayerRevived -= OnPlayerRevived;
		}
		
	}

    /// <summary>
    /// The reduction is capped at the full cooldown, so positive additions never push
    /// getCurrentCooldown below zero; cooldown 20 with 5 added gives 15. While still in cooldown,
    /// the flasher turns red at 0.85 alpha and fades over 0.5 s. DOKill stops an earlier fade
    /// first, so flashes restart instead of overlapping.
    /// </summary>
    public void ChangeRegenerationValue( float valueToAdd )
    {
        _cooldownReductionTime += valueToAdd;
        if (_cooldownReductionTime > _cooldownTime)
        {
            _cooldownReductionTime = _cooldownTime;
        }
        
        if (isInCooldown())
        {
            if (cooldownImageFlasher)
            {
                cooldownImageFlasher.DOKill();
                cooldownImageFlasher.color = new Color(1, 0, 0, 0.85f);
                cooldownImageFlasher.DOFade(0, 0.5f);
            }
            
        }
    }

    /// <summary>
    /// Effective cooldown used by Update and isInCooldown; the reduction lasts only until the next
    /// activation or revive.
    /// </summary>
    private float getCurrentCooldown()
    {
        return _cooldownTime - _cooldownReductionTime;
    }
}

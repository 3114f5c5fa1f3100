/*
 * Turns presses on the fire button into attacks by the player's AttackHandler and ShootingHandler.
 * A release or a FakeClick goes through FireTrigger, which chooses between auto-aimed fire, fire
 * along the current aim, fire again while holding, or a return to idle. Update runs every frame:
 * it retargets, stops a burst once its fireBurstTime has passed since _fireStartTime, and keeps
 * firing while the button is held. Start caches the player's components from LevelController, so
 * the player must exist before this runs. Player death or the start of evacuation cancels aiming,
 * and evacuation also blocks further input.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Sirenix.OdinInspector;

// This handler is for the aim/fire button
public class TargetAimJoystickHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
  /// <summary>
  /// Set in Awake, so the most recently awoken instance wins.
  /// </summary>
  public static TargetAimJoystickHandler Instance = null;

  public Image InnerElement;                               // the joystick itself
  public RectTransform AimAreaTransform;                   // the parent transform that encapsulates everything
  public Image AimAreaImage;                             // the bubble that can be shown and hidden by input actions

  /// <summary>
  /// Start resets this to 0, whatever value the inspector holds.
  /// </summary>
  public float AutoAimTriggerTime = 0.3f;                 // the amount of seconds it takes to trigger an automatic aim when you click on the fire button
  public float AimTriggerDistance = .15f;                  // the maximum distance the finger is allowed to move to still trigger an auto aim if AutoAimTriggerTime has passed 
  public float MaxJoyDistance = 100f;                      // use to be the size of the aiming circle but now marks the distance just before the edge of the screen      
  public float MinimumAimAreaAlpha = .25f;                 // the minimum alpha the aim area is shown at to show controls are active

  /// <summary>
  /// -1 means "not set". OnPointerDown writes the real press time.
  /// </summary>
  private float _pointerDownTime = -1.0f;                   // when the pointer was pressed
  private float _debugAttackTime = -1.0f;                   // time stamp when debug attack was triggered!!        
  /// <summary>
  /// -1 means no burst is being timed. The first Fire of a burst sets it, and StopFire clears it.
  /// </summary>
  private float _fireStartTime = -1.0f;                     // When the fire button was pressed        

  /// <summary>
  /// Chooses whether OnPointerDown reports "FireL" or "FireR".
  /// </summary>
  public bool isL;
  
  private GameObject _player;
  private Collider _playerCollider;
  private HealthHandler _playerHealthHandler;
  private PlayerController _playerController;
  private Camera _uiCamera;
  private AttackHandler _attackHandler;
  private ShootingHandler _shootingHandler;

  private bool _interactable = true;
  private bool _pointerIsDown;
  private Vector2 _pointerStartPosition;        
  [ShowInInspector]
  private Vector2 _pointerDirecion;
  [ShowInInspector]
  private Vector2 _currentTriggerDistance;
  [ShowInInspector]
  private float _currentAngle;
  [ShowInInspector]
  private bool _isAiming;
  private bool _wasAiming;
  [ShowInInspector]
  private bool _isFiring;
  /// <summary>
  /// Recomputed on every call to GetIsHolding, then read by FireTrigger.
  /// </summary>
  private bool _isHolding;              
  private bool _isAimed;
  // Click Count is only used in the tutorial
  private int _clickCount;
  
  private bool _evacuationStarted;                                          // bool to track if the player has already evacuated or not
  private bool _automaticFireTriggered=false;
  private bool _automaticFireTriggerFeatureIsOn =true;
  /// <summary>
  /// Fire sets this for non-melee weapons, and a weapon switch clears it. While it is set, and the
  /// burst is neither in progress nor ended, a release or a hold ends the burst instead of firing
  /// again.
  /// </summary>
  private bool _firstShotTriggered=false;
  
  private EAimMode _currentAimMode;

  private float _lastAimingAngle;
  private float _lastAimingDistance;

  private void Awake()
  {
    Instance = this;
  }

  private void AutoFireTriggerCmd(string args)
  {
    // Reads a bool from the console arguments into the automatic fire switch.
    ConsoleManager.getBoolFromArgs(args, ref _automaticFireTriggerFeatureIsOn);
  }

  private void OnWeaponSwtichedAction(){
    _firstShotTriggered=false;
  }
  /// <summary>
  /// Caches the player's components. It runs after Awake, so Instance is already set.
  /// </summary>
  void Start()
  {
    AutoAimTriggerTime = 0;
    _player = LevelController.Instance.player;
    _playerCollider = _player.GetComponent<Collider>();
    _playerHealthHandler = _player.GetComponent<HealthHandler>();
    _playerController = _player.GetComponent<PlayerController>();
    _uiCamera = LevelController.Instance.uiCamera;
    _attackHandler = _player.GetComponent<AttackHandler>();
    _shootingHandler = _player.GetComponent<ShootingHandler>();
    SetBoundariesAlpha(MinimumAimAreaAlpha);
  }

  private void OnEnable()
  {
    // OnDisable removes these same handlers; its null checks let disabling proceed when
    // MissionController.Instance is gone.
    MissionController.Instance.EvacuationStartedAction += OnEvacuationStartedAction;
    MissionController.Instance.WeaponSwitchAction+= OnWeaponSwtichedAction;
  }

  private void OnDisable()
  {
    if(MissionController.Instance!=null)MissionController.Instance.EvacuationStartedAction -= OnEvacuationStartedAction;
    if(MissionController.Instance!=null)MissionController.Instance.WeaponSwitchAction-= OnWeaponSwtichedAction;
  }

  /// <summary>
  /// Centres the joystick (sizeDelta times zero is the origin), stops the player aiming and auto
  /// aim, clears the aim and fire flags, and fades the aim area down. It leaves force fire alone,
  /// since StopFire handles that.
  /// </summary>
  public void CancelAiming()
  {
    _pointerIsDown = false;
    InnerElement.rectTransform.anchoredPosition = new Vector2(AimAreaTransform.sizeDelta.x * 0.0f, AimAreaTransform.sizeDelta.y * 0.0f);
    _playerController.SetAiming(false, 0, 0);
    
      _attackHandler.SetIsAutoAim(false);
    
    _currentTriggerDistance = Vector2.zero;
    _isFiring = false;
    _isAiming = false;
    _wasAiming = false;
    HideBoundaries();
  }

  private void OnEvacuationStartedAction()
  {
    // canceling when the game ends so that if the game ends while firing, the gun does not continue firing (enabling and disabling autoaimButton doesn't cancel a firing)
    CancelAiming();
    // Once this is set, OnPointerUp (letting go of the pointer first), FakeClick and OnPointerDown return straight away.
    _evacuationStarted = true;
  }

  #region Event Handlers

  public void OnPointerUp(PointerEventData eventData)
  {
    
    // Only the pointer flag is cleared here, so a blocked release does not leave Update treating
    // the button as held.
    if (!_interactable || _evacuationStarted)
    {
      _pointerIsDown = false;
      return;
    }

    if (_playerHealthHandler.isDead())
    {
      CancelAiming();
      return;
    }
     
    // A shot has already gone out and the burst is idle but not marked ended, so the release ends
    // the burst instead of starting a new one.
    if(_attackHandler.GetFireBurstInProgress()==false && _attackHandler.HasFireBurstEnded()==false && _firstShotTriggered ==true ){
      _attackHandler.FireBurstHasEnded();
      _pointerIsDown = false;
      InnerElement.rectTransform.anchoredPosition = new Vector2(AimAreaTransform.sizeDelta.x * 0.0f, AimAreaTransform.sizeDelta.y * 0.0f);
      StopFire();
      return;
    }
    
    _pointerIsDown = false;
    InnerElement.rectTransform.anchoredPosition = new Vector2(AimAreaTransform.sizeDelta.x * 0.0f, AimAreaTransform.sizeDelta.y * 0.0f);
    // FireTrigger must run before CancelAiming, because it reads _isAiming and _wasAiming, which
    // CancelAiming resets. With _pointerIsDown already false, an aimed release also stops the
    // player aiming.
    FireTrigger();
    CancelAiming();
    HideBoundaries();
  }

  /// <summary>
  /// Same flow as OnPointerUp, but without event data, and a blocked call leaves _pointerIsDown
  /// unchanged.
  /// </summary>
  public void FakeClick()
  {
    if (!_interactable || _evacuationStarted) return;

    if (_playerHealthHandler.isDead())
    {
      CancelAiming();
      return;
    }
    
    if(_attackHandler.GetFireBurstInProgress()==false && _attackHandler.HasFireBurstEnded()==false && _firstShotTriggered ==true ){
      _attackHandler.FireBurstHasEnded();
      _pointerIsDown = false;
      InnerElement.rectTransform.anchoredPosition = new Vector2(AimAreaTransform.sizeDelta.x * 0.0f, AimAreaTransform.sizeDelta.y * 0.0f);
      StopFire();
      return;
    }
    
    _pointerIsDown = false;
    InnerElement.rectTransform.anchoredPosition = new Vector2(AimAreaTransform.sizeDelta.x * 0.0f, AimAreaTransform.sizeDelta.y * 0.0f);
    FireTrigger();
    CancelAiming();
    HideBoundaries();
  }

  /// <summary>
  /// Fires only when the magazine has ammo and no burst or firing is under way. The branches are
  /// tested in order: a quick tap, aimed release, holding after auto aim, or idle.
  /// </summary>
  private void FireTrigger()
  {
    if (!IsMagEmpty() == true && _attackHandler.GetFireBurstInProgress() ==false && _attackHandler.GetIsFiring()==false){
    
      // A quick tap falls inside AutoAimTriggerTime seconds of the press, and only in aim modes
      // other than aim-only and no-action.
      if (Time.time < _pointerDownTime + AutoAimTriggerTime && _currentAimMode != EAimMode.AIM_MODE_AIM_ONLY && _currentAimMode != EAimMode.AIM_MODE_NO_ACTION)
      {
        // auto aim trigger
        if (!_isAiming)
        {
          // auto aim
          _isAimed = false;
          _attackHandler.SetIsAutoAim(true);
          Fire();
        }
        else
        {
          // firing in the same direction as aiming because of a quick tap/hold
          _isAimed = true;
          _playerController.SetAiming(false, 0, 0);
          _attackHandler.SetIsAutoAim(false);
          Fire(true);
        }
      }
      else if (_isAiming)
      {
        // aim trigger
        _isAimed = true;
        // The player keeps aiming only while the finger is still down and automatic fire is
        // switched on.
        if (!_automaticFireTriggerFeatureIsOn || !_pointerIsDown)
        {
          _playerController.SetAiming(false, 0, 0);
          _isAiming = false;
        }

        _attackHandler.SetIsAutoAim(false);
        Fire(true);
      }
      else if (_isHolding &&
               !_wasAiming) // if the player is holding but auto aim was canceled, then trigger automatic fire again
      {
        // auto aim again
        _isAimed = false;
        _attackHandler.SetIsAutoAim(true);
        Fire();
      }
      else // idle state
      {
        // The idle case returns before _isFiring is set, so no firing state is left behind.
        _wasAiming = false;
        _isAimed = false;
        _currentTriggerDistance = Vector2.zero;
        _isFiring = false;
        _fireStartTime = -1.0f;
        return;
      }

      _currentTriggerDistance = Vector2.zero;
      _isFiring = true;

      if (!_automaticFireTriggerFeatureIsOn) _isAiming = false;
    }//We need to check if fire button was pressed when magazine was empty to animate ammo
    // Runs whatever the outcome above, so pressing with no magazine and no reserve segments still
    // plays the zero-ammo animation.
    if(HasZeroAmmo()){
      _shootingHandler.AmmoHandler.AnimateZeroAmmo();
    }
  }


  /// <summary>
  /// FindTargetAimedAt calls this when aiming finds a target. It fires only while the console
  /// switch is on.
  /// </summary>
  private void AutomaticFireTrigger()
  {
    if (_automaticFireTriggerFeatureIsOn == true)
    {
      _automaticFireTriggered = true;
      FireTrigger();
    }
  }
  public void OnPointerDown(PointerEventData eventData)
  {
      // Any exception from this call is swallowed, so input handling always continues past it.
      try{
        AndroidWrapper.KeyMapUtilsWrapper.Instance.unityControlSuccess(isL ? "FireL" : "FireR");
      }catch(Exception){
        //Ignored
      }
    // This guard comes after the report, so a blocked press is still reported but records no
    // press.
    if (!_interactable || _evacuationStarted || IsMagEmpty()) return;
    if (_playerHealthHandler.isDead()) return;
    

    _pointerIsDown = true;
    _pointerDownTime = Time.time;
    // DebugPointerDown passes null here, which gives a zero start position.
    _pointerStartPosition = eventData != null ? eventData.position : Vector2.zero;
    _wasAiming = false;
  }

  public void DebugPointerDown()
  {
    OnPointerDown(null);
  }

  public void DebugPointerUp()
  {
    OnPointerUp(null);
  }

  /// <summary>
  /// Fires at the nearest target unless already aiming, and records the debug time only for the
  /// first call.
  /// </summary>
  public void DebugAttack()
  {
    if (_interactable == false || _attackHandler.GetFireBurstInProgress() == true || IsMagEmpty() )
      return;

    if (_debugAttackTime == -1.0f)
      _debugAttackTime = Time.time;

    if (!_isAiming)
    {
      _isAimed = false;
      _attackHandler.SetIsAutoAim(true);
      Fire();
    }

    _currentTriggerDistance = Vector2.zero;
    _isFiring = true;
    _fireStartTime = Time.time;
    _isAiming = false;
  }

  private void Fire(bool aim = false)
  {

    // Without this check, force fire would stay on with attacks prevented or an empty magazine;
    // the else branch turns it off.
    if (_attackHandler.preventAttacks == false && !IsMagEmpty())
    {
      _clickCount++;

      GameData.Instance.countAttackButtonUse();

      // If targeting is allowed but not aimed
      if (_attackHandler.isTargetingAllowed() && aim == false)
      {

        // Non-aimed fire keeps a current target only while the handler is firing; otherwise it
        // picks the closest target.
        if (_attackHandler.getTarget() == null || _attackHandler.isFiring() == false)
          _attackHandler.setClosestTarget();
      }
      // Only the first Fire of a burst starts the timer, so repeated calls do not extend the
      // burst.
      if (_fireStartTime == -1.0f)
        _fireStartTime = Time.time;

      if(_attackHandler.GetSpecs().isMeleeAttack==false){_firstShotTriggered = true; }
      _attackHandler.setForceFire(true);
    }
    else
    {
      StopFire();
    }
  }

  public void CancelFiring()
  {
    StopFire();
  }

  /// <summary>
  /// Clears local fire state, turns off force fire and auto aim, and resets both timers to -1.
  /// </summary>
  private void StopFire()
  {
    _isFiring = false;

    _attackHandler.setForceFire(false);
    _attackHandler.SetIsAutoAim(false);
    _debugAttackTime = -1.0f;
    _automaticFireTriggered = false;
    _fireStartTime = -1.0f;
  }

  public bool ShouldFireBeStopped()
  {
    // Example: started at 10.0 with a fireBurstTime of 0.5, this returns true from 10.5 on, until
    // the burst is marked ended. It never returns true while the timer is -1.
    if (Time.time >= _fireStartTime + _attackHandler.GetSpecs().fireBurstTime && _attackHandler.HasFireBurstEnded()==false && _fireStartTime>-1.0f)
    {
      return true;
    }
    else
      return false;
  }
  
  private GameObject getClosestTarget()
  {
    if (LevelInfo.Instance != null && _playerCollider != null)
    {
      WeaponSpecs weapon = _attackHandler.GetSpecs();

      // Hostile targets win. Neutral ones are tried only when no hostile lies within the weapon's
      // range and auto-aim angle around the player's facing.
      GameObject t = LevelInfo.Instance.findClosestPriorityAdjusted(_playerCollider.bounds.center, true, HealthType.TYPE_HOSTILE, weapon.range, _player.transform.forward, weapon.autoAimimingAngle);
      if (t == null) {
            t = LevelInfo.Instance.findClosestPriorityAdjusted(_playerCollider.bounds.center, true, HealthType.TYPE_NEUTRAL, weapon.range, _player.transform.forward, weapon.autoAimimingAngle);
        }


      return t;
    }

    return null;
  }
    
  /// <summary>
  /// While aiming, the closest target is picked every frame and firing is triggered. Otherwise,
  /// once firing has stopped and the burst has ended, the targets are cleared.
  /// </summary>
  private void FindTargetAimedAt()
  {
    if (_isAiming)
    {
      GameObject target = null;
      var currentTarget = _attackHandler.getTarget();

        target = getClosestTarget();

      if (target != null)
      {
        // A finished single burst or an empty magazine ends the burst instead of locking onto a
        // new target.
        if(_attackHandler.GetFireBurstInProgress()==false && _attackHandler.HasFireBurstEnded()==false && _firstShotTriggered==true  || IsMagEmpty() ){
          _attackHandler.FireBurstHasEnded();
          StopFire();
          return;
        }
        _attackHandler.setTarget(target);
        _shootingHandler.setTarget(target);
        AutomaticFireTrigger();
      }
      else
      {
        _attackHandler.setTarget(null);
        _shootingHandler.setTarget(null);
      }
    }
    else if (!_isFiring && _attackHandler.HasFireBurstEnded() == true)
    {
      _attackHandler.setTarget(null);
      _shootingHandler.setTarget(null);
    }
  }
    
  /// <summary>
  /// Writes _isHolding as a side effect, so FireTrigger sees the value from the latest call.
  /// Holding means the finger is down, the player is not aiming, and AutoAimTriggerTime has passed
  /// since the press.
  /// </summary>
  public bool GetIsHolding()
  {
    _isHolding = false;

    if (_pointerIsDown && !_isAiming && Time.time >= _pointerDownTime + AutoAimTriggerTime)
    {
      _isHolding = true;
    }

    return _isHolding;
  }

  private void Update()
  {
    if (_isAiming && _playerHealthHandler.isDead())
    {
      StopFire();
      CancelAiming();
      return;
    }
    
    // Per-frame order: death check, retarget, burst timeout or target refresh, then fire while
    // held.
    FindTargetAimedAt();

    // A burst ends once fireBurstTime has passed since _fireStartTime. With the timer at -1 the
    // first test is usually true, and the inner check then skips StopFire.
    if (Time.time >= _fireStartTime + _attackHandler.GetSpecs().fireBurstTime  && _attackHandler.HasFireBurstEnded()==false){
      if (_fireStartTime > -1.0f){StopFire();}
    }else{//Player is not shooting but maybe aiming so we need to try changing target to players advantage
      bool isMelee = WeaponSwitchHandler.IsMeleeWeaponEquiped();
      
      if(_isAimed==false){
        // Ranged weapons retarget only while a burst is being timed; melee weapons retarget
        // whenever the shot was not aimed.
        if ((_fireStartTime > -1.0f && isMelee==false) || isMelee==true){ 
          GameObject currentTarget = _attackHandler.getTarget();
          if(currentTarget==null || (currentTarget!=null && currentTarget.GetComponent<HealthHandler>().isDead())){
            _attackHandler.setClosestTarget();
          }
        }
      }
    }
    
    // A hold that never started aiming keeps calling FireTrigger each frame, unless the burst has
    // finished or the magazine is empty.
    if (GetIsHolding() && !_wasAiming)
    {
      if(_attackHandler.GetFireBurstInProgress()==false && _attackHandler.HasFireBurstEnded()==false && _firstShotTriggered==true  || IsMagEmpty() ){
        _attackHandler.FireBurstHasEnded();
        StopFire();
        return;
      }
      FireTrigger();
    }
  }
  
  private bool IsMagEmpty(){
    // Melee weapons never count as empty.
    if( _attackHandler.getSpecs().isMeleeAttack ) 
        return false;
    return _shootingHandler.AmmoHandler.IsMagEmpty;
  }
  
  private bool HasZeroAmmo() {
    if (_attackHandler.getSpecs().isMeleeAttack)
      return false;
    // Zero ammo means the magazine is empty and no reserve segments remain.
    return _shootingHandler.AmmoHandler.IsMagEmpty && _shootingHandler.AmmoHandler.GetTotalAmmoSegments() <= 0;
  }
  #endregion
  
  #region AimAreaAlphaAnimation
  private void SetBoundariesAlpha(float value)
  {
    AimAreaImage.color = new Color(AimAreaImage.color.r, AimAreaImage.color.g, AimAreaImage.color.b, value);
  }

  private float GetBoundariesAlpha()
  {
    return AimAreaImage.color.a;
  }

  private void ShowBoundaries()
  {
    AimAreaImage.color = new Color(AimAreaImage.color.r, AimAreaImage.color.g, AimAreaImage.color.b, AimAreaImage.color.a + 0.001f);

    // Completing earlier tweens targeted at this transform jumps any running fade to its end
    // value, before the new fade reads its starting alpha.
    transform.DOComplete();
    // Fades the aim area up to full alpha over one second, while every skill slot is disabled for
    // aiming.
    DOTween.To(SetBoundariesAlpha, GetBoundariesAlpha(), 1, 1).SetEase(Ease.OutExpo).SetTarget(transform);
    foreach(SkillSlot s in LevelController.Instance.GetPlayerSkillSlots())
    {
        SkillSlotAimedButton skillSlotAimedButton = s.GetComponent<SkillSlotAimedButton>();
        s.DisabledByAiming=true;
        skillSlotAimedButton.SetInteractable(false);
    }
  }


  private void HideBoundaries()
  {
    AimAreaImage.color = new Color(AimAreaImage.color.r, AimAreaImage.color.g, AimAreaImage.color.b, AimAreaImage.color.a - 0.001f);

    transform.DOComplete();

    // Fades back down to MinimumAimAreaAlpha, re-enables the skill slots and stops the player
    // aiming.
    DOTween.To(SetBoundariesAlpha, GetBoundariesAlpha(), MinimumAimAreaAlpha, 1).SetEase(Ease.OutExpo).SetTarget(transform);
    foreach(SkillSlot s in LevelController.Instance.GetPlayerSkillSlots())
    {
        SkillSlotAimedButton skillSlotAimedButton = s.GetComponent<SkillSlotAimedButton>();
        s.DisabledByAiming=false;
        skillSlotAimedButton.SetInteractable(true);
    }
        _playerController.SetAiming(false, 0, 0);
  }

  public void ResetSkillslotAimedButtons()
  {
    foreach(SkillSlot s in LevelController.Instance.GetPlayerSkillSlots())
    {
        s.GetComponent<SkillSlotAimedButton>().ResetState();
    }

  }

  public void SetInteractable(bool interactable)
  {
    _interactable = interactable;
    var c = InnerElement.color;
    // When disabled, the joystick is dimmed to 0.25 alpha; the input handlers check the same flag.
    c.a = _interactable ? 1.0f : 0.25f;
    InnerElement.color = c;
  }

  public bool GetInteractable()
  {
    return _interactable;
  }
  #endregion

  #region Click Count

  /// <summary>
  /// Counts every Fire that got past its ammo and prevent-attack check, until ResetClickCount.
  /// </summary>
  public int GetClickCount()
  {
    return _clickCount;
  }

  public void ResetClickCount()
  {
    _clickCount = 0;
  }

  #endregion

  public GameObject GetParentWrapperObject()
  {
    return transform.parent.gameObject;
  }

  public void SetAttackHandler(AttackHandler attackHandler)
  {
    _attackHandler = attackHandler;
  }

  public void SetCurrentAimMode(EAimMode mode)
  {
    _currentAimMode = mode;
  }

  public EAimMode GetCurrentAimMode()
  {
    return _currentAimMode;
  }

  public bool GetIsAimed()
  {
    return _isAimed;
  }

  public Vector3 GetLookAtAimPosition(Vector3 start, float angle, float distance)
  {
    // Example: start at the origin, angle 90 and distance 2 turn (0, 0, 3.5) into (3.5, 0, 0),
    // which scales to (7, 0, 0).
    var aimPosition = (Quaternion.Euler(0, angle, 0) * new Vector3(0.0f, 0.0f, 3.5f)) * distance + start;
    return aimPosition;
  }

  public float GetLastAimingAngle()
  {
    return _lastAimingAngle;
  }

  public float GetLastAimingDistance()
  {
    return _lastAimingDistance;
  }

  /// <summary>
  /// Unlike StopFire, this does not touch the attack handler.
  /// </summary>
  public void ResetFiringState()
  {
    _fireStartTime = -1.0f;
    _isAiming = false;
    _isFiring = false;
}
}

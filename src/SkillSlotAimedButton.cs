/*
 * Turns a skill slot's button into a tap-or-drag control. A press stores where and when the finger
 * went down, a drag past a threshold starts aiming and streams the turned direction to the player
 * controller, and release fires the skill either aimed around the player or unaimed. While one
 * slot aims, ShowBoundaries disables the aim joystick and the other slots' buttons, and
 * HideBoundaries gives them back unless SetOnCancelButtonEnabling(false) was called. The aim area
 * image tweens between a resting alpha and full opacity. Input is ignored while the button is not
 * interactable, the slot is in cooldown, or evacuation has started.
 */
using System;
using System.Collections.Generic;
using AndroidWrapper;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkillSlotAimedButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IDragHandler
{
    public TargetAimJoystickHandler TargetAimJoystickHandlerRef;
    public RectTransform InnerElement;
    public RectTransform AimAreaTransform;
    public Image AimAreaImage;
    public Image[] DimmableImages;

    /// <summary>
    /// Seconds after a press within which a release counts as a quick tap; see the timing branch in
    /// OnPointerUp.
    /// </summary>
    public float AutoAimTriggerTime = 0.3f;
    /// <summary>
    /// Fraction of MaxJoyDistance the drag must reach before aiming begins: with 10 and 0.1, that
    /// is a 1-unit drag.
    /// </summary>
    public float AimTriggerDistance = 0.1f;
    /// <summary>
    /// Cap on the finger's screen-space offset; a drag of this length or more means full
    /// deflection.
    /// </summary>
    public float MaxJoyDistance = 10;
    public float MinimumAimAreaAlpha = 0.25f;

    /// <summary>
    /// Stays -1 until the first accepted press.
    /// </summary>
    private float _pointerDownTime = -1;
    private bool _pointerIsDown = false;
    private bool _interactable = true;
    private bool _onCancelButtonEnabling = true;
    private Vector2 _pointerStartPosition;
    [ShowInInspector]
    private Vector2 _pointerDirecion;
    [ShowInInspector]
    private Vector2 _currentTriggerDistance;
    [ShowInInspector]
    private float _currentAngle = 0;
    [ShowInInspector]
    private bool _isAiming;
    [ShowInInspector]
    private bool _isAimed;

    private SkillSlot _skillSlot;
    /// <summary>
    /// Original colors keyed by DimmableImages index, with null entries skipped, so SetInteractable
    /// can restore them after dimming.
    /// </summary>
    private Dictionary<int, Color> DimmableImagesColors = null;
    private GameObject _player;
    private HealthHandler _playerHealthHandler;
    private PlayerController _playerController;
    private Vector3 _rotatedVector;

    /// <summary>
    /// Degrees the drag vector is turned about Z before use; Awake replaces it with the mission's
    /// JoystickMoveAngle.
    /// </summary>
    private float _rotationAngle = 45;

    void Awake()
    {
        // Needs LevelController's player and GameData's current mission to be ready when this
        // component wakes.
        _player = LevelController.Instance.player;
        _playerHealthHandler = _player.GetComponent<HealthHandler>();
        _playerController = _player.GetComponent<PlayerController>();
        _skillSlot = GetComponent<SkillSlot>();
        _rotationAngle = GameData.Instance.GetCurrentMission().JoystickMoveAngle;
    }

    private void Start()
    {
        prepareDimmageImageColors();
        SetInitAlpha();
    }

    void OnEnable()
    {
        // OnDisable removes this handler, checking MissionController.Instance for null first.
        MissionController.Instance.EvacuationStartedAction += OnEvacuationStartedAction;
        AimAreaImage.gameObject.SetActive(true);
    }

    private void SetInitAlpha()
    {
        if (_skillSlot.GetAimable()==false)
        {
            SetBoundariesAlpha(0);
        }
        else
        {
            SetBoundariesAlpha(MinimumAimAreaAlpha);
        }
    }

    void OnDisable()
    {
        if (MissionController.Instance != null)
        {
            MissionController.Instance.EvacuationStartedAction -= OnEvacuationStartedAction;
        }
        AimAreaImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Nothing in this class clears this flag, so after evacuation every press, release and
    /// FakeClick returns early.
    /// </summary>
    private bool _evacuationStarted = false;
    private void OnEvacuationStartedAction()
    {
        CancelAiming();
        _evacuationStarted = true;
    }

    public void ResetState()
    {
        CancelAiming();
        HideBoundaries();
    }

    private void CancelAiming()
    {
        _pointerIsDown = false;
        // Multiplying by zero puts the knob back at the aim area's origin.
        InnerElement.anchoredPosition = new Vector2(AimAreaTransform.sizeDelta.x * 0, AimAreaTransform.sizeDelta.y * 0);
        _isAimed = false;
        _currentTriggerDistance = Vector2.zero;
        _isAiming = false;
        // Tells the controller that aiming stopped, passing zero direction and zero range.
        _playerController.SetSkillAiming(false, Vector2.zero, 0, false);
        HideBoundaries();
    }

    private void prepareDimmageImageColors()
    {
        DimmableImagesColors = new Dictionary<int, Color>();
        int i = 0;
        // i counts every entry, nulls included, so the dictionary keys match DimmableImages
        // indexes.
        foreach (Image img in DimmableImages)
        {
            if (img != null)
            {
                DimmableImagesColors.Add(i, img.color);
            }
            i++;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!_interactable || _skillSlot.isInCooldown() || _evacuationStarted)
        {
            return;
        }
        // A release while the player is dead cancels any aim instead of firing.
        if (_playerHealthHandler.isDead())
        {
            CancelAiming();
            return;
        }

        _pointerIsDown = false;
        InnerElement.anchoredPosition = new Vector2(AimAreaTransform.sizeDelta.x * 0, AimAreaTransform.sizeDelta.y * 0);

        // A non-aimable slot fires unaimed on every accepted release.
        if (_skillSlot.GetAimable() == false)
        {
            _isAimed = false;
            Use(false);
            _currentTriggerDistance = Vector2.zero;
            _isAiming = false;
            return;
        }
        // A quick release (e.g. pressed at 2.0 s, released before 2.3 s with the 0.3 default)
        // always fires, aimed only if a drag already started aiming. A longer hold fires only if
        // aiming; holding still past the time without dragging releases with no effect.
        if (Time.time < _pointerDownTime + AutoAimTriggerTime)
        {

            if (!_isAiming)
            {
                _isAimed = false;
                Use(false);
            }
            else
            {
                _isAimed = true;
                Use(true);
            }
        }
        else
        {
            if (_isAiming)
            {
                _isAimed = true;
                Use(true);
            }
        }

        _currentTriggerDistance = Vector2.zero;
        _isAiming = false;
    }
    /// <summary>
    /// Runs the same release logic as OnPointerUp without a pointer event, using whatever press
    /// time and aim state are stored.
    /// </summary>
    public void FakeClick()
    {
        if (!_interactable || _skillSlot.isInCooldown() || _evacuationStarted)
        {
            return;
        }
        if (_playerHealthHandler.isDead())
        {
            CancelAiming();
            return;
        }

        _pointerIsDown = false;
        InnerElement.anchoredPosition = new Vector2(AimAreaTransform.sizeDelta.x * 0, AimAreaTransform.sizeDelta.y * 0);

        if (_skillSlot.GetAimable() == false)
        {
            _isAimed = false;
            Use(false);
            _currentTriggerDistance = Vector2.zero;
            _isAiming = false;
            return;
        }
        if (Time.time < _pointerDownTime + AutoAimTriggerTime)
        {

            if (!_isAiming)
            {
                _isAimed = false;
                Use(false);
            }
            else
            {
                _isAimed = true;
                Use(true);
            }
        }
        else
        {
            if (_isAiming)
            {
                _isAimed = true;
                Use(true);
            }
        }

        _currentTriggerDistance = Vector2.zero;
        _isAiming = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Reports the press to KeyMapUtilsWrapper with the slot's button name; any exception is
        // swallowed so the press is still handled.
        try
        {
            KeyMapUtilsWrapper.Instance.unityControlSuccess(ObvaTixGameConfigs.GetBtnName(_skillSlot.id));
        }
        catch (Exception)
        {
        }
        // A rejected press leaves _pointerIsDown false, so OnDrag ignores the drag that follows.
        if (!_interactable || _skillSlot.isInCooldown() || _evacuationStarted)
        {
            return;
        }
        if (_playerHealthHandler.isDead())
        {
            return;
        }

        _pointerIsDown = true;
        _pointerStartPosition = eventData.position;

        _pointerDownTime = Time.time;
    }

    /// <summary>
    /// Dragging an aimable slot aims it: the finger's offset from where it went down, at most
    /// MaxJoyDistance, moves the knob; once past AimTriggerDistance of that the slot aims, the offset
    /// turned by the mission's joystick angle giving the direction and the share of the placement
    /// range where the skill lands.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (!_pointerIsDown || !_skillSlot.GetAimable())
        {
            return;
        }
        // Example: with MaxJoyDistance 10, a drag of (30, 40) clamps to (6, 8), which gives
        // _currentTriggerDistance (0.6, 0.8).
        _pointerDirecion = Vector2.ClampMagnitude(eventData.position - _pointerStartPosition, MaxJoyDistance);
        _currentTriggerDistance = _pointerDirecion / MaxJoyDistance;
        // The threshold only gates the start; once aiming, even tiny offsets keep it going, so
        // dragging back to the centre does not stop it.
        if (!_isAiming && _currentTriggerDistance.magnitude < AimTriggerDistance)
        {
            return;
        }
        if (!_isAiming)
        {
            ShowBoundaries();
        }
        _isAiming = true;
        // Halving maps full deflection to half the area's size: (0.6, 0.8) on a 200×200 area puts
        // the knob at (60, 80).
        InnerElement.anchoredPosition = new Vector2(AimAreaTransform.sizeDelta.x * _currentTriggerDistance.x, AimAreaTransform.sizeDelta.y * _currentTriggerDistance.y) / 2;
        // The X/Y result is later read as world X/Z in Use, so this rotation lines the drag up
        // with the mission's camera angle.
        _rotatedVector = Quaternion.Euler(0, 0, _rotationAngle) * _currentTriggerDistance;
        _playerController.SetSkillAiming(true, _rotatedVector, _skillSlot.GetPlacementRange(), true);
    }

    void SetBoundariesAlpha(float value)
    {
        AimAreaImage.color = new Color(AimAreaImage.color.r, AimAreaImage.color.g, AimAreaImage.color.b, value);
    }
    private float GetBoundariesAlpha()
    {
        return AimAreaImage.color.a;
    }
    void ShowBoundaries()
    {
        // Finishes and kills any tween on this transform so the new fade starts from a settled
        // alpha.
        transform.DOComplete(false);
        AimAreaImage.color = new Color(AimAreaImage.color.r, AimAreaImage.color.g, AimAreaImage.color.b, AimAreaImage.color.a+0.001f);
        transform.DOKill();
        // Fades the aim area to fully opaque over one second.
        DOTween.To(SetBoundariesAlpha, GetBoundariesAlpha(), 1, 1f).SetEase(Ease.OutExpo).SetTarget(transform);
        TargetAimJoystickHandlerRef.SetInteractable(false);
        var skillSlots = LevelController.Instance.GetPlayerSkillSlots();
        for (int i = 0; i < skillSlots.Length; i++)
        {
            // Slots with the same skillIndex as this one are left alone.
            if (skillSlots[i].skillIndex != _skillSlot.skillIndex)
            {
                skillSlots[i].DisabledByAiming=true;
                skillSlots[i].GetComponent<SkillSlotAimedButton>().SetInteractable(false);
            }
        }
    }

    public void SetOnCancelButtonEnabling(bool enabling)
    {
        _onCancelButtonEnabling = enabling;
    }

    void HideBoundaries()
    {
        transform.DOComplete(false);
        AimAreaImage.color = new Color(AimAreaImage.color.r, AimAreaImage.color.g, AimAreaImage.color.b, AimAreaImage.color.a-0.001f);
        transform.DOKill();
        // Fades back to MinimumAimAreaAlpha, or to zero for a non-aimable slot.
        DOTween.To(SetBoundariesAlpha, GetBoundariesAlpha(), _skillSlot.GetAimable() ? MinimumAimAreaAlpha : 0, 1f).SetEase(Ease.OutExpo).SetTarget(transform);
        // With cancel-button enabling off, the fade still runs but the joystick and the other
        // slots stay disabled.
        if (_onCancelButtonEnabling == false)
        {
            return;
        }
        TargetAimJoystickHandlerRef.SetInteractable(true);
        var skillSlots = LevelController.Instance.GetPlayerSkillSlots();
        for (int i = 0; i < skillSlots.Length; i++)
        {
            if (skillSlots[i].skillIndex != _skillSlot.skillIndex)
            {
                skillSlots[i].DisabledByAiming = false;
                skillSlots[i].GetComponent<SkillSlotAimedButton>().SetInteractable(true);
            }
        }
    }

    private void Use(bool aim = false)
    {
        _playerController.SetSkillAiming(false, Vector2.zero, 0, false);
        HideBoundaries();
        var range = _skillSlot.GetPlacementRange();
        // An aimed use targets the player's position plus the rotated offset scaled by placement
        // range, 0.1 up: offset (0.6, 0.8) with range 5 adds (3, 0.1, 4). An unaimed use passes
        // Vector3.zero.
        _skillSlot.activated(aim ? LevelController.Instance.player.transform.position + new Vector3(_rotatedVector.x * range, 0.1f, _rotatedVector.y * range) : Vector3.zero);
    }

    public void SetInteractable(bool interactable)
    {
        _interactable = interactable;
        // Another slot's ShowBoundaries can call this before Start has run, so the colors are
        // captured here if needed.
        if (DimmableImagesColors == null)
        {
           prepareDimmageImageColors();
        }
        if (DimmableImagesColors != null)
        {
            for (int i = 0; i < DimmableImages.Length; i++)
            {
                if (DimmableImages[i] != null)
                {
                    if (interactable)
                    {
                        DimmableImages[i].color = DimmableImagesColors[i];
                    }
                    else
                    {
                        // Dimming keeps the current hue and sets alpha to 0.2; restoring uses the
                        // color saved at capture time.
                        Color col = DimmableImages[i].color;
                        col.a = 0.2f;
                        DimmableImages[i].color = col;
                    }
                }
            }
        }
    }

    public bool GetInteractable()
    {
        return _interactable;
    }

    /// <summary>
    /// Fires unaimed, skipping every input and cooldown check.
    /// </summary>
    public void DebugUse()
    {
        Use();
    }

    public bool GetIsAiming()
    {
        return _isAiming;
    }
}

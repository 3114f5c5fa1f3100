/*
 * Switches the player between a shooting weapon and a melee weapon. Awake caches the player's
 * components and, from the game data, the two active weapon ids and their switch sounds; Start
 * then applies the shooting weapon silently. SetWeaponType does the whole change: it enables one
 * attack handler, resets targets and firing state, swaps the button icons, pops the new weapon
 * model in, tells the animator, and hands the new attack handler to the controller, movement and
 * aim joystick. SwitchWeapon is the button entry point that toggles the weapon and animates the
 * buttons.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WeaponSwitchHandler : MonoBehaviour
{
    public TargetAimJoystickHandler           aimJoystickHandler;

    public Image                              attackButtonImage;
    public Image                              switchButtonImage;

    public Sprite                             shootingWeaponSwitchIcon;
    public Sprite                             shootingWeaponAttackIcon;
    public Sprite                             meleeWeaponSwitchIcon;
    public Sprite                             meleeWeaponAttackIcon;

    public AudioSource                        WeaponSwitchAudioSource;

    public int weaponSwitchesCount = 0;

    private PlayerShootingHandler             _shootingHandler;
    private PlayerMeleeHandler                _meleeHandler;
    private PlayerController                  _playerController;
    private PlayerHealthHandler               _playerHealthHandler;
    private TapToMove                         _playerMovementHandler;
    private AmmoHandler                       _ammoHandler;

    /// <summary>
    /// Static, so IsMeleeWeaponEquiped can be read without an instance; every instance shares one
    /// value, and Awake resets it to false.
    /// </summary>
    private static bool                       _meleeWeapon;
    private WeaponIds                         _shootingWeaponId;
    private WeaponIds                         _meleeWeaponId;

    private Animator                          _playerAnimator;
    private int                               _AnimatorWeaponTypeIntHash;
    private int                               _AnimatorWeaponTypeFloatHash;
    private int                               _AnimatorChangeWeaponHash;

    private AudioClip                         _gunSwitchSound;
    private AudioClip                         _meleeSwitchSound;

    /// <summary>
    /// Needs LevelController.Instance.player to exist already, since every handler is taken from
    /// it.
    /// </summary>
    private void Awake()
    {
        var player = LevelController.Instance.player;

        _shootingHandler = player.GetComponent<PlayerShootingHandler>();
        _meleeHandler = player.GetComponent<PlayerMeleeHandler>();
        _playerController = player.GetComponent<PlayerController>();
        _playerHealthHandler = player.GetComponent<PlayerHealthHandler>();
        _playerMovementHandler = player.GetComponent<TapToMove>();
        _ammoHandler = player.GetComponent<AmmoHandler>();
        _playerAnimator = player.GetComponent<Animator>();

        _AnimatorWeaponTypeIntHash = Animator.StringToHash("WeaponType");
        _AnimatorWeaponTypeFloatHash = Animator.StringToHash("WeaponTypeFloat");
        _AnimatorChangeWeaponHash = Animator.StringToHash("ChangeWeapon");

        _shootingWeaponId = GameData.Instance.getActiveWeapon().id;
        _meleeWeaponId = GameData.Instance.getActiveMeleeWeapon().id;
        // The melee weapon is equipped from its spec here; this class does not equip the shooting
        // weapon.
        _meleeHandler.equipWeapon(ListConfig<WeaponSpecs, WeaponIds>.getSpecs(_meleeWeaponId));

        _gunSwitchSound = GameData.Instance.getActiveWeapon().ingameSwitchToSound;
        _meleeSwitchSound = GameData.Instance.getActiveMeleeWeapon().ingameSwitchToSound;

        _meleeWeapon = false;
    }

    private void Start()
    {
        // Silent, so the first setup plays no switch sound.
        SetWeaponType(_meleeWeapon, true);
    }

    public void SetWeaponType(bool meleeWeapon, bool silent = false)
    {
        _meleeWeapon = meleeWeapon;

        // Exactly one of the two handlers is enabled at a time.
        _shootingHandler.enabled = !_meleeWeapon;
        _meleeHandler.enabled = _meleeWeapon;

        // Only the handler being switched to has its target cleared.
        if (_meleeWeapon)
        {
            _meleeHandler.setTarget(null);
        }
        else
        {
            _shootingHandler.setTarget(null);
        }

        //Since either handler could be in SHOOTING or CHARGING stage, and switching handlers has us lose that state, we need to reset them to READY
        TargetAimJoystickHandler.Instance.ResetFiringState();

        attackButtonImage.sprite = _meleeWeapon ? meleeWeaponAttackIcon : shootingWeaponAttackIcon;
        // The switch button shows the weapon the player would switch to, the opposite of the
        // attack button.
        switchButtonImage.sprite = _meleeWeapon ? shootingWeaponSwitchIcon : meleeWeaponSwitchIcon;

        ScaleWeapons();

        // The weapon id enum value goes to the animator as both an int and a float parameter, and
        // the trigger starts the change animation.
        int weaponType = (int)(_meleeWeapon ? _meleeWeaponId : _shootingWeaponId);
        _playerAnimator.SetInteger(_AnimatorWeaponTypeIntHash, weaponType);
        _playerAnimator.SetFloat(_AnimatorWeaponTypeFloatHash, weaponType);
        _playerAnimator.SetTrigger(_AnimatorChangeWeaponHash);

        // The same handler goes to the controller, movement and aim joystick, so all three act on
        // the active weapon.
        var attackHandler = GetAttackHandler();
        _playerController.setAttackHandler(attackHandler);
        _playerMovementHandler.setAttackHandler(attackHandler);
        aimJoystickHandler.SetAttackHandler(attackHandler);
        // The ammo bar is shown only for the shooting weapon.
        _ammoHandler.ShowBar(!meleeWeapon);

        if (WeaponSwitchAudioSource != null && !silent)
        {
            WeaponSwitchAudioSource.PlayOneShot(meleeWeapon ? _meleeSwitchSound : _gunSwitchSound);
        }
    }

    public void SetButtonInteractable(bool interactable)
    {
        bool shouldBeInteractable;
        
        // The switch button stays disabled once every mandatory objective is done, whatever value
        // is passed.
        shouldBeInteractable = interactable && !MissionController.Instance.AreAllMandatoryObjectivesCompleted();

        switchButtonImage.GetComponent<Button>().interactable = shouldBeInteractable;
    }

    /// <summary>
    /// The newly chosen weapon model grows from zero scale over 0.25 seconds, the melee weapon to 1
    /// and the gun to its handler's configured scale, while the other model is hidden. Either model
    /// may be missing.
    /// </summary>
    private void ScaleWeapons()
    {
        var shootingWeapon = _shootingHandler.getWeaponGameObject();
        var meleeWeapon = _meleeHandler.GetWeaponGameObject();

        if (_meleeWeapon) {
            if (shootingWeapon) {
                shootingWeapon.SetActive(false);
            }
            if (meleeWeapon)
            {
                meleeWeapon.transform.localScale = Vector3.zero;
                meleeWeapon.SetActive(true);
                meleeWeapon.transform.DOScale(1, 0.25f);
            }
        }
        else {
            if (shootingWeapon)
            {
                shootingWeapon.transform.localScale = Vector3.zero;
                shootingWeapon.SetActive(true);
                shootingWeapon.transform.DOScale(_shootingHandler.getWeaponGameObjectScale(), 0.25f);
            }
            if (meleeWeapon) {
                meleeWeapon.SetActive(false);
            }
        }
    }

    public void SwitchWeapon()
    {
        // A dead player cannot switch.
        if (_playerHealthHandler.isDead()) return;

        // We no longer allow firing the weapon while switching so that when switching to the same weapon type
        // the parent behavior still gets the controls disabled event
        aimJoystickHandler.CancelFiring();
        SetWeaponType(!_meleeWeapon);
        
        // Finishing any running tween and resetting the scale first keeps repeated taps from
        // stacking punches on a scale that is mid-animation.
        attackButtonImage.transform.DOComplete();
        attackButtonImage.transform.localScale = Vector3.one;
        attackButtonImage.transform.DOPunchScale(Vector3.one, 0.25f, 5, 1f);

        switchButtonImage.transform.DOComplete();
        switchButtonImage.transform.localScale = Vector3.one;
        switchButtonImage.transform.DOPunchScale(Vector3.one, 0.25f, 5, 1f);

        // Counted only for button switches, not for SetWeaponType calls from elsewhere, and
        // reported to the mission controller.
        weaponSwitchesCount++;
        MissionController.Instance.NoticeWeaponSwitch();
    }

    private AttackHandler GetAttackHandler()
    {
        if (_meleeWeapon) return _meleeHandler;
        return _shootingHandler;
    }

    public static bool IsMeleeWeaponEquiped()
    {
      return _meleeWeapon;
    }
}

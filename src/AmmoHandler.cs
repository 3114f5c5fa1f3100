/*
 * Tracks the player's weapon ammo as a magazine of segments and drives a segmented bar, a counter
 * text and the reloading animator flag. Initialization must run first: it loads the weapon specs,
 * refills the magazine and rebuilds one grey image with an orange fill child per segment.
 * BurnOneSegment lowers segmentsLeft and totalSegmentsLeft and drains one orange fill in a DOTween
 * sequence. Update then waits a spec-defined idle time after the last burn and calls
 * startReloading, which refills the empty segments one tween at a time. totalSegmentsLeft includes
 * the segments still in the magazine, so the reserve is totalSegmentsLeft minus segmentsLeft.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AmmoHandler : SerializedMonoBehaviour
{
    [SerializeField] private RectTransform ammoBarRectTransform;
    [SerializeField] private HealthHandler healthHandler;
    [SerializeField] private Color reloadBlinkColor;
    [SerializeField] private Animator playerAnimator;
    [SerializeField] private TextMeshProUGUI ammoText;
    /// <summary>
    /// Per-weapon closing reload clip; its length sets how early the animator's reloading flag is
    /// cleared before the fill finishes.
    /// </summary>
    [SerializeField] private Dictionary<WeaponIds, AnimationClip> endReloadAnimation;
    [SerializeField] private AudioSource reloadSoundAudioSource;
    [SerializeField] private AudioSource clipInSoundAudioSource;
    
    [Header("Tweens configuration")]
    [SerializeField] private float reloadBlinkDuration = 0.75f;
    [SerializeField] private Ease reloadBlinkEase = Ease.OutExpo;
    [SerializeField] private Ease reloadFillEase = Ease.Linear;
    
    private static readonly int AnimatorReloadingBool = Animator.StringToHash("isReloading");
    private AnimationClip animationClip;
    private IngameTextHandler inGameTextHandler;
    private Sequence fillSequence;
    private Sequence reloadSequence;
    
    private Tween animatorTween;
    private WeaponSpecs weaponSpecs;
    /// <summary>
    /// Segments in the current magazine, 0 to maxSegmentsAtATime; after a burn it is also the index
    /// of the segment being drained.
    /// </summary>
    private ObscuredInt segmentsLeft;
    private ObscuredInt totalSegmentsLeft;
    /// <summary>
    /// Time the last burst ends; Update measures reload delays from it.
    /// </summary>
    private float burnSegmentTime;
    private float offReloadTime;
    private float reloadEndAnimationTime;
    private bool isReloading;
    private bool lackOfAmmoOccurred;
    private int initialAmmo;
    private bool isInitialized;

    public bool IsMagEmpty { get; set; }

    public bool SentMagEmptyMessage { get; set; }

    public bool IsReloading
    {
        get => isReloading;
        // Keeps the animator's reloading bool in step with the state on every assignment.
        private set
        {
            isReloading = value;
            playerAnimator.SetBool(AnimatorReloadingBool, isReloading);
        }
    }

    

    public void Initialization(WeaponSpecs specs)
    {
        // Re-initializing with the same weapon id keeps the current ammo and bar untouched.
        if (isInitialized)
        {
            if (specs.id == weaponSpecs.id)
            {
                return;
            }
        }
        // Killed before the bar is rebuilt so pending burn callbacks don't write to segment images
        // that setupSegmentsDividers replaces.
        fillSequence?.Kill();
        interruptReloading();
        weaponSpecs = specs;
        initialAmmo = specs.initialAmmo;
        totalSegmentsLeft = initialAmmo;

        inGameTextHandler = GetComponent<IngameTextHandler>();

        segmentsLeft = weaponSpecs.maxSegmentsAtATime;
        IsMagEmpty = false;

        SentMagEmptyMessage = false;
        IsReloading = false;

        // Without a clip the offset is 0, so the animator flag is cleared when the whole refill
        // time has passed.
        if (!endReloadAnimation.ContainsKey(weaponSpecs.id))
        {
            Debug.LogError($"Provide end reload animation for weapon {weaponSpecs.id} in AmmoHandler script on player");
            reloadEndAnimationTime = 0;
        }
        else
        {
            reloadEndAnimationTime = endReloadAnimation[weaponSpecs.id].length;
        }
        
        setupSegmentsDividers(weaponSpecs.maxSegmentsAtATime);
        
        // ammo left by default is always locked in by user selected weapon and then shown depending on weapon state
        if (weaponSpecs.unlimitedAmmo)
        {
            ammoText.text = NumberToStringPool.Get[segmentsLeft];
        }
        else
        {
            ammoText.text = NumberToStringPool.Get[totalSegmentsLeft];
        }

        // On death, OnDisable finishes any running burn sequence and cancels a reload.
        healthHandler.addOnDeathCallback(go =>
        {
            OnDisable();
        });

        isInitialized = true;
    }

    private void Awake()
    {
        // Requires LevelController.Instance.player to exist when this component wakes.
        var playerController = LevelController.Instance.player.GetComponent<PlayerController>();
        playerController.PlayerDisabled += disableSelfIfPlayerDisabled;
        playerController.PlayerEnabled += enableSelfIfPlayerEnabled;
        
        // Full bar size, cached because setupSegmentsDividers shrinks the bar per segment count
        // and must start again from this width.
        ammoBarSize = ammoBarRectTransform.sizeDelta;
    }

    private void disableSelfIfPlayerDisabled()
    {
        // The handler freezes only once every mandatory objective is done; otherwise it stays
        // enabled while the player is disabled.
        if (!MissionController.Instance.AreAllMandatoryObjectivesCompleted())
        {
            return;
        }

        // Completing the tweens jumps them to their end values so the bar and text aren't frozen
        // mid-animation.
        if (DOTween.IsTweening(ammoText))
        {
            ammoText.DOComplete();
        }

        for (int i = 0; i < orangeImages.Length; i++)
        {
            if (DOTween.IsTweening(orangeImages[i]))
            {
                orangeImages[i].DOComplete();
            }
        }
        
        animatorTween?.Complete();
        fillSequence?.Complete();
        reloadSequence?.Complete();

        enabled = false;
    }

    private void enableSelfIfPlayerEnabled()
    {
        enabled = true;
    }

    #region Console methods

    /// <summary>
    /// Any argument that isn't an integer tops up to the initial ammo, e.g. initial 30 and total 12
    /// gives 18.
    /// </summary>
    private void consoleAddAmmo(string ammoAmount)
    {
        if (int.TryParse(ammoAmount, out int ammo))
        {
            GiveAmmo(ammo);
        }
        else
        {
            // refill, I mean initial ammo
            GiveAmmo(weaponSpecs.initialAmmo - totalSegmentsLeft);
        }
    }

    #endregion

    private Vector2 ammoBarSize;
    private Image[] greyImages;
    private Image[] orangeImages;

    private void setupSegmentsDividers(int segmentsNum)
    {
        // Segment 0 is the bar's own image and is reused; the other segments are clones and are
        // destroyed on each rebuild.
        if (greyImages != null && greyImages.Length != 0)
        {
            // skipping 0 since it is the one that we keep in prefab alive
            for (int i = 1; i < greyImages.Length; i++)
            {
                if (greyImages[i] != null)
                {
                    Destroy(greyImages[i].gameObject);
                }
            }
        }
        
        // segmentsNum must be at least 1, or index 0 below is out of range.
        greyImages = new Image[segmentsNum];
        orangeImages = new Image[segmentsNum];

        ammoBarRectTransform.sizeDelta = ammoBarSize;

        // 0 stays same always
        greyImages[0] = ammoBarRectTransform.GetComponent<Image>();
        greyImages[0].fillAmount = 1.0f;
        orangeImages[0] = ammoBarRectTransform.GetChild(0).GetComponent<Image>();
        orangeImages[0].fillAmount = 1.0f;

        if (segmentsNum == 1)
        {
            return;
        }

        // Each gap is a tenth of one segment's share. Example, a bar 300 wide with 3 segments: gap
        // 300/3/10 = 10, segment width (300 − 2·10)/3 ≈ 93.33.
        float dividerSize = (ammoBarRectTransform.rect.width / segmentsNum) / 10f;

        Vector2 rectSizeDelta = greyImages[0].rectTransform.sizeDelta;
        rectSizeDelta.x = (rectSizeDelta.x - ((segmentsNum - 1) * dividerSize)) / segmentsNum;
        ammoBarRectTransform.sizeDelta = new Vector2(rectSizeDelta.x, rectSizeDelta.y);

        for (int i = 1; i < segmentsNum; i++)
        {
            greyImages[i] = Instantiate(greyImages[0], ammoBarRectTransform.parent);
            greyImages[i].gameObject.SetActive(true);
            greyImages[i].fillAmount = 1.0f;
            greyImages[i].transform.SetAsLastSibling();

            orangeImages[i] = greyImages[i].transform.GetChild(0).GetComponent<Image>();
            orangeImages[i].fillAmount = 1.0f;

            // Segment i sits i·(segment width + gap) right of the first one; with the example
            // above, segment 2 is offset by about 206.67.
            moveDivider(greyImages[i], (rectSizeDelta.x * i) + (dividerSize * i) + ammoBarRectTransform.anchoredPosition.x);
        }

        // Blends the fills from full fire color on the first segment (t = 1) to their own color on
        // the last (t = 0); one segment returned earlier, so the divisor is never 0.
        if (GameData.Instance.getSelectedCharacterId() == CharacterIds.CHARACTER_SHOTGUN_SHERIFF)
        {
            Color fireColor = new Color(0.94f, 0.20f, 0.16f, 1f);

            for (int i = 0; i < orangeImages.Length; i++)
            {
                float t = (float)(orangeImages.Length - i - 1) / (float)(orangeImages.Length - 1);
                Color c = Color.Lerp(orangeImages[i].color, fireColor, t);
                orangeImages[i].color = c;
            }
        }
    }

    private static void moveDivider(Graphic image, float xPos)
    {
        var rt = image.rectTransform;
        Vector2 pos = rt.anchoredPosition;
        pos.x = xPos;
        rt.anchoredPosition = pos;
    }

    public void ShowBar(bool shouldShowBar)
    {
        if (shouldShowBar)
        {
            showBar();
        }
        else
        {
            hideBar();
        }
    }

    public void GiveAmmo(int amount)
    {
        totalSegmentsLeft += amount;
        ammoText.text = NumberToStringPool.Get[totalSegmentsLeft];
    }

    public void BurnOneSegment()
    {
        // Firing cancels a running reload, keeping the segments it had already filled.
        interruptReloading();

        // The first empty slot may hold a partly refilled segment from an interrupted reload; it
        // is cleared so the bar matches the count.
        if (segmentsLeft < weaponSpecs.maxSegmentsAtATime)
        {
            if (orangeImages[segmentsLeft].fillAmount < 1.0f)
            {
                orangeImages[segmentsLeft].fillAmount = 0;
            }
        }

        // The clamp keeps the value at 0 on an empty magazine and below the maximum, e.g. 3 left
        // becomes 2 and orangeImages[2] drains.
        segmentsLeft = Mathf.Clamp(segmentsLeft - 1, 0, weaponSpecs.maxSegmentsAtATime - 1);

        if (!weaponSpecs.unlimitedAmmo)
        {
            totalSegmentsLeft--;
        }

        fillSequence = DOTween.Sequence();
        // The callbacks and tween getters read segmentsLeft and totalSegmentsLeft when they run,
        // not when the sequence is built.
        fillSequence.AppendCallback(() =>
        {
            if (weaponSpecs.unlimitedAmmo)
            {
                ammoText.text = NumberToStringPool.Get[segmentsLeft];
            }
            else
            {
                ammoText.text = NumberToStringPool.Get[totalSegmentsLeft];
            }
        });

        if (weaponSpecs.immediateSegmentBurn)
        {
            fillSequence.AppendCallback(() => orangeImages[segmentsLeft].fillAmount = 0);
            fillSequence.AppendInterval(weaponSpecs.fireBurstTime);
        }
        else
        {
            fillSequence.Append(
                DOTween.To(
                    () => orangeImages[segmentsLeft].fillAmount,
                    x => orangeImages[segmentsLeft].fillAmount = x,
                    0,
                    weaponSpecs.fireBurstTime).SetEase(weaponSpecs.segmentBurnEaseType));
        }
        

        // Marks the magazine empty only after the drain animation; lackOfAmmoOccurred is never
        // cleared in this class.
        fillSequence.AppendCallback(() =>
        {
            if (segmentsLeft == 0)
            {
                IsMagEmpty = true;
                if (totalSegmentsLeft == 0)
                {
                    lackOfAmmoOccurred = true;
                }
            }
        });

        // Reload delays count from the end of the burst, not the shot.
        burnSegmentTime = Time.time + weaponSpecs.fireBurstTime;
    }

    public int GetTotalAmmoSegments()
    {
        return totalSegmentsLeft;
    }

    public int GetInitialAmmo()
    {
        return initialAmmo;
    }

    public bool WasLackOfAmmoOccurred()
    {
        return lackOfAmmoOccurred;
    }

    public void AnimateZeroAmmo()
    {
        ammoText.DOComplete();
        // SetTarget on the text lets DOComplete(ammoText) finish this punch as well.
        DOTween
            .Punch(() => new Vector3(ammoText.fontSize, 0f, 0f), value => ammoText.fontSize = value.x, Vector3.right, 0.5f, 1, 1.0f).SetTarget(ammoText);
        // Two yoyo loops go red and back to the original color.
        ammoText.DOColor(Color.red, 0.5f).SetLoops(2, LoopType.Yoyo);
    }

    public GameObject GetRootObject()
    {
        return ammoBarRectTransform.parent.gameObject;
    }

    private void Update()
    {
        if (IsReloading || healthHandler.isDead())
        {
            return;
        }
        
        // A full magazine needs no reload.
        if (segmentsLeft == weaponSpecs.maxSegmentsAtATime)
        {
            return;
        }

        // Limited-ammo weapons with no reserve beyond the magazine never start reloading.
        if (!weaponSpecs.unlimitedAmmo && totalSegmentsLeft - segmentsLeft <= 0)
        {
            return;
        }

        // A partial magazine and an empty one use separate delays.
        if ( (segmentsLeft > 0 && Time.time - burnSegmentTime >= weaponSpecs.timeToStartReloading) ||
             (segmentsLeft == 0 && Time.time - burnSegmentTime >= weaponSpecs.timeToStartReloadingOnEmptyMag))
        {
            
            startReloading();
        }
    }

    private void OnEnable()
    {
        // Restarts the reload countdown from the moment the handler is re-enabled.
        burnSegmentTime = Time.time;
    }


    private void OnDisable()
    {
        if (fillSequence != null && fillSequence.IsPlaying())
        {
            // Completing with callbacks applies the final text and the empty-magazine flags.
            fillSequence.Complete(true);
        }
        
        if (IsReloading)
        {
            interruptReloading();
        }
    }

    private void interruptReloading()
    {
        if (!IsReloading)
        {
            return;
        }

        reloadSequence?.Kill();
        animatorTween?.Kill();

        IsReloading = false;
    }

    private void startReloading()
    {
        SentMagEmptyMessage = false;
        
        // Weapons with unlimited ammo always reload.
        if (!weaponSpecs.unlimitedAmmo && totalSegmentsLeft == 0)
        {
            return; // no ammo left = no reloading
        }

        IsReloading = true;
        
        float reloadTime = getReloadTimeDependingOnSegmentsCount(out int segmentsToReload);

        // Clears the animator flag early by the end clip's length, at least 0.1 s; e.g. 3 segments
        // at 0.5 s with a 0.4 s clip gives 1.1 s.
        animatorTween = DOVirtual.DelayedCall(Mathf.Max(0.1f, reloadTime - reloadEndAnimationTime), () =>
        {
            playerAnimator.SetBool(AnimatorReloadingBool, false);
        });

        reloadSequence = DOTween.Sequence();

        if (segmentsLeft == 0)
        {
            // Counts emptied magazines for the session.
            GameData.Instance.increaseSessionWeaponClipEmptiedCount();
        }

        // Copied so each fill tween targets a fixed slot above the starting count while the
        // callbacks raise segmentsLeft.
        int currentSegmentsLeft = segmentsLeft;
        int playCount = 0;
        for (int i = 0; i < segmentsToReload; i++)
        {
            if (weaponSpecs.ingameClipInSound)
            {
                reloadSequence.AppendCallback( () => 
                {
                    // The clip-in sound plays at most three times per reload, since playCount is
                    // local to this call.
                    if (playCount < 3)
                    {
                        clipInSoundAudioSource.PlayOneShot(weaponSpecs.ingameClipInSound);
                        playCount++;
                    }
                });
            }

            int index = i;
            reloadSequence.Append(
                DOTween.To(
                    () => orangeImages[currentSegmentsLeft + index].fillAmount,
                    x => orangeImages[currentSegmentsLeft + index].fillAmount = x,
                    1, 
                    weaponSpecs.perSegmentReloadTime).SetEase(reloadFillEase));

            reloadSequence.AppendCallback(() =>
            {
                // Counting each segment as it finishes lets an interrupted reload keep the
                // segments filled so far; limited-ammo text shows the total, which a reload
                // doesn't change.
                segmentsLeft = Mathf.Clamp(segmentsLeft + 1, 0, weaponSpecs.maxSegmentsAtATime);

                if (weaponSpecs.unlimitedAmmo)
                {
                    ammoText.text = NumberToStringPool.Get[segmentsLeft];
                }

                IsMagEmpty = false;
                ammoText.DOComplete();
            });
        }
        
        reloadSequence.OnComplete(() =>
        {
            IsReloading = false;
            IsMagEmpty = false;

            inGameTextHandler.showText(Localizer.text("WEAPON_RELOADED"), 2.0f);
            
            // Flashes every loaded segment to the blink color and tweens it back.
            for (int i = 0; i < segmentsLeft; i++)
            {
                Color c = orangeImages[i].color;
                orangeImages[i].color = reloadBlinkColor;
                orangeImages[i].DOColor(c, reloadBlinkDuration).SetEase (reloadBlinkEase);
            }

            PlayWeaponReloadAudioClip();
        });
    }

    private float getReloadTimeDependingOnSegmentsCount(out int segmentsToReload)
    {
        // Example: max 5, magazine 1, total 3; 4 are wanted but only 2 are in reserve, so 2 are
        // reloaded in 2 × perSegmentReloadTime.
        segmentsToReload = weaponSpecs.maxSegmentsAtATime - segmentsLeft;

        if (!weaponSpecs.unlimitedAmmo)
        {
            if (segmentsToReload > (totalSegmentsLeft - segmentsLeft))
            {
                segmentsToReload = ( totalSegmentsLeft - segmentsLeft);
            }
        }

        return weaponSpecs.perSegmentReloadTime * segmentsToReload;
    }

    private void showBar()
    {
        ammoBarRectTransform.parent.gameObject.SetActive(true);
        enabled = true;
    }

    private void hideBar()
    {
        if (IsReloading)
        {
            interruptReloading();
        }

        ammoBarRectTransform.parent.gameObject.SetActive(false);
        enabled = false;
    }

    public void PlayWeaponReloadAudioClip()
    {
        reloadSoundAudioSource.PlayOneShot(weaponSpecs.ingameSwitchToSound);
    }

    public int GetConsequentShotNumber()
    {
        // Shots fired since the magazine was last full.
        return weaponSpecs.maxSegmentsAtATime - segmentsLeft;
    }
}

/*
 * Animated counter for the player's coins or gems, chosen by isGems. While enabled it listens to
 * GameData's amount-changed and not-enough events. A gain or a spend tweens the shown number from
 * the last displayed value toward the current profile value and plays particles. A shortage shows
 * a toast, and for coins it also shakes the counter and plays a sound. The displayed amount is
 * kept apart from the profile amount so that each tween has a start point.
 */
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CurrencyDisplayHandler : MonoBehaviour
{
	public Text CurrencyText;

	public ParticleSystem CurrencyGainedParticles;

	public ParticleSystem CurrencySpentParticles;

	public ParticleSystem NotEnoughCurrencyParticles;

	public bool isGems;

	/// <summary>
	/// Last value written to the label. It is updated on every tween step, so a new tween starts
	/// from wherever the old one stopped.
	/// </summary>
	private ObscuredInt currentDisplayedCurrencyAmount;

	private Tweener colorTween;

	/// <summary>
	/// Zero means not yet captured. The first animation records the resting world position here,
	/// and later moves snap back to it.
	/// </summary>
	private Vector3 startPos = Vector3.zero;

	private Coroutine delayedSoundAndParticlesDisable;

	private ObscuredInt profileCurrencyAmount
	{
		get
		{
			if (isGems)
			{
				return GameData.Instance.getGems();
			}
			return GameData.Instance.getCoins();
		}
	}

	protected virtual void Start()
	{
		currentDisplayedCurrencyAmount = profileCurrencyAmount;
		CurrencyText.text = currentDisplayedCurrencyAmount.ToString();
	}

	protected virtual void OnEnable()
	{
		if (isGems)
		{
			GameData.Instance.GemsAmountChanged += currencyAmountChanged;
			GameData.Instance.NotEnoughGems += notEnoughCurrency;
		}
		else
		{
			GameData.Instance.CoinsAmountChanged += currencyAmountChanged;
			GameData.Instance.NotEnoughCoins += notEnoughCurrency;
		}
	}

	protected virtual void OnDisable()
	{
		// The Unity null check skips unsubscribing when GameData is already gone, such as during
		// shutdown.
		if ((bool)GameData.Instance)
		{
			if (isGems)
			{
				GameData.Instance.GemsAmountChanged -= currencyAmountChanged;
				GameData.Instance.NotEnoughGems -= notEnoughCurrency;
			}
			else
			{
				GameData.Instance.CoinsAmountChanged -= currencyAmountChanged;
				GameData.Instance.NotEnoughCoins -= notEnoughCurrency;
			}
		}
	}

	private void notEnoughCurrency(int lackOfCurrency)
	{
		if (isGems)
		{
			AndroidPluginManager.MakeToast(Localizer.text("OUT_OF_GEM"));
			// Gem shortages only show the toast; the shake, colour and sound below run for coins
			// only.
			return;
		}
		AndroidPluginManager.MakeToast(Localizer.text("OUT_OF_COIN"));
		if (startPos == Vector3.zero)
		{
			startPos = base.transform.position;
		}
		// Kills a colour tween that is still running, so a new shortage does not leave two tweens
		// setting the text colour.
		if (colorTween != null && !colorTween.IsComplete())
		{
			colorTween.Kill();
		}
		// DOComplete jumps earlier transform tweens to their end before the scale is reset and
		// punched again.
		base.transform.DOComplete();
		base.transform.localScale = new Vector2(1f, 1f);
		base.transform.DOMove(startPos, 0.1f).SetEase(Ease.OutExpo);
		base.transform.DOPunchScale(new Vector3(1.5f, 1.5f, 1f), 1f, 1, 1f).SetEase(Ease.OutExpo).SetDelay(0.1f);
		base.transform.DOPunchPosition(new Vector3(0f, -1f, 1f), 1f, 1, 1f).SetEase(Ease.OutExpo).SetDelay(0.1f);
		colorTween = CurrencyText.DOColor(Color.white, 0.2f).SetEase(Ease.OutExpo).SetDelay(0.7f);
		AudioManager.Instance.playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_NOT_ENOUGH_CURRENCY), false, 1f);
	}

	private void currencyAmountChanged(int amount)
	{
		// A zero change does nothing. The sign only picks the effect; the number shown is always
		// read again from the profile, not added from amount.
		if (amount > 0)
		{
			currencyAmountIncreased();
		}
		else if (amount < 0)
		{
			currencyAmountDecreased();
		}
	}

	private void currencyAmountDecreased()
	{
		CurrencySpentParticles.Emit(5);
		resetDisplay();
		// Kills the running count tween, which targets this transform, so only one tween updates
		// the label.
		base.transform.DOKill();
		// Spends count down over 1 s with no delay, for example from 500 to 350 after spending
		// 150.
		DOTween.To(updateCurrencyAnimation, currentDisplayedCurrencyAmount, profileCurrencyAmount, 1f).SetEase(Ease.OutExpo).SetTarget(base.transform);
	}

	private void resetDisplay()
	{
		if (startPos == Vector3.zero)
		{
			startPos = base.transform.position;
		}
		// Zero-duration tweens snap the scale to 1 and the position to startPos, which clears any
		// leftover punch offset.
		base.transform.DOScale(Vector3.one, 0f).SetEase(Ease.OutExpo);
		base.transform.DOMove(startPos, 0f).SetEase(Ease.OutExpo);
		CurrencyText.color = Color.white;
	}

	private void currencyAmountIncreased()
	{
		ParticleSystem.EmissionModule emission = CurrencyGainedParticles.emission;
		emission.enabled = true;
		// Restarting the coroutine means rapid gains keep the particles on until 1.2 s after the
		// last gain.
		if (delayedSoundAndParticlesDisable != null)
		{
			StopCoroutine(delayedSoundAndParticlesDisable);
		}
		delayedSoundAndParticlesDisable = StartCoroutine(soundAndParticlesDisable());
		base.transform.DOKill();
		resetDisplay();
		// Gains wait 1 s, then count up over 1.7 s, in step with the delayed text shake below.
		DOTween.To(updateCurrencyAnimation, currentDisplayedCurrencyAmount, profileCurrencyAmount, 1.7f).SetEase(Ease.InOutSine).SetDelay(1f)
			.SetTarget(base.transform);
		CurrencyText.transform.DOComplete();
		CurrencyText.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		CurrencyText.transform.DOShakeScale(1.2f, Vector3.up * 0.5f, 1).SetEase(Ease.OutExpo).SetDelay(1f);
	}

	protected virtual void updateCurrencyAnimation(float value)
	{
		// The tween's float is truncated, so 349.8 shows as 349.
		currentDisplayedCurrencyAmount = (int)value;
		CurrencyText.text = currentDisplayedCurrencyAmount.ToString();
	}

	private IEnumerator soundAndParticlesDisable()
	{
		yield return CoroutineUtils.General.WaitFor1000Ms;
		SoundSpecs specs2 = ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP);
		// Looping is turned off on the source before playing, so the loop sound plays only once.
		specs2.getSource(specs2.sounds[0]).loop = false;
		AudioManager.Instance.playSound(specs2, false, 1f);
		yield return CoroutineUtils.General.WaitFor200Ms;
		ParticleSystem.EmissionModule emission = CurrencyGainedParticles.emission;
		emission.enabled = false;
	}
}

/*
 * Drives one shop chest slot. It counts down to the moment the chest may be opened and then opens
 * it, optionally after a rewarded ad. OnEnable picks the chest config from the first shop_chests
 * entry, applies that entry's drop rates and gem cost, and asks the server for the remaining time.
 * The server callback stores that time in _restTime and starts a coroutine that redraws once a
 * second and decrements _restTime. OnClick checks the time with the server again, falling back to
 * the local FreeChestData when the second callback runs. When the chest is ready, openChest marks
 * the saved slot opened, lets FreeChestsHandler replace it, and shows the opening panel.
 * updateApperance is the single routine that all of these paths use to redraw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Utility;

public class FreeChest : MonoBehaviour
{
	public FreeChestsHandler FreeChestsHandler;

	public SkinnedMeshRenderer MeshRenderer;

	[Header("By Ad references")]
	public GameObject buyByAdParent;

	public Text HeaderTitleText;

	public Text TopText;

	public Text BottomText;

	public LightweightMaskTimer LightweightMaskTimer;

	public bool WatchAd;

	public Image WatchAdIcon;

	[Header("By Gems references")]
	public bool ByGems;

	public GameObject buyByGemsParent;

	public Text gemsAmountLabel;

	public int gemsAmount;

	[Header("Common")]
	public int SlotIndex;

	[HideInInspector]
	public FreeChestData FreeChestData;

	public TokenCurrencyChest ChestConfig;

	public ChestOpeningPanelHandler ChestOpeningPanel;

	public ChestContentPopupHandler ChestContentPopup;

	public RawImage ChestTexture;

	public RenderTexture FreeChestTexture;

	public RenderTexture FacebookChestTexture;

	public TokenCurrencyChest FacebookChestConfig;

	public PopupHandler PopupHandler;

	public GameObject FacebookIcon;

	private string _availableS;

	private string _readyS;

	private string _tapToOpenS;

	private string _watchAdS;

	private bool chestForFacebookFeature;

	[HideInInspector]
	public bool IsOpening;

	private long _restTime;

	private void Awake()
	{
		_availableS = Localizer.text("AVAILABLE_IN");
		_readyS = Localizer.text("READY_!");
		_tapToOpenS = Localizer.text("TAP_TO_OPEN");
		_watchAdS = Localizer.text("SHOP_WATCH_AD");
		// Reads a remote feature flag, passing the field's current value (false at this point) as
		// the default.
		chestForFacebookFeature = SWRVE.GetResourceAttribute("Features", "ChestForFacebook", chestForFacebookFeature);
		ChestContentPopup.gameObject.SetActive(value: true);
	}

	private void OnEnable()
	{
		// AdEnableByFreeChestResource returns true and GemsInsteadOfRewardedVideoResource returns
		// false, so WatchAd ends up true.
		WatchAd = AdEnableByFreeChestResource() && !GemsInsteadOfRewardedVideoResource();
		// Maps the first shop entry's chesttype to one of the three configs. An unrecognised type
		// keeps whatever ChestConfig was already assigned.
		if (GiftNaviBar.inst.shopConfig.shop_chests.Length > 0)
		{
			if (GiftNaviBar.inst.shopConfig.shop_chests[0].chesttype == "smallbox")
			{
				ChestConfig = GiftNaviBar.inst.smallChestConfig;
			}
			else if (GiftNaviBar.inst.shopConfig.shop_chests[0].chesttype == "midbox")
			{
				ChestConfig = GiftNaviBar.inst.mediumChestConfig;
			}
			else if (GiftNaviBar.inst.shopConfig.shop_chests[0].chesttype == "bigbox")
			{
				ChestConfig = GiftNaviBar.inst.bigChestConfig;
			}
		}
		// Must run after ChestConfig is chosen, because it writes drop rates into that config and
		// reads its GemsCost.
		InitBuyForGems(GemsInsteadOfRewardedVideoResource());
		WatchAdIcon.gameObject.SetActive(WatchAd);
		LightweightMaskTimer.InitializeIfNotInitialized();
		HeaderTitleText.text = Localizer.text(GemsInsteadOfRewardedVideoResource() ? ChestConfig.ChestName : "FREE_CHEST");
		// When any shop chest exists, its description replaces the localized header set just
		// above.
		if (GiftNaviBar.inst.shopConfig.shop_chests.Length > 0)
		{
			HeaderTitleText.text = GiftNaviBar.inst.shopConfig.shop_chests[0].description;
		}
		// The server's data is parsed as a whole-second count; long.Parse throws on non-numeric
		// text. The coroutine is started only while the object is active, since Unity cannot start
		// coroutines on an inactive object.
		ZalviToServer.inst.RefreshShopTime(DailyRewardType.Chest, 1, false, delegate(ZalviToServer.RefreshShopTimeRet ret)
		{
			_restTime = long.Parse(ret.data);
			updateApperance(_restTime);
			if (base.gameObject.activeInHierarchy)
			{
				StartCoroutine(updateApperanceCoroutine());
			}
		});
	}

	private void InitBuyForGems(bool gemsInsteadOfRewardedVideoResource)
	{
		// Exactly one of the ad and gem layouts is shown. The button itself is clickable only in
		// ad mode.
		buyByAdParent.gameObject.SetActive(!gemsInsteadOfRewardedVideoResource);
		buyByGemsParent.gameObject.SetActive(gemsInsteadOfRewardedVideoResource);
		GetComponent<Button>().interactable = !gemsInsteadOfRewardedVideoResource;
		if (GiftNaviBar.inst.shopConfig.shop_chests.Length != 0)
		{
			// drop_rate is dash-separated and parsed with the invariant culture; fewer than three
			// parts throws. For example, "0.7-0.25-0.05" gives Common 0.7, Rare 0.25 and Epic
			// 0.05, and Galactic is forced to 0.
			string[] dropRates = GiftNaviBar.inst.shopConfig.shop_chests[0].drop_rate.Split('-');
			ChestConfig.CommonTokenFrequency = float.Parse(dropRates[0], CultureInfo.InvariantCulture);
			ChestConfig.RareTokenFrequency = float.Parse(dropRates[1], CultureInfo.InvariantCulture);
			ChestConfig.EpicTokenFrequency = float.Parse(dropRates[2], CultureInfo.InvariantCulture);
			ChestConfig.GalacticTokenFrequency = 0f;
		}
		gemsAmount = ChestConfig.GemsCost;
		// The first cost entry of the shop chest overrides the config's GemsCost.
		if (GiftNaviBar.inst.shopConfig.shop_chests.Length > 0)
		{
			gemsAmount = GiftNaviBar.inst.shopConfig.shop_chests[0].cost[0].count;
		}
		gemsAmountLabel.text = gemsAmount.ToString();
		GetComponentInChildren<FreeChestNotificationHandler>(includeInactive: true).disabledNotification = gemsInsteadOfRewardedVideoResource;
	}

	private bool AdEnableByFreeChestResource()
	{
		return true;
	}

	private bool GemsInsteadOfRewardedVideoResource()
	{
		return false;
	}

	/// <summary>
	/// Redraws, waits one second, then decrements. With _restTime at 2, it shows 2, then 1, then 0
	/// as ready. It runs until Unity stops it on deactivation, and the value keeps falling below
	/// zero, which still draws as ready.
	/// </summary>
	private IEnumerator updateApperanceCoroutine()
	{
		while (true)
		{
			updateApperance();
			yield return CoroutineUtils.General.WaitFor1000Ms;
			_restTime--;
		}
	}

	/// <summary>
	/// cd overrides _restTime only when positive, so the default -1 or a 0 falls back to _restTime.
	/// For example, cd 0 with _restTime 5 still draws a 5-second countdown.
	/// </summary>
	private void updateApperance(long cd = -1L)
	{
		// While the Facebook chest is unclaimed, that chest is shown as ready and the rest of the
		// redraw is skipped.
		if (chestForFacebookFeature && (bool)ChestTexture && !GameData.Instance.isFacebookChestClaimed())
		{
			ChestTexture.texture = FacebookChestTexture;
			LightweightMaskTimer.HideAllTimerElements();
			TopText.text = _readyS;
			BottomText.gameObject.SetActive(value: false);
			WatchAdIcon.gameObject.SetActive(value: false);
			return;
		}
		// Indexes shop_chests by SlotIndex, so the list needs more than SlotIndex entries once it
		// is non-empty.
		if (GiftNaviBar.inst.shopConfig.shop_chests.Length > 0 && (bool)ChestTexture)
		{
			ChestTexture.texture = FreeChestTexture;
			if (GiftNaviBar.inst.shopConfig.shop_chests[SlotIndex].chesttype == "smallbox")
			{
				ChestTexture.texture = GiftNaviBar.inst.freeChestTexture;
			}
			else if (GiftNaviBar.inst.shopConfig.shop_chests[SlotIndex].chesttype == "midbox")
			{
				ChestTexture.texture = GiftNaviBar.inst.midChestTexture;
			}
			else if (GiftNaviBar.inst.shopConfig.shop_chests[SlotIndex].chesttype == "bigbox")
			{
				ChestTexture.texture = GiftNaviBar.inst.bigChestTexture;
			}
		}
		long remainingTime = _restTime;
		if (cd > 0)
		{
			remainingTime = cd;
		}
		bool isCountingDown = remainingTime > 0;
		TopText.text = (isCountingDown ? _availableS : _readyS);
		if (isCountingDown)
		{
			BottomText.gameObject.SetActive(value: false);
			LightweightMaskTimer.SetTime(Mathf.Clamp(remainingTime, 0f, float.MaxValue));
		}
		else
		{
			LightweightMaskTimer.HideAllTimerElements();
			BottomText.text = "";
			BottomText.gameObject.SetActive(value: true);
		}
		// Grayed while counting down or opening, except in gem mode, which always uses the ready
		// material.
		MeshRenderer.material = ((!GemsInsteadOfRewardedVideoResource() && (isCountingDown || IsOpening)) ? FreeChestsHandler.grayedChestMaterial : FreeChestsHandler.readyChestMaterial);
		// When the chest is ready in ad mode, the timer object is shown only if a FreeChest ad is
		// loaded.
		if (WatchAd && !isCountingDown)
		{
			TopText.gameObject.SetActive(value: true);
			TopText.text = (isCountingDown ? _availableS : _readyS);
			LightweightMaskTimer.gameObject.SetActive(AdsManager.inst.IsAdsReady(AdsPos.FreeChest));
		}
		else
		{
			TopText.gameObject.SetActive(value: true);
			LightweightMaskTimer.gameObject.SetActive(isCountingDown);
		}
		// In gem mode with ByGems set, the top text is hidden and the gem layout is reapplied on
		// every redraw.
		if (ByGems && GemsInsteadOfRewardedVideoResource())
		{
			TopText.gameObject.SetActive(value: false);
			InitBuyForGems(GemsInsteadOfRewardedVideoResource());
		}
		ZALRINIXButton zalrinixButton = GetComponent<ZALRINIXButton>();
		if (zalrinixButton != null)
		{
			// The suffix is empty during the countdown and set to the available-now key once the
			// time reaches zero or less.
			zalrinixButton.buttonSuffix = (remainingTime > 0) ? "" : "SHOP_AVAILABLE_NOW";
		}
	}

	public string GetFormattedTime(long time)
	{
		return FormatCountDown(time);
	}

	public long GetFreeChestRemainingTime()
	{
		return FreeChestData.GetRemainingTime();
	}

	/// <summary>
	/// In gem mode, clicking goes straight to the gem purchase. Otherwise the server decides. On
	/// ret 0, only a time of exactly 0 opens the chest, and any other value just redraws. A
	/// non-zero ret logs the message and redraws with the previous time.
	/// </summary>
	public void OnClick()
	{
		if (GemsInsteadOfRewardedVideoResource())
		{
			openChestByGems();
			return;
		}
		ZalviToServer.inst.RefreshShopTime(DailyRewardType.Chest, 1, false, delegate(ZalviToServer.RefreshShopTimeRet ret)
		{
			if (ret.ret == 0)
			{
				_restTime = long.Parse(ret.data);
				if (_restTime == 0L)
				{
					if (WatchAd)
					{
						// The first PlayAds callback records the rewarded-video counters and opens
						// the chest. The last callback does nothing on this path.
						AdsManager.inst.PlayAds(AdsPos.FreeChest, delegate
						{
							GameData.Instance.RecordPotencialRewardedVideo();
							GameData.Instance.RecordRewardedVideoWatch();
							openChest();
						}, null, delegate
						{
						});
					}
					else
					{
						openChest();
					}
				}
				else
				{
					updateApperance(_restTime);
				}
			}
			else
			{
				Debug.LogError(ret.msg);
				updateApperance(_restTime);
			}
		}, delegate
		{
			// This fallback uses the locally saved remaining time, and any value of zero or less
			// counts as ready.
			if (FreeChestData.GetRemainingTime() <= 0)
			{
				if (WatchAd)
				{
					AdsManager.inst.PlayAds(AdsPos.FreeChest, delegate
					{
						GameData.Instance.RecordPotencialRewardedVideo();
						GameData.Instance.RecordRewardedVideoWatch();
						openChest();
					}, null, delegate
					{
						updateApperance();
					});
				}
				else
				{
					openChest();
				}
			}
		});
	}

	private void openChest()
	{
		// Marking the saved slot opened before Refresh is what makes Refresh swap in a new chest
		// and save. The panel is shown right away, without waiting for the server reply, which
		// only redraws.
		GameData.Instance.GetFreeChests()[SlotIndex].isOpened = true;
		FreeChestsHandler.Refresh();
		ZalviToServer.inst.RefreshShopTime(DailyRewardType.Chest, 1, true, delegate(ZalviToServer.RefreshShopTimeRet ret)
		{
			_restTime = long.Parse(ret.data);
			updateApperance(_restTime);
		});
		ChestOpeningPanel.ChestsConfigs = new List<TokenCurrencyChest>
		{
			ChestConfig
		};
		ChestOpeningPanel.gameObject.SetActive(value: true);
	}

	/// <summary>
	/// Shows the Facebook chest config, then stores the claimed flag and saves, so the redraw that
	/// follows takes the normal path.
	/// </summary>
	private void openFacebookChest()
	{
		FreeChestsHandler.Refresh();
		ChestOpeningPanel.ChestsConfigs = new List<TokenCurrencyChest>
		{
			FacebookChestConfig
		};
		ChestOpeningPanel.gameObject.SetActive(value: true);
		GameData.Instance.setFacebookChestClaimed(true);
		GameData.Instance.savePlayerData();
		updateApperance();
	}

	private void openChestByGems()
	{
		// When gems are short, the deficit is reported; for example, a cost of 50 with 30 gems
		// reports 20.
		if (GameData.Instance.getGems() >= gemsAmount)
		{
			ChestContentPopupHandler.Instance.Show(ChestConfig, true, true, false, false, false);
		}
		else
		{
			GameData.Instance.notEnoughGemsForPurchase(gemsAmount - GameData.Instance.getGems());
		}
	}

	/// <summary>
	/// Hours come from TotalHours, so a value can exceed 24. For example, 3725 gives "01:02:05" and
	/// 90000 gives "25:00:00".
	/// </summary>
	private static string FormatCountDown(double time)
	{
		TimeSpan timeSpan = TimeSpan.FromSeconds(time);
		return $"{(int)timeSpan.TotalHours:D2}:{timeSpan.Minutes:D2}:{timeSpan.Seconds:D2}";
	}

	public void ShowDetailsButtonClicked()
	{
		TokenCurrencyChest chest = ChestConfig;
		// Gem mode uses the generic six-argument popup; otherwise the popup gets the slot index
		// and this chest.
		if (GemsInsteadOfRewardedVideoResource())
		{
			ChestContentPopup.Show(chest, true, true, false, false, false);
		}
		else
		{
			ChestContentPopup.Show(chest, SlotIndex, this);
		}
	}
}

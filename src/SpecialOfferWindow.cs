/*
 * Shows a starter pack or limited-time offer with a computed discount and a live countdown, and
 * starts its purchase. Init resets the button state, Refresh fills labels from the offer tier and
 * store metadata, Show fades in, and the UpdateTimers coroutine refreshes the countdown every
 * second. The countdown marks the offer expired or purchased from Player state and then stops the
 * coroutine. OnBuy hands the purchase to Purchaser with this window as initiator, and the store
 * answers through BuyError or ConfirmBuy, which hide the spinner overlay.
 */
using DG.Tweening;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class SpecialOfferWindow : MonoBehaviour, IPurchaseInitiator
{
	public Image Portrait;
	public TextMeshProUGUI TitleLabel;
	public TextMeshProUGUI DescriptionLabel;
	public TextMeshProUGUI InitialPriceLabel;
	public TextMeshProUGUI NewPriceLabel;
	public TextMeshProUGUI BuyBtnLabel;
	public TextMeshProUGUI DiscountLabel;
	public TextMeshProUGUI TimerLabel;
	public CanvasGroup BuyBtnCanvasGroup;
	public TextMeshProUGUI LaterBtnLabel;
	public Sprite[] PortraitSprites;

	public PurchaseInitiated PurchaseInitiated;
	public ShopOffline ShopOffline;

	private CanvasGroup canvasGroup;
	private System.Action hideCallback;

	private bool isStarterPack;
	private int tierId;
	/// <summary>
	/// Set once the offer is shown as expired or purchased, so the button is disabled only once.
	/// Init clears it.
	/// </summary>
	private bool isTimedOut;

	private bool isFirstTime;

	/// <summary>
	/// Blocks repeated taps on Buy. Only Init clears it.
	/// </summary>
	private bool isBuyPressed;

	public bool Visible
	{
		get { return this.gameObject.activeInHierarchy && this.canvasGroup.alpha >= 0f; }
	}

	private void Awake()
	{
		this.canvasGroup = this.GetComponent<CanvasGroup>();
	}

	private void Update()
	{
		if (TutorialSystem.Instance.TutorialShownCritical)
			return;

		// While the spinner or the message popup is up, Escape is left to them and does not close
		// this window.
		if (this.PurchaseInitiated.Visible || this.ShopOffline.Visible)
		{
			return;
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			this.Hide();
		}
	}

	public void Init(bool isStarterPack, bool isFirstTime, System.Action hideCallback = null)
	{
		this.isStarterPack = isStarterPack;
		this.isFirstTime = isFirstTime;
		this.hideCallback = hideCallback;
		this.isTimedOut = false;

		this.isBuyPressed = false;
		this.BuyBtnCanvasGroup.interactable = true;
		this.BuyBtnCanvasGroup.alpha = 1f;
		this.LaterBtnLabel.text = "Later";

		this.Refresh();
		this.Show();

		if (isFirstTime)
		{
			// Progress is saved only on the first display of the offer.
			Player.Instance.Save();
		}

		StartCoroutine(this.UpdateTimers());

		isFirstTime = false;
	}

	private void Refresh()
	{
		// Kept for the limited-time-offer analytics event.
		this.tierId = Player.Instance.SpecialOfferShown;

		SOTier soTier = ProgressionBalance.Instance.GetCurSOTier(Player.Instance.ReachedAreaId);
		IAPTier scIAPTier = ProgressionBalance.Instance.GetCurSCTier(Player.Instance.ReachedAreaId);

		ProductMetadata scMD = Purchaser.Instance.GetProductMetadata(0, 0);

		float scMultiplierRealPrice = (scMD == null) ? 1 : (float)scMD.localizedPrice;
		float scProductSCPrice = scIAPTier.Amount[0];
		// The offer's soft currency is valued at the real price rate of the first soft-currency
		// product. Price falls back to 1 when metadata is missing.
		float scRealRateSC = soTier.SCAmount * (scMultiplierRealPrice / (scProductSCPrice));

		IAPTier hcIAPTier = ProgressionBalance.Instance.GetCurHCTier(Player.Instance.ReachedAreaId);

		ProductMetadata hcMD = Purchaser.Instance.GetProductMetadata(1, 0);

		float hcMultiplierRealPrice = (hcMD == null) ? 1 : (float)hcMD.localizedPrice;
		float hcProductHCPrice = hcIAPTier.Amount[0];
		float hcRealRateHC = soTier.PCAmount * (hcMultiplierRealPrice / (hcProductHCPrice));

		// This is the reference value for the discount. For example, 5000 soft at 2.00 per 1000
		// gives 10.00, and 200 hard at 1.00 per 100 gives 2.00, so the total is 12.00. An offer
		// price of 6.00 then shows 50% OFF.
		float totalProductRealPrice = scRealRateSC + hcRealRateHC;

		// Whether the offer is a starter pack comes from SpecialOfferShown being 1, not from the
		// Init argument. Starter packs use store 2 and other offers use store 3, the same mapping
		// OnBuy uses.
		this.isStarterPack = (Player.Instance.SpecialOfferShown == 1);
		int productStore = (this.isStarterPack) ? 2 : 3;
		int productId = Player.Instance.SpecialOfferId;

		ProductMetadata specialOfferMD = Purchaser.Instance.GetProductMetadata(productStore, productId);

		float specialOfferPrice = (specialOfferMD == null) ? 1f : (float)specialOfferMD.localizedPrice;
		string specialOfferPriceString = (specialOfferMD == null) ? "Buy" : specialOfferMD.localizedPriceString;
		float discount = (1f - specialOfferPrice / totalProductRealPrice) * 100f;

		Player.Instance.SpecialOfferDiscount = discount;

		Portrait.sprite = this.PortraitSprites[((this.isStarterPack) ? 0 : 1)];
		NewPriceLabel.text = "Buy for<size=125%><font=\"Berlin SDF\"><#FFC300> " + specialOfferPriceString + "</color></font></size>";
		BuyBtnLabel.text = "Buy";
		DiscountLabel.text = Mathf.RoundToInt(discount) + "% OFF";
		TitleLabel.text = (this.isStarterPack) ? "Starter Pack" : "Limited Time Offer";
		DescriptionLabel.text = soTier.Value;

		// Without metadata, the plain "Buy" label replaces the price label.
		if (specialOfferMD == null)
		{
			this.NewPriceLabel.gameObject.SetActive(false);
			this.BuyBtnLabel.gameObject.SetActive(true);
		} else
		{
			this.NewPriceLabel.gameObject.SetActive(true);
			this.BuyBtnLabel.gameObject.SetActive(false);
		}

		if (isFirstTime)
		{
			string productName = this.isStarterPack ? Purchaser.StarterPacks[productId] : Purchaser.TimeLimitedPacks[productId];
			int curLevel = Player.Instance.CurLevel;
			// Whole days since install, truncated.
			int curDaysPassed = (int)(System.DateTime.Now - Player.Instance.InstallDate).TotalDays;
			int curWeaponsCount = Player.Instance.TotalWeaponsUnlocked;
			int curMissionCount = Player.Instance.TotalMissionsPlayed;
			int curPurchaseCount = Player.Instance.TotalPurchases;

			if (this.isStarterPack)
			{
				FlurryWrapper.LogDisplayedStarterPack(productName, curLevel, curDaysPassed, curWeaponsCount, curMissionCount, curPurchaseCount);
				UnityAnalyticsWrapper.LogDisplayedStarterPack(productName, curLevel, curDaysPassed, curWeaponsCount, curMissionCount, curPurchaseCount);
			} else
			{
				FlurryWrapper.LogDisplayedLimitedTimeOffer(productName, this.tierId, curLevel, curDaysPassed, curWeaponsCount, curMissionCount, curPurchaseCount);
				UnityAnalyticsWrapper.LogDisplayedLimitedTimeOffer(productName, this.tierId, curLevel, curDaysPassed, curWeaponsCount, curMissionCount, curPurchaseCount);
			}
		}
	}

	private IEnumerator UpdateTimers()
	{
		while (true)
		{
			this.RefreshTimer();

			yield return new WaitForSeconds(1f);
		}
	}

	private void RefreshTimer()
	{
		// A positive SpecialOfferShown means the offer is running. A negative value means it
		// ended, either purchased or expired. Zero changes nothing.
		if (Player.Instance.SpecialOfferShown > 0)
		{
			int tierId = Player.Instance.SpecialOfferShown;

			DateTime now = System.DateTime.Now;
			TimeSpan since = now - Player.Instance.SpecialOfferTime;
			// Tier 1 runs for 48 hours and higher tiers for 20 minutes.
			TimeSpan max = (tierId < 2) ? new TimeSpan(0, 48, 0, 0) : new TimeSpan(0, 0, 20, 0);
			TimeSpan delta = max - since;

			if (since > max)
			{
				this.SetOfferTimedOut();
			} else
			{
				int hours = delta.Hours;

				// Hours include whole days, so 1 day, 3 hours, 5 minutes and 9 seconds shows as
				// 27:05:09.
				if (delta.Days > 0)
					hours += delta.Days * 24;

				string time = hours.ToString("D2") + ":" + delta.Minutes.ToString("D2") + ":" + delta.Seconds.ToString("D2");

				this.TimerLabel.text = time;
			}
		} else if (Player.Instance.SpecialOfferShown < 0 && Player.Instance.SpecialOfferPurchased)
		{
			this.SetOfferPurchased();
		} else if (Player.Instance.SpecialOfferShown < 0)
		{
			this.SetOfferTimedOut();
		}
	}

	private void SetOfferTimedOut()
	{
		if (!this.isTimedOut)
		{
			this.isTimedOut = true;

			this.TimerLabel.text = "-";
			// This ends the UpdateTimers loop, so the timer stops ticking after expiry.
			StopAllCoroutines();

			this.NewPriceLabel.gameObject.SetActive(false);
			this.BuyBtnLabel.gameObject.SetActive(true);
			this.BuyBtnLabel.text = "Expired";
			this.BuyBtnCanvasGroup.interactable = false;
			this.BuyBtnCanvasGroup.alpha = .25f;
			this.LaterBtnLabel.text = "Close";
		}
	}

	private void SetOfferPurchased()
	{
		if (!this.isTimedOut)
		{
			this.isTimedOut = true;

			this.TimerLabel.text = "-";
			StopAllCoroutines();

			this.NewPriceLabel.gameObject.SetActive(false);
			this.BuyBtnLabel.gameObject.SetActive(true);
			this.BuyBtnLabel.text = "Purchased";
			this.BuyBtnCanvasGroup.interactable = false;
			this.BuyBtnCanvasGroup.alpha = .25f;
			this.LaterBtnLabel.text = "Close";
		}
	}

	public void OnBuy()
	{
		if (this.isBuyPressed)
			return;

		this.isBuyPressed = true;

		// Buying needs an initialized store and a running offer. An uninitialized store shows the
		// offline popup instead.
		if (Purchaser.Instance.IsInitialized())
		{
			if (Player.Instance.SpecialOfferShown > 0)
			{
				this.PurchaseInitiated.Init();
				int productType = (this.isStarterPack) ? 2 : 3;
				Purchaser.Instance.BuyProduct(productType, Player.Instance.SpecialOfferId, this);

				AudioManager.Instance.PlayClickSound();
			}
		} else
		{
			this.ShopOffline.Init("Shop Offline", "Please connect to the Internet to make a purchase.");
		}
	}

	/// <summary>
	/// Called by Purchaser on failure. The spinner always closes, and the message is shown unless
	/// dontShowError is true.
	/// </summary>
	public void BuyError(string title, string message, bool dontShowError = false)
	{
		this.PurchaseInitiated.Hide();

		if (!dontShowError)
		{
			this.ShopOffline.Init(title, message);
		}
	}

	/// <summary>
	/// Types 2 and 3 both close the spinner and play hard- and soft-currency effects from the
	/// portrait. Other types do nothing.
	/// </summary>
	public void ConfirmBuy(int type, int id)
	{
		switch (type)
		{
			case 2:
				this.PurchaseInitiated.Hide();
				StatsUpdateEffectSystem.Instance.Add(StatsUpdateEffectType.Currency_Hard, this.Portrait.transform.position);
				StatsUpdateEffectSystem.Instance.Add(StatsUpdateEffectType.Currency_Soft, this.Portrait.transform.position);
				break;
			case 3:
				this.PurchaseInitiated.Hide();
				StatsUpdateEffectSystem.Instance.Add(StatsUpdateEffectType.Currency_Hard, this.Portrait.transform.position);
				StatsUpdateEffectSystem.Instance.Add(StatsUpdateEffectType.Currency_Soft, this.Portrait.transform.position);
				break;
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
		this.canvasGroup.alpha = 0f;
		this.canvasGroup.DOFade(1f, .25f);
		AudioManager.Instance.SetMusicEffect(true);
	}

	public void Hide(bool instant = false)
	{
		if (instant)
		{
			gameObject.SetActive(false);
		} else
		{
			this.canvasGroup.DOFade(0f, .25f).OnComplete(this.OnHidden);
			AudioManager.Instance.PlayClickSound();
		}

		AudioManager.Instance.SetMusicEffect(false);

		// The callback runs as soon as Hide is called, in both modes, before any fade finishes.
		if (this.hideCallback != null)
		{
			this.hideCallback();
		}
	}

	private void OnHidden()
	{
		gameObject.SetActive(false);
		base.StopCoroutine(this.UpdateTimers());
	}
}

/*
 * Shows a popup for buying one weapon, where a slider splits the price between premium and hard
 * currency. InitWeapon or Awake chooses the weapon, and Refresh looks up its portrait and price.
 * OnSliderChanged clamps the split, works out both currency amounts and positions the red bar,
 * then RefreshLabels colours each amount by whether the player can pay it. Show and Hide fade the
 * CanvasGroup with DOTween and switch the music effect. Hide also runs the close callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using TMPro;

public class WeaponPurchaseExperimental : MonoBehaviour
{
	public WeaponLibrary WeaponLibrary;
	public ProgressionBalance ProgressionBalance;

	public Image Portrait;

	public Slider Bar;
	public RectTransform RedBar;

	public TextMeshProUGUI Currency0Label;
	public TextMeshProUGUI Currency1Label;

	public Button BuyBtn;
	public TextMeshProUGUI CostLabel;

	public Sprite[] Portraits;

	private CanvasGroup canvasGroup;
	private CanvasGroup buyBtnCanvasGroup;

	/// <summary>
	/// The price of curWeaponId. It is split into curWeaponCost0 (premium) and curWeaponCost1
	/// (hard), and those two always add back up to this total.
	/// </summary>
	private int curWeaponId;
	private int curWeaponCost;
	private int curWeaponCost0;
	private int curWeaponCost1;

	private Action parentRefreshCallback;
	private Action onCloseCallback;

	private float alphaEnabled = 1.0f;
	private float alphaDisabled = 0.5f;
	private Color colorEnabled = new Color(56.0f / 255.0f, 47.0f / 255.0f, 38.0f / 255.0f, 1.0f);
	private Color colorDisabled = new Color(0.5f, 0.0f, 0.0f, 1.0f);
	/// <summary>
	/// Rich-text form of colorDisabled, used to tint only part of CostLabel.
	/// </summary>
	private string colorDisabledText = "#800000";

	public bool Visible
	{
		// False during the fade-in, because alpha is below 1 until the tween ends.
		get { return this.gameObject.activeInHierarchy && this.canvasGroup.alpha >= 1.0f; }
	}

	void Awake()
	{
		this.canvasGroup = GetComponent<CanvasGroup>();
		this.buyBtnCanvasGroup = this.BuyBtn.GetComponent<CanvasGroup>();

		// set default option so that gameview renders the "real" purchase
		this.curWeaponId = 4;
		this.Refresh();
		// The slider value 0 is clamped up to the lowest allowed premium share, so the popup opens
		// using as much hard currency as the rules permit.
		this.OnSliderChanged(0.0f);
	}

	public void InitWeapon(int weaponId, int weaponCost, Action parentRefreshCallback, Action onCloseCallback)
	{
		this.curWeaponId = weaponId;
		// Refresh overwrites this at once with ProgressionBalance.WeaponPurchaseCost for the same
		// id.
		this.curWeaponCost = weaponCost;
		this.parentRefreshCallback = parentRefreshCallback;
		this.onCloseCallback = onCloseCallback;

		this.Refresh();
		this.OnSliderChanged(0.0f);
		this.Show();
	}

	private void Refresh()
	{
		WeaponLibraryItem curWeapon = this.WeaponLibrary[this.curWeaponId];

		this.curWeaponCost = ProgressionBalance.WeaponPurchaseCost[curWeaponId];

		this.Portrait.sprite = curWeapon.Portrait;
		this.Portrait.SetNativeSize();

		// Re-runs the split with the current slider position, so the two currency amounts follow
		// the new price.
		this.OnSliderChanged(this.Bar.value);
	}

	private void RefreshLabels()
	{
		this.Currency0Label.text = "<sprite=\"Icons\" name=\"Currency_Premium\">\n" + this.curWeaponCost0;
		this.Currency1Label.text = "<sprite=\"Icons\" name=\"Currency_Hard\">\n" + this.curWeaponCost1;
		this.Currency0Label.color = colorEnabled;
		this.Currency1Label.color = colorEnabled;

		// When no hard currency is used, the button text leaves out the hard part.
		if (this.curWeaponCost1 == 0)
		{
			this.CostLabel.text = "Buy <sprite=\"Icons\" name=\"Currency_Premium\"> " + this.curWeaponCost0;
		}
		else
		{
			this.CostLabel.text = "Buy <sprite=\"Icons\" name=\"Currency_Premium\"> " + this.curWeaponCost0 + ", <sprite=\"Icons\" name=\"Currency_Hard\"> " + this.curWeaponCost1;
		}
		this.CostLabel.color = colorEnabled;
		this.BuyBtn.interactable = true;
		if (this.buyBtnCanvasGroup == null)
		{
			this.buyBtnCanvasGroup = this.BuyBtn.GetComponent<CanvasGroup>();
		}

		// Labels start in the enabled colour and are then tinted. If both currencies are short,
		// everything turns red. Otherwise only the short part is wrapped in a colour tag. A part
		// is tinted only when its own cost is above zero. The button stays interactable in every
		// case.
		if (Player.Instance.PremiumCurrency < this.curWeaponCost0 || Player.Instance.HardCurrency < this.curWeaponCost1)
		{
			if (Player.Instance.PremiumCurrency < this.curWeaponCost0 && Player.Instance.HardCurrency < this.curWeaponCost1)
			{
				this.CostLabel.color = colorDisabled;
				this.Currency0Label.color = colorDisabled;
				this.Currency1Label.color = colorDisabled;
			}
			else
			{
				if (Player.Instance.PremiumCurrency < this.curWeaponCost0 && this.curWeaponCost0 > 0)
				{
					if (this.curWeaponCost1 == 0)
					{
						this.CostLabel.text = "<color=" + this.colorDisabledText + ">Buy <sprite=\"Icons\" name=\"Currency_Premium\"> " + this.curWeaponCost0 + "</color>";
					}
					else
					{
						this.CostLabel.text = "<color=" + this.colorDisabledText + ">Buy <sprite=\"Icons\" name=\"Currency_Premium\"> " + this.curWeaponCost0 + "</color>, <sprite=\"Icons\" name=\"Currency_Hard\"> " + this.curWeaponCost1;
					}
					this.Currency0Label.color = colorDisabled;
				}
				else if (Player.Instance.HardCurrency < this.curWeaponCost1 && this.curWeaponCost1 > 0)
				{
					this.CostLabel.text = "Buy <sprite=\"Icons\" name=\"Currency_Premium\"> " + this.curWeaponCost0 + ", <color=" + this.colorDisabledText + "><sprite=\"Icons\" name=\"Currency_Hard\"> " + this.curWeaponCost1 + "</color>";
					this.Currency1Label.color = colorDisabled;
				}
			}
		}
	}

	public void OnBuyBtn()
	{
		if (Player.Instance.PremiumCurrency < this.curWeaponCost0 || Player.Instance.HardCurrency < this.curWeaponCost1)
		{
			// The not-enough-money dialog is given QuickHide, so it can close this popup with a
			// fade.
			BaseScreen.Instance.NotEnoughMoney.Init(1, this.QuickHide, 2);
			AudioManager.Instance.PlayClickSound(-1);
			return;		
		}

		AudioManager.Instance.PlayClickSound(-1);
	}

	public void OnSliderChanged(float value)
	{
		// The slider value is the premium share of the price. For example, with a cost of 1000 and
		// 300 hard currency the ratio is 1 - 0.3 = 0.7. Then the slider can't go below 0.7, and at
		// most 300 is paid in hard currency.
		float realCostRatio = 1.0f - (float)Player.Instance.HardCurrency / this.curWeaponCost;
		// With 900 hard currency the ratio would be 0.1, but it is raised to 0.25. That caps the
		// hard part at 750 of 1000.
		realCostRatio = Mathf.Max(realCostRatio, 0.25f); // hardcoded, do not allow to buy guns for 100% hard currency

		if (value < realCostRatio)
		{
			value = realCostRatio;
			this.Bar.value = realCostRatio;
		}

		// At a value of 0.7 and a cost of 1000, the hard part is round(0.3 × 1000) = 300. The
		// premium part is the remainder, 700, so rounding never changes the total.
		this.curWeaponCost1 = Mathf.RoundToInt((1.0f - value) * this.curWeaponCost);
		this.curWeaponCost0 = this.curWeaponCost - this.curWeaponCost1;

		// The player's premium currency over the premium part. For example, 350 / 700 = 0.5 moves
		// the red bar's left anchor to the middle.
		float redBarCostRatio = (float)Player.Instance.PremiumCurrency / this.curWeaponCost0;
		this.RedBar.anchorMin = new Vector2(redBarCostRatio, this.RedBar.anchorMin.y);

		this.RefreshLabels();
	}

	public void Show()
	{
		this.gameObject.SetActive(true);

		// Reset to transparent so every opening fades in from zero.
		this.canvasGroup.alpha = 0.0f;
		this.canvasGroup.DOFade(1.0f, 0.25f);

		AudioManager.Instance.SetMusicEffect(true);
	}

	private void QuickHide()
	{
		this.Hide(false);
	}

	public void Hide(bool instant = false)
	{
		if (instant)
		{
			this.gameObject.SetActive(false);
		}
		else
		{
			this.canvasGroup.DOFade(0.0f, 0.25f).OnComplete(this.OnHidden);

			AudioManager.Instance.PlayClickSound(-1);
		}

		// The music effect and close callback run right away, before the 0.25 s fade has finished.
		AudioManager.Instance.SetMusicEffect(false);

		if (this.onCloseCallback != null)
		{
			this.onCloseCallback();
		}
	}

	/// <summary>
	/// Called when the fade-out tween completes, so the object is deactivated only after it becomes
	/// invisible.
	/// </summary>
	private void OnHidden()
	{
		this.gameObject.SetActive(false);
	}
}

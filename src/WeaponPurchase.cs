/*
 * A purchase panel for a weapon. InitWeaponPurchase stores the weapon, mode and callbacks, then
 * Refresh splits the price between hard and premium currency and lays out the cost label, and Show
 * fades it in. OnBuyBtn checks both balances against that split and passes the two amounts to the
 * purchase callback. When the player is short, it opens the not-enough-money popup unless an early
 * tutorial state blocks it. Any Hide runs the close callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WeaponPurchase : MonoBehaviour
{
	public WeaponLibrary WeaponLibrary;
	public ProgressionBalance ProgressionBalance;
	public Image Portrait;

	public GameObject ExtraGroup;
	public TextMeshProUGUI ExtraCostLabel;
	public Button BuyBtn;
	public TextMeshProUGUI CostLabel;

	private CanvasGroup canvasGroup;
	private RectTransform rectTransform;
	private bool isNextWeapon;
	private int curWeaponId;
	private int curWeaponCost;
	private int curWeaponCost0;
	private int curWeaponCost1;
	private Action<int, int> purchaseCompleteCallback;
	private Action onCloseCallback;
	private bool usePremiumCurrency;

	private float alphaEnabled = 1.0f;
	private float alphaDisabled = 0.5f;

	private Color colorEnabled = new Color(56/255.0f, 47/255.0f, 38/255.0f, 1);
	private Color colorDisabled = new Color(0.5f, 0, 0, 1);
	private string colorDisabledText = "#800000";

	public bool Visible
	{
		get { return gameObject.activeInHierarchy && canvasGroup.alpha >= 0.0f; }
	}

	void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
	}

	void Update()
	{
		if (TutorialSystem.Instance.TutorialShownCritical)
		{
			return;
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Hide();
		}
	}


	public void InitWeaponPurchase(int weaponId, bool nextWeapon, bool usePremiumCurrency, Action<int, int> purchaseCompleteCallback, Action onCloseCallback = null)
	{
		this.curWeaponId = weaponId;
		this.isNextWeapon = nextWeapon;
		this.purchaseCompleteCallback = purchaseCompleteCallback;
		this.onCloseCallback = onCloseCallback;
		this.usePremiumCurrency = usePremiumCurrency;

		Refresh();
		Show();
	}

	private void Refresh()
	{
		if(rectTransform == null)
		{
			rectTransform = (RectTransform)transform;
		}

		WeaponLibraryItem curWeapon = WeaponLibrary[curWeaponId];
		curWeaponCost = ProgressionBalance.WeaponPurchaseCost[curWeaponId];

		Portrait.sprite = curWeapon.Portrait;
		Portrait.SetNativeSize();

		// Only the next weapon without forced premium spends hard currency first: with cost 100
		// and 60 hard, the split is 60 hard and 40 premium; with 150 hard, it is 100 and 0. Any
		// other case puts the whole cost on premium.
		if (isNextWeapon && !usePremiumCurrency)
		{
			curWeaponCost0 = Player.Instance.HardCurrency >= curWeaponCost ? curWeaponCost : Player.Instance.HardCurrency;
			curWeaponCost1 = curWeaponCost - curWeaponCost0; 
		}
		else
		{
			curWeaponCost0 = 0;
			curWeaponCost1 = curWeaponCost;
		}

		// Three layouts follow: premium only, hard only, or a taller 600x340 panel with the extra
		// group explaining the premium top-up.
		if(curWeaponCost0 <= 0)
		{
			ExtraGroup.SetActive(false);
			rectTransform.sizeDelta = new Vector2(500, 275);

			if (Player.Instance.PremiumCurrency < curWeaponCost1)
			{
				CostLabel.text = "Use <sprite=\"Icons\" name=\"Currency_Premium\"> " + curWeaponCost1;
				CostLabel.color = colorDisabled;
			}
			else
			{
				CostLabel.text = "Use <sprite=\"Icons\" name=\"Currency_Premium\"> " + curWeaponCost1;
				CostLabel.color = colorEnabled;
			}
		}
		else if(curWeaponCost1 <= 0)
		{
			ExtraGroup.SetActive(false);
			rectTransform.sizeDelta = new Vector2(500, 275);

			CostLabel.text = "Use <sprite=\"Icons\" name=\"Currency_Hard\"> " + curWeaponCost0;
			// The hard amount never exceeds HardCurrency by construction, so this label is always
			// drawn enabled.
			CostLabel.color = colorEnabled;
		}
		else
		{
			ExtraGroup.SetActive(true);
			rectTransform.sizeDelta = new Vector2(600, 340);

			ExtraCostLabel.text = "You're missing <sprite=\"Icons\" name=\"Currency_Hard\"> " + curWeaponCost1 + ". You can use <sprite=\"Icons\" name=\"Currency_Premium\"> instead.";

			if (Player.Instance.PremiumCurrency < curWeaponCost1)
			{
				// When premium falls short, the brackets and premium part use the dark-red tag
				// while the hard part keeps the normal colour.
				CostLabel.text = "<color=" +  colorDisabledText  + ">Use [</color><sprite=\"Icons\" name=\"Currency_Hard\"> " + curWeaponCost0 + "+ <color=" + colorDisabledText + "><sprite=\"Icons\" name=\"Currency_Premium\"> " + curWeaponCost1 +"]</color>";
				CostLabel.color = colorEnabled;
			}
			else
			{
				CostLabel.text = "Use [<sprite=\"Icons\" name=\"Currency_Hard\"> " + curWeaponCost0 + "+ <sprite=\"Icons\" name=\"Currency_Premium\"> " + curWeaponCost1 + "]";
				CostLabel.color = colorEnabled;
			}
		}
	}

	public void OnBuyBtn()
	{
		// Both parts must be covered; with the 60/40 split, 60 hard and 39 premium fail.
		if (Player.Instance.HardCurrency >= curWeaponCost0 && Player.Instance.PremiumCurrency >= curWeaponCost1)
		{
			Hide();

			if (purchaseCompleteCallback != null)
			{
				// The callback gets the hard and premium amounts; this panel changes no balance
				// itself, and Hide has already run onCloseCallback.
				purchaseCompleteCallback(curWeaponCost0, curWeaponCost1);
			}
		}
		else
		{
			// Below tutorial tab state 2 a failed purchase returns silently, with no popup or
			// click sound.
			if(Player.Instance.TutorialTabState < 2)
			{
				return;
			}

			// QuickHide lets the not-enough-money popup close this panel.
			BaseScreen.Instance.NotEnoughMoney.Init(1, QuickHide, 2);
			AudioManager.Instance.PlayClickSound();
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
		canvasGroup.alpha = 0.0f;
		canvasGroup.DOFade(1.0f, 0.25f);

		AudioManager.Instance.SetMusicEffect(true);
	}

	private void QuickHide()
	{
		Hide();
	}

	public void Hide(bool instant = false)
	{
		if (instant)
		{
			gameObject.SetActive(false);
		}
		else
		{
			canvasGroup.DOFade(0.0f, 0.25f).OnComplete(OnHidden);
			AudioManager.Instance.PlayClickSound();
		}

		AudioManager.Instance.SetMusicEffect(false);

		if(onCloseCallback != null)
		{
			onCloseCallback();
		}
	}

	private void OnHidden()
	{
		gameObject.SetActive(false);
	}
}

/*
 * A panel offering to level up a weapon. InitWeapon stores the weapon and callbacks, Refresh fills
 * four stat rows and the cost from WeaponLibrary and ProgressionBalance, and Show fades it in.
 * OnBuyBtn either closes the panel and runs the confirmed callback when soft currency covers the
 * cost, or opens the not-enough-money popup. Every Hide, including Escape, runs the close
 * callback.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WeaponLevelUp : MonoBehaviour
{
	public WeaponLibrary WeaponLibrary;
	public ProgressionBalance ProgressionBalance;

	public TextMeshProUGUI[] StatBarText;
	public TextMeshProUGUI[] PerkDescriptionLabel;
	public Image[] MagazineSizePerkStars;
	public Button BuyBtn;
	public TextMeshProUGUI CostLabel;

	private CanvasGroup canvasGroup;
	private CanvasGroup buyBtnCanvasGroup;

	private int curWeaponId;
	private int curUpgradeId;
	private int levelUpCost;
	private int curUpgradeCost;

	private Action levelUpConfirmedCallback;
	private Action onCloseCallback;

	private float alphaEnabled = 1.0f;
	private float alphaDisabled = 0.5f;

	/// <summary>
	/// colorEnabled is the normal dark text colour of the cost label; colorDisabled, a dark red,
	/// marks a cost the player cannot pay.
	/// </summary>
	private Color colorEnabled = new Color(56/255.0f, 47/255.0f, 38/255.0f, 1);
	private Color colorDisabled = new Color(0.5f, 0, 0, 1);

	public bool Visible
	{
		get { return gameObject.activeInHierarchy && canvasGroup.alpha >= 0.0f; }
	}

	void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		buyBtnCanvasGroup = BuyBtn.GetComponent<CanvasGroup>();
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


	public void InitWeapon(int weaponId, int levelUpCost, Action levelUpConfirmedCallback, Action onCloseCallback)
	{
		this.curWeaponId = weaponId;
		this.levelUpCost = levelUpCost;
		this.levelUpConfirmedCallback = levelUpConfirmedCallback;
		this.onCloseCallback = onCloseCallback;

		Refresh();
		Show();
	}

	private void Refresh()
	{
		WeaponLibraryItem curWeapon = WeaponLibrary[curWeaponId];
		// A negative first entry marks a weapon whose magazine size cannot be upgraded; it only
		// changes the fourth row.
		bool magSizeUpgradable = curWeapon.MagazineSizeUpgrade[0] >= 0;

		float[] visStat = new float[4];
		float[] visStatAdded = new float[4];
		string[] curPerkValue = new string[4];
		string[] nextPerkValue = new string[4];

		for (int i = 0; i < 4; i++)
		{
			// Each of the four rows uses the fixed level argument 5 for the current value, the
			// amount the next upgrade adds, and the perk value before and after it.
			visStat[i] = WeaponLibrary.CalculateVisStat(curWeaponId, i, 5);
			visStatAdded[i] = WeaponLibrary.NextUpgradeValue(curWeaponId, i, 5);
			curPerkValue[i] = WeaponLibrary.CurPerkValue(curWeaponId, i, 5, false);
			nextPerkValue[i] = WeaponLibrary.CurPerkValue(curWeaponId, i, 5, true);

			// "0.#" keeps at most one decimal: 12.34 shows as 12.3 and 12.0 as 12.
			StatBarText[i].text = "<b>" + visStat[i].ToString("0.#") + " <color=#" + ColorUtility.ToHtmlStringRGB(ColorPresets.Instance.Green) + ">+ " + visStatAdded[i].ToString("0.#") + "</color></b>";

			if (i == 3 && !magSizeUpgradable)
			{
				PerkDescriptionLabel[i].text = "Can't be upgraded on this weapon.";

				// The star colours are reassigned on every pass, so what remains is the choice
				// from the last pass, i == 3, the magazine-size row.
				MagazineSizePerkStars[0].color = ColorPresets.Instance.DarkerPaper;
				MagazineSizePerkStars[1].color = ColorPresets.Instance.DarkerPaper;
			}
			else
			{
				PerkDescriptionLabel[i].text = "Upgrade <color=#382F26>" + curPerkValue[i] + "</color> to <color=#" + ColorUtility.ToHtmlStringRGB(ColorPresets.Instance.Green) + ">" + nextPerkValue[i] + "</color>.";

				MagazineSizePerkStars[0].color = ColorPresets.Instance.Paper;
				MagazineSizePerkStars[1].color = ColorPresets.Instance.BrightGreen;
			}
		}

		// The cost is the rounded entry at index 5 of this weapon's upgrade-cost stats.
		curUpgradeCost = Mathf.RoundToInt(ProgressionBalance.WeaponUpgradeCost[curWeaponId].IntStat[5]);
		CostLabel.text = "Level Up  <sprite=\"Icons\" name=\"Currency_Soft\"> " + curUpgradeCost;
		CostLabel.color = colorEnabled;

		// Only the label changes colour; the button stays clickable and OnBuyBtn makes the real
		// check.
		if (Player.Instance.SoftCurrency < curUpgradeCost)
		{
			CostLabel.color = colorDisabled;
		}
	}

	public void OnBuyBtn()
	{
		if (Player.Instance.SoftCurrency >= curUpgradeCost)
		{
			AudioManager.Instance.PlayUpgradeSound();
			// Hide calls onCloseCallback before the confirmed callback runs, so the close handler
			// sees the state before the level-up.
			Hide();

			if (levelUpConfirmedCallback != null)
			{
				levelUpConfirmedCallback();
			}
		}
		else
		{
			// QuickHide is handed to the not-enough-money popup as the way for it to close this
			// panel.
			BaseScreen.Instance.NotEnoughMoney.Init(0, QuickHide, 1);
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

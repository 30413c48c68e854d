/*
 * Shows a popup for upgrading one stat of one weapon, with ids 0 to 2 and any other id (the
 * total-ammo branch) each getting their own texts. InitWeapon stores the weapon, upgrade id and
 * callbacks, then Refresh reads the upgrade level and the weapon-level perk flag from Player. From
 * those it builds the descriptions, stat and perk bars, cost label and button state. OnBuyBtn
 * spends soft currency through Player, then refreshes this popup and its parent. It also advances
 * tutorials and saves. Escape closes the popup unless a critical tutorial is showing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using TMPro;

public class WeaponUpgrade : MonoBehaviour
{
	public WeaponLibrary WeaponLibrary;
	public ProgressionBalance ProgressionBalance;

	public Image Portrait;
	public TextMeshProUGUI NameLabel;
	public TextMeshProUGUI DescriptionLabel;
	// left bar
	public StatBar StatBar;
	public ProgressBar StatBarPerkBar;
	public TextMeshProUGUI StatBarText;
	public Image StatBarIcon;
	// right bar
	public ProgressBar PerkBar;
	public TextMeshProUGUI PerkDescriptionLabel;

	public Button BuyBtn;
	public TextMeshProUGUI CostLabel;

	public Sprite[] Portraits;

	private CanvasGroup canvasGroup;
	private CanvasGroup buyBtnCanvasGroup;

	private int curWeaponId;
	/// <summary>
	/// Selects the stat and its texts. Refresh handles 0, 1 and 2 directly, and the final else
	/// handles any other id as total ammo.
	/// </summary>
	private int curUpgradeId;

	private int[] upgradeCost;
	/// <summary>
	/// Soft-currency price of the next level, cached by Refresh for OnBuyBtn.
	/// </summary>
	private int curUpgradeCost;

	private Action parentRefreshCallback;
	private Action onCloseCallback;

	private float alphaEnabled = 1.0f;
	private float alphaDisabled = 0.5f;
	private Color colorEnabled = new Color(56.0f/255.0f, 47.0f/255.0f, 38.0f/255.0f, 1.0f);
	private Color colorDisabled = new Color(0.5f, 0.0f, 0.0f, 1.0f);

	public bool Visible
	{
		get { return this.gameObject.activeInHierarchy && this.canvasGroup.alpha >= 0.0f; }
	}

	void Awake()
	{
		this.canvasGroup = GetComponent<CanvasGroup>();
		this.buyBtnCanvasGroup = this.BuyBtn.GetComponent<CanvasGroup>();
	}

	private void Update()
	{
		// While a critical tutorial is shown, Escape is ignored so the popup can't be closed past
		// a tutorial step.
		if (TutorialSystem.Instance.TutorialShownCritical)
		{
			return;
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			this.Hide();
		}
	}

	public void InitWeapon(int weaponId, int upgradeId, int[] upgradeCost, Action parentRefreshCallback, Action onCloseCallback)
	{
		this.curWeaponId = weaponId;
		this.curUpgradeId = upgradeId;
		this.upgradeCost = upgradeCost;
		this.parentRefreshCallback = parentRefreshCallback;
		this.onCloseCallback = onCloseCallback;

		this.Refresh();
		this.Show();
	}

	private void Refresh()
	{
		// curStat is the upgrade level, with 5 treated as the maximum. curPerk is the flag
		// returned by CheckWeaponLevel, which the texts and bars treat as the perk having been
		// raised.
		int curStat = Player.Instance.CheckWeaponUpgrade(this.curWeaponId, this.curUpgradeId);
		bool curPerk = Player.Instance.CheckWeaponLevel(this.curWeaponId);
		WeaponLibraryItem curWeapon = this.WeaponLibrary[this.curWeaponId];

		// these upgrades can be enabled with weapon level, this weapon does not have the numbers to activate (prevent error if WeaponLibrary is not showing the values)
		bool canPerkMagazineSize = curWeapon.MagazineSizeUpgrade[0] >= 0;

		// Portraits holds one sprite per upgrade id, used for both the large portrait and the stat
		// bar icon.
		this.Portrait.sprite = this.Portraits[this.curUpgradeId];
		this.StatBarIcon.sprite = this.Portraits[this.curUpgradeId];

		float curStatVis = this.WeaponLibrary.CalculateVisStat(this.curWeaponId, this.curUpgradeId, curStat, curPerk);
		// -1 marks the top level. The stat text then shows only the current value, with no green
		// "+ next" part.
		float nextStatVis = curStat < 5 ? this.WeaponLibrary.NextUpgradeValue(this.curWeaponId, this.curUpgradeId, curStat, curPerk) : -1;

		string curPerkVis = this.WeaponLibrary.CurPerkValue(this.curWeaponId, this.curUpgradeId, curStat, curPerk);
		// Perk value at level 5. It uses the raised perk only once the stat has reached 5, and the
		// texts quote it as the value to reach next.
		string maxPerkVis = this.WeaponLibrary.CurPerkValue(this.curWeaponId, this.curUpgradeId, 5, curStat >= 5);

		// Each branch picks one of three perk texts: maxed when curPerk is set, "level up this
		// weapon" when the stat is at 5 without the perk, and "upgrade to level 5" otherwise.
		if (this.curUpgradeId == 0)
		{
			this.DescriptionLabel.text = "<color=#382F26><b>Damage upgrade</b></color>" +
				"\nModify the weapon's components to increase its damage output.";
			if (curPerk)
			{
				this.PerkDescriptionLabel.text = "<color=#382F26><b>Critical hit damage</b></color>" +
					"\nMaxed out at <color=#382F26>" + curPerkVis + "</color>.";
			}
			else
			{
				if (curStat == 5)
				{
					this.PerkDescriptionLabel.text = "<color=#382F26><b>Critical hit damage</b></color>" +
						"\nCurrently at <color=#382F26>" + curPerkVis + "</color>." +
						" Level up this weapon to increase this to " + "<color=#382F26>" + maxPerkVis + "</color>.";
				}
				else
				{
					this.PerkDescriptionLabel.text = "<color=#382F26><b>Critical hit damage</b></color>" +
						"\nCurrently at <color=#382F26>" + curPerkVis + "</color>." +
						" Upgrade damage to level 5 to increase this to " + "<color=#382F26>" + maxPerkVis + "</color>.";
				}
			}

			if (nextStatVis >= 0)
			{
				// The "0.#" format drops a zero decimal: 7.0 shows as "7" and 7.46 shows as "7.5".
				this.StatBarText.text = "<b>" + curStatVis.ToString("0.#") + " <color=#" + ColorUtility.ToHtmlStringRGB(ColorPresets.Instance.Green) + ">+ " + nextStatVis.ToString("0.#") + "</color></b>";
			}
			else
			{
				this.StatBarText.text = "<b>" + curStatVis.ToString("0.#") + "</b>";
			}
		}
		else if (this.curUpgradeId == 1)
		{
			this.DescriptionLabel.text = "<color=#382F26><b>Accuracy upgrade</b></color>" +
				"\nImprove ergonomics to increase hip-fire accuracy and reduce sway when aiming down the sight.";
			if (curPerk)
			{
				this.PerkDescriptionLabel.text = "<color=#382F26><b>Critical hit chance</b></color>" +
					"\nMaxed out at <color=#382F26>" + curPerkVis + "</color>.";
			}
			else
			{
				if (curStat == 5)
				{
					this.PerkDescriptionLabel.text = "<color=#382F26><b>Critical hit chance</b></color>" +
						"\nCurrently at <color=#382F26>" + curPerkVis + "</color>." +
						" Level up this weapon to increase this to " + "<color=#382F26>" + maxPerkVis + "</color>.";
				}
				else
				{
					this.PerkDescriptionLabel.text = "<color=#382F26><b>Critical hit chance</b></color>" +
						"\nCurrently at <color=#382F26>" + curPerkVis + "</color>." +
						" Upgrade accuracy to level 5 to increase this to " + "<color=#382F26>" + maxPerkVis + "</color>.";
				}
			}

			if (nextStatVis >= 0)
			{
				this.StatBarText.text = "<b>" + curStatVis.ToString("0.#") + " <color=#" + ColorUtility.ToHtmlStringRGB(ColorPresets.Instance.Green) + ">+ " + nextStatVis.ToString("0.#") + "</color></b>";
			}
			else
			{
				this.StatBarText.text = "<b>" + curStatVis.ToString("0.#") + "</b>";
			}
		}
		else if (this.curUpgradeId == 2)
		{
			this.DescriptionLabel.text = "<color=#382F26><b>Reload speed upgrade</b></color>" +
				"\nImprove the magazines and the magazine release mechanism to allow for a faster reload.";
			if (curPerk)
			{
				this.PerkDescriptionLabel.text = "<color=#382F26><b>Assisted reload</b></color>" +
					"\nMaxed out at <color=#382F26>" + curPerkVis + "</color>.";
			}
			else
			{
				if (curStat == 5)
				{
					this.PerkDescriptionLabel.text = "<color=#382F26><b>Assisted reload</b></color>" +
						"\nCurrently at <color=#382F26>" + curPerkVis + "</color>." +
						" Level up this weapon to increase this to " + "<color=#382F26>" + maxPerkVis + "</color>.";
				}
				else
				{
					// Below level 5 the reload perk text describes the assistant and shows no
					// current value.
					this.PerkDescriptionLabel.text = "<color=#382F26><b>Assisted reload</b></color>" +
						"\nUpgrade reload speed to level 5 to hire an assistant that will reload your weapon when it's not in use.";
				}
			}

			if (nextStatVis >= 0)
			{
				this.StatBarText.text = "<b>" + curStatVis.ToString("0.#") + " <color=#" + ColorUtility.ToHtmlStringRGB(ColorPresets.Instance.Green) + ">+ " + nextStatVis.ToString("0.#") + "</color></b>";
			}
			else
			{
				this.StatBarText.text = "<b>" + curStatVis.ToString("0.#") + "</b>";
			}
		}
		else
		{
			this.DescriptionLabel.text = "<color=#382F26><b>Total ammo upgrade</b></color>" +
				"\nCustomize a tactical rig to increase ammo carrying capacity.";
			// Weapons without the magazine perk always get the fixed "cannot be upgraded" text,
			// whatever their level.
			if (canPerkMagazineSize)
			{
				if (curPerk)
				{
					this.PerkDescriptionLabel.text = "<color=#382F26><b>Magazine capacity</b></color>" +
						"\nMaxed out at <color=#382F26>" + curPerkVis + "</color>.";
				}
				else
				{
					if (curStat == 5)
					{
						this.PerkDescriptionLabel.text = "<color=#382F26><b>Magazine capacity</b></color>" +
							"\nCurrently at <color=#382F26>" + curPerkVis + "</color>." +
							" Level up this weapon to increase this to " + "<color=#382F26>" + maxPerkVis + "</color>.";
					}
					else
					{
						this.PerkDescriptionLabel.text = "<color=#382F26><b>Magazine capacity</b></color>" +
							"\nCurrently at <color=#382F26>" + curPerkVis + "</color>." +
							" Upgrade total ammo to level 5 to increase this to " + "<color=#382F26>" + maxPerkVis + "</color>.";
					}
				}
			}
			else
			{
				this.PerkDescriptionLabel.text = "<color=#382F26><b>Magazine capacity</b></color>" +
					"\nCurrently at <color=#382F26>" + curPerkVis + "</color>. Perk cannot be upgraded on this weapon.";
			}

			if (nextStatVis >= 0)
			{
				this.StatBarText.text = "<b>" + curStatVis.ToString("0.#") + " <color=#" + ColorUtility.ToHtmlStringRGB(ColorPresets.Instance.Green) + ">+ " + nextStatVis.ToString("0.#") + "</color></b>";
			}
			else
			{
				this.StatBarText.text = "<b>" + curStatVis.ToString("0.#") + "</b>";
			}
		}

		// The stat bar gets the level plus one extra segment for the perk.
		this.StatBar.SetValues(curStat, curPerk ? 1 : 0);

		if (this.curUpgradeId < 3 || (this.curUpgradeId == 3 && canPerkMagazineSize)) // Last condition indicates total ammo, which applies only to some weapons
		{
			// At level 4 one perk segment is shown in bright green, one step before level 5. This
			// branch wins even when curPerk is already set.
			if (curStat == 4)
			{
				this.PerkBar.FreeColor = ColorPresets.Instance.DarkerPaper;
				this.StatBarPerkBar.FreeColor = ColorPresets.Instance.DarkerPaper;

				this.PerkBar.RegularColor = ColorPresets.Instance.BrightGreen;
				this.StatBarPerkBar.RegularColor = ColorPresets.Instance.BrightGreen;

				this.PerkBar.SetValues(1);
				this.StatBarPerkBar.SetValues(1);
			}
			else if (curStat == 5 && curPerk)
			{
				this.PerkBar.FreeColor = ColorPresets.Instance.DarkerPaper;
				this.StatBarPerkBar.FreeColor = ColorPresets.Instance.DarkerPaper;

				this.PerkBar.RegularColor = ColorPresets.Instance.Yellow;
				this.StatBarPerkBar.RegularColor = ColorPresets.Instance.Yellow;

				this.PerkBar.SetValues(2);
				this.StatBarPerkBar.SetValues(2);
			}
			else
			{
				this.PerkBar.FreeColor = ColorPresets.Instance.DarkerPaper;
				this.StatBarPerkBar.FreeColor = ColorPresets.Instance.DarkerPaper;

				this.PerkBar.RegularColor = ColorPresets.Instance.Paper;
				this.StatBarPerkBar.RegularColor = ColorPresets.Instance.Paper;

				// Counts perk steps. For example, level 5 without the perk gives 0 + 1 = 1, and
				// level 2 gives 0.
				this.PerkBar.SetValues((curPerk ? 1 : 0) + (curStat >= 5 ? 1 : 0));
				this.StatBarPerkBar.SetValues((curPerk ? 1 : 0) + (curStat >= 5 ? 1 : 0));
			}
		}
		else
		{
			// Upgrades that can't earn a perk show an empty perk bar.
			this.PerkBar.FreeColor = ColorPresets.Instance.DarkerPaper;
			this.StatBarPerkBar.FreeColor = ColorPresets.Instance.DarkerPaper;

			this.PerkBar.RegularColor = ColorPresets.Instance.Paper;
			this.StatBarPerkBar.RegularColor = ColorPresets.Instance.Paper;

			this.PerkBar.SetValues(0);
			this.StatBarPerkBar.SetValues(0);
		}

		// The cost table is indexed by the current level and is read even at level 5, where the
		// label shows FULL. So each weapon's IntStat needs an entry at index 5.
		int curCost = Mathf.RoundToInt(ProgressionBalance.WeaponUpgradeCost[curWeaponId].IntStat[curStat]);
		this.curUpgradeCost = curCost;

		this.CostLabel.text = curStat < 5
			? "Upgrade <sprite=\"Icons\" name=\"Currency_Soft\"> " + curCost
			: "FULL";
		this.CostLabel.color = colorEnabled;

		// The button is reset to enabled first, so a previous disabled state doesn't carry over
		// when the level or balance changes.
		this.BuyBtn.interactable = true;
		if (this.buyBtnCanvasGroup == null)
		{
			this.buyBtnCanvasGroup = this.BuyBtn.GetComponent<CanvasGroup>();
		}
		this.buyBtnCanvasGroup.alpha = this.alphaEnabled;

		if (curStat == 5)
		{
			this.BuyBtn.interactable = false;
			this.buyBtnCanvasGroup.alpha = this.alphaDisabled;
		}
		else if (Player.Instance.SoftCurrency < curCost)
		{
			this.CostLabel.color = colorDisabled;

			// Outside early tutorial states the button stays clickable while unaffordable, so
			// OnBuyBtn can open the not-enough-money dialog.
			if (Player.Instance.TutorialTabState < 2)
			{
				this.BuyBtn.interactable = false;
				this.buyBtnCanvasGroup.alpha = this.alphaDisabled;
			}
		}
	}

	public void OnBuyBtn()
	{
		if (Player.Instance.SoftCurrency >= this.curUpgradeCost)
		{
			// The cost label's world position is passed along with the cost for the animated
			// unlock.
			Player.Instance.UnlockWeaponUpgradeAnimated(this.curWeaponId, this.curUpgradeId, this.curUpgradeCost, this.CostLabel.transform.position);

			// Refresh runs after the unlock so the level, texts and next price are read from
			// Player again.
			this.Refresh();

			if (this.parentRefreshCallback != null)
			{
				this.parentRefreshCallback();
			}

			AudioManager.Instance.PlayUpgradeSound();

			Player.Instance.LastAccessedWeapon = this.curWeaponId;

			// On step 4 of the weapon upgrade tutorial, a purchase closes the popup and completes
			// that step.
			if (TutorialSystem.Instance.TutorialShown && TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponUpgrade && TutorialSystem.Instance.CurStep == 4)
			{
				this.Hide();
				TutorialSystem.Instance.CompleteTutorialStep();
			}

			// Reaching level 5 starts the weapon level-up tutorial, but only if its progress is
			// still 0.
			if (Player.Instance.CheckWeaponUpgrade(this.curWeaponId, this.curUpgradeId) >= 5)
			{
				int progress = Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.WeaponLevelUp];
				if (progress == 0)
				{
					TutorialSystem.Instance.InitTutorial(TutorialSystem.TutorialType.WeaponLevelUp);
				}
			}

			// Save runs only on the purchase path, after every state change above.
			Player.Instance.Save();
		}
		else
		{
			// In early tutorial states only the click plays and no dialog opens.
			if (Player.Instance.TutorialTabState < 2)
			{
				AudioManager.Instance.PlayClickSound(-1);
				return;
			}

			BaseScreen.Instance.NotEnoughMoney.Init(0, this.QuickHide, 1);
			AudioManager.Instance.PlayClickSound(-1);
		}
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

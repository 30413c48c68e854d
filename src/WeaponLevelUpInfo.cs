/*
 * An info panel for a weapon's Mastery progress. Init places it left or right, shows the portrait,
 * and reads the mastery flag and four upgrade counts from Player. The counts set the star fill and
 * pick one of three descriptions, all overridden once mastery is reached. The panel then fades in;
 * Hide or Escape fades it out and deactivates it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WeaponLevelUpInfo : MonoBehaviour
{
	public Image Portrait;
	public TextMeshProUGUI DescriptionLabel;
	public Image WeaponStarFill;
	public ProgressBar WeaponStars;

	private CanvasGroup canvasGroup;
	private int curWeaponId;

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


	public void Init(int id, bool upgrading)
	{
		this.curWeaponId = id;

		// Upgrading places the panel left of centre (-50), otherwise right (50), at the same
		// height.
		if (upgrading)
		{
			((RectTransform)transform).anchoredPosition = new Vector2(-50, 40);
		}
		else
		{
			((RectTransform)transform).anchoredPosition = new Vector2(50, 40);
		}

		WeaponLibraryItem curWeapon = WeaponLibrary.Instance[id];
		Portrait.sprite = curWeapon.Portrait;
		Portrait.SetNativeSize();

		// CheckWeaponLevel returns a bool; true means Mastery is reached, which overrides the
		// upgrade-based fill and text below.
		bool curWeaponLevel = Player.Instance.CheckWeaponLevel(curWeaponId);

		int curWeaponUpgrade1 = Player.Instance.CheckWeaponUpgrade(curWeaponId, 0);
		int curWeaponUpgrade2 = Player.Instance.CheckWeaponUpgrade(curWeaponId, 1);
		int curWeaponUpgrade3 = Player.Instance.CheckWeaponUpgrade(curWeaponId, 2);
		int curWeaponUpgrade4 = Player.Instance.CheckWeaponUpgrade(curWeaponId, 3);

		int curWeaponUpgradeValue = curWeaponUpgrade1 + curWeaponUpgrade2 + curWeaponUpgrade3 + curWeaponUpgrade4;

		// The four counts over 20 give the fill, e.g. 3+2+5+0 = 10 gives 0.5, and a total of 20
		// gives a full star.
		float curWeaponUpgradePerc = curWeaponUpgradeValue / 20.0f;

		if (curWeaponLevel)
		{
			WeaponStarFill.fillAmount = 1.0f;
		}
		else
		{
			WeaponStarFill.fillAmount = curWeaponUpgradePerc;
		}

		// The star bar shows 1 only at Mastery, regardless of the upgrade total.
		WeaponStars.SetValues(curWeaponLevel ? 1 : 0);

		int perkSum = curWeaponUpgrade1 + curWeaponUpgrade2 + curWeaponUpgrade3 + curWeaponUpgrade4;
		// A total of 20 or more counts as all stats maxed, so the text asks for a Level-Up instead
		// of more upgrades.
		bool perkMaxedOut = perkSum >= 20;

		if (curWeaponLevel)
		{
			DescriptionLabel.text = "You've upgraded this weapon to the Mastery level";
		}
		else
		{
			if (perkMaxedOut)
			{
				DescriptionLabel.text = "<b>Level-Up</b> this weapon to unlock a large bonus to all weapon stats";
			}
			else
			{
				DescriptionLabel.text = "Upgrade all weapon stats to the max and get the Mastery level for this weapon to unlock a large bonus for all weapon stats!";
			}
		}

		Show();
	}

	public void Show()
	{
		gameObject.SetActive(true);
		canvasGroup.alpha = 0.0f;
		canvasGroup.DOFade(1.0f, 0.25f);

		AudioManager.Instance.SetMusicEffect(true);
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
	}

	private void OnHidden()
	{
		gameObject.SetActive(false);
	}
}

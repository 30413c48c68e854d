/*
 * Runs an armory screen where the player scrolls through weapons, sees four stats for each, buys a
 * weapon with one of two currencies, equips it into one of two slots, upgrades its stats and
 * levels it up. Refresh is the central step. It reads ownership, upgrade counts and currencies for
 * curWeaponId and rebuilds the labels, bars, costs, visible buttons and badges. It runs again
 * after a scroll change, purchase, equip, upgrade or level-up. NotificationRefresh is subscribed
 * to currency changes between Init and DeInit and keeps a shared code in
 * Player.Instance.Notifications[1], which RefreshNotificationVisuals turns into tab badges. The
 * upgrading flag switches between the browsing layout and an upgrade panel, and Update ignores
 * swipes and Escape while any modal window or highlight is visible.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ArmoryContent : UIScreenContent
{
	/// <summary>
	/// Fraction of the screen width a touch must travel before Update treats it as a swipe. Start
	/// turns it into pixels, so a 1920 px wide screen at 0.05 needs 96 px.
	/// </summary>
	public float SwipeDistancePercent = 0.05f;

	public WeaponLibrary WeaponLibrary;

	public ProgressionBalance ProgressionBalance;

	[Space(10f)]
	public Transform WeaponModel;

	public ScrollRectSnapping WeaponScroll;

	public Touchable WeaponScrollContentTouchable;

	[Space(10f)]
	public Button SelectSlot0Button;

	public Button SelectSlot1Button;

	public Image Slot0Image;

	public Image Slot1Image;

	public Image EquipCurWeaponImage;

	public Button EquipSlot0Button;

	public Button EquipSlot1Button;

	public Image EquipSlot0Image;

	public Image EquipSlot1Image;

	public Sprite WeaponNone;

	public Button NextWeaponButton;

	public Button PrevWeaponButton;

	public CanvasGroup WeaponHighlightContainer;

	public Transform WeaponHighlight;

	[Space(10f)]
	public TextMeshProUGUI WeaponName;

	public CanvasGroup WeaponStars;

	public Image WeaponStarFill;

	public ProgressBar WeaponStars2;

	public RectTransform WeaponStarsBtn;

	public Image WeaponStarHighlight;

	public Button UpgradeButton0;

	public Button UpgradeButton1;

	public Button UpgradeButton2;

	public Button UpgradeButton3;

	public TextMeshProUGUI UpgradeCost0;

	public TextMeshProUGUI UpgradeCost1;

	public TextMeshProUGUI UpgradeCost2;

	public TextMeshProUGUI UpgradeCost3;

	public TextMeshProUGUI UpgradeTitle0;

	public TextMeshProUGUI UpgradeTitle1;

	public TextMeshProUGUI UpgradeTitle2;

	public TextMeshProUGUI UpgradeTitle3;

	public TextMeshProUGUI UpgradeValue0;

	public TextMeshProUGUI UpgradeValue1;

	public TextMeshProUGUI UpgradeValue2;

	public TextMeshProUGUI UpgradeValue3;

	public StatBar UpgradeBar0;

	public StatBar UpgradeBar1;

	public StatBar UpgradeBar2;

	public StatBar UpgradeBar3;

	public ProgressBar UpgradePerk0;

	public ProgressBar UpgradePerk1;

	public ProgressBar UpgradePerk2;

	public ProgressBar UpgradePerk3;

	public CanvasGroup WeaponNavigationCanvasGroup;

	public RectTransform WeaponStatsGroup;

	public RectTransform WeaponActualStatsGroup;

	public RectTransform WeaponUpgradesGroup;

	public CanvasGroup UpgradeButtonsCanvasGroup;

	public CanvasGroup LevelUpCanvasGroup;

	public TextMeshProUGUI LevelUpCostLabel;

	public GameObject BuyBtnGroup;

	public Button BuyHCBtn;

	public Button BuyPCBtn;

	public CanvasGroup BuyHCBtnCanvasGroup;

	public CanvasGroup BuyPCBtnCanvasGroup;

	public GameObject BuyHCUnlockPreviousFirstLabel;

	public TextMeshProUGUI BuyHCCostLabel;

	public TextMeshProUGUI BuyPCCostLabel;

	public GameObject BuyLockedBtn;

	public TextMeshProUGUI BuyLockedLabel;

	public Button UpgradeBtn;

	public TextMeshProUGUI UpgradeBtnLabel;

	public Button LevelUpBtn;

	public Button EquipBtn;

	public Button BackBtn;

	public CanvasGroup TabUpgradeNotification;

	public CanvasGroup TabPurchaseNotification;

	public CanvasGroup UpgradeNotification;

	public CanvasGroup LevelUpNotification;

	public CanvasGroup PurchaseNotification;

	public WeaponPurchase WeaponPurchase;

	public WeaponEquip WeaponEquipWindow;

	public WeaponUpgrade WeaponUpgradeWindow;

	public WeaponLevelUpInfo WeaponLevelUpInfoWindow;

	public WeaponLevelUp WeaponLevelUpWindow;

	public RenderTexture WeaponRT;
	public Camera WeaponCamera;
	public RawImage WeaponRawImage;

	/// <summary>
	/// Finger id of the touch Update is following, or -1 when no touch is being followed.
	/// </summary>
	private int touchId = -1;

	/// <summary>
	/// Screen position where the followed touch began; swipe distances in Update are measured from
	/// here.
	/// </summary>
	private Vector2 startPosition;

	private bool isMouseDown;

	/// <summary>
	/// Pixel threshold computed once in Start from SwipeDistancePercent and the screen width at
	/// that moment.
	/// </summary>
	private float swipeDistanceInPixels;

	/// <summary>
	/// Recomputed every frame in Update; while true, swipes and Escape are ignored and touch
	/// tracking is reset.
	/// </summary>
	private bool modalWindowOnTop;

	/// <summary>
	/// Index of the weapon on display. It is used directly to index WeaponLibrary,
	/// ProgressionBalance.WeaponUnlockLocations, WeaponPurchaseCost and WeaponUpgradeCost, so it
	/// must stay within all of them. Only BeforeShow and OnScrollValueChanged assign it.
	/// </summary>
	private int curWeaponId;

	private int curRealWeaponId;

	/// <summary>
	/// Weapon id returned by Player.Instance.FindNextNeapon. Hard-currency purchase is enabled only
	/// when the displayed weapon equals this id.
	/// </summary>
	private int nextWeaponId;

	/// <summary>
	/// When true, horizontal swipes are left to the scroll rect. When false (paged mode), Update
	/// steps one weapon per swipe through PrevWeapon and NextWeapon.
	/// </summary>
	private bool scrollContinuousMethod = true;

	private Tween equip0Tween;

	private Tween equip1Tween;

	/// <summary>
	/// True while the upgrade panel is open. Refresh then hides stat titles and every action button
	/// except Back, and BeforeShow skips jumping to a pending purchase notification. The animated
	/// close clears it only when the slide-out finishes.
	/// </summary>
	private bool upgrading;

	/// <summary>
	/// Set by Refresh when all four stat upgrade counts are positive multiples of five.
	/// </summary>
	private bool curWeaponMaxed;

	/// <summary>
	/// True when the weapon is maxed but not yet levelled; Refresh then swaps the upgrade controls
	/// for the level-up controls.
	/// </summary>
	private bool levelUpAvailable;

	/// <summary>
	/// Soft-currency price of a level-up, read from upgrade cost entry 5 in Refresh and handed to
	/// the level-up window and the unlock call.
	/// </summary>
	private int levelUpCost;

	/// <summary>
	/// Displayed stat values from WeaponLibrary.CalculateVisStat, stored by Refresh.
	/// </summary>
	private float stat0Value;

	private float stat1Value;

	private float stat2Value;

	private float stat3Value;

	/// <summary>
	/// Preferred title widths plus 5 px, measured in BeforeShow. Stats 0 and 2 place their value
	/// label this far right of the title; the upgrade panel animations also use them as offsets.
	/// </summary>
	private float stat0TitleSize;

	private float stat1TitleSize;

	private float stat2TitleSize;

	private float stat3TitleSize;

	/// <summary>
	/// Preferred value-label widths plus 5 px, measured in Refresh after the value text is written,
	/// because the width depends on the text.
	/// </summary>
	private float stat0ValueSize;

	private float stat1ValueSize;

	private float stat2ValueSize;

	private float stat3ValueSize;

	/// <summary>
	/// Values from WeaponLibrary.NextUpgradeValue for the next step of each stat, stored by
	/// Refresh.
	/// </summary>
	private float stat0UpgradeValue;

	private float stat1UpgradeValue;

	private float stat2UpgradeValue;

	private float stat3UpgradeValue;

	private Tween stat0Tween;

	private Tween stat1Tween;

	private Tween stat2Tween;

	private Tween stat3Tween;

	/// <summary>
	/// Soft-currency price of each stat's next upgrade, looked up by that stat's current upgrade
	/// count.
	/// </summary>
	private int upgradeCost0;

	private int upgradeCost1;

	private int upgradeCost2;

	private int upgradeCost3;

	private CanvasGroup weaponUpgradesGroupCanvasGroup;

	private CanvasGroup selectSlot0CanvasGroup;

	private CanvasGroup selectSlot1CanvasGroup;

	private CanvasGroup upgradeButton0CanvasGroup;

	private CanvasGroup upgradeButton1CanvasGroup;

	private CanvasGroup upgradeButton2CanvasGroup;

	private CanvasGroup upgradeButton3CanvasGroup;

	private Vector2 WeaponStatsGroupSize;

	private CanvasGroup upgradeBtnCanvasGroup;

	/// <summary>
	/// Alpha for enabled buttons; alphaDisabled is the faded look for buttons that cannot be used.
	/// </summary>
	private float alphaEnabled = 1f;

	private float alphaDisabled = 0.5f;

	/// <summary>
	/// Text color for costs the player can pay; colorDisabled marks costs above the player's
	/// balance.
	/// </summary>
	private Color colorEnabled = new Color(56f / 255f, 47f / 255f, 38f / 255f);

	private Color colorDisabled = new Color(0.5f, 0f, 0f);

	/// <summary>
	/// Id of an unowned weapon that NotificationRefresh found affordable with hard currency, or -1.
	/// BeforeShow jumps to it. Refresh clears it once that weapon is displayed, and
	/// NotificationRefresh clears it when it stops being affordable.
	/// </summary>
	private int purchaseNotificationId = -1;

	/// <summary>
	/// Limit on how many weapons can be browsed, or -1 for no limit. Refresh, NextWeapon and
	/// OnScrollValueChanged use it ahead of the player's weapon cap.
	/// </summary>
	private int itemCountOverride = -1;

	private Tween tabUpgradeNotificationTween;

	private Tween tabPurchaseNotificationTween;

	private Tween upgradeNotificationTween;

	private Tween levelUpNotificationTween;

	private Tween purchaseNotificationTween;

	/// <summary>
	/// Whether the displayed weapon is the one FindNextNeapon returned; this decides whether
	/// hard-currency purchase is allowed.
	/// </summary>
	private bool isNextWeapon;

	/// <summary>
	/// Whether the upgrade badge has been faded in; this keeps Refresh from restarting the same
	/// fade on every call.
	/// </summary>
	private bool upgradeAvailable;

	/// <summary>
	/// State of the purchase badge fade: 1 while fading in, -1 while fading out, 0 once a fade has
	/// finished. Refresh starts a new fade only when the badge is not already heading that way.
	/// </summary>
	private int purchaseNotificationDirection;

	private void Awake()
	{
		// Caches the canvas groups whose alpha Refresh sets on every call. Each referenced button
		// needs a CanvasGroup, otherwise these fields stay null and Refresh fails.
		selectSlot0CanvasGroup = SelectSlot0Button.GetComponent<CanvasGroup>();
		selectSlot1CanvasGroup = SelectSlot1Button.GetComponent<CanvasGroup>();
		upgradeButton0CanvasGroup = UpgradeButton0.GetComponent<CanvasGroup>();
		upgradeButton1CanvasGroup = UpgradeButton1.GetComponent<CanvasGroup>();
		upgradeButton2CanvasGroup = UpgradeButton2.GetComponent<CanvasGroup>();
		upgradeButton3CanvasGroup = UpgradeButton3.GetComponent<CanvasGroup>();
		upgradeBtnCanvasGroup = UpgradeBtn.GetComponent<CanvasGroup>();
		
		if (WeaponHighlightContainer.gameObject.activeSelf)
		{
			WeaponHighlightContainer.gameObject.SetActive(false);
		}
		
		weaponUpgradesGroupCanvasGroup = WeaponUpgradesGroup.GetComponent<CanvasGroup>();
		// The upgrades group starts 200 units to the right and inactive. ShowUpgradeWeapon slides
		// it to zero and the animated HideUpgradeWeapon returns it to 200.
		WeaponUpgradesGroup.anchoredPosition = new Vector2(200f, 0f);
		WeaponUpgradesGroup.gameObject.SetActive(false);

		// On screens wider than 2048 px, a new 4096×1024 ARGB32 render texture with a 16-bit depth
		// buffer replaces the assigned one, and both the weapon camera and the raw image are
		// pointed at it.
		if (Screen.width > 2048) {
			WeaponRT = new RenderTexture(4096, 1024, 16, RenderTextureFormat.ARGB32);
			WeaponCamera.targetTexture = WeaponRT;
			WeaponRawImage.texture = WeaponRT;
		}
	}

	private void Start()
	{
		swipeDistanceInPixels = Screen.width * SwipeDistancePercent;
	}

	public override void Init(ScreenContentEventCallback callback, UIScreen screenReference)
	{
		// Hooks NotificationRefresh to both currency events. NotificationRefresh does not read its
		// argument. The second call runs after the first may have set purchaseNotificationId, so
		// it can take the branch that only rechecks affordability.
		base.Init(callback, screenReference);
		Player.Instance.OnSoftCurrencyChangedCallback += NotificationRefresh;
		Player.Instance.OnHardCurrencyChangedCallback += NotificationRefresh;
		NotificationRefresh(1);
		NotificationRefresh(-1);
	}

	public override void DeInit()
	{
		// Removes the handlers added in Init. Init and DeInit need to be paired, because a second
		// Init without DeInit would add each handler again and run it twice per change.
		Player.Instance.OnSoftCurrencyChangedCallback -= NotificationRefresh;
		Player.Instance.OnHardCurrencyChangedCallback -= NotificationRefresh;
	}

	public override void BeforeShow()
	{
		base.BeforeShow();
		// Title widths are measured before Refresh, which uses them to place the value labels.
		stat0TitleSize = UpgradeTitle0.preferredWidth + 5f;
		stat1TitleSize = UpgradeTitle1.preferredWidth + 5f;
		stat2TitleSize = UpgradeTitle2.preferredWidth + 5f;
		stat3TitleSize = UpgradeTitle3.preferredWidth + 5f;
		// Chooses the weapon to open on. A pending purchase notification wins unless the upgrade
		// panel is open. Otherwise the last accessed weapon is used. If none was ever stored, the
		// first filled slot is used, or weapon 0, and that choice is saved as the last accessed
		// weapon.
		if (purchaseNotificationId >= 0 && !upgrading)
		{
			curWeaponId = purchaseNotificationId;
		}
		else if (Player.Instance.LastAccessedWeapon < 0)
		{
			if (Player.Instance.Weapon0Id >= 0)
			{
				curWeaponId = Player.Instance.Weapon0Id;
			}
			else if (Player.Instance.Weapon1Id >= 0)
			{
				curWeaponId = Player.Instance.Weapon1Id;
			}
			else
			{
				curWeaponId = 0;
			}
			Player.Instance.LastAccessedWeapon = curWeaponId;
		}
		else
		{
			curWeaponId = Player.Instance.LastAccessedWeapon;
		}
		// Recomputed on every show so that purchases made elsewhere change which weapon allows
		// hard-currency purchase.
		nextWeaponId = Player.Instance.FindNextNeapon();
		MoveToWeapon(curWeaponId, true);
		HideWeaponModel(true);
		WeaponUpgradeWindow.Hide(true);
		if (TutorialSystem.Instance.TutorialShown)
		{
			// During upgrade-tutorial steps below 5 and purchase-tutorial steps below 6, scrolling
			// and navigation are disabled and hidden. UpgradeWeapon (upgrade step 3) and Equip
			// (purchase step 5) turn the scroll rect back on.
			if ((TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponUpgrade && TutorialSystem.Instance.CurStep < 5) || (TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponPurchase && TutorialSystem.Instance.CurStep < 6))
			{
				WeaponScroll.ScrollRect.enabled = false;
				WeaponNavigationCanvasGroup.blocksRaycasts = false;
				WeaponNavigationCanvasGroup.alpha = 0f;
			}
			// In the purchase tutorial, when only slot 0 holds a weapon, that same weapon is
			// equipped into slot 1 as well.
			if (TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponPurchase && Player.Instance.Weapon0Id >= 0 && Player.Instance.Weapon1Id < 0)
			{
				Player.Instance.EquipWeapon(Player.Instance.Weapon0Id, 1);
			}
		}
		// Early progress limits how many weapons the scroll shows: one below area level 3, two
		// below level 4. Otherwise the override is -1, lifting a limit set on an earlier show.
		if (Player.Instance.AreaLevels[0] < 3)
		{
			itemCountOverride = 1;
			WeaponScroll.ItemCountOverride = itemCountOverride;
		}
		else if (Player.Instance.AreaLevels[0] < 4)
		{
			itemCountOverride = 2;
			WeaponScroll.ItemCountOverride = itemCountOverride;
		}
		else if (itemCountOverride >= 0)
		{
			itemCountOverride = -1;
			WeaponScroll.ItemCountOverride = itemCountOverride;
		}
		// Instant refresh sets the stat bars directly instead of tweening them from their previous
		// values.
		Refresh(true);
		// Opening the screen fades out the upgrade tab badge and deactivates it when the fade
		// completes; any earlier fade on it is killed first.
		if (TabUpgradeNotification.gameObject.activeInHierarchy)
		{
			if (tabUpgradeNotificationTween != null)
			{
				tabUpgradeNotificationTween.Kill(false);
			}
			tabUpgradeNotificationTween = TabUpgradeNotification.DOFade(0f, 0.25f).OnComplete(delegate
			{
				TabUpgradeNotification.gameObject.SetActive(false);
			});
		}
	}

	/// <summary>
	/// Rebuilds the whole screen for curWeaponId from player data. With instant true the stat bars
	/// jump to their values; otherwise they tween there over 0.25 s. The purchase-notification
	/// state is also updated here.
	/// </summary>
	private void Refresh(bool instant = false)
	{
		isNextWeapon = curWeaponId == nextWeaponId;
		int weapon0Id = Player.Instance.Weapon0Id;
		// An empty slot (id below 0) shows the WeaponNone sprite at 64×64 tinted black, and its
		// select button is disabled and faded. A filled slot shows the weapon portrait at native
		// size.
		if (weapon0Id < 0)
		{
			Slot0Image.sprite = WeaponNone;
			Slot0Image.rectTransform.sizeDelta = new Vector2(64f, 64f);
			Slot0Image.color = Color.black;
			EquipSlot0Image.sprite = WeaponNone;
			EquipSlot0Image.rectTransform.sizeDelta = new Vector2(64f, 64f);
			EquipSlot0Image.color = Color.black;
		}
		else
		{
			Slot0Image.sprite = WeaponLibrary[weapon0Id].Portrait;
			Slot0Image.SetNativeSize();
			Slot0Image.color = Color.white;
			EquipSlot0Image.sprite = WeaponLibrary[weapon0Id].Portrait;
			EquipSlot0Image.SetNativeSize();
			EquipSlot0Image.color = Color.white;
		}
		if (weapon0Id < 0)
		{
			SelectSlot0Button.interactable = false;
			selectSlot0CanvasGroup.alpha = alphaDisabled;
		}
		else
		{
			SelectSlot0Button.interactable = true;
			selectSlot0CanvasGroup.alpha = alphaEnabled;
		}
		int weapon1Id = Player.Instance.Weapon1Id;
		if (weapon1Id < 0)
		{
			Slot1Image.sprite = WeaponNone;
			Slot1Image.rectTransform.sizeDelta = new Vector2(64f, 64f);
			Slot1Image.color = Color.black;
			EquipSlot1Image.sprite = WeaponNone;
			EquipSlot1Image.rectTransform.sizeDelta = new Vector2(64f, 64f);
			EquipSlot1Image.color = Color.black;
		}
		else
		{
			Slot1Image.sprite = WeaponLibrary[weapon1Id].Portrait;
			Slot1Image.SetNativeSize();
			Slot1Image.color = Color.white;
			EquipSlot1Image.sprite = WeaponLibrary[weapon1Id].Portrait;
			EquipSlot1Image.SetNativeSize();
			EquipSlot1Image.color = Color.white;
		}
		if (weapon1Id < 0)
		{
			SelectSlot1Button.interactable = false;
			selectSlot1CanvasGroup.alpha = alphaDisabled;
		}
		else
		{
			SelectSlot1Button.interactable = true;
			selectSlot1CanvasGroup.alpha = alphaEnabled;
		}
		NextWeaponButton.interactable = false;
		// The browse limit is the player's weapon cap when it is non-negative, otherwise the
		// number of children under WeaponModel, and itemCountOverride takes precedence over both.
		// With an override of 2 and weapon 1 displayed, 1 + 1 < 2 fails, so Next is disabled.
		int itemCount = ((Player.Instance.CappedWeaponCount < 0) ? WeaponModel.childCount : Player.Instance.CappedWeaponCount);
		if (itemCountOverride >= 0)
		{
			itemCount = itemCountOverride;
		}
		if (curWeaponId + 1 < itemCount)
		{
			NextWeaponButton.interactable = true;
		}
		PrevWeaponButton.interactable = false;
		if (curWeaponId - 1 >= 0)
		{
			PrevWeaponButton.interactable = true;
		}
		EquipCurWeaponImage.sprite = WeaponLibrary[curWeaponId].Portrait;
		EquipCurWeaponImage.SetNativeSize();
		bool levelled = Player.Instance.CheckWeaponLevel(curWeaponId);
		int stat0Upgrades = Player.Instance.CheckWeaponUpgrade(curWeaponId, 0);
		int stat1Upgrades = Player.Instance.CheckWeaponUpgrade(curWeaponId, 1);
		int stat2Upgrades = Player.Instance.CheckWeaponUpgrade(curWeaponId, 2);
		int stat3Upgrades = Player.Instance.CheckWeaponUpgrade(curWeaponId, 3);
		int upgradeSum = stat0Upgrades + stat1Upgrades + stat2Upgrades + stat3Upgrades;
		// Star fill counts upgrades out of 20 (four stats at five each). Counts 5, 3, 2 and 0 give
		// 10 / 20 = 0.5, and a levelled weapon always shows a full star.
		float starFill = upgradeSum / 20f;
		if (levelled)
		{
			WeaponStarFill.fillAmount = 1f;
		}
		else
		{
			WeaponStarFill.fillAmount = starFill;
		}
		WeaponStars2.SetValues(levelled ? 1 : 0);
		WeaponLibraryItem weaponLibraryItem = WeaponLibrary[curWeaponId];
		WeaponName.text = weaponLibraryItem.Name;
		stat0Value = WeaponLibrary.CalculateVisStat(curWeaponId, 0, stat0Upgrades, levelled);
		stat1Value = WeaponLibrary.CalculateVisStat(curWeaponId, 1, stat1Upgrades, levelled);
		stat2Value = WeaponLibrary.CalculateVisStat(curWeaponId, 2, stat2Upgrades, levelled);
		stat3Value = WeaponLibrary.CalculateVisStat(curWeaponId, 3, stat3Upgrades, levelled);
		stat0UpgradeValue = WeaponLibrary.NextUpgradeValue(curWeaponId, 0, stat0Upgrades, levelled);
		stat1UpgradeValue = WeaponLibrary.NextUpgradeValue(curWeaponId, 1, stat1Upgrades, levelled);
		stat2UpgradeValue = WeaponLibrary.NextUpgradeValue(curWeaponId, 2, stat2Upgrades, levelled);
		stat3UpgradeValue = WeaponLibrary.NextUpgradeValue(curWeaponId, 3, stat3Upgrades, levelled);

		// Format "0.#" keeps at most one decimal and drops a trailing zero, so 12.0 shows as "12"
		// and 12.345 as "12.3".
		UpgradeValue0.text = stat0Value.ToString("0.#");
		UpgradeValue1.text = stat1Value.ToString("0.#");
		UpgradeValue2.text = stat2Value.ToString("0.#");
		UpgradeValue3.text = stat3Value.ToString("0.#");
		// Value widths are measured only after the new text is set, since preferredWidth follows
		// the text.
		stat0ValueSize = UpgradeValue0.preferredWidth + 5f;
		stat1ValueSize = UpgradeValue1.preferredWidth + 5f;
		stat2ValueSize = UpgradeValue2.preferredWidth + 5f;
		stat3ValueSize = UpgradeValue3.preferredWidth + 5f;
		// In the upgrade layout the titles are hidden by showing zero characters, and values 0 and
		// 2 move to x 0. In the browsing layout, values 0 and 2 sit one title width to the right.
		// In both layouts, titles 1 and 3 sit one value width to the left of their anchor.
		if (upgrading)
		{
			UpgradeTitle0.maxVisibleCharacters = 0;
			UpgradeTitle1.maxVisibleCharacters = 0;
			UpgradeTitle2.maxVisibleCharacters = 0;
			UpgradeTitle3.maxVisibleCharacters = 0;
			UpgradeValue0.rectTransform.anchoredPosition = new Vector2(0f, 0f);
			UpgradeTitle1.rectTransform.anchoredPosition = new Vector2(0f - stat1ValueSize, 0f);
			UpgradeValue2.rectTransform.anchoredPosition = new Vector2(0f, 0f);
			UpgradeTitle3.rectTransform.anchoredPosition = new Vector2(0f - stat3ValueSize, 0f);
		}
		else
		{
			UpgradeTitle0.maxVisibleCharacters = UpgradeTitle0.textInfo.characterCount;
			UpgradeTitle1.maxVisibleCharacters = UpgradeTitle1.textInfo.characterCount;
			UpgradeTitle2.maxVisibleCharacters = UpgradeTitle2.textInfo.characterCount;
			UpgradeTitle3.maxVisibleCharacters = UpgradeTitle3.textInfo.characterCount;
			UpgradeValue0.rectTransform.anchoredPosition = new Vector2(stat0TitleSize, 0f);
			UpgradeTitle1.rectTransform.anchoredPosition = new Vector2(0f - stat1ValueSize, 0f);
			UpgradeValue2.rectTransform.anchoredPosition = new Vector2(stat2TitleSize, 0f);
			UpgradeTitle3.rectTransform.anchoredPosition = new Vector2(0f - stat3ValueSize, 0f);
		}
		if (instant)
		{
			UpgradeBar0.SetValues(stat0Upgrades, levelled ? 1 : 0);
			UpgradeBar1.SetValues(stat1Upgrades, levelled ? 1 : 0);
			UpgradeBar2.SetValues(stat2Upgrades, levelled ? 1 : 0);
			UpgradeBar3.SetValues(stat3Upgrades, levelled ? 1 : 0);
		}
		else
		{
			// Bars fill in sixths: five upgrades plus the level give 6 / 6 = 1, and three upgrades
			// unlevelled give 3 / 6 = 0.5. Each bar tweens linearly over 0.25 s and calls its
			// Refresh on every update so the new percent is drawn.
			float bar0Target = (stat0Upgrades + (levelled ? 1 : 0)) / 6f;
			float bar1Target = (stat1Upgrades + (levelled ? 1 : 0)) / 6f;
			float bar2Target = (stat2Upgrades + (levelled ? 1 : 0)) / 6f;
			float bar3Target = (stat3Upgrades + (levelled ? 1 : 0)) / 6f;
			DOTween.To(() => UpgradeBar0.Percent, delegate(float x)
			{
				UpgradeBar0.Percent = x;
			}, bar0Target, 0.25f).SetEase(Ease.Linear).OnUpdate(UpgradeBar0.Refresh);
			DOTween.To(() => UpgradeBar1.Percent, delegate(float x)
			{
				UpgradeBar1.Percent = x;
			}, bar1Target, 0.25f).SetEase(Ease.Linear).OnUpdate(UpgradeBar1.Refresh);
			DOTween.To(() => UpgradeBar2.Percent, delegate(float x)
			{
				UpgradeBar2.Percent = x;
			}, bar2Target, 0.25f).SetEase(Ease.Linear).OnUpdate(UpgradeBar2.Refresh);
			DOTween.To(() => UpgradeBar3.Percent, delegate(float x)
			{
				UpgradeBar3.Percent = x;
			}, bar3Target, 0.25f).SetEase(Ease.Linear).OnUpdate(UpgradeBar3.Refresh);
		}
		// A negative first entry in MagazineSizeUpgrade means the fourth stat has no perk, so its
		// perk indicator is forced to zero.
		bool magSizeUpgradable = weaponLibraryItem.MagazineSizeUpgrade[0] >= 0;
		UpgradePerk0.RegularColor = (levelled ? ColorPresets.Instance.Yellow : ColorPresets.Instance.Paper);
		UpgradePerk1.RegularColor = (levelled ? ColorPresets.Instance.Yellow : ColorPresets.Instance.Paper);
		UpgradePerk2.RegularColor = (levelled ? ColorPresets.Instance.Yellow : ColorPresets.Instance.Paper);
		UpgradePerk3.RegularColor = (levelled ? ColorPresets.Instance.Yellow : ColorPresets.Instance.Paper);
		// Each perk indicator counts one for being levelled and one for reaching five upgrades, so
		// a levelled weapon with five upgrades in a stat shows 2.
		UpgradePerk0.SetValues((levelled ? 1 : 0) + ((stat0Upgrades >= 5) ? 1 : 0));
		UpgradePerk1.SetValues((levelled ? 1 : 0) + ((stat1Upgrades >= 5) ? 1 : 0));
		UpgradePerk2.SetValues((levelled ? 1 : 0) + ((stat2Upgrades >= 5) ? 1 : 0));
		UpgradePerk3.SetValues((magSizeUpgradable ? ((levelled ? 1 : 0) + ((stat3Upgrades >= 5) ? 1 : 0)) : 0));
		// Maxed requires every count to be positive and divisible by five. Counts 5, 5, 5, 5 pass,
		// while 5, 5, 5, 4 fail, and 0 fails the positive test even though it divides by five.
		curWeaponMaxed = stat0Upgrades > 0 && stat0Upgrades % 5 == 0 && stat1Upgrades > 0 && stat1Upgrades % 5 == 0 && stat2Upgrades > 0 && stat2Upgrades % 5 == 0 && stat3Upgrades > 0 && stat3Upgrades % 5 == 0;
		levelUpAvailable = curWeaponMaxed && !levelled;
		// A pending level-up replaces the upgrade button group with the level-up group, including
		// its raycast blocking, so only one of the two can be clicked.
		if (levelUpAvailable)
		{
			UpgradeButtonsCanvasGroup.alpha = 0f;
			UpgradeButtonsCanvasGroup.gameObject.SetActive(false);
			LevelUpCanvasGroup.alpha = 1f;
			LevelUpCanvasGroup.gameObject.SetActive(true);
			LevelUpCanvasGroup.blocksRaycasts = true;
		}
		else
		{
			UpgradeButtonsCanvasGroup.alpha = 1f;
			UpgradeButtonsCanvasGroup.gameObject.SetActive(true);
			LevelUpCanvasGroup.alpha = 0f;
			LevelUpCanvasGroup.gameObject.SetActive(false);
			LevelUpCanvasGroup.blocksRaycasts = false;
		}
		int softCurrency = Player.Instance.SoftCurrency;
		int hardCurrency = Player.Instance.HardCurrency;
		int premiumCurrency = Player.Instance.PremiumCurrency;
		// A weapon counts as owned when CheckWeapon returns more than zero. In the unowned branch
		// its unlock location and the weapon cap decide between buy controls and a locked label.
		int owned = Player.Instance.CheckWeapon(curWeaponId);
		int unlockLocation = ProgressionBalance.WeaponUnlockLocations[curWeaponId];
		// A weapon beyond the player's weapon cap is shown as coming soon.
		bool unlockReached = Player.Instance.ReachedAreaId >= unlockLocation;
		bool comingSoon = Player.Instance.CappedWeaponCount >= 0 && curWeaponId >= Player.Instance.CappedWeaponCount;
		int purchaseCost = ProgressionBalance.WeaponPurchaseCost[curWeaponId];
		// While the upgrade panel is open, every action button is hidden except Back.
		if (upgrading)
		{
			BuyBtnGroup.gameObject.SetActive(false);
			BuyHCBtn.gameObject.SetActive(false);
			BuyPCBtn.gameObject.SetActive(false);
			BuyLockedBtn.gameObject.SetActive(false);
			UpgradeBtn.gameObject.SetActive(false);
			LevelUpBtn.gameObject.SetActive(false);
			EquipBtn.gameObject.SetActive(false);
			BackBtn.gameObject.SetActive(true);
		}
		else if (owned > 0)
		{
			BuyBtnGroup.gameObject.SetActive(false);
			BuyHCBtn.gameObject.SetActive(false);
			BuyPCBtn.gameObject.SetActive(false);
			BuyLockedBtn.gameObject.SetActive(false);
			// For an owned weapon, a pending level-up shows the level-up button instead of the
			// upgrade button. A maxed and levelled weapon keeps the upgrade button but labels it
			// "Upgraded".
			if (levelUpAvailable)
			{
				UpgradeBtn.gameObject.SetActive(false);
				LevelUpBtn.gameObject.SetActive(true);
			}
			else
			{
				UpgradeBtn.gameObject.SetActive(true);
				LevelUpBtn.gameObject.SetActive(false);
				if (curWeaponMaxed)
				{
					UpgradeBtnLabel.text = "Upgraded";
				}
				else
				{
					UpgradeBtn.interactable = true;
					upgradeBtnCanvasGroup.alpha = 1f;
					UpgradeBtnLabel.text = "Upgrade";
				}
			}
			// The equip button appears only after the purchase tutorial has started.
			if (Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.WeaponPurchase] > 0)
			{
				EquipBtn.gameObject.SetActive(true);
			}
			else
			{
				EquipBtn.gameObject.SetActive(false);
			}
			BackBtn.gameObject.SetActive(false);
		}
		else
		{
			// The buy or locked buttons need the purchase tutorial started or currently showing.
			bool showBuyControls = false;
			int purchaseTutorialProgress = Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.WeaponPurchase];
			if (purchaseTutorialProgress > 0 || (purchaseTutorialProgress <= 0 && TutorialSystem.Instance.TutorialShown && TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponPurchase))
			{
				showBuyControls = true;
			}
			// While the tutorial tab state is below 2, only weapons 0 and 1 can show buy controls.
			if (Player.Instance.TutorialTabState < 2 && curWeaponId > 1)
			{
				showBuyControls = false;
			}
			// Buy controls appear only when the unlock area is reached and the weapon is within
			// the cap. Premium purchase is always enabled there. Hard-currency purchase is enabled
			// only for the next weapon; for any other weapon it is faded, and a label asking to
			// unlock the previous weapon first appears with the cost text inset 5 from the top and
			// 25 from the bottom.
			if (unlockReached && !comingSoon)
			{
				BuyBtnGroup.gameObject.SetActive(showBuyControls);
				BuyHCBtn.gameObject.SetActive(showBuyControls);
				BuyPCBtn.gameObject.SetActive(showBuyControls);
				BuyLockedBtn.gameObject.SetActive(false);
				UpgradeBtn.gameObject.SetActive(false);
				LevelUpBtn.gameObject.SetActive(false);
				EquipBtn.gameObject.SetActive(false);
				BackBtn.gameObject.SetActive(false);
				BuyHCBtn.interactable = true;
				BuyPCBtn.interactable = true;
				BuyPCBtnCanvasGroup.alpha = alphaEnabled;
				if (isNextWeapon)
				{
					BuyHCBtnCanvasGroup.alpha = alphaEnabled;
					BuyHCCostLabel.text = "Buy <sprite=\"Icons\" name=\"Currency_Hard\"> " + purchaseCost;
					// Label color only signals affordability; the button stays interactable, and
					// the purchase window handles the actual check.
					if (hardCurrency >= purchaseCost)
					{
						BuyHCCostLabel.color = colorEnabled;
					}
					else
					{
						BuyHCCostLabel.color = colorDisabled;
					}
					UsefulStuff.SetLeftTopRightBottom(BuyHCCostLabel.rectTransform, 0f, 0f, 0f, 0f);
					BuyHCUnlockPreviousFirstLabel.SetActive(false);
					BuyPCCostLabel.text = "Buy <sprite=\"Icons\" name=\"Currency_Premium\"> " + purchaseCost;
					if (premiumCurrency >= purchaseCost)
					{
						BuyPCCostLabel.color = colorEnabled;
					}
					else
					{
						BuyPCCostLabel.color = colorDisabled;
					}
				}
				else
				{
					BuyHCBtn.interactable = false;
					BuyHCBtnCanvasGroup.alpha = alphaDisabled;
					BuyHCCostLabel.text = "Buy <sprite=\"Icons\" name=\"Currency_Hard\"> " + purchaseCost;
					if (hardCurrency >= purchaseCost)
					{
						BuyHCCostLabel.color = colorEnabled;
					}
					else
					{
						BuyHCCostLabel.color = colorDisabled;
					}
					UsefulStuff.SetLeftTopRightBottom(BuyHCCostLabel.rectTransform, 0f, 5f, 0f, 25f);
					BuyHCUnlockPreviousFirstLabel.SetActive(true);
					BuyPCCostLabel.text = "Buy <sprite=\"Icons\" name=\"Currency_Premium\"> " + purchaseCost;
					if (premiumCurrency >= purchaseCost)
					{
						BuyPCCostLabel.color = colorEnabled;
					}
					else
					{
						BuyPCCostLabel.color = colorDisabled;
					}
				}
			}
			else
			{
				BuyBtnGroup.SetActive(false);
				BuyHCBtn.gameObject.SetActive(false);
				BuyPCBtn.gameObject.SetActive(false);
				BuyLockedBtn.gameObject.SetActive(showBuyControls);
				UpgradeBtn.gameObject.SetActive(false);
				LevelUpBtn.gameObject.SetActive(false);
				EquipBtn.gameObject.SetActive(false);
				BackBtn.gameObject.SetActive(false);
				if (comingSoon)
				{
					BuyLockedLabel.text = "<size=65%><sprite=\"Icons\" name=\"Map_LocationLocked\" tint=1></size> <size=75%>Coming soon...</size>";
				}
				else
				{
					// Locations are shown 1-based, so an unlock location of 2 reads "Reach
					// location 3".
					BuyLockedLabel.text = "<size=65%><sprite=\"Icons\" name=\"Map_LocationLocked\" tint=1></size> <size=75%>Reach location " + (unlockLocation + 1) + "</size>";
				}
			}
		}
		// Cost entry 5 is the level-up price, and entries 0 to 4 are the prices of each stat's
		// next upgrade. Each weapon's cost table therefore needs at least six entries, because a
		// stat count of 5 also reads entry 5.
		levelUpCost = Mathf.RoundToInt(ProgressionBalance.WeaponUpgradeCost[curWeaponId].IntStat[5]);
		LevelUpCostLabel.text = "<sprite=\"Icons\" name=\"Currency_Soft\"> " + levelUpCost;
		LevelUpCostLabel.color = colorEnabled;
		if (softCurrency < levelUpCost)
		{
			LevelUpCostLabel.color = colorDisabled;
		}
		upgradeCost0 = Mathf.RoundToInt(ProgressionBalance.WeaponUpgradeCost[curWeaponId].IntStat[stat0Upgrades]);
		upgradeCost1 = Mathf.RoundToInt(ProgressionBalance.WeaponUpgradeCost[curWeaponId].IntStat[stat1Upgrades]);
		upgradeCost2 = Mathf.RoundToInt(ProgressionBalance.WeaponUpgradeCost[curWeaponId].IntStat[stat2Upgrades]);
		upgradeCost3 = Mathf.RoundToInt(ProgressionBalance.WeaponUpgradeCost[curWeaponId].IntStat[stat3Upgrades]);
		// A stat at five upgrades shows "FULL" instead of a price.
		UpgradeCost0.text = ((stat0Upgrades < 5) ? ("<sprite=\"Icons\" name=\"Currency_Soft\"> " + upgradeCost0) : "FULL");
		UpgradeCost1.text = ((stat1Upgrades < 5) ? ("<sprite=\"Icons\" name=\"Currency_Soft\"> " + upgradeCost1) : "FULL");
		UpgradeCost2.text = ((stat2Upgrades < 5) ? ("<sprite=\"Icons\" name=\"Currency_Soft\"> " + upgradeCost2) : "FULL");
		UpgradeCost3.text = ((stat3Upgrades < 5) ? ("<sprite=\"Icons\" name=\"Currency_Soft\"> " + upgradeCost3) : "FULL");
		UpgradeCost0.color = colorEnabled;
		UpgradeCost1.color = colorEnabled;
		UpgradeCost2.color = colorEnabled;
		UpgradeCost3.color = colorEnabled;
		// All four upgrade buttons are reset to enabled on every refresh; affordability is shown
		// only by the cost color below.
		UpgradeButton0.interactable = true;
		UpgradeButton1.interactable = true;
		UpgradeButton2.interactable = true;
		UpgradeButton3.interactable = true;
		upgradeButton0CanvasGroup.alpha = alphaEnabled;
		upgradeButton1CanvasGroup.alpha = alphaEnabled;
		upgradeButton2CanvasGroup.alpha = alphaEnabled;
		upgradeButton3CanvasGroup.alpha = alphaEnabled;
		// A full stat keeps the enabled color; any other stat turns red when its next upgrade
		// costs more than the soft-currency balance.
		if (stat0Upgrades == 5)
		{
		}
		else if (softCurrency < upgradeCost0)
		{
			UpgradeCost0.color = colorDisabled;
		}
		if (stat1Upgrades == 5)
		{
		}
		else if (softCurrency < upgradeCost1)
		{
			UpgradeCost1.color = colorDisabled;
		}
		if (stat2Upgrades == 5)
		{
		}
		else if (softCurrency < upgradeCost2)
		{
			UpgradeCost2.color = colorDisabled;
		}
		if (stat3Upgrades == 5)
		{
		}
		else if (softCurrency < upgradeCost3)
		{
			UpgradeCost3.color = colorDisabled;
		}
		// Displaying the notified weapon consumes the purchase notification: code 3 becomes 2 and
		// any other code becomes 0, then the tab badges are updated.
		if (curWeaponId == purchaseNotificationId)
		{
			purchaseNotificationId = -1;
			if (Player.Instance.Notifications[1] == 3)
			{
				Player.Instance.Notifications[1] = 2;
			}
			else
			{
				Player.Instance.Notifications[1] = 0;
			}
			RefreshNotificationVisuals();
		}
		// The purchase badge fades out when the weapon is owned, costs more hard currency than the
		// player has, is beyond the cap or is still locked. It fades in when the weapon is unowned
		// and affordable. purchaseNotificationDirection stops a fade from restarting while one in
		// the same direction is running.
		if (owned > 0 || hardCurrency < purchaseCost || comingSoon || !unlockReached)
		{
			if (purchaseNotificationDirection > -1)
			{
				if (purchaseNotificationTween != null)
				{
					purchaseNotificationTween.Kill(false);
				}
				purchaseNotificationDirection = -1;
				purchaseNotificationTween = PurchaseNotification.DOFade(0f, 0.25f).OnComplete(delegate
				{
					purchaseNotificationDirection = 0;
				});
			}
		}
		else if (owned <= 0 && hardCurrency >= purchaseCost && purchaseNotificationDirection < 1)
		{
			if (purchaseNotificationTween != null)
			{
				purchaseNotificationTween.Kill(false);
			}
			purchaseNotificationDirection = 1;
			PurchaseNotification.gameObject.SetActive(true);
			purchaseNotificationTween = PurchaseNotification.DOFade(1f, 0.25f).OnComplete(delegate
			{
				purchaseNotificationDirection = 0;
			});
		}
		// The upgrade badge is lit when no level-up is pending and at least one unfull stat is
		// affordable, or when a level-up is pending and its cost is affordable. The alpha checks
		// also restart the fade when the badge's visible alpha disagrees with upgradeAvailable.
		bool stat0Affordable = stat0Upgrades < 5 && softCurrency >= upgradeCost0;
		bool stat1Affordable = stat1Upgrades < 5 && softCurrency >= upgradeCost1;
		bool stat2Affordable = stat2Upgrades < 5 && softCurrency >= upgradeCost2;
		bool stat3Affordable = stat3Upgrades < 5 && softCurrency >= upgradeCost3;
		if (!levelUpAvailable && (stat0Affordable || stat1Affordable || stat2Affordable || stat3Affordable) || (levelUpAvailable && softCurrency >= levelUpCost))
		{
			if (!upgradeAvailable || UpgradeNotification.alpha <= 0f)
			{
				if (upgradeNotificationTween != null)
				{
					upgradeNotificationTween.Kill(false);
				}
				upgradeNotificationTween = UpgradeNotification.DOFade(1f, 0.25f);
				upgradeAvailable = true;
			}
		}
		else if (upgradeAvailable || UpgradeNotification.alpha >= 1f)
		{
			if (upgradeNotificationTween != null)
			{
				upgradeNotificationTween.Kill(false);
			}
			upgradeNotificationTween = UpgradeNotification.DOFade(0f, 0.25f);
			upgradeAvailable = false;
		}
		// The level-up badge is faded in only from fully transparent and out only from fully
		// opaque, so a fade already in progress is not restarted.
		if (levelUpAvailable && softCurrency >= levelUpCost)
		{
			if (LevelUpNotification.alpha <= 0f)
			{
				if (levelUpNotificationTween != null)
				{
					levelUpNotificationTween.Kill(false);
				}
				levelUpNotificationTween = LevelUpNotification.DOFade(1f, 0.25f);
			}
		}
		else if (LevelUpNotification.alpha >= 1f)
		{
			if (levelUpNotificationTween != null)
			{
				levelUpNotificationTween.Kill(false);
			}
			levelUpNotificationTween = LevelUpNotification.DOFade(0f, 0.25f);
		}
	}

	/// <summary>
	/// Parameterless wrapper passed to the upgrade window so it can redraw this screen instantly
	/// after an upgrade.
	/// </summary>
	private void QuickRefresh()
	{
		Refresh(true);
	}

	/// <summary>
	/// Keeps Player.Instance.Notifications[1] as a two-bit code: 1 means a purchase is available, 2
	/// means an upgrade is available, 3 means both and 0 means neither. Purchase updates turn 0
	/// into 1 and 2 into 3, and clear with 3 becoming 2 and 1 becoming 0. Upgrade updates turn 1
	/// into 3 and 0 into 2, and clear with 3 becoming 1 and 2 becoming 0.
	/// </summary>
	public void NotificationRefresh(int value)
	{
		int softCurrency = Player.Instance.SoftCurrency;
		int hardCurrency = Player.Instance.HardCurrency;
		// With a notification already pending, only its affordability is rechecked. Otherwise
		// weapons are scanned in id order, and the first unowned one within the hard-currency
		// balance becomes the pending notification.
		if (purchaseNotificationId >= 0)
		{
			int purchaseCost = ProgressionBalance.WeaponPurchaseCost[purchaseNotificationId];
			if (purchaseCost > hardCurrency)
			{
				purchaseNotificationId = -1;
				if (Player.Instance.Notifications[1] == 3)
				{
					Player.Instance.Notifications[1] = 2;
				}
				else if (Player.Instance.Notifications[1] == 1)
				{
					Player.Instance.Notifications[1] = 0;
				}
			}
		}
		else
		{
			int weaponCount = WeaponLibrary.Weapons.Length;
			for (int i = 0; i < weaponCount; i++)
			{
				int purchaseCost = ProgressionBalance.WeaponPurchaseCost[i];
				if (purchaseCost <= hardCurrency && Player.Instance.CheckWeapon(i) == 0)
				{
					purchaseNotificationId = i;
					if (Player.Instance.Notifications[1] == 0)
					{
						Player.Instance.Notifications[1] = 1;
					}
					else if (Player.Instance.Notifications[1] == 2)
					{
						Player.Instance.Notifications[1] = 3;
					}
					break;
				}
			}
		}
		// Each equipped slot is tested with the same affordability rule Refresh uses for the
		// upgrade badge. The upgrade flag is cleared below only when neither slot qualifies.
		bool slot0Upgradable = false;
		bool slot1Upgradable = false;
		if (Player.Instance.Weapon0Id >= 0)
		{
			int weapon0Id = Player.Instance.Weapon0Id;
			bool levelled = Player.Instance.CheckWeaponLevel(weapon0Id);
			int stat0Upgrades = Player.Instance.CheckWeaponUpgrade(weapon0Id, 0);
			int stat1Upgrades = Player.Instance.CheckWeaponUpgrade(weapon0Id, 1);
			int stat2Upgrades = Player.Instance.CheckWeaponUpgrade(weapon0Id, 2);
			int stat3Upgrades = Player.Instance.CheckWeaponUpgrade(weapon0Id, 3);
			int cost0 = Mathf.RoundToInt(ProgressionBalance.WeaponUpgradeCost[weapon0Id].IntStat[stat0Upgrades]);
			int cost1 = Mathf.RoundToInt(ProgressionBalance.WeaponUpgradeCost[weapon0Id].IntStat[stat1Upgrades]);
			int cost2 = Mathf.RoundToInt(ProgressionBalance.WeaponUpgradeCost[weapon0Id].IntStat[stat2Upgrades]);
			int cost3 = Mathf.RoundToInt(ProgressionBalance.WeaponUpgradeCost[weapon0Id].IntStat[stat3Upgrades]);
			bool maxed = stat0Upgrades > 0 && stat0Upgrades % 5 == 0 && stat1Upgrades > 0 && stat1Upgrades % 5 == 0 && stat2Upgrades > 0 && stat2Upgrades % 5 == 0 && stat3Upgrades > 0 && stat3Upgrades % 5 == 0;
			bool levelUpOffered = maxed && !levelled;
			int levelCost = Mathf.RoundToInt(ProgressionBalance.WeaponUpgradeCost[weapon0Id].IntStat[5]);
			bool stat0Affordable = stat0Upgrades < 5 && softCurrency >= cost0;
			bool stat1Affordable = stat1Upgrades < 5 && softCurrency >= cost1;
			bool stat2Affordable = stat2Upgrades < 5 && softCurrency >= cost2;
			bool stat3Affordable = stat3Upgrades < 5 && softCurrency >= cost3;
			if ((!levelUpOffered && (stat0Affordable || stat1Affordable || stat2Affordable || stat3Affordable)) || (levelUpOffered && softCurrency >= levelCost))
			{
				slot0Upgradable = true;
				if (Player.Instance.Notifications[1] == 1)
				{
					Player.Instance.Notifications[1] = 3;
				}
				else if (Player.Instance.Notifications[1] == 0)
				{
					Player.Instance.Notifications[1] = 2;
				}
			}
		}
		if (Player.Instance.Weapon1Id >= 0)
		{
			int weapon1Id = Player.Instance.Weapon1Id;
			bool levelled = Player.Instance.CheckWeaponLevel(weapon1Id);
			int stat0Upgrades = Player.Instance.CheckWeaponUpgrade(weapon1Id, 0);
			int stat1Upgrades = Player.Instance.CheckWeaponUpgrade(weapon1Id, 1);
			int stat2Upgrades = Player.Instance.CheckWeaponUpgrade(weapon1Id, 2);
			int stat3Upgrades = Player.Instance.CheckWeaponUpgrade(weapon1Id, 3);
			int cost0 = Mathf.RoundToInt(ProgressionBalance.WeaponUpgradeCost[weapon1Id].IntStat[stat0Upgrades]);
			int cost1 = Mathf.RoundToInt(ProgressionBalance.WeaponUpgradeCost[weapon1Id].IntStat[stat1Upgrades]);
			int cost2 = Mathf.RoundToInt(ProgressionBalance.WeaponUpgradeCost[weapon1Id].IntStat[stat2Upgrades]);
			int cost3 = Mathf.RoundToInt(ProgressionBalance.WeaponUpgradeCost[weapon1Id].IntStat[stat3Upgrades]);
			bool maxed = stat0Upgrades > 0 && stat0Upgrades % 5 == 0 && stat1Upgrades > 0 && stat1Upgrades % 5 == 0 && stat2Upgrades > 0 && stat2Upgrades % 5 == 0 && stat3Upgrades > 0 && stat3Upgrades % 5 == 0;
			bool levelUpOffered = maxed && !levelled;
			int levelCost = Mathf.RoundToInt(ProgressionBalance.WeaponUpgradeCost[weapon1Id].IntStat[5]);
			bool stat0Affordable = stat0Upgrades < 5 && softCurrency >= cost0;
			bool stat1Affordable = stat1Upgrades < 5 && softCurrency >= cost1;
			bool stat2Affordable = stat2Upgrades < 5 && softCurrency >= cost2;
			bool stat3Affordable = stat3Upgrades < 5 && softCurrency >= cost3;
			if ((!levelUpOffered && (stat0Affordable || stat1Affordable || stat2Affordable || stat3Affordable)) || (levelUpOffered && softCurrency >= levelCost))
			{
				slot1Upgradable = true;
				if (Player.Instance.Notifications[1] == 1)
				{
					Player.Instance.Notifications[1] = 3;
				}
				else if (Player.Instance.Notifications[1] == 0)
				{
					Player.Instance.Notifications[1] = 2;
				}
			}
		}
		if (!slot0Upgradable && !slot1Upgradable)
		{
			if (Player.Instance.Notifications[1] == 3)
			{
				Player.Instance.Notifications[1] = 1;
			}
			else if (Player.Instance.Notifications[1] == 2)
			{
				Player.Instance.Notifications[1] = 0;
			}
		}
		RefreshNotificationVisuals();
	}

	/// <summary>
	/// Turns the notification code into tab badges: 1 shows only the purchase badge, 2 only the
	/// upgrade badge, 3 both, and 0 neither. Badges being shown are activated before their fade-in,
	/// and badges being hidden are deactivated when their fade-out completes. Any other code
	/// changes nothing.
	/// </summary>
	private void RefreshNotificationVisuals()
	{
		if (Player.Instance.Notifications[1] == 1)
		{
			if (!TabPurchaseNotification.gameObject.activeInHierarchy)
			{
				TabPurchaseNotification.gameObject.SetActive(true);
			}
			if (tabPurchaseNotificationTween != null)
			{
				tabPurchaseNotificationTween.Kill(false);
			}
			tabPurchaseNotificationTween = TabPurchaseNotification.DOFade(1f, 0.25f);
			if (TabUpgradeNotification.gameObject.activeInHierarchy)
			{
				if (tabUpgradeNotificationTween != null)
				{
					tabUpgradeNotificationTween.Kill(false);
				}
				tabUpgradeNotificationTween = TabUpgradeNotification.DOFade(0f, 0.25f).OnComplete(delegate
				{
					TabUpgradeNotification.gameObject.SetActive(false);
				});
			}
		}
		else if (Player.Instance.Notifications[1] == 2)
		{
			if (TabPurchaseNotification.gameObject.activeInHierarchy)
			{
				if (tabPurchaseNotificationTween != null)
				{
					tabPurchaseNotificationTween.Kill(false);
				}
				tabPurchaseNotificationTween = TabPurchaseNotification.DOFade(0f, 0.25f).OnComplete(delegate
				{
					TabPurchaseNotification.gameObject.SetActive(false);
				});
			}
			if (!TabUpgradeNotification.gameObject.activeInHierarchy)
			{
				TabUpgradeNotification.gameObject.SetActive(true);
			}
			if (tabUpgradeNotificationTween != null)
			{
				tabUpgradeNotificationTween.Kill(false);
			}
			tabUpgradeNotificationTween = TabUpgradeNotification.DOFade(1f, 0.25f);
			// Alone, the upgrade badge sits at x -5; next to the purchase badge (code 3) it moves
			// to x -30.
			TabUpgradeNotification.GetComponent<RectTransform>().anchoredPosition = new Vector2(-5f, 1f);
		}
		else if (Player.Instance.Notifications[1] == 3)
		{
			if (!TabPurchaseNotification.gameObject.activeInHierarchy)
			{
				TabPurchaseNotification.gameObject.SetActive(true);
			}
			if (tabPurchaseNotificationTween != null)
			{
				tabPurchaseNotificationTween.Kill(false);
			}
			tabPurchaseNotificationTween = TabPurchaseNotification.DOFade(1f, 0.25f);
			if (!TabUpgradeNotification.gameObject.activeInHierarchy)
			{
				TabUpgradeNotification.gameObject.SetActive(true);
			}
			if (tabUpgradeNotificationTween != null)
			{
				tabUpgradeNotificationTween.Kill(false);
			}
			tabUpgradeNotificationTween = TabUpgradeNotification.DOFade(1f, 0.25f);
			TabUpgradeNotification.GetComponent<RectTransform>().anchoredPosition = new Vector2(-30f, 1f);
		}
		else if (Player.Instance.Notifications[1] == 0)
		{
			if (TabPurchaseNotification.gameObject.activeInHierarchy)
			{
				if (tabPurchaseNotificationTween != null)
				{
					tabPurchaseNotificationTween.Kill(false);
				}
				tabPurchaseNotificationTween = TabPurchaseNotification.DOFade(0f, 0.25f).OnComplete(delegate
				{
					TabPurchaseNotification.gameObject.SetActive(false);
				});
			}
			if (TabUpgradeNotification.gameObject.activeInHierarchy)
			{
				if (tabUpgradeNotificationTween != null)
				{
					tabUpgradeNotificationTween.Kill(false);
				}
				tabUpgradeNotificationTween = TabUpgradeNotification.DOFade(0f, 0.25f).OnComplete(delegate
				{
					TabUpgradeNotification.gameObject.SetActive(false);
				});
			}
		}
	}

	protected override void Update()
	{
		// Any tutorial marked critical, any of the five weapon windows, a visible highlight or the
		// stats info window counts as a modal layer on top of this screen.
		if (TutorialSystem.Instance.TutorialShownCritical || WeaponUpgradeWindow.Visible || WeaponEquipWindow.Visible || WeaponLevelUpInfoWindow.Visible || WeaponLevelUpWindow.Visible || WeaponPurchase.Visible || (WeaponHighlightContainer.gameObject.activeInHierarchy && WeaponHighlightContainer.alpha > 0f) || ((BaseScreen)screenReference).StatsBar.HealthMoraleMoneyInfo.Visible)
		{
			modalWindowOnTop = true;
		}
		else
		{
			modalWindowOnTop = false;
		}
		// Escape closes the upgrade panel if it is open, otherwise it switches to the Mission tab.
		if (!modalWindowOnTop && Input.GetKeyDown(KeyCode.Escape))
		{
			if (upgrading)
			{
				HideUpgradeWeapon();
			}
			else
			{
				BaseScreen.Instance.OnTabBtn(BaseScreenTabs.Mission, 1);
			}
		}
		if (modalWindowOnTop)
		{
			// Dropping the followed touch here means a touch that began under a modal window is
			// not carried on once the window closes.
			touchId = -1;
			return;
		}
		Touch[] touches = Input.touches;
		// With no touch followed, the first touch that began this frame is captured, and
		// measurement starts on the next frame.
		if (touchId < 0)
		{
			for (int i = 0; i < touches.Length; i++)
			{
				if (touches[i].phase == TouchPhase.Began)
				{
					touchId = touches[i].fingerId;
					startPosition = touches[i].position;
					break;
				}
			}
			return;
		}
		for (int j = 0; j < touches.Length; j++)
		{
			Touch touch = touches[j];
			if (touch.fingerId != touchId)
			{
				continue;
			}
			// Ending or cancelling the followed touch stops tracking without any action.
			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				touchId = -1;
				break;
			}
			float x = touch.position.x - startPosition.x;
			// A horizontal swipe beyond the threshold closes the upgrade panel, or steps one
			// weapon in paged mode. A rightward drag goes to the previous weapon and a leftward
			// drag to the next. Either way tracking stops.
			if (x > swipeDistanceInPixels)
			{
				if (upgrading)
				{
					HideUpgradeWeapon();
				}
				else if (!scrollContinuousMethod)
				{
					PrevWeapon();
				}
				touchId = -1;
			}
			else if (x < 0f - swipeDistanceInPixels)
			{
				if (upgrading)
				{
					HideUpgradeWeapon();
				}
				else if (!scrollContinuousMethod)
				{
					NextWeapon();
				}
				touchId = -1;
			}
			// A vertical swipe changes tab: upward, with Unity screen y growing upward, calls
			// NextTab. This test runs even when a horizontal swipe fired in the same frame.
			float y = touch.position.y - startPosition.y;
			if (y > swipeDistanceInPixels)
			{
				BaseScreen.Instance.NextTab();
				touchId = -1;
			}
			else if (y < 0f - swipeDistanceInPixels)
			{
				BaseScreen.Instance.PrevTab();
				touchId = -1;
			}
			break;
		}
	}

	/// <summary>
	/// Maps the scroll position to a weapon index. The last index is the weapon cap minus one, 19
	/// when there is no cap, or itemCountOverride minus one. With no cap, position 0.26 gives 0.26
	/// × 19 = 4.94, which rounds to 5. With an override of 2, any position of 0.5 or more gives 1.
	/// A full animated Refresh runs only when the index changes.
	/// </summary>
	public void OnScrollValueChanged()
	{
		int lastIndex = ((Player.Instance.CappedWeaponCount >= 0) ? (Player.Instance.CappedWeaponCount - 1) : 19);
		if (itemCountOverride >= 0)
		{
			lastIndex = itemCountOverride - 1;
		}
		int index = Mathf.RoundToInt(Mathf.Clamp01(WeaponScroll.ScrollRect.horizontalNormalizedPosition) * lastIndex);
		if (curWeaponId != index)
		{
			curWeaponId = index;
			Refresh();
		}
	}

	public void OnScrollMethodToggle(TextMeshProUGUI text)
	{
		// Flips between continuous and paged scrolling, tells the scroll component, and writes the
		// new mode into the given label.
		scrollContinuousMethod = !scrollContinuousMethod;
		WeaponScroll.Toggle(scrollContinuousMethod);
		text.text = (scrollContinuousMethod ? "Debug\nScroll Mode:\n<b>Continuous</b>" : "Debug\nScroll Mode:\n<b>Paged</b>");
		AudioManager.Instance.PlayClickSound();
	}

	public override void Show(bool goUp, bool insta = false)
	{
		base.Show(goUp, insta);
		ShowWeaponModel();
	}

	public override void Hide(bool goUp, bool insta = false)
	{
		base.Hide(goUp, insta);
		HideWeaponModel();
	}

	public override void HideSpecial()
	{
		base.HideSpecial();
		HideWeaponModel();
	}

	public void ShowWeaponModel()
	{
	}

	public void HideWeaponModel(bool insta = false)
	{
	}

	private void OnWeaponModelHidden()
	{
	}

	/// <summary>
	/// Slides the weapon model 100 units left and disables touch on the scroll content, so the list
	/// cannot be dragged while the upgrade panel is open.
	/// </summary>
	public void ShowUpgradeWeaponModel()
	{
		WeaponModel.DOLocalMoveX(-100f, 0.25f);
		WeaponScrollContentTouchable.enabled = false;
	}

	public void HideUpgradeWeaponModel(bool instant = false)
	{
		// The animated path tweens the model back to x 0 over 0.25 s; the instant path sets x
		// directly. Both re-enable touch on the scroll content.
		if (!instant)
		{
			WeaponModel.DOLocalMoveX(0f, 0.25f);
			WeaponScrollContentTouchable.enabled = true;
		}
		else
		{
			Vector3 localPosition = WeaponModel.localPosition;
			localPosition.x = 0f;
			WeaponModel.localPosition = localPosition;
			WeaponScrollContentTouchable.enabled = true;
		}
	}

	public void NextWeapon()
	{
		// Steps forward but clamps to the last browsable index, using the same limit as Refresh.
		// With a cap of 5 and weapon 4 displayed, the target 5 clamps back to 4. curWeaponId is
		// not changed here; only BeforeShow and OnScrollValueChanged assign it.
		int id = curWeaponId + 1;
		int childCount = WeaponModel.childCount;
		int itemCount = ((Player.Instance.CappedWeaponCount < 0) ? childCount : Player.Instance.CappedWeaponCount);
		if (itemCountOverride >= 0)
		{
			itemCount = itemCountOverride;
		}
		if (id >= itemCount)
		{
			id = itemCount - 1;
		}
		MoveToWeapon(id);
		AudioManager.Instance.PlayArmorySound();
	}

	public void PrevWeapon()
	{
		// Steps back, never below 0.
		int id = curWeaponId - 1;
		if (id < 0)
		{
			id = 0;
		}
		MoveToWeapon(id);
		AudioManager.Instance.PlayArmorySound();
	}

	public void SelectSlotWeapon(int slotId)
	{
		SelectSlotWeapon(slotId, false);
	}

	public void SelectSlotWeapon(int slotId, bool instant = false)
	{
		// Slot 1 maps to Weapon1Id and every other slot id to Weapon0Id. An empty slot gives -1,
		// and Refresh disables the button for such a slot.
		int id = Player.Instance.Weapon0Id;
		if (slotId == 1)
		{
			id = Player.Instance.Weapon1Id;
		}
		MoveToWeapon(id, instant);
		AudioManager.Instance.PlayArmorySound();
	}

	private void MoveToWeapon(int id, bool instant = false)
	{
		WeaponScroll.ScrollToId(id, instant);
	}

	public void BuyWeapon(bool usePremiumCurrency)
	{
		// Opens the purchase window for the displayed weapon, passing whether it is the next
		// weapon and the chosen currency. The confirm callback differs only in which cost label
		// the unlock animation starts from. Purchase-tutorial step 1 is completed here.
		if (usePremiumCurrency)
		{
			WeaponPurchase.InitWeaponPurchase(curWeaponId, nextWeaponId == curWeaponId, usePremiumCurrency, OnBuyWeaponPCConfirmed);
		}
		else
		{
			WeaponPurchase.InitWeaponPurchase(curWeaponId, nextWeaponId == curWeaponId, usePremiumCurrency, OnBuyWeaponHCConfirmed);
		}
		AudioManager.Instance.PlayClickSound();
		if (TutorialSystem.Instance.TutorialShown && TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponPurchase && TutorialSystem.Instance.CurStep == 1)
		{
			TutorialSystem.Instance.CompleteTutorialStep();
		}
	}

	private void OnBuyWeaponHCConfirmed(int hardCurrencyPrice, int premiumCurrencyPrice)
	{
		// The two prices come from the purchase window, and the unlock animation starts at the
		// hard-currency cost label.
		Player.Instance.UnlockWeaponAnimated(curWeaponId, hardCurrencyPrice, premiumCurrencyPrice, BuyHCCostLabel.transform.position);
		OnBuyConfirmed();
	}

	private void OnBuyWeaponPCConfirmed(int hardCurrencyPrice, int premiumCurrencyPrice)
	{
		Player.Instance.UnlockWeaponAnimated(curWeaponId, hardCurrencyPrice, premiumCurrencyPrice, BuyPCCostLabel.transform.position);
		OnBuyConfirmed();
	}

	private void OnBuyConfirmed()
	{
		// Refresh runs after the unlock so the weapon shows as owned. It still uses the old
		// nextWeaponId, which is recomputed near the end, so isNextWeapon is then updated by hand.
		// Purchase-tutorial step 2 completes here, and the player is saved last.
		Refresh();
		AudioManager.Instance.PlayArmorySound();
		Player.Instance.LastAccessedWeapon = curWeaponId;
		Highlight();
		PurchaseNotification.DOFade(0f, 0.25f).OnComplete(delegate
		{
			PurchaseNotification.gameObject.SetActive(false);
		});
		if (TutorialSystem.Instance.TutorialShown && TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponPurchase && TutorialSystem.Instance.CurStep == 2)
		{
			TutorialSystem.Instance.CompleteTutorialStep();
		}
		nextWeaponId = Player.Instance.FindNextNeapon();
		isNextWeapon = curWeaponId == nextWeaponId;
		Player.Instance.Save();
	}

	private void Highlight()
	{
		// Shows the highlight overlay for two seconds: the bar grows from 1% width and navigation
		// is hidden and blocked. Update treats the visible overlay as modal, so swipes are ignored
		// until HideHighlight fades it out.
		WeaponHighlightContainer.gameObject.SetActive(true);
		WeaponScroll.HighlightWeapon(curWeaponId);
		WeaponHighlightContainer.DOFade(1f, 0.25f).OnComplete(delegate
		{
			StartCoroutine(HideHighlight());
		});
		WeaponHighlight.localScale = new Vector3(0.01f, 1f, 1f);
		WeaponHighlight.DOScaleX(1f, 0.25f);
		WeaponNavigationCanvasGroup.blocksRaycasts = false;
		WeaponNavigationCanvasGroup.DOFade(0f, 0.25f);
	}

	private IEnumerator HideHighlight()
	{
		// Runs after the highlight has faded in, waits two seconds, then reverses it and restores
		// navigation. Purchase-tutorial step 3 completes at the end.
		yield return new WaitForSeconds(2f);
		WeaponScroll.HideHighlightWeapon(curWeaponId);
		WeaponHighlightContainer.DOFade(0f, 0.25f).OnComplete(delegate
		{
			WeaponHighlightContainer.gameObject.SetActive(false);
		});
		WeaponHighlight.DOScaleY(0.01f, 0.25f);
		WeaponNavigationCanvasGroup.blocksRaycasts = true;
		WeaponNavigationCanvasGroup.DOFade(1f, 0.25f);
		if (TutorialSystem.Instance.TutorialShown && TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponPurchase && TutorialSystem.Instance.CurStep == 3)
		{
			TutorialSystem.Instance.CompleteTutorialStep(false);
		}
	}

	public void ShowEquip()
	{
		// Opens the equip window for the displayed weapon; purchase-tutorial step 4 completes
		// here.
		WeaponEquipWindow.InitWeapon(curWeaponId);
		AudioManager.Instance.PlayClickSound();
		if (TutorialSystem.Instance.TutorialShown && TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponPurchase && TutorialSystem.Instance.CurStep == 4)
		{
			TutorialSystem.Instance.CompleteTutorialStep();
		}
	}

	public void Equip(int slotId)
	{
		// Equips the displayed weapon into the given slot and redraws instantly. Purchase-tutorial
		// step 5 completes here and re-enables the scrolling that BeforeShow disabled during the
		// tutorial. The player is saved last.
		Player.Instance.EquipWeapon(curWeaponId, slotId);
		Refresh(true);
		if (WeaponEquipWindow.Visible)
		{
			WeaponEquipWindow.Hide();
		}
		Player.Instance.LastAccessedWeapon = curWeaponId;
		AudioManager.Instance.PlayArmorySound();
		if (TutorialSystem.Instance.TutorialShown && TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponPurchase && TutorialSystem.Instance.CurStep == 5)
		{
			TutorialSystem.Instance.CompleteTutorialStep(false);
			WeaponScroll.ScrollRect.enabled = true;
		}
		Player.Instance.Save();
	}

	public void ShowUpgradeWeapon()
	{
		// Upgrade-tutorial step 2 completes when the panel opens.
		if (TutorialSystem.Instance.TutorialShown && TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponUpgrade && TutorialSystem.Instance.CurStep == 2)
		{
			TutorialSystem.Instance.CompleteTutorialStep();
		}
		// Sets the upgrade layout: the model and stats shrink left, the value and title labels
		// slide, and the titles animate down to zero visible characters. The upgrades group slides
		// in from x 200 and fades in over 0.25 s, and only the Back button remains.
		upgrading = true;
		isMouseDown = false;
		ShowUpgradeWeaponModel();
		WeaponNavigationCanvasGroup.blocksRaycasts = false;
		WeaponNavigationCanvasGroup.DOFade(0f, 0.25f);
		WeaponStatsGroup.DOSizeDelta(new Vector2(-200f, 0f), 0.25f);
		WeaponActualStatsGroup.DOSizeDelta(new Vector2(614f, 110f), 0.25f);
		WeaponStarsBtn.DOAnchorPos(new Vector2(-100f, -106f), 0.25f);
		UpgradeValue0.rectTransform.DOAnchorPosX(0f, 0.25f);
		UpgradeTitle1.rectTransform.DOAnchorPosX((0f - stat1ValueSize) + stat1TitleSize, 0.25f);
		UpgradeValue2.rectTransform.DOAnchorPosX(0f, 0.25f);
		UpgradeTitle3.rectTransform.DOAnchorPosX((0f - stat3ValueSize) + stat3TitleSize, 0.25f);
		UpgradeTitle0.DOMaxVisibleCharacters(0, 0.25f);
		UpgradeTitle1.DOMaxVisibleCharacters(0, 0.25f);
		UpgradeTitle2.DOMaxVisibleCharacters(0, 0.25f);
		UpgradeTitle3.DOMaxVisibleCharacters(0, 0.25f);
		WeaponUpgradesGroup.gameObject.SetActive(true);
		WeaponUpgradesGroup.DOAnchorPos(Vector2.zero, 0.25f).OnComplete(OnUpgradeWeaponShown);
		weaponUpgradesGroupCanvasGroup.DOFade(1f, 0.25f);
		UpgradeBtn.gameObject.SetActive(false);
		LevelUpBtn.gameObject.SetActive(false);
		EquipBtn.gameObject.SetActive(false);
		BackBtn.gameObject.SetActive(true);
		AudioManager.Instance.PlayClickSound();
	}

	private void OnUpgradeWeaponShown()
	{
	}

	/// <summary>
	/// The animated path reverses ShowUpgradeWeapon over 0.25 s and restores the owned-weapon
	/// buttons, using the levelUpAvailable and curWeaponMaxed values from the last Refresh. In that
	/// path upgrading stays true until OnUpgradeWeaponHidden runs.
	/// </summary>
	public void HideUpgradeWeapon(bool instant = false)
	{
		if (!instant)
		{
			HideUpgradeWeaponModel();
			WeaponNavigationCanvasGroup.blocksRaycasts = true;
			WeaponNavigationCanvasGroup.DOFade(1f, 0.25f);
			WeaponStatsGroup.DOSizeDelta(new Vector2(0f, 0f), 0.25f);
			WeaponActualStatsGroup.DOSizeDelta(new Vector2(814f, 110f), 0.25f);
			WeaponStarsBtn.DOAnchorPos(new Vector2(0f, -106f), 0.25f);
			UpgradeValue0.rectTransform.DOAnchorPosX(stat0TitleSize, 0.25f);
			UpgradeTitle1.rectTransform.DOAnchorPosX(0f - stat1ValueSize, 0.25f);
			UpgradeValue2.rectTransform.DOAnchorPosX(stat2TitleSize, 0.25f);
			UpgradeTitle3.rectTransform.DOAnchorPosX(0f - stat3ValueSize, 0.25f);
			UpgradeTitle0.DOMaxVisibleCharacters(UpgradeTitle0.textInfo.characterCount, 0.25f);
			UpgradeTitle1.DOMaxVisibleCharacters(UpgradeTitle1.textInfo.characterCount, 0.25f);
			UpgradeTitle2.DOMaxVisibleCharacters(UpgradeTitle2.textInfo.characterCount, 0.25f);
			UpgradeTitle3.DOMaxVisibleCharacters(UpgradeTitle3.textInfo.characterCount, 0.25f);
			WeaponUpgradesGroup.DOAnchorPos(new Vector2(200f, 0f), 0.25f).OnComplete(OnUpgradeWeaponHidden);
			weaponUpgradesGroupCanvasGroup.DOFade(0f, 0.25f);
			if (levelUpAvailable)
			{
				LevelUpBtn.gameObject.SetActive(true);
			}
			else
			{
				UpgradeBtn.gameObject.SetActive(true);
				if (curWeaponMaxed)
				{
					UpgradeBtnLabel.text = "Upgraded";
				}
				else
				{
					UpgradeBtn.interactable = true;
					upgradeBtnCanvasGroup.alpha = 1f;
					UpgradeBtnLabel.text = "Upgrade";
				}
			}
			if (Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.WeaponPurchase] > 0)
			{
				EquipBtn.gameObject.SetActive(true);
			}
			else
			{
				EquipBtn.gameObject.SetActive(false);
			}
			BackBtn.gameObject.SetActive(false);
			AudioManager.Instance.PlayClickSound();
			return;
		}
		// The instant path snaps the layout back, parks the upgrades group at x 80 inactive and
		// clears upgrading at once.
		HideUpgradeWeaponModel(instant: true);
		WeaponNavigationCanvasGroup.blocksRaycasts = true;
		WeaponNavigationCanvasGroup.alpha = 1f;
		WeaponStatsGroup.sizeDelta = Vector2.zero;
		WeaponUpgradesGroup.anchoredPosition = new Vector2(80f, 0f);
		weaponUpgradesGroupCanvasGroup.DOFade(0f, 0.25f);
		WeaponUpgradesGroup.gameObject.SetActive(false);
		if (levelUpAvailable)
		{
			LevelUpBtn.gameObject.SetActive(true);
		}
		else
		{
			UpgradeBtn.gameObject.SetActive(true);
		}
		if (Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.WeaponPurchase] > 0)
		{
			EquipBtn.gameObject.SetActive(true);
		}
		else
		{
			EquipBtn.gameObject.SetActive(false);
		}
		BackBtn.gameObject.SetActive(false);
		upgrading = false;
	}

	private void OnUpgradeWeaponHidden()
	{
		// Runs when the slide-out finishes; only then does the screen leave the upgrade mode for
		// Refresh, BeforeShow and Escape handling.
		upgrading = false;
		WeaponUpgradesGroup.gameObject.SetActive(false);
	}

	public void UpgradeWeapon(int upgradeId)
	{
		// Upgrade-tutorial step 3 completes here and re-enables the scroll rect that BeforeShow
		// disabled.
		if (TutorialSystem.Instance.TutorialShown && TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponUpgrade && TutorialSystem.Instance.CurStep == 3)
		{
			TutorialSystem.Instance.CompleteTutorialStep();
			WeaponScroll.ScrollRect.enabled = true;
		}
		// The upgrade window receives the weapon, the stat index and the cost source, and calls
		// QuickRefresh so this screen redraws after an upgrade.
		WeaponUpgradeWindow.InitWeapon(curWeaponId, upgradeId, WeaponLibrary.UpgradeCost, QuickRefresh, OnWeaponUpgradeWindowHide);
		AudioManager.Instance.PlayClickSound();
	}

	private void OnWeaponUpgradeWindowHide()
	{
	}

	public void LevelUp()
	{
		// Passes the level-up price from the last Refresh; OnLevelUpConfirmed runs when the player
		// confirms.
		WeaponLevelUpWindow.InitWeapon(curWeaponId, levelUpCost, OnLevelUpConfirmed, null);
		AudioManager.Instance.PlayClickSound();
	}

	private void OnLevelUpConfirmed()
	{
		// The level-up group stops taking clicks right after the unlock call, while the highlight
		// plays; the player is saved after the highlight starts.
		Player.Instance.UnlockWeaponLevelAnimated(curWeaponId, levelUpCost, LevelUpCostLabel.transform.position);
		LevelUpCanvasGroup.blocksRaycasts = false;
		LevelUpHighlight();
		Player.Instance.Save();
	}

	public void OnWeaponLevelUpWindow()
	{
		WeaponLevelUpInfoWindow.Init(curWeaponId, upgrading);
	}

	private void LevelUpHighlight()
	{
		// Closes the upgrade panel, then opens the highlight overlay. A star effect is placed on
		// the first star item, starting at ten times scale and turned -180 degrees. After 1.5 s it
		// shrinks, turns back and fades in over 0.25 s. The two sounds are timed to 1.5 s and 1.75
		// s, and HideLevelUpHighlight starts when the fade-in completes.
		HideUpgradeWeapon();
		WeaponHighlightContainer.gameObject.SetActive(true);
		WeaponScroll.HighlightWeapon(curWeaponId);
		WeaponHighlightContainer.DOFade(1f, 0.25f);
		WeaponHighlight.localScale = new Vector3(0.01f, 1f, 1f);
		WeaponHighlight.DOScaleX(1f, 0.25f);
		WeaponNavigationCanvasGroup.blocksRaycasts = false;
		WeaponNavigationCanvasGroup.DOFade(0f, 0.25f);
		WeaponStarHighlight.transform.position = WeaponStars2.Items[0].transform.position;
		WeaponStarHighlight.gameObject.SetActive(true);
		WeaponStarHighlight.transform.localScale = new Vector3(10f, 10f, 10f);
		WeaponStarHighlight.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetDelay(1.5f).SetEase(Ease.InCubic);
		WeaponStarHighlight.transform.localRotation = Quaternion.Euler(0f, 0f, -180f);
		WeaponStarHighlight.transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.25f).SetDelay(1.5f).SetEase(Ease.InCubic);
		WeaponStarHighlight.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetDelay(1.5f).SetEase(Ease.InCubic);
		UsefulStuff.SetAlpha(WeaponStarHighlight, 0f);
		WeaponStarHighlight.DOFade(1f, 0.25f).SetDelay(1.5f).SetEase(Ease.InCubic)
			.OnComplete(delegate
			{
				StartCoroutine(HideLevelUpHighlight());
			});
		DOVirtual.DelayedCall(1.5f, PlayLevelUpSound).Play();
		DOVirtual.DelayedCall(1.75f, PlayLevelUp2Sound).Play();
	}

	private void PlayLevelUpSound()
	{
		AudioManager.Instance.PlayDebriefingProgressionBarFillSound(0);
	}

	private void PlayLevelUp2Sound()
	{
		AudioManager.Instance.PlayDebriefingProgressionBarFullSound();
	}

	private IEnumerator HideLevelUpHighlight()
	{
		// Refresh runs first so the bars and stars show the levelled state before the star effect
		// is hidden; after one second the overlay closes and navigation returns.
		Refresh();
		WeaponStarHighlight.gameObject.SetActive(false);
		yield return new WaitForSeconds(1f);
		WeaponScroll.HideHighlightWeapon(curWeaponId);
		WeaponHighlightContainer.DOFade(0f, 0.25f).OnComplete(delegate
		{
			WeaponHighlightContainer.gameObject.SetActive(false);
		});
		WeaponHighlight.DOScaleY(0.01f, 0.25f);
		WeaponNavigationCanvasGroup.blocksRaycasts = true;
		WeaponNavigationCanvasGroup.DOFade(1f, 0.25f);
	}
}

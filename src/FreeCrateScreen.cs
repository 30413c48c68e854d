/*
 * Runs the free crate screen: each showing resets the camera, lighting, tip text and popups, then
 * taps (or Escape) step a small state machine held in the isOpening, isWaitingForAd,
 * isWaitingForNotifyMe and isClosing flags. The first tap zooms the camera to the crate; the end
 * of that tween opens the crate, whose callback rolls and grants the loot and reveals the first
 * item. Each later tap archives the shown item into a list row and reveals the next. After the
 * last item a notify-me popup, a watch-ad popup or an immediate close follows, and closing leads
 * to Finish, which switches to the travel screen. While shown, a coroutine can refresh a countdown
 * to the next free crate once a second.
 */
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using TMPro;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class FreeCrateScreen : UIScreen {
  public StatsBar StatsBar;

  public Crate3D Crate;
  public RawImage CrateImage;

  [Space]
  public Transform Camera;
  public Transform CameraDefaultPosition;
  public Transform CameraDefaultPositionWide;
  public AnimationCurve CameraTweenCurve;

  [Space]
  public CanvasGroup LootCanvasGroup;
  public CrateLootUI[] LootItems;
  public Transform[] LineItems;
  public CanvasGroup[] LootBackgrounds;
  public RectTransform[] LootBackgroundTransforms;

  [Space]
  public TextMeshProUGUI BottomTip;
  public HighlightedPopup WatchAdPopup;

  [Space]
  public GameObject NightLights;
  public GameObject DayLights;
  public UnityEngine.PostProcessing.PostProcessingBehaviour CameraPostProcessing;
  public UnityEngine.PostProcessing.PostProcessingProfile[] DayNightPostProcessingProfiles;
  public GameObject PostProcessingDayLightCompensation;
  public GameObject PostProcessingNightLight1Compensation;
  public GameObject PostProcessingNightLight2Compensation;
  public Color[] BottomTipColors;

  [Space]
  public TextMeshProUGUI NotifyMeTimeText;
  public HighlightedPopup NotifyMePopup;
  public GameObject NotifyMeInitialGroup;
  public GameObject NotifyMeEnabledGroup;
  public GameObject NotifyMeNotEnabledGroup;
  public ModalWindow NotifyMeInstructionsPopup;

  [Space]
  public WaitingForAdReward WaitingForAdRewardWindow;

  [Space]
  public CanvasGroup LootHighlightCanvasGroup;
  public RectTransform LootHighlightTransform;

  [Space]
  public bool FirstCrateEver;

  private RectTransform statsBarTransform;
  /// <summary>
  /// Picked once in Awake from the screen aspect ratio and reused by every BeforeShow to reset the
  /// camera.
  /// </summary>
  private Transform actualCameraDefaultPosition;
  private RenderTexture renderTexture;
  /// <summary>
  /// isOpening is set by OpenCrate and cleared only in BeforeShow; isClosing is set by CloseCrate
  /// and cleared by OpenCrate. OnMainBtn reads all four flags to choose what a tap does.
  /// </summary>
  private bool isOpening;
  private bool isWaitingForAd;
  private bool isWaitingForNotifyMe;
  private bool isClosing;
  private CrateLoot crateLoot;
  /// <summary>
  /// Index of the item on display: -1 after ClearLootUI, raised by OnNextLoot before each reveal,
  /// and equal to the loot count once every item has been shown.
  /// </summary>
  private int curLootId;
  private CrateLootUI curLoot;
  private CrateLootUI nextLoot;
  private bool watchingAd;
  private RectTransform lootContainer;
  private bool isLootLimitedForTutorial;
  /// <summary>
  /// Set in InitLoot from the loot container height: items slide in from startPos and rest at
  /// showcasePos before being archived.
  /// </summary>
  private Vector3 startPos, showcasePos;
  // Make sure Awake is called once (for the case of game restart when scene is not destroyed)
  private bool awoken;
  private bool isNightTime;

  private bool notifyMeTimerStarted;
  /// <summary>
  /// Kept so BeforeShow and AfterHide can stop the countdown and never run two at once.
  /// </summary>
  private Coroutine updateTimersCoroutine;

  private void Awake () {
    if (awoken) {
      return;
    }
    statsBarTransform = StatsBar.GetComponent<RectTransform>();
    lootContainer = (RectTransform)LootCanvasGroup.transform;
    int width = Screen.width;
    int height = Screen.height;
    float aspectRatio = (float)width / height;
    // A 1920x1080 screen gives 1.78 and takes the wide camera position; 1024x768 gives 1.33 and
    // takes the default one.
    if (aspectRatio > 1.4f) {
      actualCameraDefaultPosition = CameraDefaultPositionWide;
    } else {
      actualCameraDefaultPosition = CameraDefaultPosition;
    }
    awoken = true;
  }

  private void OnDestroy () {
  }

  private void Update () {
    // While the ad-reward window or the stats info is up, Escape is ignored so it cannot advance
    // the crate underneath them.
    if (WaitingForAdRewardWindow.Visible ||
        StatsBar.HealthMoraleMoneyInfo.Visible) {
      return;
    }
    // Cancel
    if (Input.GetKeyDown(KeyCode.Escape)) {
      // Escape closes the notification instructions first; otherwise it acts exactly like a tap on
      // the main button.
      if (NotifyMeInstructionsPopup.Visible) {
        NotifyMeInstructionsPopup.Hide();
      } else {
        OnMainBtn();
      }
    }
  }

  private void OnHidden () {
    gameObject.SetActive(false);
  }

  public override void BeforeShow () {
    base.BeforeShow();
    // Make sure Awake is called once (for the case of game restart when scene is not destroyed)
    if (!awoken) {
      Awake();
    }
    WatchAdPopup.Hide(true);
    NotifyMePopup.Hide(true);
    NotifyMeInitialGroup.SetActive(true);
    NotifyMeEnabledGroup.SetActive(false);
    NotifyMeNotEnabledGroup.SetActive(false);
    NotifyMeInstructionsPopup.Hide(true);
    WaitingForAdRewardWindow.HideAll(true);
    StatsBar.Refresh();
    Crate.Show(true);
    // Camera
    Camera.localPosition = actualCameraDefaultPosition.localPosition;
    Camera.localRotation = actualCameraDefaultPosition.localRotation;
    BottomTip.text = "Tap crate to loot";
    BottomTip.alpha = 1f;
    isOpening = false;
    isWaitingForAd = false;
    isWaitingForNotifyMe = false;
    // A null crateLoot makes OnNextLoot do nothing, so taps between the zoom start and the crate
    // opening are harmless.
    crateLoot = null;
    // stats bar
    statsBarTransform.DOAnchorPosX(0f, 0.25f);
    // Side
    int crateCount = CrateUnlockScreen.CrateCount;
    // Even crate counts give night: a count of 4 picks night lights, post-processing profile 0 and
    // tip color 0, while 5 picks day and index 1.
    isNightTime = crateCount % 2 == 0;
    NightLights.SetActive(isNightTime);
    DayLights.SetActive(!isNightTime);
    CameraPostProcessing.profile = DayNightPostProcessingProfiles[isNightTime ? 0 : 1];
    // With color grading above 0, post-processing and the first night compensation object are on;
    // at 0, the day and second night compensation objects are used instead.
    CameraPostProcessing.enabled = Settings.Instance.ColorGrading > 0;
    PostProcessingDayLightCompensation.SetActive(Settings.Instance.ColorGrading == 0);
    PostProcessingNightLight1Compensation.SetActive(Settings.Instance.ColorGrading > 0);
    PostProcessingNightLight2Compensation.SetActive(Settings.Instance.ColorGrading == 0);

    BottomTip.color = BottomTipColors[isNightTime ? 0 : 1];
    // Loot highlight
    LootHighlightCanvasGroup.alpha = 0f;
    // The highlight starts collapsed; InitLoot sets its height by row count and OnAdComplete grows
    // it to full width.
    LootHighlightTransform.sizeDelta = new Vector2(0f, 150f);

    // Free Crate Timer for Notify Me
    if (updateTimersCoroutine != null) {
      StopCoroutine(updateTimersCoroutine);
      updateTimersCoroutine = null;
    }
    notifyMeTimerStarted = false;
    // The countdown runs only in the first area at level 7 or lower.
    if (Player.Instance.ReachedAreaId == 0 && Player.Instance.AreaLevels[0] <= 7) {
      notifyMeTimerStarted = true;
      updateTimersCoroutine = StartCoroutine(UpdateTimers());
    }
  }

  public override void AfterHide () {
    base.AfterHide();
    if (notifyMeTimerStarted && updateTimersCoroutine != null) {
      StopCoroutine(updateTimersCoroutine);
      updateTimersCoroutine = null;
    }
  }

  IEnumerator UpdateTimers() {
    while (true) {
      RefreshFreeCrateTimes();
      yield return new WaitForSeconds(1f);
    }
  }

  /// <summary>
  /// Remaining time is the configured duration in seconds minus the time elapsed since the player's
  /// free crate time, clamped at zero. With a duration of 3600 and 1000 seconds elapsed, 2600
  /// seconds remain and the text reads 00:43:20. Only the Hours component is shown, so spans of a
  /// day or more lose the whole days.
  /// </summary>
  private void RefreshFreeCrateTimes() {
    DateTime currentDate = DateTime.Now;
    DateTime goalDate = Player.Instance.FreeCrateTime;
    TimeSpan diff = currentDate - goalDate;
    TimeSpan goalTimeDuration = new TimeSpan(0, 0, Player.Instance.LocationLibrary.FreeCrateTime);

    TimeSpan leftTime = goalTimeDuration - diff;
    if (diff >= goalTimeDuration) {
      leftTime = TimeSpan.Zero;
    }
    NotifyMeTimeText.text = "Next Free Crate in " +
                            leftTime.Hours.ToString("D2") + ":" +
                            leftTime.Minutes.ToString("D2") + ":" +
                            leftTime.Seconds.ToString("D2");
  }

  public void OpenCrate () {
    isOpening = true;
    isClosing = false;
    // The move's completion drives OnCameraInPlace; the rotation runs alongside with its own ease
    // and the same duration.
    Camera.DOMove(Crate.CameraPosition.position, 0.5f).SetEase(CameraTweenCurve).OnComplete(OnCameraInPlace);
    Camera.DORotate(Crate.CameraPosition.rotation.eulerAngles, 0.5f)
      .SetEase(Ease.InQuad);
    BottomTip.DOFade(0f, 0.25f);
    AudioManager.Instance.PlayZoomOnCrateSound();
  }

  private void OnCameraInPlace () {
    // Clears rows from any earlier opening before the loot canvas fades in.
    ClearLootUI();
    LootCanvasGroup.gameObject.SetActive(true);
    LootCanvasGroup.DOFade(1f, 0.25f);
    Crate.Open(OnCrateOpened);
  }

  private void OnCrateOpened () {
    // InitLoot must run first, because OnNextLoot does nothing while crateLoot is null.
    InitLoot();
    OnNextLoot();
    BottomTip.text = "Tap to continue";
    BottomTip.DOFade(1f, 0.25f);
  }

  /// <summary>
  /// Nulling crateLoot stops further OnNextLoot calls from doing anything, and isClosing blocks
  /// OnMainBtn until the next OpenCrate; Finish runs once the crate's close animation calls back.
  /// </summary>
  public void CloseCrate () {
    isClosing = true;
    Crate.Close(OnCrateClosed);
    float duration = 0.5f;
    LootCanvasGroup.DOFade(0f, duration).OnComplete(() => {
      LootCanvasGroup.gameObject.SetActive(false);
    });
    BottomTip.DOFade(0f, duration);
    crateLoot = null;
  }

  private void OnCrateClosed () {
    Finish();
  }

  public void Finish (bool instant = false) {
    // Drops any pending ad reward, hides the stats bar and moves to the travel screen, advancing
    // the free crate tutorial step if it is the current one.
    AdManager.Instance.AbandonLatestReward();

    statsBarTransform.DOAnchorPosX(50f, 0.25f);
    UISystem.Instance.SwitchTo(ScreenType.Travel);
    // Tutorial
    if (TutorialSystem.Instance.TutorialShown &&
        TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.FreeCrate) {
      TutorialSystem.Instance.CompleteTutorialStep();
    }
  }

  /// <summary>
  /// Needs crateLoot to be non-null, so it must be called while the ad popup is up and before
  /// CloseCrate. If no rewarded ad is ready, it only hides the popup.
  /// </summary>
  public void ShowAd () {
    WatchAdPopup.Hide(true);

    if (AdManager.Instance.IsRewardedReady()) {
      int scrapWorth = 0;
      int gearWorth = 0;
      float consumableWorth = 0f;

      // The ad reward is half of each rolled value, keeping the last item of each type. Scrap 200
      // gives 100, and a consumable of 45 gives 22, since Mathf.RoundToInt rounds 22.5 to the even
      // neighbour.
      for (int i = 0; i < crateLoot.Loot.Count; i++) {
        CrateLootItem item = crateLoot.Loot[i];
        if (item.type == (int)InventoryGroup.Scrap) {
          scrapWorth = Mathf.RoundToInt(item.value * 0.5f);
        } else if (item.type == (int)InventoryGroup.Gear) {
          gearWorth = Mathf.RoundToInt(item.value * 0.5f);
        } else if (item.type == (int)InventoryGroup.Consumable) {
          consumableWorth = Mathf.RoundToInt(item.floatValue * 0.5f);
        }
      }

      AdManager.Reward reward = new AdManager.Reward(scrapWorth, gearWorth, consumableWorth, AdManager.RewardedPlacement.FreeCrate);
      AdManager.Instance.ShowRewarded(WaitingForAdRewardWindow, (int)AdManager.RewardedPlacement.FreeCrate, reward, OnAdRewardedCallback, AdManager.RewardedPlacement.FreeCrate);
    }
  }

  // Receive & Return Player Reward
  private void OnAdRewardedCallback(bool value)
  {
    // A completed ad highlights the loot; anything else closes the crate.
    if (value) {
      OnAdComplete();
    } else {
      SkipAd();
    }
  }

  public void OnAdComplete () {
    LootHighlightCanvasGroup.DOFade(1f, 0.25f);
    if (isLootLimitedForTutorial) {
      // 140 fits the two rows (scrap and XP) of a tutorial-limited crate; 210 fits three rows once
      // gear is included.
      LootHighlightTransform.DOSizeDelta(new Vector2(550f, 140f), 0.25f);
    } else {
      LootHighlightTransform.DOSizeDelta(new Vector2(550f, 210f), 0.25f);
    }
    for (int i = 0, len = LootItems.Length; i < len; i++) {
      CrateLootUI item = LootItems[i];
      // Only rows used by this crate are active, so only those are highlighted.
      if (item.gameObject.activeSelf) {
        item.Highlight();
      }
    }
    // The crate stays open and isWaitingForAd stays set, so the next tap goes through SkipAd and
    // closes it.
    StatsBar.Refresh();
    AudioManager.Instance.PlayArmorySound(2);
    FlurryWrapper.LogViewedRewardedAd();
    FlurryWrapper.LogViewedDailyCrateAd();
    UnityAnalyticsWrapper.LogViewedRewardedAd();
    UnityAnalyticsWrapper.LogViewedDailyCrateAd();
    AppsFlyerWrapper.LogVideoWatched();

    Player.Instance.Save();
  }

  public void SkipAd () {
    WatchAdPopup.Hide(false);
    CloseCrate();
  }

  public void NotifyMe() {
    // A player who was asked before and denied gets instructions; otherwise the free crate
    // notification is registered and its result is checked half a second later.
    if (Player.Instance.DeviceNotificationsSuggested && Player.Instance.DeviceNotificationsDenied > 0) {
      NotifyMeInstructionsPopup.Init(null);
    } else {
      LocalNotifications.Instance.OnFreeCrateClaimed(true);
      StartCoroutine(OnNotifyMeComplete());
    }
  }

  public void SkipNotifyMe() {
    NotifyMePopup.Hide(false);
    CloseCrate();
  }

  public IEnumerator OnNotifyMeComplete() {
    // The short wait gives the device notification setting time to take effect before it is read.
    yield return new WaitForSeconds(0.5f);
    bool notificationsEnabled = LocalNotifications.Instance.OnCheckIfNotificationsEnabled();
    if (notificationsEnabled) {
      NotifyMeInitialGroup.SetActive(false);
      NotifyMeEnabledGroup.SetActive(true);
      NotifyMeNotEnabledGroup.SetActive(false);
      Player.Instance.DeviceNotificationsDenied = 0;
      FlurryWrapper.LogNotificationsEnabled("InitialPopup");
      UnityAnalyticsWrapper.LogNotificationsEnabled("InitialPopup");
    } else {
      NotifyMeInitialGroup.SetActive(false);
      NotifyMeEnabledGroup.SetActive(false);
      NotifyMeNotEnabledGroup.SetActive(true);
      // Storing 1 makes later NotifyMe calls show the instructions popup instead of asking again.
      Player.Instance.DeviceNotificationsDenied = 1;
    }
    Player.Instance.Save();
  }

  /// <summary>
  /// Order matters: the first tap opens the crate, a tap with an ad or notify popup pending closes
  /// it, and any other tap outside closing shows the next item.
  /// </summary>
  public void OnMainBtn () {
    if (!isOpening) {
      OpenCrate();
    } else if (isWaitingForAd && !isClosing) {
      SkipAd();
    } else if (isWaitingForNotifyMe && !isClosing) {
      SkipNotifyMe();
    } else if (!isClosing) {
      OnNextLoot();
    }
  }

  private void ClearLootUI () {
    for (int i = 0, len = LootItems.Length; i < len; i++) {
      CrateLootUI item = LootItems[i];
      if (item.gameObject.activeSelf) {
        item.Hide(true);
      }
    }
    for (int i = 0, len = LootBackgrounds.Length; i < len; i++) {
      // LootBackgroundTransforms is indexed by the length of LootBackgrounds, so both arrays must
      // line up. Rows shrink to 100x70 here and OnNextLoot widens them to 600x70.
      RectTransform backgroundTransform = LootBackgroundTransforms[i];
      backgroundTransform.sizeDelta = new Vector2(100f, 70f); // Hardcoded
      CanvasGroup background = LootBackgrounds[i];
      background.alpha = 0f;
    }
    for (int i = 0, len = LineItems.Length; i < len; i++) {
      GameObject line = LineItems[i].gameObject;
      if (line.activeSelf) {
        line.SetActive(false);
      }
    }

    // Starting at -1 makes the first OnNextLoot increment land on item 0.
    curLootId = -1;
    curLoot = null;
  }

  private void InitLoot () {
    int areaId = Player.Instance.ReachedAreaId;
    // Rewards are looked up for the reached area, capped at the last area id.
    if (areaId > Player.Instance.MaxAreaId) {
      areaId = Player.Instance.MaxAreaId;
    }
    int levelId = Player.Instance.AreaLevels[areaId];
    // scrap
    int minScrapWorth, maxScrapWorth;
    float scrapWorthDivergence = 0.1f;
    int baseScrapWorth = ProgressionBalance.Instance.FreeCrateSCGain[areaId];
    // A base of 100 gives bounds 90 and 110; the integer Random.Range excludes the maximum, so
    // scrap falls between 90 and 109.
    minScrapWorth = (Mathf.FloorToInt(baseScrapWorth - (baseScrapWorth * scrapWorthDivergence)));
    maxScrapWorth = (Mathf.CeilToInt(baseScrapWorth + (baseScrapWorth * scrapWorthDivergence)));
    // gear
    int minGearWorth, maxGearWorth;
    float gearWorthDivergence = 0.1f;
    int baseGearWorth = ProgressionBalance.Instance.FreeCrateHCGain[areaId];
    minGearWorth = (Mathf.FloorToInt(baseGearWorth - (baseGearWorth * gearWorthDivergence)));
    maxGearWorth = (Mathf.CeilToInt(baseGearWorth + (baseGearWorth * gearWorthDivergence)));
    // XP
    float minXPWorth, maxXPWorth;
    float xpWorthDivergence = 0.1f;
    float BaseXPWorth = ProgressionBalance.Instance.FreeCrateXPGain[areaId];
    // The bounds are whole numbers stored as floats: a base of 25 gives 22 and 28, and the float
    // Random.Range can return any value in that span, including both ends.
    minXPWorth = (Mathf.FloorToInt(BaseXPWorth - (BaseXPWorth * xpWorthDivergence)));
    maxXPWorth = (Mathf.CeilToInt(BaseXPWorth + (BaseXPWorth * xpWorthDivergence)));

    // create stuff
    crateLoot = new CrateLoot();
    // The crate stays limited to scrap and XP until the weapon purchase tutorial has progressed;
    // loot order is scrap, optional gear, then consumable.
    isLootLimitedForTutorial = true;
    // Scrap
    crateLoot.AddLoot((int)InventoryGroup.Scrap, Random.Range(minScrapWorth, maxScrapWorth));
    // Gear reward after tutorial
    int weaponPurchaseProgress = Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.WeaponPurchase];
    if (weaponPurchaseProgress > 0) {
      int gearWorth = Random.Range(minGearWorth, maxGearWorth);
      crateLoot.AddLoot((int)InventoryGroup.Gear, gearWorth);
      isLootLimitedForTutorial = false;
    }
    // XP
    float XPWorthRand = Random.Range(minXPWorth, maxXPWorth);
    crateLoot.AddLoot((int)InventoryGroup.Consumable, XPWorthRand);

    // A container 1000 high gives a start of -1000 and a showcase spot of -425.
    startPos = new Vector3(0f, -lootContainer.sizeDelta.y, 0f);
    showcasePos = new Vector3(0f, -lootContainer.sizeDelta.y * 0.5f + 75f, 0f);

    // Loot is granted and saved as soon as it is rolled, so closing early does not lose it.
    Player.Instance.GetLoot(crateLoot);
    Player.Instance.ChallengeAddOpenCrate(1);

    // Loot highlight
    LootHighlightCanvasGroup.alpha = 0f;
    if (isLootLimitedForTutorial) {
      LootHighlightTransform.sizeDelta = new Vector2(0f, 100f);
    } else {
      LootHighlightTransform.sizeDelta = new Vector2(0f, 150f);
    }
    // AppsFlyer Event
    if (FirstCrateEver) {
      FirstCrateEver = false;
      AppsFlyerWrapper.LogTutorialCompletion();
    }

    // Schedules the next free crate notification only for players who were asked and did not deny
    // it.
    if (Player.Instance.DeviceNotificationsSuggested && Player.Instance.DeviceNotificationsDenied == 0) {
      LocalNotifications.Instance.OnFreeCrateClaimed(false);
    }
    Player.Instance.Save();
  }

  public void OnNextLoot () {
    if (crateLoot != null) {
      int totalCount = crateLoot.Loot.Count;
      if (curLoot != null) {
        // The shown item is archived into its row: id 1 goes to y -120. Its background widens and
        // fades in, and a connecting line grows under every row except the last after a 0.25
        // second delay.
        StatsUpdateEffectSystem.Instance.Add(curLoot.LootItem.type, curLoot.Text.transform.position);
        Vector3 archivePos = new Vector3(0f, -50 - curLootId * 70f, 0f);
        curLoot.Archive(archivePos);
        curLoot = null;
        LootBackgroundTransforms[curLootId].DOSizeDelta(new Vector2(600f, 70f), 0.25f);
        LootBackgrounds[curLootId].DOFade(1f, 0.25f);
        if (curLootId < totalCount - 1) {
          var tLine = LineItems[curLootId];
          tLine.gameObject.SetActive(true);
          tLine.localScale = new Vector3(0.001f, 1f, 1f);
          tLine.DOScaleX(1f, 0.75f).SetDelay(0.25f);
        }
      }
      curLootId++;
      // After the last item the notify-me prompt takes priority, but only while it has never been
      // suggested; then the ad offer if one is ready; otherwise the crate closes.
      if (curLootId == totalCount) {
        // End
        bool isRewardReady = AdManager.Instance.IsRewardedReady();
        if (!Player.Instance.DeviceNotificationsSuggested) {
          NotifyMePopup.Init();
          isWaitingForNotifyMe = true;
          Player.Instance.DeviceNotificationsSuggested = true;
          FlurryWrapper.LogNotificationsShown();
          UnityAnalyticsWrapper.LogNotificationsShown();
          AudioManager.Instance.PlayWatchAdSound(0);
          BottomTip.text = "Tap to close";
          Player.Instance.Save();
        } else if (isRewardReady) {
          FlurryWrapper.LogDisplayedDailyCrateAd();
          UnityAnalyticsWrapper.LogDisplayedDailyCrateAd();
          WatchAdPopup.Init();
          isWaitingForAd = true;
          AudioManager.Instance.PlayWatchAdSound(0);
          BottomTip.text = "Tap to close";
        } else if (!isClosing) {
          CloseCrate();
        }
      } else if (curLootId < totalCount) {
        // Next one
        int type = crateLoot.Loot[curLootId].type;
        // The loot type number selects the display slot, so each type must be a valid index into
        // LootItems.
        nextLoot = LootItems[type];
        nextLoot.Init(crateLoot.Loot[curLootId]);
        nextLoot.Show(startPos, showcasePos);
        // The light spike plays for every item after the first.
        if (curLootId > 0) {
          Crate.PlayLightSpike();
        }
        curLoot = nextLoot;
        nextLoot = null;
        AudioManager.Instance.PlayLootSound(0);
      }
    }
  }
}

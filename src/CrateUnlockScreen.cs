/*
 * Runs a three-crate loot reveal. Tapping a crate flies the camera to it and opens it, one loot
 * item is drawn, granted and saved, and the next tap closes the crate. The calls chain through
 * completion callbacks: OpenCrate, OnCameraInPlace, OnCrateOpened, OnNextLoot, CloseCrate and then
 * OnCrateClosed. After the first crate, a ready rewarded ad offers a second opening at half value.
 * After two openings, or with no ad, Finish returns to the base screen. The static CrateCount
 * selects day or night lighting.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using UnityEngine.PostProcessing;
using System;

public class CrateUnlockScreen : UIScreen
{
    public StatsBar StatsBar;
    public Crate3D[] Crates;
    public GameObject[] CrateButtons;
    public GameObject MainButton;
    public RawImage CrateImage;
    public static int CrateCount = 0;
    bool[] crateOpened = new bool[3];
    public Transform Camera;
    public Transform CameraDefaultPosition;
    public Transform CameraDefaultPositionWide;
    public AnimationCurve CameraTweenCurve;
    public CanvasGroup LootCanvasGroup;
    public CrateLootUI[] LootItems;
    public Transform[] LineItems;
    public TextMeshProUGUI BottomTip;
    public HighlightedPopup WatchAdPopup;
    RectTransform statsBarTransform;
    public GameObject NightLights, DayLights;
    public PostProcessingBehaviour CameraPostProcessing;
    public PostProcessingProfile[] DayNightPostProcessingProfiles;
    public GameObject PostProcessingDayLightCompensation, PostProcessingNightLight1Compensation, PostProcessingNightLight2Compensation;
    public Color[] BottomTipColors;
    public WaitingForAdReward WaitingForAdRewardWindow;
    private Action onHidden;
    /// <summary>
    /// Invoked from AfterHide once the screen has finished hiding, if set.
    /// </summary>
    public Action OnHidden
    {
        get
        {
            return onHidden;
        }
        set
        {
            onHidden = value;
        }
    }

    Transform actualCameraDefaultPosition;

    RenderTexture renderTexture;
    private bool isOpening;
    private int crateOpenedCount;
    /// <summary>
    /// Index of the crate being opened; the camera and open/close callbacks use it.
    /// </summary>
    private int crateToOpen = -1;
    private bool isClosing;

    private CrateLoot crateLoot;
    private int curLootId;
    private CrateLootUI curLoot, nextLoot;

    private bool watchingAd;

    RectTransform lootContainer;

    Vector3 startPos;
    Vector3 showcasePos;

    private bool awoken;
    private bool isNightTime;

    /// <summary>
    /// Guarded because BeforeShow may call this before Unity does. An aspect ratio above 1.4, such
    /// as 1920×1080 at about 1.78, picks the wide camera pose.
    /// </summary>
    void Awake()
    {
        if (awoken)
            return;
        statsBarTransform = StatsBar.GetComponent<RectTransform>();
        lootContainer = (RectTransform)LootCanvasGroup.transform;

        //position of camera

        int width = Screen.width;
        int height = Screen.height;
        float aspectRatio = (float)width / height;
        if (aspectRatio > 1.4f)
            actualCameraDefaultPosition = CameraDefaultPositionWide;
        else
            actualCameraDefaultPosition = CameraDefaultPosition;

        awoken = true;
    }

    void OnDestroy()
    {

    }

    void Update()
    {
        // The back key is ignored while either overlay is open. Otherwise it acts like tapping the
        // main button, or like skipping the ad offer.
        if (WaitingForAdRewardWindow.Visible || StatsBar.HealthMoraleMoneyInfo.Visible)
            return;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (MainButton.activeInHierarchy)
            {
                OnNextLoot();
            }
            else if (WatchAdPopup.Visible)
            {
                SkipAd();
            }
        }
    }

    public void Finish(bool instant = false)
    {
        // Drops any pending ad reward, slides the stats bar back out to x 50, and switches to the
        // base screen.
        AdManager.Instance.AbandonLatestReward();

        statsBarTransform.DOAnchorPosX(50, 0.25f);
        UISystem.Instance.SwitchTo((int)ScreenId.BaseScreen);
    }


    public override void BeforeShow()
    {
        if (!awoken)
            Awake();

        WatchAdPopup.Hide(true);

        WaitingForAdRewardWindow.HideAll(true);

        StatsBar.Refresh();

        // Per-show state is reset, so all three crates can be tapped again.
        crateOpened[0] = crateOpened[1] = crateOpened[2] = false;
        crateOpenedCount = 0;

        for (int i = 0; i < 3; i++)
            Crates[i].Show(true);

        Camera.localPosition = actualCameraDefaultPosition.localPosition;
        Camera.localRotation = actualCameraDefaultPosition.localRotation;

        for (int i = 0; i < 3; i++)
            CrateButtons[i].SetActive(true);

        MainButton.SetActive(false);


        BottomTip.text = "Tap a crate to open";
        BottomTip.alpha = 1f;

        crateLoot = null;

        statsBarTransform.DOAnchorPosX(0, 0.25f);


        // An even CrateCount means night: post-processing profile 0 and tip color 0; odd uses
        // index 1. The count is not changed here.
        isNightTime = CrateCount % 2 == 0 ? true : false;

        NightLights.SetActive(isNightTime);
        DayLights.SetActive(!isNightTime);

        CameraPostProcessing.profile = DayNightPostProcessingProfiles[isNightTime ? 0 : 1];
        // With ColorGrading 0, post-processing is off and the day-light and night-light-2
        // compensation objects are on. Above 0, only night-light-1 compensation is on.
        CameraPostProcessing.enabled = Settings.Instance.ColorGrading > 0;

        PostProcessingDayLightCompensation.SetActive(Settings.Instance.ColorGrading == 0);
        PostProcessingNightLight1Compensation.SetActive(Settings.Instance.ColorGrading > 0);
        PostProcessingNightLight2Compensation.SetActive(Settings.Instance.ColorGrading == 0);

        BottomTip.color = BottomTipColors[isNightTime ? 0 : 1];
    }

    public override void AfterHide()
    {
        base.AfterHide();
        if (onHidden != null)
            onHidden();
    }


    public void OpenCrate(int id)
    {
        // Each crate opens at most once per showing.
        if (crateOpened[id])
            return;

        crateToOpen = id;
        crateOpened[id] = true;
        crateOpenedCount++;

        isOpening = true;
        isClosing = false;

        // The 0.5 s move drives the sequence through OnCameraInPlace; the 0.33 s rotation finishes
        // earlier.
        Camera.DOMove(Crates[id].CameraPosition.position, 0.5f).SetEase(CameraTweenCurve).OnComplete(OnCameraInPlace);
        Camera.DORotate(Crates[id].CameraPosition.rotation.eulerAngles, 0.33f).SetEase(Ease.OutQuad);

        for (int i = 0; i < 3; i++)
            CrateButtons[i].SetActive(false);

        BottomTip.DOFade(0, 0.25f);

        AudioManager.Instance.PlayZoomOnCrateSound();
    }

    void OnCameraInPlace()
    {
        ClearLootUI();
        LootCanvasGroup.gameObject.SetActive(true);
        LootCanvasGroup.DOFade(1f, 0.25f);
        // OnCrateOpened runs when the crate's open animation completes.
        Crates[crateToOpen].Open(OnCrateOpened);
    }

    void OnCrateOpened()
    {
        MainButton.SetActive(true);

        InitLoot();
        OnNextLoot();

        BottomTip.text = "Tap to close";
        BottomTip.DOFade(1, 0.25f);
    }

    public void CloseCrate()
    {
        isClosing = true;

        // OnCrateClosed continues the flow once the crate has shut.
        Crates[crateToOpen].Close(OnCrateClosed);

        float duration = 0.5f;
        LootCanvasGroup.DOFade(0f, duration).OnComplete(() => LootCanvasGroup.gameObject.SetActive(false));
        BottomTip.DOFade(0, duration);
        MainButton.SetActive(false);
        BottomTip.DOFade(0, 0.25f);

        // Clearing the loot makes further OnNextLoot taps do nothing until another crate opens.
        crateLoot = null;
    }

    void OnCrateClosed()
    {
        isOpening = false;

        bool adReady = AdManager.Instance.IsRewardedReady();

        // Two openings always end the screen, whether or not an ad is ready.
        if (crateOpenedCount >= 2)
        {
            Finish();
        }
        else if (adReady)
        {
            FlurryWrapper.LogDisplayedCrateAd();
            UnityAnalyticsWrapper.LogDisplayedCrateAd();

            WatchAdPopup.Init();
            AudioManager.Instance.PlayWatchAdSound(0);
            BottomTip.text = "Tap if done";
            BottomTip.DOFade(1, 0.25f).SetDelay(0.5f);
            Camera.DOLocalMove(actualCameraDefaultPosition.localPosition, 0.5f);
            Camera.DOLocalRotate(actualCameraDefaultPosition.localRotation.eulerAngles, 0.5f);
            // Every crate button is disabled while the ad popup is up; only the crate just opened
            // is hidden.
            for (int i = 0; i < 3; i++)
            {
                if (i == crateToOpen)
                {
                    Crates[i].Hide();
                    CrateButtons[i].SetActive(false);
                }
                else
                {
                    CrateButtons[i].SetActive(false);
                }
            }
        }
        else
        {
            Finish();
        }
    }

    public void ShowAd()
    {
        WatchAdPopup.Hide(true);

        // Readiness is checked again because it may have changed since the popup appeared. If no
        // ad is ready, the screen ends.
        if (AdManager.Instance.IsRewardedReady())
        {

            AdManager.Reward reward = new AdManager.Reward(AdManager.RewardedPlacement.LootCrate);
            AdManager.Instance.ShowRewarded(WaitingForAdRewardWindow, (int)AdManager.RewardedPlacement.LootCrate, reward, OnAdRewardedCallback, AdManager.RewardedPlacement.LootCrate );

        }
        else
            SkipAd();
    }

    /// <summary>
    /// A failed or cancelled ad ends the screen without a second crate.
    /// </summary>
    void OnAdRewardedCallback(bool value)
    {
        if (value)
            OnAdComplete();
        else
        {
            SkipAd();
        }
    }

    public void OnAdComplete()
    {
        BottomTip.DOText("Tap a crate to open", 0.25f);
        // Only unopened crates become tappable again.
        for (int i = 0; i < 3; i++)
            CrateButtons[i].SetActive(!crateOpened[i]);

        FlurryWrapper.LogViewedRewardedAd();
        FlurryWrapper.LogViewedCrateAd();

        UnityAnalyticsWrapper.LogViewedRewardedAd();
        UnityAnalyticsWrapper.LogViewedCrateAd();

        AppsFlyerWrapper.LogVideoWatched();

        FlurryWrapper.LogOpenedAdditionalCrate();
        UnityAnalyticsWrapper.LogOpenedAdditionalCrate();
    }

    public void SkipAd()
    {
        Finish();
    }


    void ClearLootUI()
    {
        for (int i = 0, count = LootItems.Length; i < count; i++)
        {
            CrateLootUI ui = LootItems[i];
            if (ui.gameObject.activeSelf)
                ui.Hide(true);
        }
        for (int i = 0, count = LineItems.Length; i < count; i++)
        {
            GameObject go = LineItems[i].gameObject;
            if (go.activeSelf)
                go.SetActive(false);
        }

        // A null curLoot makes the next OnNextLoot reveal the item instead of closing.
        curLootId = 0;
        curLoot = null;
    }

    void InitLoot()
    {
        float valueMod = 1;
        // The second crate halves currency and XP amounts.
        if (crateOpenedCount > 1)
            valueMod = 0.5f;

        // The area index is clamped to MaxAreaId before it is used to index the balance tables.
        int areaId = Player.Instance.ReachedAreaId;
        if (areaId > Player.Instance.MaxAreaId)
            areaId = Player.Instance.MaxAreaId;

        int areaLevel = Player.Instance.AreaLevels[areaId];

        int scMin;
        int scMax;

        float scDivergence = 0.1f;
        int scVal = ProgressionBalance.Instance.LootCrateSCGain[areaId];
        // A ±10% band: scVal 100 gives 90–110. Integer Random.Range excludes its maximum, so it
        // draws 90–109; the float XP range includes both ends.
        scMin = Mathf.FloorToInt(scVal - scVal * scDivergence);
        scMax = Mathf.CeilToInt(scVal + scVal * scDivergence);

        int hcMin;
        int hcMax;

        float hcDivergence = 0.1f;
        int hcVal = ProgressionBalance.Instance.LootCrateHCGain[areaId];
        hcMin = Mathf.FloorToInt(hcVal - hcVal * hcDivergence);
        hcMax = Mathf.CeilToInt(hcVal + hcVal * hcDivergence);

        float xpMin;
        float xpMax;

        float xpDivergence = 0.1f;
        float xpVal = ProgressionBalance.Instance.LootCrateXPGain[areaId];
        xpMin = Mathf.Floor(xpVal - xpVal * xpDivergence);
        xpMax = Mathf.Ceil(xpVal + xpVal * xpDivergence);

        crateLoot = new CrateLoot();
        // Pops the next reward type from the player's list. The list is refilled with 1, 0, 2 when
        // empty and shuffled once ReachedAreaId is at least 1, so each run of three crates gives
        // one of each type.
        int type = Player.Instance.CrateRewardList[0];
        Player.Instance.CrateRewardList.RemoveAt(0);
        if (Player.Instance.CrateRewardList.Count == 0)
        {
            Player.Instance.CrateRewardList.Add(1);
            Player.Instance.CrateRewardList.Add(0);
            Player.Instance.CrateRewardList.Add(2);
            if (Player.Instance.ReachedAreaId >= 1)
                UsefulStuff.ShuffleArrayBest<int>(Player.Instance.CrateRewardList);
        }

        switch (type)
        {
            case 0: crateLoot.AddLoot(0, Mathf.RoundToInt(UnityEngine.Random.Range(scMin, scMax) * valueMod)); break;
            case 1:
                // Before WeaponPurchase tutorial progress, type 1 gives a fixed 7–9 (the maximum
                // is exclusive) with no halving.
                if (Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.WeaponPurchase] <= 0)
                {
                    crateLoot.AddLoot(1, UnityEngine.Random.Range(7, 10));

                }
                else
                {
                    crateLoot.AddLoot(1, Mathf.RoundToInt(UnityEngine.Random.Range(hcMin, hcMax) * valueMod));
                }
                break;
            case 2: crateLoot.AddLoot(2, UnityEngine.Random.Range(xpMin, xpMax) * valueMod); break;
            default: break;
        }

        // Positions scale with the container height; at height 1000, loot starts at y −550 and
        // rests at y −325.
        startPos = new Vector3(0, -lootContainer.sizeDelta.y * 0.55f, 0);
        showcasePos = new Vector3(0, -lootContainer.sizeDelta.y * 0.5f + 175, 0);

        // The loot is granted and saved before the UI reveals it; the second argument is true for
        // the second crate.
        Player.Instance.GetLoot(crateLoot, crateOpenedCount >= 2, true);


        Player.Instance.ChallengeAddOpenCrate(1);

        Player.Instance.Save();
    }

    /// <summary>
    /// Runs the same draw with zero spread, so each range collapses to its base value. It never
    /// shuffles the refilled list and does not save.
    /// </summary>
    public static void DebugInitLoot( int locationId, int missionId, bool secondCrate )
    {
        float valueMod = 1;
        if (secondCrate)
            valueMod = 0.5f;

        int scMin;
        int scMax;

        float scDivergence = 0;
        int scVal = ProgressionBalance.Instance.LootCrateSCGain[locationId];
        scMin = Mathf.FloorToInt(scVal - scVal * scDivergence);
        scMax = Mathf.CeilToInt(scVal + scVal * scDivergence);

        int hcMin;
        int hcMax;

        float hcDivergence = 0;
        int hcVal = ProgressionBalance.Instance.LootCrateHCGain[locationId];
        hcMin = Mathf.FloorToInt(hcVal - hcVal * hcDivergence);
        hcMax = Mathf.CeilToInt(hcVal + hcVal * hcDivergence);

        float xpMin;
        float xpMax;

        float xpDivergence = 0;
        float xpVal = ProgressionBalance.Instance.LootCrateXPGain[locationId];
        xpMin = Mathf.Floor(xpVal - xpVal * xpDivergence);
        xpMax = Mathf.Ceil(xpVal + xpVal * xpDivergence);

        CrateLoot cratelootLocal = new CrateLoot();
        int type = Player.Instance.CrateRewardList[0];
        Player.Instance.CrateRewardList.RemoveAt(0);
        if (Player.Instance.CrateRewardList.Count == 0)
        {
            Player.Instance.CrateRewardList.Add(1);
            Player.Instance.CrateRewardList.Add(0);
            Player.Instance.CrateRewardList.Add(2);
        }

        switch (type)
        {
            case 0: cratelootLocal.AddLoot(0, Mathf.RoundToInt(UnityEngine.Random.Range(scMin, scMax) * valueMod)); break;
            case 1:
                if (Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.WeaponPurchase] <= 0)
                {
                    cratelootLocal.AddLoot(1, UnityEngine.Random.Range(7, 10));
                }
                else
                {
                    cratelootLocal.AddLoot(1, Mathf.RoundToInt(UnityEngine.Random.Range(hcMin, hcMax) * valueMod));
                }
                break;
            case 2: cratelootLocal.AddLoot(2, UnityEngine.Random.Range(xpMin, xpMax) * valueMod); break;
            default: break;
        }

        Player.Instance.GetLoot(cratelootLocal, false, true);
    }

    /// <summary>
    /// The first tap after opening shows the item; the next one closes the crate and starts the
    /// stats update effect. isClosing stops a repeat close.
    /// </summary>
    public void OnNextLoot( bool exitBtn = false )
    {
        if (crateLoot != null)
        {
            if (curLoot == null)
            {
                int type = crateLoot.Loot[curLootId].type;
                // LootItems is indexed by loot type, so it needs an entry for each type from 0 to
                // 2.
                curLoot = LootItems[type];
                curLoot.Init(crateLoot.Loot[curLootId]);

                curLoot.Show(startPos, showcasePos);
                AudioManager.Instance.PlayLootSound(0);
            }
            else if (!isClosing)
            {
                CloseCrate();
                StatsUpdateEffectSystem.Instance.Add(curLoot.LootItem.type, curLoot.Text.transform.position, false);
            }
        }
    }
}

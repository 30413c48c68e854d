/*
 * Drives the mission map screen. It marks each area button as owned, current, next or locked,
 * shows a side legend for the selected area and starts the chosen mission. BeforeShow queues
 * pending notices on a UIEventStack: defeat or mission results, location unlocks, loot crates,
 * tutorials and special offers. It then focuses the map and starts a coroutine that updates the
 * free crate, attack and offer timers once a second. Refresh and RefreshLegend redraw from the
 * shared Player.Instance state (ReachedAreaId, SelectedAreaId, AreaLevels). Update reads Escape
 * and touch swipes only while no modal window is visible.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;
using System;
using System.Collections;
using System.Collections.Generic;

public class MissionContent : UIScreenContent
{
	/// <summary>
	/// Missions an area needs in AreaLevels before the next location can unlock. It also caps the
	/// mission counts passed to the buttons and the legend.
	/// </summary>
	public const int MissionsToComplete = 10;
	/// <summary>
	/// The array index is the area id used by Player.SelectedAreaId and ReachedAreaId.
	/// SelectMission recovers an id by searching this array for the button.
	/// </summary>
	public MissionButton[] MissionButtons;
	/// <summary>
	/// OnMapScrolled copies this rect's horizontal position onto MapLabelsScrollRect, so labels
	/// follow the map.
	/// </summary>
	public ScrollRect MapScrollRect;
	public ScrollRect MapLabelsScrollRect;
	/// <summary>
	/// Fades in and moves onto the selected button in SelectMission, and fades out on deselection.
	/// </summary>
	public CanvasGroup SelectionImage;
	/// <summary>
	/// Placed over the next area's icon when CheckIfLocationReadyToUnlock finds an unlock pending.
	/// It is hidden again once an unlock window reports success.
	/// </summary>
	public CanvasGroup UnlockedNewLocationBtn;
	/// <summary>
	/// Shown over the newly reached area after an unlock. It fades out when that area is selected.
	/// </summary>
	public CanvasGroup UnlockedNewLocationNotification;
	public RectTransform Clouds;

	[Space(10)]
	public Button PlayBtn;
	
	public TextMeshProUGUI LegendMissionHeader0;
	public TextMeshProUGUI LegendMissionHeader1;

	public Image LegendPortrait;
	/// <summary>
	/// Five portraits per location, looked up as LocationOrder[area / 5] * 5 + area % 5 in
	/// RefreshLegend.
	/// </summary>
	public Sprite[] LocationPortraits;
	
	public CanvasGroup LegendGoalsGroup;
	public Slider LegendLevelGoalSlider;
	public TextMeshProUGUI LegendLevelGoalLabel;
	public ProgressBar LegendMissionGoalProgressBar;
	
	public CanvasGroup LegendOwnedGroup;
	public GameObject LegendOwnedUnderControl;
	public GameObject LegendOwnedUnderAttack;
	public TextMeshProUGUI LegendOwnedUnderAttackBonusLabel;

	public RectTransform TornEdges;

	public CanvasGroup LootCrateContainer;
	public TextMeshProUGUI LootCrateDescription;
	public ProgressBar LootCrateProgressBar;

	public CanvasGroup FreeCrateContainer;
	public TextMeshProUGUI FreeCrateDescription1;
	public TextMeshProUGUI FreeCrateDescription2;
	public GameObject FreeCrateBtn;
	public GameObject FreeCrateAvailableIn;
	public RectTransform FreeCrateTimerGroup;
	public GameObject FreeCrateNotifyMe;

	public CanvasGroup LocationUnderAtackContainer;
	public Button LocationUnderAtackBtn;
	
	public CanvasGroup NavigationCanvasGroup;
	/// <summary>
	/// Shrinks by 280 on the x axis while the legend is open. The legend slides in from an offset
	/// of the same 280.
	/// </summary>
	public RectTransform AreaGroup;
	public RectTransform LegendGroup;

	[Space(10)]
	public ModalWindow DefenseFailed;
	public NewLocationInfo NewLocationInfo;
	public UnlockNewLocation UnlockNewLocation;
	public UnlockExtractionPoint UnlockExtractionPoint;
	public CappedLocationNext CappedLocationNext;
	public LocationUnderAttack LocationUnderAttack;
	public ProgressionWindow ProgressionWindow;
	public TurnOnNotifications TurnOnNotifications;
	public SpecialOfferWindow SpecialOfferWindow;
	public SpecialOfferWidget SpecialOfferWidget;
	public CloudSaveUI CloudSaveUI;
    public ConfirmationWindow QuitWindow;
    public RectTransform PlayButtonAreaTransform;
    public Camera UICamera;
    

    /// <summary>
    /// Its alpha is read to tell whether the legend is fully visible (alpha &gt;= 1). BeforeShow
    /// and the swipe handling depend on that.
    /// </summary>
    CanvasGroup legendGroupCanvasGroup;
	RectMask2D mapMask;

	/// <summary>
	/// Created in the first BeforeShow. Every NewEvent call in this class assumes it exists, so the
	/// screen must be shown before Refresh or the timers run.
	/// </summary>
	UIEventStack uiEventStack;

	/// <summary>
	/// Both tween handles are kept so a new animation can kill the running one instead of two fades
	/// fighting over the same target.
	/// </summary>
	Tween selectionTween;
	Tween legendGroupTween;

	/// <summary>
	/// Handle for the UpdateTimers coroutine, so BeforeShow and AfterHide can stop it and only one
	/// runs at a time.
	/// </summary>
	Coroutine updateTimersCoroutine;

	/// <summary>
	/// Latches to true when the unlock conditions first hold. Only a successful unlock window
	/// clears it.
	/// </summary>
	bool locationReadyToUnlock;
	/// <summary>
	/// Set once the capped-location notice is queued. Nothing here resets it, so that notice is
	/// queued at most once per instance.
	/// </summary>
	bool locationCapReached;
	
	/// <summary>
	/// True from the start of ShowLegend until the hide animation completes, or at once on an
	/// instant hide.
	/// </summary>
	bool isLegendShown;
	/// <summary>
	/// Set by OnPlayBtn. It blocks further selection, Back, Escape and a second Play while the game
	/// scene loads.
	/// </summary>
	bool isStarting;

	void Awake()
	{
		// The legend starts fully transparent, which the alpha test in BeforeShow relies on.
		legendGroupCanvasGroup = LegendGroup.GetComponent<CanvasGroup>();
		legendGroupCanvasGroup.alpha = 0.0f;
		
		mapMask = AreaGroup.GetComponent<RectMask2D>();
	}
	
	void OnDestroy()
	{
		// Releases the sprite references this screen holds.
		LocationPortraits = null;
		
		if (LegendPortrait != null)
			LegendPortrait.sprite = null;
	}

	void Start()
	{
		// The swipe threshold is a share of the screen width. For example, 1080 px * 0.05 gives 54
		// px.
		float width = Screen.width;
		swipeDistanceInPixels = width * swipeDistancePercent;

		// The rect is read before anchorMax moves to the corner. offsetMax is then set from that
		// size, so the edges keep their measured size instead of stretching with the parent.
		Rect rect = TornEdges.rect;
		TornEdges.anchorMax = new Vector2(0.0f, 0.0f);
		TornEdges.offsetMax = rect.size + TornEdges.offsetMin;
	}

	public override void BeforeShow()
	{
		base.BeforeShow();

		if (uiEventStack == null)
			uiEventStack = new UIEventStack();

		// Width is read while the rect is still stretched. The rect is then re-anchored to the
		// left edge with that fixed width and a left-center pivot, so horizontal scrolling works
		// on a fixed-width viewport.
		float width = ((RectTransform)MapScrollRect.transform).rect.width;
		((RectTransform)MapScrollRect.transform).anchorMax = new Vector2(0.0f, 1.0f);
		((RectTransform)MapScrollRect.transform).sizeDelta = new Vector2(width, 0.0f);
		((RectTransform)MapScrollRect.transform).pivot = new Vector2(0.0f, 0.5f);
		((RectTransform)MapScrollRect.transform).anchoredPosition = new Vector2(0.0f, 0.0f);
		
		// A failed defense takes precedence over a completed mission. The flag is cleared so the
		// notice is queued only once.
		if (Player.Instance.DefenseFailed)
		{
			uiEventStack.NewEvent(new MissionFailedEvent(DefenseFailed));
			Player.Instance.DefenseFailed = false;
		}
		else
		if (GameManager.Instance.IsReturningAfterMission)
		{
			uiEventStack.NewEvent(new MissionCompletedEvent(ProgressionWindow));
		}

		// With nothing selected, the reached area is focused with a 0–1 clamp. A selection is
		// focused in legend mode instead.
		if (Player.Instance.SelectedAreaId < 0)
		{
			FocusMission(MissionButtons[Player.Instance.ReachedAreaId], true);
		}
		else
			FocusMission(MissionButtons[Player.Instance.SelectedAreaId], false);

		Clouds.gameObject.SetActive(false);

		// Hides the legend at once if it is out of sync, meaning fully opaque while flagged
		// hidden, or open while an unlock is pending. The selection is dropped with it.
		if (!isLegendShown && legendGroupCanvasGroup.alpha >= 1.0f ||
		    isLegendShown && locationReadyToUnlock) 
		{ 
			HideLegend(true);
			
			SelectionImage.alpha = 0.0f;
			DeselectMission();
		}

		// Restarts the timer coroutine so re-showing never leaves two running.
		if (updateTimersCoroutine != null)
			StopCoroutine(updateTimersCoroutine);
		updateTimersCoroutine = StartCoroutine(UpdateTimers());
		
		// Refresh runs first, so its unlock and capped-location checks push their events before
		// the tutorial, loot crate and offer events.
		Refresh();

		RefreshTutorials();
		RefreshLootCrate();
		RefreshSpecialOffer();

		// Cleared last because RefreshSpecialOffer still reads this flag.
		if (GameManager.Instance.IsReturningAfterMission)
			GameManager.Instance.IsReturningAfterMission = false;
	}

	public override void AfterHide()
	{
		// Stopping the coroutine here keeps the timers and attack checks from running while the
		// screen is hidden.
		base.AfterHide();

		if (updateTimersCoroutine != null)
		{
			StopCoroutine(updateTimersCoroutine);
			updateTimersCoroutine = null;
		}
	}

	/// <summary>
	/// Updates immediately on start, then about once a second (scaled time).
	/// </summary>
	IEnumerator UpdateTimers()
	{
		while (true)
		{
			RefreshFreeCrateTimes();
			RefreshLocationUnderAttackTimes();
			RefreshSpecialOfferTimes();
			
			yield return new WaitForSeconds(1.0f);
		}
	}

	void RefreshFreeCrateTimes()
	{
		// The free crate stays hidden until area 0 has 5 missions. The loot crate panel then moves
		// into its corner, once, on the first frame the crate container is still active.
		if (Player.Instance.ReachedAreaId == 0 &&
		    Player.Instance.AreaLevels[0] < 5)
		{
			if (FreeCrateContainer.gameObject.activeSelf)
			{
				FreeCrateContainer.gameObject.SetActive(false);

				((RectTransform)LootCrateContainer.transform).anchoredPosition =
					new Vector2(20.0f, -20.0f);
			}

			return;
		}
		
		DateTime dateNow = DateTime.Now;
		DateTime dateCrate = Player.Instance.FreeCrateTime;

		// Elapsed time since the last crate is compared with the library's interval in seconds.
		// For example, an interval of 86400 with 20 h elapsed leaves 4 h, shown as 04:00:00.
		TimeSpan diff = dateNow - dateCrate;
		TimeSpan diffCrate = new TimeSpan(0, 0, Player.Instance.LocationLibrary.FreeCrateTime);

		TimeSpan diffNextCrate = diffCrate - diff;

		if (diff >= diffCrate)
		{
			// Runs only on the change to available, so analytics and Save are not repeated every
			// second.
			if (!FreeCrateBtn.activeSelf)
			{
				FreeCrateBtn.SetActive(true);
				FreeCrateAvailableIn.SetActive(false);

				// Reported once per crate cycle. OpenFreeCrate clears the flag for the next cycle.
				if (!Player.Instance.FreeCrateReportedToAnalytics)
				{
					Player.Instance.FreeCrateReportedToAnalytics = true;
					FlurryWrapper.LogDailyCrateAvailable();
					UnityAnalyticsWrapper.LogDailyCrateAvailable();
					Player.Instance.Save();
				}
			}
		}
		else
		{
			FreeCrateBtn.SetActive(false);
			FreeCrateAvailableIn.SetActive(true);

			FreeCrateDescription1.text = "Available in:";
			FreeCrateDescription2.text =
				diffNextCrate.Hours.ToString("D2") + ":" +
				diffNextCrate.Minutes.ToString("D2") + ":" +
				diffNextCrate.Seconds.ToString("D2");
		}
	}

	public void OpenFreeCrate()
	{
		// Opening restarts the countdown from now.
		Player.Instance.FreeCrateTime = DateTime.Now;

		if (TutorialSystem.Instance.TutorialShown &&
		    TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.FreeCrate)
		{
			TutorialSystem.Instance.CompleteTutorialStep();

			// Screens[3] is cast to FreeCrateScreen and is the screen SwitchTo(3) opens.
			FreeCrateScreen freeCrateScreen = (FreeCrateScreen) UISystem.Instance.Screens[3];
			freeCrateScreen.FirstCrateEver = true;
		}

		Player.Instance.FreeCrateReportedToAnalytics = false;
		
		UISystem.Instance.SwitchTo(3);
		AudioManager.Instance.PlayClickSound();
	}

	public void NotifyMe()
	{
		// Refresh runs after the notifications window finishes, so the Notify-me button and timer
		// width reflect the new permission state.
		TurnOnNotifications.Init(() =>
		{
			Refresh();
		});
		
		AudioManager.Instance.PlayClickSound();
	}

	/// <summary>
	/// Once the attack interval has passed, it asks the player to start an attack. A non-negative
	/// result queues an event that can select the attacked area. With no attack running, the
	/// container is hidden.
	/// </summary>
	void RefreshLocationUnderAttackTimes()
	{
		DateTime dateNow = DateTime.Now;
		DateTime dateAttack = Player.Instance.LocationUnderAttackTime;

		TimeSpan diff = dateNow - dateAttack;
		TimeSpan diffLocationUnderAttack = new TimeSpan(0, 0, Player.Instance.LocationLibrary.LocationAttackTime);

		if (diff >= diffLocationUnderAttack)
		{
			if (Player.Instance.AttackLocation() >= 0)
			{
				uiEventStack.NewEvent(new LocationUnderAttackEvent(
					LocationUnderAttack,
					Player.Instance.LocationUnderAttack,
					SelectLocationUnderAttack,
					LocationUnderAtackContainer));
			}
			else
			if (Player.Instance.LocationUnderAttack < 0)
			{
				LocationUnderAtackContainer.gameObject.SetActive(false);
			}
		}
		else
		if (Player.Instance.LocationUnderAttack < 0)
		{
			LocationUnderAtackContainer.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Passed as a callback to the attack event. It toggles the attacked area's button unless that
	/// area is already selected.
	/// </summary>
	public void SelectLocationUnderAttack()
	{
		int attackedLocationId = Player.Instance.LocationUnderAttack;
		if (attackedLocationId >= 0 &&
		    Player.Instance.SelectedAreaId != attackedLocationId)
		{
			MissionButtons[attackedLocationId].ToggleSelect();
		}
	}

	/// <summary>
	/// Re-checks the unlock and cap conditions, then gives each button a type by its position
	/// relative to ReachedAreaId. The Notify-me layout and the legend are updated last.
	/// </summary>
	public void Refresh()
	{
		CheckIfLocationReadyToUnlock();
		CheckIfCappedLocationNext();
		
		int reachedAreaId = Player.Instance.ReachedAreaId;
		int missionButtonsLength = MissionButtons.Length;
		// With 10 buttons and reached area 4, areas 0–3 get type 3, area 4 type 2, area 5 type 1
		// with progress, and 6–9 type 0. The last button gets 1 instead of -1 as its third
		// argument.
		for (int lButtonIter = 0; lButtonIter < missionButtonsLength; lButtonIter++)
		{
			MissionButton missionButton = MissionButtons[lButtonIter];
			if (lButtonIter < reachedAreaId)
			{
				// Owned areas pass 1 when they are the current attack target, otherwise 0.
				bool isUnderAttack = Player.Instance.LocationUnderAttack == lButtonIter;
				missionButton.ChangeType(lButtonIter, 3, isUnderAttack ? 1 : 0, 5, -1.0f, 5.0f);
			}
			else
			if (lButtonIter == reachedAreaId)
			{
				if (lButtonIter == missionButtonsLength - 1)
					missionButton.ChangeType(lButtonIter, 2, 1, 5, -1.0f, 5.0f);
				else
					missionButton.ChangeType(lButtonIter, 2, -1, 5, -1.0f, 5.0f);
			}
			else
			if (lButtonIter == reachedAreaId + 1)
			{
				// The area just past the reached one uses type 4 when it is the last button and
				// type 1 otherwise. With an unlock pending, no progress is passed.
				if (lButtonIter == missionButtonsLength - 1)
				{
					if (locationReadyToUnlock)
						missionButton.ChangeType(lButtonIter, 4, -1, 5, -1.0f, 5.0f);
					else
					{
						// Progress toward the next area is the clamped mission count plus XP
						// within level reachedAreaId. For example, with requirements of 600 and
						// 1000 and CurXP 800, the button gets 200 of 400.
						int areaMissionCount = Mathf.Clamp(Player.Instance.GetAreaLevel(reachedAreaId), 0, MissionsToComplete);
						
						int curLevel = reachedAreaId;
						int prevLevel = curLevel - 1;
						float xp = Player.Instance.CurXP;
						float nextXPReq = Player.Instance.GetXPRequirementForLevel(curLevel);
						float prevXPReq = Player.Instance.GetXPRequirementForLevel(prevLevel);
						float xpInLevel = xp - prevXPReq;
						float xpForLevel = nextXPReq - prevXPReq;
						missionButton.ChangeType(lButtonIter, 4, areaMissionCount,
							MissionsToComplete, xpInLevel, xpForLevel);
					}
				}
				else
				{
					if (locationReadyToUnlock)
						missionButton.ChangeType(lButtonIter, 1, -1, 5, -1.0f, 5.0f);
					else
					{
						int areaMissionCount = Mathf.Clamp(Player.Instance.GetAreaLevel(reachedAreaId), 0, MissionsToComplete);

						int curLevel = reachedAreaId;
						int prevLevel = curLevel - 1;
						float xp = Player.Instance.CurXP;
						float nextXPReq = Player.Instance.GetXPRequirementForLevel(curLevel);
						float prevXPReq = Player.Instance.GetXPRequirementForLevel(prevLevel);
						float xpInLevel = xp - prevXPReq;
						float xpForLevel = nextXPReq - prevXPReq;
						missionButton.ChangeType(lButtonIter, 1, areaMissionCount,
							MissionsToComplete, xpInLevel, xpForLevel);
					}
				}
			}
			else
			{
				if (lButtonIter == missionButtonsLength - 1)
					missionButton.ChangeType(lButtonIter, 0, 1, 5, -1.0f, 5.0f);
				else
					missionButton.ChangeType(lButtonIter, 0, -1, 5, -1.0f, 5.0f);
			}
		}

		// Notify-me shows unless notifications were already suggested and
		// DeviceNotificationsDenied is neither -1 nor 1. The timer group narrows from 190 to 130
		// to make room for it.
		if (!Player.Instance.DeviceNotificationsSuggested ||
		    (Player.Instance.DeviceNotificationsSuggested && 
		     (Player.Instance.DeviceNotificationsDenied == -1 || 
		      Player.Instance.DeviceNotificationsDenied ==  1)))
		{
			FreeCrateNotifyMe.SetActive(true);
			FreeCrateTimerGroup.sizeDelta = new Vector2(130, 50);
		}
		else
		{
			FreeCrateNotifyMe.SetActive(false);
			FreeCrateTimerGroup.sizeDelta = new Vector2(190, 50);
		}

		RefreshLegend();
	}

	/// <summary>
	/// Three finished missions earn a loot crate. The bar is drawn with the full count first, then
	/// the counter resets and an event is queued. Below 3, the text shows how many remain, e.g. 1
	/// gives "Complete 2 missions".
	/// </summary>
	void RefreshLootCrate()
	{
		int nextCrateMissionCount = Player.Instance.NextCrateMissionCount;
		LootCrateProgressBar.SetValues(nextCrateMissionCount);
		
		if (nextCrateMissionCount >= 3)
		{
			Player.Instance.NextCrateMissionCount = 0;
			uiEventStack.NewEvent(new LootCratesEvent(OpenLootCrate));
		}
		else
		{
			int crateMissionsLeft = 3 - nextCrateMissionCount;

			LootCrateDescription.text = "Complete " + crateMissionsLeft + (crateMissionsLeft > 1 ? " missions" : " mission");
			LootCrateDescription.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Screens[4] is the crate screen. Its OnHidden is set to resolve the event so the stack can
	/// move on. The bar is redrawn from the counter, which RefreshLootCrate already reset to 0.
	/// </summary>
	void OpenLootCrate(Action markUIEventAsResolved)
	{
		CrateUnlockScreen crateUnlockScreen = (CrateUnlockScreen)UISystem.Instance.Screens[4];
		crateUnlockScreen.OnHidden = markUIEventAsResolved;
		
		UISystem.Instance.SwitchTo(4);

		int nextCrateMissionCount = Player.Instance.NextCrateMissionCount;
		LootCrateProgressBar.SetValues(nextCrateMissionCount);
	}

	/// <summary>
	/// SpecialOfferShown holds an offer tier: positive while active, negated once expired, 0 before
	/// any offer. The widget is set up while a tier is active, flagged for tier 1 only. New offers
	/// are considered only when returning from a mission.
	/// </summary>
	void RefreshSpecialOffer()
	{
		if (Player.Instance.SpecialOfferShown > 0)
		{
			SpecialOfferWidget.Init(Player.Instance.SpecialOfferShown == 1);
		}
		else
		{
			SpecialOfferWidget.InstaHide();
		}
		
		if (GameManager.Instance.IsReturningAfterMission)
		{
			if (!Player.Instance.IsPayer)
			{
				// offer 1
				if (Player.Instance.AreaLevels[1] == 1)
				{
					if (Purchaser.Instance.IsInitialized())
					{
						bool isStarterPack = UnityEngine.Random.value >= 0.5f;
	
						Player.Instance.SpecialOfferShown = 1;
						Player.Instance.SpecialOfferId = isStarterPack ? 0 : 1;
						Player.Instance.SpecialOfferTime = DateTime.Now;
						Player.Instance.SpecialOfferPurchased = false;

						uiEventStack.NewEvent(new SpecialOfferEvent(ShowSpecialOfferWindow, true));
					}
				}
				else
				// offer 2
				if (Player.Instance.AreaLevels[1] > 1 && 
				    Player.Instance.AreaLevels[5] < 7 &&
				    Player.Instance.SpecialOfferShown < 1 && Player.Instance.SpecialOfferShown > -1 &&
				    Purchaser.Instance.IsInitialized())
				{
					bool isStarterPack = UnityEngine.Random.value >= 0.5f;

					Player.Instance.SpecialOfferShown = 1;
					Player.Instance.SpecialOfferId = isStarterPack ? 0 : 1;
					Player.Instance.SpecialOfferTime = DateTime.Now;
					Player.Instance.SpecialOfferPurchased = false;

					uiEventStack.NewEvent(new SpecialOfferEvent(ShowSpecialOfferWindow, true));
				}
			}
			
			// offer 3
			if (Player.Instance.AreaLevels[5] == 7)
			{
				if (Purchaser.Instance.IsInitialized())
				{
					bool isStarterPack = Player.Instance.IsPayer;

					Player.Instance.SpecialOfferShown = 2;
					Player.Instance.SpecialOfferId = isStarterPack ? 0 : 1;
					Player.Instance.SpecialOfferTime = DateTime.Now;
					Player.Instance.SpecialOfferPurchased = false;
	
					uiEventStack.NewEvent(new SpecialOfferEvent(ShowSpecialOfferWindow, false));
				}
			}
			else
			// offer 4
			if (Player.Instance.AreaLevels[5] > 7 && Player.Instance.AreaLevels[10] < 7 && 
			    Player.Instance.SpecialOfferShown < 2 && Player.Instance.SpecialOfferShown > -2 &&
			    Purchaser.Instance.IsInitialized())
			{
				bool isStarterPack = Player.Instance.IsPayer;

				Player.Instance.SpecialOfferShown = 2;
				Player.Instance.SpecialOfferId = isStarterPack ? 0 : 1;
				Player.Instance.SpecialOfferTime = DateTime.Now;
				Player.Instance.SpecialOfferPurchased = false;

				uiEventStack.NewEvent(new SpecialOfferEvent(ShowSpecialOfferWindow, false));
			}
			
			// offer 5
			if (Player.Instance.AreaLevels[10] == 7)
			{
				if (Purchaser.Instance.IsInitialized())
				{
					bool isStarterPack = Player.Instance.IsPayer;

					Player.Instance.SpecialOfferShown = 3;
					Player.Instance.SpecialOfferId = isStarterPack ? 0 : 1;
					Player.Instance.SpecialOfferTime = DateTime.Now;
					Player.Instance.SpecialOfferPurchased = false;
	
					uiEventStack.NewEvent(new SpecialOfferEvent(ShowSpecialOfferWindow, false));
				}
			}
			else
			// offer 6
			if (Player.Instance.AreaLevels[10] > 7 && Player.Instance.AreaLevels[15] < 7 && 
			    Player.Instance.SpecialOfferShown < 3 && Player.Instance.SpecialOfferShown > -3 &&
			    Purchaser.Instance.IsInitialized())
			{
				bool isStarterPack = Player.Instance.IsPayer;

				Player.Instance.SpecialOfferShown = 3;
				Player.Instance.SpecialOfferId = isStarterPack ? 0 : 1;
				Player.Instance.SpecialOfferTime = DateTime.Now;
				Player.Instance.SpecialOfferPurchased = false;

				uiEventStack.NewEvent(new SpecialOfferEvent(ShowSpecialOfferWindow, false));
			}
			
			// offer 7
			if (Player.Instance.AreaLevels[15] == 7)
			{
				if (Purchaser.Instance.IsInitialized())
				{
					bool isStarterPack = Player.Instance.IsPayer;

					Player.Instance.SpecialOfferShown = 4;
					Player.Instance.SpecialOfferId = isStarterPack ? 0 : 1;
					Player.Instance.SpecialOfferTime = DateTime.Now;
					Player.Instance.SpecialOfferPurchased = false;
	
					uiEventStack.NewEvent(new SpecialOfferEvent(ShowSpecialOfferWindow, false));
				}
			}
			else
			// offer 8
			if (Player.Instance.AreaLevels[15] > 7 && Player.Instance.AreaLevels[20] < 7 && 
			    Player.Instance.SpecialOfferShown < 4 && Player.Instance.SpecialOfferShown > -4 &&
			    Purchaser.Instance.IsInitialized())
			{
				bool isStarterPack = Player.Instance.IsPayer;

				Player.Instance.SpecialOfferShown = 4;
				Player.Instance.SpecialOfferId = isStarterPack ? 0 : 1;
				Player.Instance.SpecialOfferTime = DateTime.Now;
				Player.Instance.SpecialOfferPurchased = false;

				uiEventStack.NewEvent(new SpecialOfferEvent(ShowSpecialOfferWindow, false));
			}
			
			// offer 9
			if (Player.Instance.AreaLevels[20] == 7)
			{
				if (Purchaser.Instance.IsInitialized())
				{
					bool isStarterPack = Player.Instance.IsPayer;

					Player.Instance.SpecialOfferShown = 5;
					Player.Instance.SpecialOfferId = isStarterPack ? 0 : 1;
					Player.Instance.SpecialOfferTime = DateTime.Now;
					Player.Instance.SpecialOfferPurchased = false;
	
					uiEventStack.NewEvent(new SpecialOfferEvent(ShowSpecialOfferWindow, false));
				}
			}
			else
			// offer 10
			if (Player.Instance.AreaLevels[20] > 7 && Player.Instance.AreaLevels[25] < 7 && 
			    Player.Instance.SpecialOfferShown < 5 && Player.Instance.SpecialOfferShown > -5 &&
			    Purchaser.Instance.IsInitialized())
			{
				bool isStarterPack = Player.Instance.IsPayer;

				Player.Instance.SpecialOfferShown = 5;
				Player.Instance.SpecialOfferId = isStarterPack ? 0 : 1;
				Player.Instance.SpecialOfferTime = DateTime.Now;
				Player.Instance.SpecialOfferPurchased = false;

				uiEventStack.NewEvent(new SpecialOfferEvent(ShowSpecialOfferWindow, false));
			}
		}
	}

	/// <summary>
	/// Event callback. The window gets the callback that marks the event resolved, and the widget
	/// is set up for the same pack.
	/// </summary>
	void ShowSpecialOfferWindow(bool isStarterPack, Action onUIEventResolved)
	{
		SpecialOfferWindow.Init(isStarterPack, true, onUIEventResolved);
		SpecialOfferWidget.Init(isStarterPack);
	}

	/// <summary>
	/// Tier 1 lasts 48 hours and later tiers 20 minutes, measured from SpecialOfferTime. On expiry
	/// the tier is negated and saved. Once negative, each tick shows the purchased or timed-out
	/// state.
	/// </summary>
	void RefreshSpecialOfferTimes()
	{
		if (Player.Instance.SpecialOfferShown > 0)
		{
			int specTipe = Player.Instance.SpecialOfferShown;
			
			DateTime dateNow = DateTime.Now;
			TimeSpan diff = dateNow - Player.Instance.SpecialOfferTime;
			TimeSpan diffSpecialOffer = specTipe < 2 ? new TimeSpan(0, 48, 0, 0) : new TimeSpan(0, 0, 20, 0);
			TimeSpan diffNextCrate = diffSpecialOffer - diff;

			if (diff > diffSpecialOffer)
			{
				if (Player.Instance.SpecialOfferShown > 0)
					Player.Instance.SpecialOfferShown = -Player.Instance.SpecialOfferShown;

				SetSpecialOfferTimedOut();
				Player.Instance.Save();
			}
			else
			{
				// Whole days are folded into the hours, so a fresh 48-hour offer shows 47:59:59
				// rather than wrapping to 23.
				int hoursCrate = diffNextCrate.Hours;
				if (diffNextCrate.Days > 0)
					hoursCrate += diffNextCrate.Days * 24;

				string remainingTime =
					hoursCrate.ToString("D2") + ":" +
					diffNextCrate.Minutes.ToString("D2") + ":" +
					diffNextCrate.Seconds.ToString("D2");
					
				SpecialOfferWidget.UpdateTimer(remainingTime);
			}
		}
		else
		if (Player.Instance.SpecialOfferShown < 0 && Player.Instance.SpecialOfferPurchased)
		{
			SetSpecialOfferPurchased();
		}
		else
		if (Player.Instance.SpecialOfferShown < 0)
		{
			SetSpecialOfferTimedOut();
		}
	}

	void SetSpecialOfferTimedOut()
	{
		// The widget is only switched once. After it reports deactivated, later ticks leave it
		// alone.
		if (!SpecialOfferWidget.IsDeactivated)
		{
			SpecialOfferWidget.SetTimedOut();
		}
	}
	
	void SetSpecialOfferPurchased()
	{
		if (!SpecialOfferWidget.IsDeactivated)
		{
			SpecialOfferWidget.SetPurchased();
		}
	}

	/// <summary>
	/// While an offer is active, tapping the widget reopens the offer window. Otherwise the tap
	/// dismisses the widget.
	/// </summary>
	public void OnSpecialOfferWidget()
	{
		if (Player.Instance.SpecialOfferShown > 0)
		{
			SpecialOfferWindow.Init(true, false);
			AudioManager.Instance.PlayClickSound();
		}
		else
		{
			SpecialOfferWidget.Hide();
			AudioManager.Instance.PlayClickSound();
		}
	}

	/// <summary>
	/// An unlock is ready when the reached area is within MaxAreaId, CurLevel is at least
	/// reachedAreaId + 1, and the reached area has 10 missions. For example, reached 2, level 3 and
	/// AreaLevels[2] = 10 qualify. MissionButtons must have an entry at reachedAreaId + 1.
	/// </summary>
	public void CheckIfLocationReadyToUnlock()
	{
		if (locationReadyToUnlock) return;

		int reachedAreaId = Player.Instance.ReachedAreaId;
		if (reachedAreaId > Player.Instance.MaxAreaId)
			return;

		int nextAreaId = reachedAreaId + 1;
		if (Player.Instance.CurLevel < nextAreaId || Player.Instance.AreaLevels[reachedAreaId] < MissionsToComplete)
			return;

		locationReadyToUnlock = true;
		
		UnlockedNewLocationBtn.gameObject.SetActive(true);
		UnlockedNewLocationBtn.transform.position = MissionButtons[Player.Instance.ReachedAreaId + 1].IconImage.transform.position;
		
		uiEventStack.NewEvent(new LocationReadyToUnlockEvent(MarkLocationReadyToUnlock));
	}

	/// <summary>
	/// Runs when the queued event is handled and repeats the readiness test, since state may have
	/// changed while it waited. The local flag shadows the field. If the unlock is no longer ready,
	/// the event is resolved at once so the stack is not blocked.
	/// </summary>
	void MarkLocationReadyToUnlock(Action markEventResolved)
	{
		bool locationReadyToUnlock = true;

		int reachedAreaId = Player.Instance.ReachedAreaId;
		if (reachedAreaId > Player.Instance.MaxAreaId)
			locationReadyToUnlock = false;

		int nextAreaId = reachedAreaId + 1;
		if (Player.Instance.CurLevel < nextAreaId || Player.Instance.AreaLevels[reachedAreaId] < MissionsToComplete)
			locationReadyToUnlock = false;

		if (locationReadyToUnlock)
		{
			FocusMission(MissionButtons[Player.Instance.ReachedAreaId], true);

			// The last area opens the extraction point window. Earlier areas open the new location
			// window.
			if (Player.Instance.ReachedAreaId < Player.Instance.MaxAreaId)
			{
				UnlockNewLocation.Init(true, OnNewLocationHidden, markEventResolved);
			}
			else
			{
				UnlockExtractionPoint.Init(true, OnExtractionPointHidden, markEventResolved);
			}
		}
		else
        {
            markEventResolved?.Invoke();
		}
	}

	/// <summary>
	/// With an unlock pending, the matching unlock window reopens without an event callback.
	/// Otherwise only the info window is shown.
	/// </summary>
	public void NewLocationInfoBtn(bool isFinalMission, bool isCapped)
	{
		if (locationReadyToUnlock)
		{
			if (Player.Instance.ReachedAreaId < Player.Instance.MaxAreaId)
			{
				UnlockNewLocation.Init(false, OnNewLocationHidden);
			}
			else
			{
				UnlockExtractionPoint.Init(false, OnExtractionPointHidden);
			}
		}
		else
		{
			NewLocationInfo.Init(null, null, isFinalMission, isCapped);
		}
	}
	
	void OnNewLocationHidden()
	{
		// Only a completed unlock clears the pending state. The notification is placed over the
		// icon of whatever ReachedAreaId is after Refresh.
		if (UnlockNewLocation.Unlocked)
		{
			UnlockedNewLocationBtn.gameObject.SetActive(false);
			locationReadyToUnlock = false;

			Refresh();

			if (Player.Instance.ReachedAreaId <= Player.Instance.MaxAreaId)
			{
				UnlockedNewLocationNotification.gameObject.SetActive(true);
				UnlockedNewLocationNotification.transform.position =
					MissionButtons[Player.Instance.ReachedAreaId]
						.IconImage.transform.position;
				UnlockedNewLocationNotification.DOFade(1.0f, 0.25f);
			}
		}
	}
	
	void OnExtractionPointHidden()
	{
		if (UnlockExtractionPoint.Unlocked)
		{
			UnlockedNewLocationBtn.gameObject.SetActive(false);
			locationReadyToUnlock = false;

			Refresh();
		}
	}

	/// <summary>
	/// CappedAreaId below 0 means no cap. The notice is queued when the next area reaches the cap
	/// and the notice has not been shown for this cap. The current level, next-level XP and mission
	/// count must also be met. For example, reached 4, cap 5 and notice 0 pass the first test.
	/// </summary>
	void CheckIfCappedLocationNext()
	{
		if (locationCapReached) return;

		if (Player.Instance.CappedAreaId < 0) return;
			
		int reachedAreaId = Player.Instance.ReachedAreaId;
		int cappedAreaId = Player.Instance.CappedAreaId;
		if (reachedAreaId + 1 >= cappedAreaId &&
		    Player.Instance.CappedAreaNotificationShown < cappedAreaId)
		{
			bool isCurLevelReached = Player.Instance.CurLevel >= reachedAreaId;
			bool isCurXPReached = Player.Instance.CurXP >= Player.Instance.GetNextXPRequirement(0);
			bool isCurAreaLevelReached = 
				Player.Instance.AreaLevels[reachedAreaId] >= MissionsToComplete;
			if (isCurLevelReached && isCurXPReached && isCurAreaLevelReached)
			{
				locationCapReached = true;
				uiEventStack.NewEvent(new CappedLocationNextEvent(ShowCappedLocationNext));
			}
		}
	}

	void ShowCappedLocationNext(Action markEventResolved)
	{
		// Re-tested at display time. Storing reachedAreaId + 1 and saving keeps the notice from
		// repeating in later sessions.
		if (Player.Instance.CappedAreaNotificationShown < Player.Instance.CappedAreaId)
		{
			Player.Instance.CappedAreaNotificationShown = Player.Instance.ReachedAreaId + 1;
			Player.Instance.Save();
			
			CappedLocationNext.Init(markEventResolved);
		}
		else
		{
			markEventResolved?.Invoke();
		}
	}

	/// <summary>
	/// A tutorial is queued only while its progress is 0, keyed to area 0 mission counts: 1 for
	/// progression, 2 for weapon upgrade, 4 for challenges, 5 for free crate. Weapon purchase is
	/// keyed to affording WeaponPurchaseCost[1]. These checks run on every show.
	/// </summary>
	void RefreshTutorials()
	{
		if (Player.Instance.ReachedAreaId == 0 && Player.Instance.AreaLevels[0] == 1)
		{
			int tutorialProgress = Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.Progression];
			if (tutorialProgress == 0)
			{
				uiEventStack.NewEvent(new TutorialEvent(TutorialSystem.TutorialType.Progression, DisableMapScrollDuringTutorial, EnableMapScrollAfterTutorial));
			}
		}

		if (Player.Instance.ReachedAreaId == 0 && Player.Instance.AreaLevels[0] == 2)
		{
			int tutorialProgress = Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.WeaponUpgrade];
			if (tutorialProgress == 0)
			{
				uiEventStack.NewEvent(new TutorialEvent(TutorialSystem.TutorialType.WeaponUpgrade, DisableMapScrollDuringTutorial, EnableMapScrollAfterTutorial));
			}
		}

		int weaponPurchasePrice = ProgressionBalance.Instance.WeaponPurchaseCost[1];
		if (Player.Instance.HardCurrency >= weaponPurchasePrice)
		{
			int tutorialProgress = Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.WeaponPurchase];
			if (tutorialProgress == 0)
			{
				uiEventStack.NewEvent(new TutorialEvent(TutorialSystem.TutorialType.WeaponPurchase, DisableMapScrollDuringTutorial, EnableMapScrollAfterTutorial));
			}
		}

		if (Player.Instance.ReachedAreaId == 0 && Player.Instance.AreaLevels[0] == 4)
		{
			int tutorialProgress = Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.Challenges];
			if (tutorialProgress == 0)
			{
				uiEventStack.NewEvent(new TutorialEvent(TutorialSystem.TutorialType.Challenges, null, null));
			}
		}
		
		if (Player.Instance.ReachedAreaId == 0 && Player.Instance.AreaLevels[0] == 5)
		{
			int tutorialProgress = Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.FreeCrate];
			if (tutorialProgress == 0)
			{
				// MinValue makes the crate due at once, so the button is showing before the free
				// crate tutorial points at it.
				Player.Instance.FreeCrateTime = DateTime.MinValue;
				RefreshFreeCrateTimes();

				uiEventStack.NewEvent(new TutorialEvent(TutorialSystem.TutorialType.FreeCrate, null, null));
			}
		}
	}
	
	/// <summary>
	/// Passed as start and end callbacks to some tutorial events, so the map cannot scroll while a
	/// tutorial highlights it.
	/// </summary>
	void DisableMapScrollDuringTutorial()
	{
		MapScrollRect.enabled = false;
	}

	void EnableMapScrollAfterTutorial()
	{
		MapScrollRect.enabled = true;
	}

	/// <summary>
	/// The button is found by reference. A button not in the array yields -1, which hides the
	/// legend. Refresh runs after SelectedAreaId changes so the buttons reflect it. Selection also
	/// advances the listed tutorial steps.
	/// </summary>
	public void SelectMission(MissionButton missionButton)
	{
		if (isStarting) return;
		
		int missionButtonId = -1;
		int missionButtonsLength = MissionButtons.Length;
		for (int lButtonIter = 0; lButtonIter < missionButtonsLength; lButtonIter++)
		{
			if (MissionButtons[lButtonIter] == missionButton)
			{
				missionButtonId = lButtonIter;
				break;
			}
		}

		Player.Instance.SelectedAreaId = missionButtonId;

		Refresh();

		if (missionButtonId >= 0)
		{
			ShowLegend();
			FocusMission(missionButton);

			if (selectionTween != null)
				selectionTween.Kill();
			
			selectionTween = SelectionImage.DOFade(1.0f, 0.25f);
			SelectionImage.transform.DOLocalMove(missionButton.transform.localPosition, 0.25f);
			
			if (missionButtonId == Player.Instance.ReachedAreaId)
			{
				if (UnlockedNewLocationNotification.gameObject.activeSelf)
				{
					UnlockedNewLocationNotification.DOFade(0.0f, 0.25f)
						.OnComplete(() =>
						{
							UnlockedNewLocationNotification.gameObject.SetActive(false);
						});
				}
			}
		}
		else
		{
			HideLegend();
		
			if (selectionTween != null)
				selectionTween.Kill();
		
			selectionTween = SelectionImage.DOFade(0.0f, 0.25f);
		}

		if (TutorialSystem.Instance.TutorialShown)
		{
			if ((TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.Progression &&
			     TutorialSystem.Instance.CurStep == 1) ||
			    (TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponUpgrade &&
			     TutorialSystem.Instance.CurStep == 6) ||
			    (TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponPurchase &&
			     TutorialSystem.Instance.CurStep == 7))
			{
				TutorialSystem.Instance.CompleteTutorialStep(true);
			}
		}
	}
	
	public void DeselectMission()
	{
		// Deselection goes through the selected button's ToggleSelect rather than setting
		// SelectedAreaId here.
		if (MissionButton.CurrentlySelected != null)
			MissionButton.CurrentlySelected.ToggleSelect();
	}

	public void SelectMissionAreaNotAvailable()
	{
		LegendMissionHeader0.text = "No mission selected";
		
		Refresh();
	}

	/// <summary>
	/// Fills the legend for the selected area. Owned areas show control or attack status and the
	/// attack reward, indexed by ReachedAreaIdSafe. The reached area shows mission and XP goals.
	/// Areas further on leave both groups unchanged.
	/// </summary>
	public void RefreshLegend()
	{
		int reachedAreaId = Player.Instance.ReachedAreaId;
		int reachedAreaIdSafe = Player.Instance.ReachedAreaIdSafe;

		int selectedAreaId = Player.Instance.SelectedAreaId;
		if (selectedAreaId >= 0)
		{
			int curLevel = Player.Instance.GetAreaLevel(selectedAreaId);

			LegendMissionHeader0.text = LocationLibrary.Instance.CurrentLocation.Name;
			LegendMissionHeader1.text = "Mission " + (curLevel + 1);

			// Area 7 maps to location 1, mission 2, so the portrait index is LocationOrder[1] * 5
			// + 2.
			int locationId = selectedAreaId/5;
			int missionId = selectedAreaId % 5;
			LegendPortrait.sprite = LocationPortraits[LocationLibrary.Instance.LocationOrder[locationId] * 5 + missionId];
			
			int curAreaId = Player.Instance.ReachedAreaId;
			
			if (selectedAreaId < curAreaId)
			{
				if (LegendGoalsGroup.gameObject.activeSelf)
				{
					LegendGoalsGroup.DOKill();
					LegendGoalsGroup.DOFade(0.0f, 0.25f)
						.OnComplete(() =>
						{
							LegendGoalsGroup.gameObject.SetActive(false);
						});
				}

				if (!LegendOwnedGroup.gameObject.activeSelf)
				{
					LegendOwnedGroup.alpha = 0.0f;
					LegendOwnedGroup.gameObject.SetActive(true);
					
					LegendOwnedGroup.DOKill();
					LegendOwnedGroup.DOFade(1.0f, 0.25f);
				}

				bool isUnderAttack = Player.Instance.LocationUnderAttack == selectedAreaId;
				if (isUnderAttack)
				{
					LegendOwnedUnderControl.SetActive(false);
					LegendOwnedUnderAttack.SetActive(true);
				}
				else
				{
					LegendOwnedUnderControl.SetActive(true);
					LegendOwnedUnderAttack.SetActive(false);
				}

				LegendOwnedUnderAttackBonusLabel.text = 
					"Reward:\n" + 
					"<sprite=\"Icons\" name=\"Currency_XP\"> " +
					Mathf.RoundToInt(ProgressionBalance.Instance.LocationUnderAttackXPGain[reachedAreaIdSafe]) + ", " +
					"<sprite=\"Icons\" name=\"Currency_Soft\"> " +
					Mathf.RoundToInt(ProgressionBalance.Instance.LocationUnderAttackSCGain[reachedAreaIdSafe]);
			}
			else
			if (selectedAreaId == curAreaId)
			{
				if (LegendOwnedGroup.gameObject.activeSelf)
				{
					LegendOwnedGroup.DOKill();
					LegendOwnedGroup.DOFade(0.0f, 0.25f)
					    .OnComplete(() =>
					    {
						    LegendOwnedGroup.gameObject.SetActive(false);
					    });
				}
				
				if (!LegendGoalsGroup.gameObject.activeSelf)
				{
					LegendGoalsGroup.alpha = 0.0f;
					LegendGoalsGroup.gameObject.SetActive(true);
					
					LegendGoalsGroup.DOKill();
					LegendGoalsGroup.DOFade(1.0f, 0.25f);
				}
	
				// With requirements of 600 and 1000 and 800 XP, the label reads 200/400 and the
				// slider 0.5. Both values are clamped so overflow never exceeds the bar.
				int areaMissionCount = Mathf.Clamp(Player.Instance.GetAreaLevel(selectedAreaId), 0, MissionsToComplete);
			    
				curLevel = selectedAreaId;
				int prevLevel = curLevel - 1;
				float xp = Player.Instance.CurXP;
				float nextXPReq = Player.Instance.GetXPRequirementForLevel(curLevel);
				float prevXPReq = Player.Instance.GetXPRequirementForLevel(prevLevel);
			    
				LegendMissionGoalProgressBar.SetValues(areaMissionCount);
				LegendLevelGoalLabel.text = Mathf.RoundToInt(Mathf.Clamp(xp - prevXPReq, 0.0f, nextXPReq - prevXPReq)) + 
					"/" + Mathf.RoundToInt(nextXPReq - prevXPReq);
				LegendLevelGoalSlider.value = Mathf.Clamp01((xp - prevXPReq) / (nextXPReq - prevXPReq));
			}
		}
	}
	
	/// <summary>
	/// Converts the button's x into a normalized scroll position that centers it in the width left
	/// of a 280-unit label area. For example, x = 1500, viewport 1280 and content 3000 give (1500 -
	/// 500) / 1720 ≈ 0.58.
	/// </summary>
	void FocusMission(MissionButton btn, bool leaveElastic = false)
	{
		Vector2 missionButtonPos = ((RectTransform)btn.transform).anchoredPosition;
		
		float labelWidth = 280.0f;
		float scrollWidth = MapScrollRect.content.rect.width;
		float viewportWidth = ((RectTransform)transform).rect.width;

		float weightedWidth = missionButtonPos.x - (viewportWidth - labelWidth) * 0.5f;
		float focusPos = (weightedWidth)/(scrollWidth - viewportWidth);
		if (!leaveElastic)
		{
			// In legend mode the clamp allows up to 1 + 280 / content width, so the last areas can
			// scroll beside the open legend. Movement is unrestricted until HideLegend clamps it
			// again.
			focusPos = Mathf.Clamp(focusPos, 0.0f, 1.0f + labelWidth/scrollWidth);
			MapScrollRect.movementType = ScrollRect.MovementType.Unrestricted;
		}
		else
		{
			focusPos = Mathf.Clamp(focusPos, 0.0f, 1.0f);
		}
		
		MapScrollRect.DOHorizontalNormalizedPos(focusPos, 0.25f);
	}

	public void OnPlayBtn()
	{
		// Ignored while already starting or with no selection. Saving happens before the scene
		// change.
		if (isStarting || Player.Instance.SelectedAreaId < 0) return;

		isStarting = true;
		Player.Instance.Save();

		int selectedAreaId = Player.Instance.SelectedAreaId;
		// Integer Random.Range excludes its upper bound and yields 0 here, so the variant is the
		// area level modulo 3. For example, level 7 gives 1.
		int sceneVariant = (Player.Instance.GetAreaLevel(selectedAreaId) + UnityEngine.Random.Range(0, 1)) % 3;
		if (Player.Instance.GetAreaLevel(selectedAreaId) == 0)
			sceneVariant = 0;
		if (Player.Instance.GetAreaLevel(selectedAreaId) == 1)
			sceneVariant = 1;
		if (Player.Instance.GetAreaLevel(selectedAreaId) == 2)
			sceneVariant = 2;
		Player.Instance.LastSceneVariant = sceneVariant;
		Player.Instance.LastAreaId = selectedAreaId;
		
		AudioManager.Instance.PlayClickSound();

		if (TutorialSystem.Instance.TutorialShown)
		{
			if ((TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.Progression &&
			     TutorialSystem.Instance.CurStep == 2) ||
			    (TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponUpgrade &&
			     TutorialSystem.Instance.CurStep == 7) ||
			    (TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponPurchase &&
			     TutorialSystem.Instance.CurStep == 8))
			{
				TutorialSystem.Instance.CompleteTutorialStep(true);
			}
		}

		if (AdManager.Instance.ForceInterstitials)
		{
			// Preload interstitial for later use
			AdManager.Instance.ForceLoadInterstitial();
		}

		UISystem.Instance.FadeToGame("Area2D", "Game");
	}

	public void BackBtn()
	{
		if (isStarting) return;
		DeselectMission();
	}
	
	public static void DebugOpenSupplyCrate()
	{
		CrateUnlockScreen crateUnlockScreen = (CrateUnlockScreen)UISystem.Instance.Screens[4];
		crateUnlockScreen.OnHidden = null;
		
		UISystem.Instance.SwitchTo(4);
	}

	public static void DebugOpenFreeCrate()
	{
		UISystem.Instance.SwitchTo(3);
	}

	public void DebugClearUIEventStack()
	{
		uiEventStack.ClearStack();
	}
	
	#region Input

	/// <summary>
	/// Recomputed every frame. While any listed window is visible, swipes and Escape are ignored.
	/// </summary>
	bool modalWindowOnTop;

	/// <summary>
	/// -1 means no touch is being tracked.
	/// </summary>
	int touchId = -1;
	public float swipeDistancePercent = 0.05f;
	Vector2 startPosition;
	bool isMouseDown;
	float swipeDistanceInPixels;

	protected override void Update()
	{
		if (TutorialSystem.Instance.TutorialShownCritical ||
		    ProgressionWindow.Visible ||
		    NewLocationInfo.Visible ||
		    UnlockNewLocation.Visible ||
		    UnlockExtractionPoint.Visible ||
		    CappedLocationNext.Visible ||
		    LocationUnderAttack.Visible ||
		    TurnOnNotifications.Visible ||
		    DefenseFailed.Visible ||
		    QuitWindow.Visible ||
		    SpecialOfferWindow.Visible ||
			((BaseScreen)screenReference).StatsBar.HealthMoraleMoneyInfo.Visible)
			modalWindowOnTop = true;
		else
			modalWindowOnTop = false;

		if (!modalWindowOnTop && !isStarting && Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape first closes an open selection. Only with nothing selected does it ask to
			// quit.
			if (Player.Instance.SelectedAreaId >= 0)
			{
				DeselectMission();
			}
			else
			{
				AudioManager.Instance.PlayClickSound();
				QuitWindow.Init("Are you sure you want to exit?", string.Empty, "Yes", "No", () =>
				{
					Application.Quit();
				}, () =>
				{
					QuitWindow.Hide();
				});
			}
		}

		if (modalWindowOnTop)
		{
			// Dropping the tracked touch means a swipe never carries over from behind a closing
			// window.
			touchId = -1;
			return;
		}

		Touch[] touches = Input.touches;
		
		// With no touch tracked, the first newly began touch outside the play button area is
		// adopted.
		if (touchId < 0)
		{
			int touchesLength = touches.Length;
			for (int iter = 0; iter < touchesLength; iter++)
			{
				if (touches[iter].phase == TouchPhase.Began)
				{
					// The touch's own position is checked, which keeps swipes from starting on
					// the play button.
					bool isInButton = RectTransformUtility.RectangleContainsScreenPoint(
						PlayButtonAreaTransform,
						touches[iter].position,
						UICamera);
					
					// Only allow from outside play button
					if (!isInButton)
					{
						touchId = touches[iter].fingerId;
						startPosition = touches[iter].position;
						break;
					}
				}
			}
		}
		else
		{
			int touchesLength = touches.Length;
			for (int iter = 0; iter < touchesLength; iter++)
			{
				if (touches[iter].fingerId == touchId)
				{
					if (touches[iter].phase == TouchPhase.Canceled ||
					    touches[iter].phase == TouchPhase.Ended)
					{
						touchId = -1;
					}
					else
					{
						// Horizontal movement beyond 2 px closes a fully visible legend. Passing
						// the width-based threshold, about 54 px on a 1080-px-wide screen, ends
						// tracking.
						Vector2 distance = touches[iter].position - startPosition;
						if (distance.x > 2.0f)
						{
							if (isLegendShown)
							if (legendGroupCanvasGroup.alpha >= 1.0f)
								BackBtn();
							
							if (distance.x > swipeDistanceInPixels)
							{
								touchId = -1;
							}
						}
						else
						if (distance.x < -2.0f)
						{
							if (isLegendShown)
							if (legendGroupCanvasGroup.alpha >= 1.0f)
								BackBtn();
							
							if (distance.x < -swipeDistanceInPixels)
							{
								touchId = -1;
							}
						}

						// A vertical swipe beyond the same threshold switches tabs. Upward
						// movement (positive y) goes to the next tab, downward to the previous.
						if (distance.y > swipeDistanceInPixels)
						{
							BaseScreen.Instance.NextTab();
							touchId = -1;
						}
						else
						if (distance.y < -swipeDistanceInPixels)
						{
							BaseScreen.Instance.PrevTab();
							touchId = -1;
						}
					}
				}
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Legend text is filled before the panel slides in. Play becomes interactable only when the
	/// slide completes, in OnLegendShown.
	/// </summary>
	public void ShowLegend()
	{
		RefreshLegend();

		isLegendShown = true;
		isMouseDown = false;

		NavigationCanvasGroup.DOFade(0.0f, 0.25f);
		AreaGroup.DOSizeDelta(new Vector2(-280.0f, 0.0f), 0.25f);
		
		LegendGroup.gameObject.SetActive(true);
		
		if (legendGroupTween != null)
			legendGroupTween.Kill();
		
		legendGroupTween = LegendGroup.DOAnchorPos(new Vector2(0.0f, 0.0f), 0.25f)
			.OnComplete(OnLegendShown);
		
		legendGroupCanvasGroup.DOFade(1.0f, 0.25f).SetEase(Ease.InQuad);
	}

	void OnLegendShown()
	{
		PlayBtn.interactable = true;
		
		NavigationCanvasGroup.gameObject.SetActive(false);
	}

	/// <summary>
	/// The animated path leaves isLegendShown true until OnLegendHidden. The instant path resets
	/// every value at once. Play is disabled in both paths, and the map returns to clamped
	/// scrolling that FocusMission may have made unrestricted.
	/// </summary>
	public void HideLegend(bool instant = false)
	{
		if (!instant)
		{
			NavigationCanvasGroup.gameObject.SetActive(true);
			NavigationCanvasGroup.DOFade(1.0f, 0.25f);
			AreaGroup.DOSizeDelta(new Vector2(0.0f, 0.0f), 0.25f);
			
			if (legendGroupTween != null)
				legendGroupTween.Kill();
			
			legendGroupTween = LegendGroup.DOAnchorPos(new Vector2(280.0f, 0.0f), 0.25f)
				.OnComplete(OnLegendHidden);
		
			legendGroupCanvasGroup.DOFade(0.0f, 0.25f).SetEase(Ease.OutQuart);
		}
		else
		{
			NavigationCanvasGroup.gameObject.SetActive(true);
			NavigationCanvasGroup.alpha = 1.0f;
			AreaGroup.sizeDelta = Vector2.zero;
			LegendGroup.anchoredPosition = new Vector2(280.0f, 0.0f);
			legendGroupCanvasGroup.alpha = 0.0f;
			LegendGroup.gameObject.SetActive(false);
			isLegendShown = false;
		}
		
		PlayBtn.interactable = false;

		// Fetched again if missing, since the mask is enabled here right after.
		if (mapMask == null)
		{
			mapMask = AreaGroup.GetComponent<RectMask2D>();
		}
		mapMask.enabled = false;
		mapMask.enabled = true;
		MapScrollRect.movementType = ScrollRect.MovementType.Clamped;
	}

	void OnLegendHidden()
	{
		isLegendShown = false;
		LegendGroup.gameObject.SetActive(false);
	}

	/// <summary>
	/// Both rects are synced by normalized position, so labels line up only while both contents
	/// scroll in the same proportion.
	/// </summary>
	public void OnMapScrolled(Vector2 value)
	{
		MapLabelsScrollRect.horizontalNormalizedPosition = MapScrollRect.horizontalNormalizedPosition;
	}
}

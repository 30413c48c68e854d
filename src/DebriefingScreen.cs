/*
 * Runs the end-of-mission debriefing screen. BeforeShow pauses the game, eases time to a stop,
 * works out whether the player has passed the last area or hit an XP cap, and hides every panel.
 * AfterShow then runs StartSequence, a timed chain of tweens that reveals the round reward, the
 * weapon upgrade nearest to being affordable, the XP or level progress and an optional rewarded-ad
 * button. Every tween carries the id "debriefing", so SkipSequence or a restart can kill them all
 * at once and snap the UI to its end state. If a rewarded ad succeeds, VisualizeDoubleReward
 * replays the affected panels from their current values.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// Screen whose Continue button works in stages. A press while the sequence or the ad replay is
/// still running skips to the end state. Only a press after both have finished leaves for the menu,
/// possibly through an interstitial ad.
/// </summary>
public class DebriefingScreen : UIScreen
{
	public Animation DefenseMissionEffects;
	public ProgressBarContinuous ProgressBar;
	public TextMeshProUGUI Title;

	public CanvasGroup RewardCanvasGroup;
	public TextMeshProUGUI MissionCompletionLabel;
	public Image Line;

	public CanvasGroup RewardHighlightCanvasGroup;
	public RectTransform RewardHighlightTransform;

	public CanvasGroup WeaponUpgradesCanvasGroup;
	public Image WeaponUpgradesSlotBackground;
	public Image WeaponSlot;
	public ProgressBarContinuous WeaponUpgradeBar;
	public TextMeshProUGUI WeaponUpgradeDescription;

	public CanvasGroup NextLevelCanvasGroup;
	public Image NextLevelSlotBackground;
	public TextMeshProUGUI NextLevelSlot;
	public ProgressBarContinuous NextLevelBar;
	public TextMeshProUGUI NextLevelDescription;

	public CanvasGroup WatchAdCanvasGroup;
	public ProgressBarContinuous WatchAdBtn;
	public Image WatchAdForeground;
	public Transform WatchAdSlot;
	public ParticleSystem WatchAdButtonParticles;
	public GameObject WatchAdEdgeParticles;

	public Sprite[] WeaponSprites;
	public Sprite WeaponNone;
	public WaitingForAdReward WaitingForAdRewardWindow;

	/// <summary>
	/// Taken from the ProgressBar object in Init, so ProgressBar must carry a CanvasGroup before
	/// StartSequence or VisualizeDoubleReward runs.
	/// </summary>
	CanvasGroup progressBarCanvasGroup;
	/// <summary>
	/// Share of the round's currency and XP that the rewarded ad adds. For example,
	/// RoundSoftCurrency 130 gives a reward of 65.
	/// </summary>
	float adRewardModifier = 0.5f;
	/// <summary>
	/// Set only when the master progress bar tween completes or by SkipSequence. OnContinueBtn will
	/// not leave the screen until it is true.
	/// </summary>
	bool animationCompleted;
	/// <summary>
	/// Set true when the ad replay's progress bar finishes, or by SkipSequence once the replay has
	/// started. Continue treats the replay as done only when this is true.
	/// </summary>
	bool adAnimationCompleted;
	/// <summary>
	/// Set as soon as VisualizeDoubleReward begins. From then on, Continue waits for
	/// adAnimationCompleted, and SkipSequence shows the "+ 50%" label instead of the plain reward.
	/// </summary>
	bool adAnimationStarted;

	/// <summary>
	/// Round currency recorded in OnWatchAd before the ad is shown, so the "+ 50%" label can show
	/// the amount from before the bonus.
	/// </summary>
	int beforeRewardedAdRoundSoftCurrency;
	float beforeRewardedAdRoundXP;

	/// <summary>
	/// Set while StartSequence or VisualizeDoubleReward schedules its tweens, not when they play.
	/// SkipSequence can read it even if skipped at once. VisualizeDoubleReward skips the weapon
	/// panel when it is already true.
	/// </summary>
	bool weaponUpgradeUnlocked;
	bool nextLevelUnlocked;
	/// <summary>
	/// Both recomputed in every BeforeShow. When either is true, the XP panel shows a static FULL
	/// state instead of animating level progress.
	/// </summary>
	bool reachedExtraction;
	bool reachedXPCap;

	/// <summary>
	/// Calls the base Init, then caches the progress bar's CanvasGroup so its fade can be tweened
	/// later.
	/// </summary>
	public override void Init(ScreenEventCallback callback)
	{
		base.Init(callback);

		progressBarCanvasGroup = ProgressBar.GetComponent<CanvasGroup>();
	}

	public override void BeforeShow()
	{
		base.BeforeShow();

		// The game is paused first, and the time-scale tween below then slows it out over a
		// quarter second.
		GameManager.Instance.Pause();

		// SetUpdate(true) runs this tween on unscaled time; on scaled time it would stall as
		// timeScale nears 0. On completion, timeScale goes back to 1 so the debriefing tweens,
		// which use scaled time, can run.
		DOTween.To(() => Time.timeScale, x => Time.timeScale = x, 0f, 0.25f).SetEase(Ease.OutQuad).SetUpdate(true).OnComplete(() =>
		{
			GameManager.Instance.IsGameMoving = false;

			if (DefenseMissionEffects != null)
			{
				DefenseMissionEffects.Stop();
			}
			
			Time.timeScale = 1f;
		});

		// Switches the music to type 0 as the debriefing opens.
		AudioManager.Instance.SelectMusicType(0);

		// Set Title based on the Player Score
		bool levelCompleted = GameManager.Instance.IsLevelCompleted;
		Title.text = levelCompleted ? "Mission Completed!" : "Mission Failed";

		// Both flags are reset on every show so values from a previous mission cannot leak into
		// this one.
		reachedExtraction = false;
		reachedXPCap = false;

		// A ReachedAreaId past MaxAreaId counts as extraction, handled in the else branch below.
		if (Player.Instance.ReachedAreaId <= Player.Instance.MaxAreaId)
		{
			// Capped-area case: when the reached area is at or just before CappedAreaId, the XP
			// cap is reached if the XP held before this round already met the next requirement.
			// For example, CurXP 1000 and RoundXP 200 leave 800 before the round; with a
			// requirement of 750, reachedXPCap becomes true.
			if (Player.Instance.CappedAreaId >= 0 && Player.Instance.ReachedAreaId + 1 >= Player.Instance.CappedAreaId)
			{
				float curXP = Player.Instance.CurXP;
				float roundXP = Player.Instance.RoundXP;
				float nextLevelReq = Player.Instance.GetNextXPRequirement(0);

				if (curXP - roundXP >= nextLevelReq)
				{
					reachedXPCap = true;
				}
			}
			else
			{
				int curLevel = Player.Instance.CurLevel;
				float curXP = Player.Instance.CurXP;
				float nextLevelReq = Player.Instance.GetNextXPRequirement(0);
				float lastLevelReq = Player.Instance.GetNextXPRequirement(-1);
				float roundXP = Player.Instance.RoundXP;

				// If the XP before the round was under the previous level's threshold, this round
				// caused a level-up. The slot first shows the old level so the animation can step
				// it up. For example, with level 5, threshold 500, CurXP 620 and RoundXP 150, 470
				// < 500 gives "Level 4".
				if (curXP - roundXP < lastLevelReq)
				{
					NextLevelSlot.text = "Level " + (curLevel - 1);
				}
				else
				{
					NextLevelSlot.text = "Level " + (curLevel);
				}
			}
		}
		else
		{
			// Past the last area, the slot shows one level beyond MaxAreaId and the XP panel will
			// show FULL.
			reachedExtraction = true;
			NextLevelSlot.text = "Level " + (Player.Instance.MaxAreaId + 1);
		}

		// Disable and reset buttons and stuff
		RewardCanvasGroup.alpha = 0f;
		WeaponUpgradesCanvasGroup.alpha = 0f;
		NextLevelCanvasGroup.alpha = 0f;
		RewardHighlightCanvasGroup.alpha = 0f;
		// The highlight starts at zero width; VisualizeDoubleReward widens it to 650.
		RewardHighlightTransform.sizeDelta = new Vector2(0f, 50f);
		WatchAdCanvasGroup.alpha = 0f;

		ProgressBar.SetValue(0f);
	}

	public override void AfterShow()
	{
		base.AfterShow();

		// Starts the animated sequence only after the base class has finished showing the screen.
		StartSequence();
	}

	void Update()
	{
		// Escape acts like the Continue button, but not while the waiting-for-ad window is
		// visible, so a pending rewarded ad is not interrupted.
		if (!WaitingForAdRewardWindow.Visible && Input.GetKeyDown(KeyCode.Escape))
		{
			OnContinueBtn();
		}
	}

	/// <summary>
	/// Starts an asynchronous unload of the scene named "Area2D".
	/// </summary>
	public static void DebugUnloadAreaScene()
	{
		UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("Area2D");
	}

	/// <summary>
	/// Starts an asynchronous unload of the scene named "Game".
	/// </summary>
	public static void DebugUnloadGameScene()
	{
		UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("Game");
	}

	/// <summary>
	/// The first press usually lands while the sequence is playing and calls SkipSequence. A press
	/// after animationCompleted, with no ad replay running or a finished one, leaves the screen. A
	/// click sound plays on every press.
	/// </summary>
	public void OnContinueBtn()
	{
		if (animationCompleted)
		{
			// Equivalent to: no ad replay was started, or the replay has finished.
			if ((adAnimationStarted && adAnimationCompleted) || !adAnimationStarted)
			{
				// An interstitial is shown when interstitials are forced and a forced one is
				// ready. Otherwise it is shown only when one is ready and the player is not a
				// payer.
				if ((AdManager.Instance.ForceInterstitials && AdManager.Instance.IsInterstitialForceReady()) || (!AdManager.Instance.ForceInterstitials && AdManager.Instance.IsInterstitialReady() && !Player.Instance.IsPayer))
				{
					// The loading screen is prepared before the ad opens. ContinueAfterAd then
					// continues to the menu from the ad callback.
					UISystem.Instance.PreFadeLoadingScreen();

					AdManager.Instance.ShowInterstitial((value) => ContinueAfterAd(value), InterstitialAdOpened);
				}
				else
				{
					// Restores normal time before fading to the menu, in case the pause tween left
					// it changed.
					Time.timeScale = 1f;
					UISystem.Instance.FadeToMenu("Menu", true);
				}

				// Runs on both exit paths, so any reward still pending from AdManager is given up
				// once the player leaves.
				AdManager.Instance.AbandonLatestReward();
			}
			else
			{
				// The ad replay is still running; it is jumped to its end instead of leaving.
				SkipSequence();
			}
		}
		else
		{
			SkipSequence();
		}

		AudioManager.Instance.PlayClickSound();
	}

	/// <summary>
	/// Called when the interstitial opens; it deactivates the tappable loading screen with false.
	/// </summary>
	void InterstitialAdOpened()
	{
		UISystem.Instance.DeactivateTappableLoadScreen(false);
	}

	/// <summary>
	/// Runs whether or not the interstitial was viewed. Only a true result is logged to the three
	/// analytics services, and both cases continue to the menu loading.
	/// </summary>
	void ContinueAfterAd(bool value)
	{
		UISystem.Instance.DeactivateTappableLoadScreen(true);

		if (value)
		{
			FlurryWrapper.LogViewedInterstitialAd();
			UnityAnalyticsWrapper.LogViewedInterstitialAd();
			AppsFlyerWrapper.LogInterstitialView();
		}

		UISystem.Instance.PreFadeStartLoadingMenu();
	}

	/// <summary>
	/// Raycasts are blocked first so the button cannot be tapped twice while it fades and shrinks
	/// away.
	/// </summary>
	public void OnWatchAd()
	{
		WatchAdCanvasGroup.blocksRaycasts = false;

		WatchAdCanvasGroup.DOFade(0f, 0.25f).SetEase(Ease.InCubic).SetId("debriefing");
		WatchAdBtn.transform.DOScale(0.75f, 0.25f).SetEase(Ease.InCubic).SetId("debriefing");
		WatchAdButtonParticles.Stop();

		// These snapshots are taken before the ad, so the labels can later show the pre-bonus
		// amounts next to "+ 50%".
		beforeRewardedAdRoundSoftCurrency = Player.Instance.RoundSoftCurrency;
		beforeRewardedAdRoundXP = Player.Instance.RoundXP;

		bool rewardedReady = AdManager.Instance.IsRewardedReady();

		// If no rewarded ad is ready, the button stays faded and unclickable and nothing else
		// happens.
		if (rewardedReady)
		{
			// Both reward parts are half of the round values. For example, RoundSoftCurrency 130
			// gives 65 and RoundXP 44 gives 22; no hard currency is given.
			int rewardSoftCurrency = Mathf.RoundToInt(Player.Instance.RoundSoftCurrency * adRewardModifier);
			int rewardHardCurrency = 0;
			float rewardXP = Mathf.Round(Player.Instance.RoundXP * adRewardModifier);

			AdManager.Reward reward = new AdManager.Reward(rewardSoftCurrency, rewardHardCurrency, rewardXP, AdManager.RewardedPlacement.FreeCrate);

			// AdManager drives the waiting window and reports the result to OnAdRewardedCallback.
			AdManager.Instance.ShowRewarded(WaitingForAdRewardWindow, (int)AdManager.RewardedPlacement.Mission, reward, OnAdRewardedCallback, AdManager.RewardedPlacement.Mission);
		}
	}

	/// <summary>
	/// On success, logs the view to Flurry, Unity Analytics and AppsFlyer, then starts the bonus
	/// replay. On failure nothing happens, and the ad button stays hidden.
	/// </summary>
	void OnAdRewardedCallback(bool value)
	{
		if (value)
		{
			// Log Mission Ad
			FlurryWrapper.LogViewedRewardedAd();
			FlurryWrapper.LogViewedMissionAd();
			UnityAnalyticsWrapper.LogViewedRewardedAd();
			UnityAnalyticsWrapper.LogViewedMissionAd();
			AppsFlyerWrapper.LogVideoWatched();

			VisualizeDoubleReward();
		}
	}

	void StartSequence()
	{
		// Kills tweens from any earlier run and clears all three flags, so a restarted sequence
		// never overlaps an old one.
		DOTween.Kill("debriefing");
		animationCompleted = false;
		adAnimationCompleted = false;
		adAnimationStarted = false;

		// Set Title based on the Player Score
		bool levelCompleted = GameManager.Instance.IsLevelCompleted;
		Title.text = levelCompleted ? "Mission Completed!" : "Mission Failed";

		ProgressBar.SetValue(0f);

		// lastDuration is the running timeline. Each "lastDuration += animDuration * k" inside
		// SetDelay both advances it and uses the new value. From 0.25, the reward fades in at
		// 0.75, the label at 1.25, the line at 1.5625 and the weapon panel at 2.3125.
		float animDuration = 0.25f;
		float lastDuration = animDuration;

		// Resets every panel, bar, text, colour, scale and particle effect to its hidden start
		// state before the tweens are queued.
		RewardCanvasGroup.alpha = 0f;
		WeaponUpgradesCanvasGroup.alpha = 0f;
		NextLevelCanvasGroup.alpha = 0f;
		WeaponUpgradeBar.SetValue(0f);
		NextLevelBar.SetValue(0f);
		weaponUpgradeUnlocked = false;
		nextLevelUnlocked = false;
		WeaponUpgradeDescription.text = string.Empty;
		NextLevelDescription.text = string.Empty;
		WeaponUpgradesSlotBackground.color = ColorPresets.Instance.Regular25;
		NextLevelSlotBackground.color = ColorPresets.Instance.Regular25;
		WatchAdBtn.transform.localScale = Vector3.one;
		WatchAdEdgeParticles.SetActive(false);
		WatchAdBtn.SetValue(0f);
		WatchAdCanvasGroup.alpha = 0f;
		WatchAdSlot.localScale = Vector3.one;
		WatchAdSlot.localRotation = Quaternion.identity;
		WatchAdCanvasGroup.blocksRaycasts = false;
		WatchAdButtonParticles.Stop();
		RewardHighlightCanvasGroup.alpha = 0f;
		RewardHighlightTransform.sizeDelta = new Vector2(0f, 50f);

		// Show Reward
		RewardCanvasGroup.DOFade(1f, animDuration).SetDelay(lastDuration += animDuration * 2f).SetId("debriefing");

		// Uses TextMeshPro sprite tags for the currency icons; XP is rounded to a whole number for
		// display.
		MissionCompletionLabel.text = "Mission Reward: <sprite=\"Icons\" name=\"Currency_Soft\"> " + Player.Instance.RoundSoftCurrency + ", <sprite=\"Icons\" name=\"Currency_XP\"> " + Mathf.RoundToInt(Player.Instance.RoundXP);
		// The label starts slightly enlarged and transparent, then shrinks to normal size while
		// fading in.
		MissionCompletionLabel.transform.localScale = Vector3.one * 1.125f;
		MissionCompletionLabel.alpha = 0f;

		MissionCompletionLabel.transform.DOScale(1f, animDuration).SetDelay(lastDuration += animDuration * 2f).SetId("debriefing");
		MissionCompletionLabel.DOFade(1f, animDuration).SetDelay(lastDuration).SetId("debriefing");
		DOVirtual.DelayedCall(lastDuration, PlayCoinz1Sound).Play().SetId("debriefing");

		// The divider line grows from 200 to 700 wide while fading in.
		Line.rectTransform.sizeDelta = new Vector2(200f, 3f);
		Line.SetAlpha(0f);

		Line.DOFade(1f, animDuration).SetEase(Ease.InCubic).SetDelay(lastDuration += animDuration * 1.25f).SetId("debriefing");
		Line.rectTransform.DOSizeDelta(new Vector2(700f, 3f), animDuration).SetEase(Ease.InCubic).SetDelay(lastDuration).SetId("debriefing");
		DOVirtual.DelayedCall(lastDuration, PlayCoinz2Sound).Play().SetId("debriefing");

		// Check for First Weapon Upgrade
		int playerCurrency = Player.Instance.SoftCurrency;
		int weapon0Id = Player.Instance.Weapon0Id;
		int weapon1Id = Player.Instance.Weapon1Id;

		// Eight slots: indices 0 to 3 are the four upgrades of weapon 0, and 4 to 7 those of
		// weapon 1.
		int[] weaponLevels = new int[8];
		int[] weaponCosts = new int[8];
		float[] weaponBars = new float[8];

		for (int i = 0; i < 8; i++)
		{
			// Weapon 0's slots are skipped when it is unset (negative id). The loop stops at slot
			// 4 when weapon 1 is unset.
			if (i < 4 && weapon0Id < 0)
			{
				continue;
			}
			else if (i > 3 && weapon1Id < 0)
			{
				break;
			}

			int weaponId = (i < 4) ? weapon0Id : weapon1Id;
			int upgradeId = i % 4;

			weaponLevels[i] = Player.Instance.CheckWeaponUpgrade(weaponId, upgradeId);
			bool weaponLevelUnlocked = Player.Instance.CheckWeaponLevel(weaponId);
			int curWeaponLevel = weaponLevels[i];
			// The cost is read from the weapon's cost table at its current upgrade level.
			weaponCosts[i] = Mathf.RoundToInt(ProgressionBalance.Instance.WeaponUpgradeCost[weaponId].IntStat[curWeaponLevel]);
			// The bar shows what share of the cost the player holds, clamped to 1. For example,
			// 300 of a 400 cost gives 0.75. Level 5 or higher counts as maxed and is marked -1.
			weaponBars[i] = (weaponLevels[i] < 5) ? Mathf.Clamp01((float)playerCurrency / weaponCosts[i]) : -1;
		}

		int sequenceSlot = -1;
		int sequenceSlotCurrencyMissing = -1;
		int sequenceSlotWeapon = -1;

		// This picks the slot closest to being affordable. The first slot that is already
		// affordable wins at once, with 0 missing. If every slot is maxed, sequenceSlot stays -1.
		for (int j = 0; j < 8; j++)
		{
			if (j < 4 && weapon0Id < 0)
			{
				continue;
			}
			else if (j > 3 && weapon1Id < 0)
			{
				break;
			}

			if (weaponBars[j] >= 0)
			{
				if (sequenceSlot < 0)
				{
					sequenceSlot = j;
					sequenceSlotWeapon = (j < 4) ? weapon0Id : weapon1Id;
					sequenceSlotCurrencyMissing = weaponCosts[j] - playerCurrency;
				}
				else if (sequenceSlotCurrencyMissing > (weaponCosts[j] - playerCurrency))
				{
					sequenceSlot = j;
					sequenceSlotWeapon = (j < 4) ? weapon0Id : weapon1Id;
					sequenceSlotCurrencyMissing = weaponCosts[j] - playerCurrency;
				}

				// For example, with costs 500, 350 and 200 and currency 300, slot 0 is missing
				// 200, slot 1 takes over with 50, and slot 2 is affordable, so it wins with 0 and
				// the scan stops.
				if (playerCurrency >= weaponCosts[j])
				{
					sequenceSlot = j;
					sequenceSlotWeapon = (j < 4) ? weapon0Id : weapon1Id;
					sequenceSlotCurrencyMissing = 0;
					break;
				}
			}
		}

		// Tutorial
		if (Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.WeaponUpgrade] > 0)
		{
			// Check if there is an upgrade to animate.
			if (sequenceSlot >= 0)
			{
				// Visualize Weapon Upgrade
				WeaponUpgradesCanvasGroup.DOFade(1f, animDuration).SetEase(Ease.InCubic).SetDelay(lastDuration += animDuration * 3f).SetId("debriefing");

				// WeaponLibrary.Order maps the weapon id to the index in WeaponSprites.
				WeaponSlot.sprite = WeaponSprites[WeaponLibrary.Instance.Order[sequenceSlotWeapon]];
				WeaponUpgradeDescription.text = "<sprite=\"Icons\" name=\"Currency_Soft\"> " + sequenceSlotCurrencyMissing + " to Next Upgrade";

				// The bar fills from empty to the chosen slot's fraction, with the fill sound at
				// its start.
				DOVirtual.Float(0f, weaponBars[sequenceSlot], animDuration, WeaponUpgradeBar.SetValue).SetEase(Ease.OutCubic).SetDelay(lastDuration += animDuration * 3f).SetId("debriefing");
				DOVirtual.DelayedCall(lastDuration, PlayProgressBarFill0Sound).Play().SetId("debriefing");

				// The affordable case swaps the text and queues a highlight, a pulse, a spin and a
				// yellow flash. All start after the bar finishes, at lastDuration + animDuration,
				// without advancing the timeline.
				if (playerCurrency >= weaponCosts[sequenceSlot])
				{
					weaponUpgradeUnlocked = true;
					WeaponUpgradeDescription.text = "Upgrade Available!";

					WeaponUpgradesSlotBackground.DOColor(ColorPresets.Instance.Regular50, animDuration).SetDelay(lastDuration + animDuration).SetId("debriefing");
					WeaponSlot.transform.DOScale(1.15f, animDuration).SetLoops(2, LoopType.Yoyo).SetDelay(lastDuration + animDuration).SetId("debriefing");
					WeaponSlot.transform.DOLocalRotate(new Vector3(0f, 0f, 45f), animDuration, RotateMode.FastBeyond360).SetLoops(2, LoopType.Yoyo).SetDelay(lastDuration + animDuration).SetId("debriefing");
					// Turns the weapon icon yellow at once, then fades it back to white over three
					// steps.
					DOVirtual.DelayedCall(lastDuration + animDuration, () => { WeaponSlot.color = ColorPresets.Instance.Yellow; WeaponSlot.DOColor(Color.white, animDuration * 3f).SetEase(Ease.InCubic).SetId("debriefing"); }).Play().SetId("debriefing");
					DOVirtual.DelayedCall(lastDuration + animDuration, PlayProgressBarFullSound).Play().SetId("debriefing");
				}
				else
				{
					DOVirtual.DelayedCall(lastDuration + animDuration, PlayProgressSlotFillSound).Play().SetId("debriefing");
				}
			}
			else
			{
				// All Weapons are upgraded
				WeaponUpgradesCanvasGroup.DOFade(0.25f, animDuration).SetEase(Ease.InCubic).SetDelay(lastDuration += animDuration * 3f).SetId("debriefing");
				
				// When everything is maxed, the panel is dimmed to 0.25 with a full bar. It uses
				// weapon 1's sprite if equipped, otherwise weapon 0's.
				WeaponSlot.sprite = WeaponSprites[WeaponLibrary.Instance.Order[weapon1Id >= 0 ? weapon1Id : weapon0Id]];
				WeaponUpgradeDescription.text = "All weapons are fully upgraded";
				WeaponUpgradeBar.SetValue(1f);
				DOVirtual.DelayedCall(lastDuration + animDuration, PlayClickSound).Play().SetId("debriefing");
			}
		}
		
		// Visualize XP gains
		NextLevelCanvasGroup.DOFade(1f, animDuration).SetEase(Ease.InCubic).SetDelay(lastDuration += animDuration * 3f).SetId("debriefing");

		// Level progress is animated only when neither extraction nor the XP cap applies;
		// otherwise the else branch shows FULL.
		if (!reachedExtraction && !reachedXPCap)
		{
			float curXP = Player.Instance.CurXP;
			float roundXP = Player.Instance.RoundXP;
			float lastLevelReq = Player.Instance.GetNextXPRequirement(-1);
			float nextLevelReq = Player.Instance.GetNextXPRequirement(0);
			int lastLevel = Player.Instance.CurLevel - 1;
			int curLevel = Player.Instance.CurLevel;
			int nextLevel = Player.Instance.CurLevel + 1;

			// True when the XP held before this round was under the current level's threshold,
			// meaning this round raised the level.
			bool levelUnlocked = (curXP - roundXP) < lastLevelReq;
			nextLevelUnlocked = levelUnlocked;

			if (levelUnlocked)
			{
				// Level Up
				float xpMissing = lastLevelReq - (curXP - roundXP);
				float progress = 1f;

				NextLevelSlot.text = "Level " + lastLevel;
				NextLevelDescription.text = "<sprite=\"Icons\" name=\"Currency_XP\"> " + Mathf.RoundToInt(xpMissing) + " to Level " + curLevel;

				DOVirtual.Float(0f, progress, animDuration, NextLevelBar.SetValue).SetEase(Ease.InOutCubic).SetDelay(lastDuration += animDuration * 3f).SetId("debriefing");
				DOVirtual.DelayedCall(lastDuration, PlayProgressBarFill1Sound).Play().SetId("debriefing");
				DOVirtual.DelayedCall(lastDuration + animDuration, PlayProgressBarFullSound).Play().SetId("debriefing");

				NextLevelSlotBackground.DOColor(ColorPresets.Instance.Regular50, animDuration).SetDelay(lastDuration + animDuration).SetId("debriefing");
				// OnStepComplete fires after the first yoyo half, at peak scale, so the slot's
				// text switches to the new level while it is enlarged.
				NextLevelSlot.transform.DOScale(1.15f, animDuration).SetLoops(2, LoopType.Yoyo).SetDelay(lastDuration + animDuration).SetId("debriefing").OnStepComplete(() => { NextLevelSlot.text = "Level " + curLevel; });
				NextLevelSlot.transform.DOLocalRotate(new Vector3(0f, 0f, 15f), animDuration, RotateMode.FastBeyond360).SetLoops(2, LoopType.Yoyo).SetDelay(lastDuration + animDuration).SetId("debriefing");
				// These fire as the bar starts to fill, showing the reached level in the slot and
				// the "reached!" description.
				DOVirtual.DelayedCall(lastDuration, () => { NextLevelSlot.text = "Level " + curLevel; }).Play().SetId("debriefing");
				DOVirtual.DelayedCall(lastDuration, () => { NextLevelDescription.text = "<sprite=\"Icons\" name=\"Currency_XP\"> level " + curLevel + " reached!"; }).Play().SetId("debriefing");

				// Three steps later, the description shows the XP still missing for the next
				// level, or FULL when none is missing.
				DOVirtual.DelayedCall(lastDuration += animDuration * 3f, () =>
				{
					xpMissing = nextLevelReq - curXP;

					if (xpMissing <= 0f)
					{
						NextLevelDescription.text = "<sprite=\"Icons\" name=\"Currency_XP\"> FULL";
					}
					else
					{
						NextLevelDescription.text = "<sprite=\"Icons\" name=\"Currency_XP\"> " + Mathf.RoundToInt(xpMissing) + " to Level " + nextLevel;
					}
				}).Play().SetId("debriefing");

				// The bar empties and then refills within the new level. For example, with
				// thresholds 500 and 900 and CurXP 620, it fills to 120 / 400 = 0.3.
				DOVirtual.DelayedCall(lastDuration, () => { NextLevelBar.SetValue(0f); }).Play().SetId("debriefing");
				DOVirtual.Float(0f, progress = (curXP - lastLevelReq) / (nextLevelReq - lastLevelReq), animDuration, NextLevelBar.SetValue).SetEase(Ease.InOutCubic).SetDelay(lastDuration).SetId("debriefing");
				DOVirtual.DelayedCall(lastDuration, PlayProgressBarFill1Sound).Play().SetId("debriefing");
				DOVirtual.DelayedCall(lastDuration + animDuration, PlayProgressSlotFillSound).Play().SetId("debriefing");
			}
			else
			{
				NextLevelSlot.text = "Level " + curLevel;

				// No level-up: for example, with thresholds 500 and 900 and CurXP 700, the text
				// reads "200 to Level 6" and the bar fills to 0.5.
				float xpMissing = nextLevelReq - curXP;
				float progress = (curXP - lastLevelReq) / (nextLevelReq - lastLevelReq);

				if (xpMissing <= 0f)
				{
					NextLevelDescription.text = "<sprite=\"Icons\" name=\"Currency_XP\"> FULL";
				}
				else
				{
					NextLevelDescription.text = "<sprite=\"Icons\" name=\"Currency_XP\"> " + Mathf.RoundToInt(xpMissing) + " to Level " + nextLevel;
				}

				DOVirtual.Float(0f, progress, animDuration, NextLevelBar.SetValue).SetEase(Ease.InOutCubic).SetDelay(lastDuration += animDuration * 3f).SetId("debriefing");
				DOVirtual.DelayedCall(lastDuration, PlayProgressBarFill1Sound).Play().SetId("debriefing");
				DOVirtual.DelayedCall(lastDuration + animDuration, PlayProgressSlotFillSound).Play().SetId("debriefing");
			}
		}
		else
		{
			// Max XP
			int curLevel = Player.Instance.CurLevel;
			NextLevelSlot.text = "Level " + curLevel;
			NextLevelDescription.text = "FULL";
			NextLevelBar.SetValue(1f);
		}

		// Visualize Watch Ad Availability
		bool rewardedReady = AdManager.Instance.IsRewardedReady();

		// The ad button appears only when a rewarded ad is ready and the free-crate tutorial has
		// progressed.
		if (rewardedReady && Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.FreeCrate] > 0)
		{
			// Raycasts are enabled only once the fade-in finishes, so the button cannot be pressed
			// while still invisible.
			WatchAdCanvasGroup.DOFade(1f, animDuration).SetEase(Ease.InCubic).SetDelay(lastDuration += animDuration * 3f).SetId("debriefing").OnComplete(() => { WatchAdCanvasGroup.blocksRaycasts = true; PlayClickSound(); });
			WatchAdEdgeParticles.SetActive(true);

			DOVirtual.Float(0f, 1f, animDuration, WatchAdBtn.SetValue).SetEase(Ease.InOutCubic).SetDelay(lastDuration += animDuration * 3f).SetId("debriefing");
			// After the button's bar fills, the slot pulses and spins once, then the watch-ad
			// sound, the full sound and the button particles follow.
			DOVirtual.DelayedCall(lastDuration += animDuration, () =>
			{
				WatchAdSlot.transform.DOScale(1.15f, animDuration).SetLoops(2, LoopType.Yoyo).SetId("debriefing");
				WatchAdSlot.transform.DOLocalRotate(new Vector3(0f, 0f, 45f), animDuration, RotateMode.FastBeyond360).SetLoops(2, LoopType.Yoyo).SetId("debriefing");
			}).Play().SetId("debriefing");

			DOVirtual.DelayedCall(lastDuration, PlayWatchAdSound).Play().SetId("debriefing");
			DOVirtual.DelayedCall(lastDuration + animDuration, PlayProgressBarFullSound).Play().SetId("debriefing");
			DOVirtual.DelayedCall(lastDuration + animDuration, () => {
				WatchAdButtonParticles.Play();
            }).Play().SetId("debriefing");

			// Records in Flurry and Unity Analytics that the mission ad offer was displayed.
			FlurryWrapper.LogDisplayedMissionAd();
			UnityAnalyticsWrapper.LogDisplayedMissionAd();
		}

		// Fade out the progress bar
		progressBarCanvasGroup.alpha = 1f;
		DOVirtual.Float(0f, 1f, lastDuration + animDuration, ProgressBar.SetValue)
			.SetEase(Ease.Linear)
			.OnComplete(() => { progressBarCanvasGroup.DOFade(0f, animDuration * 3f).SetId("debriefing"); animationCompleted = true; })
			.SetId("debriefing");
	}

	void SkipSequence()
	{
		// Stops every debriefing tween and marks the sequence done. The ad replay is marked done
		// only if it has started.
		DOTween.Kill("debriefing");
		animationCompleted = true;

		if (adAnimationStarted)
		{
			adAnimationCompleted = true;
		}

		bool levelCompleted = GameManager.Instance.IsLevelCompleted;

		// Show Reward
		RewardCanvasGroup.alpha = 1f;

		// After an ad, the label shows the pre-ad snapshot with "+ 50%"; otherwise it shows the
		// plain round reward.
		if (adAnimationStarted)
		{
			MissionCompletionLabel.text = "Mission Reward: [<sprite=\"Icons\" name=\"Currency_Soft\"> " + beforeRewardedAdRoundSoftCurrency + ", <sprite=\"Icons\" name=\"Currency_XP\"> " + Mathf.RoundToInt(beforeRewardedAdRoundXP) + "] <#29221C><b>+ 50%</b></color>";
		}
		else
		{
			MissionCompletionLabel.text = "Mission Reward: <sprite=\"Icons\" name=\"Currency_Soft\"> " + Player.Instance.RoundSoftCurrency + ", <sprite=\"Icons\" name=\"Currency_XP\"> " + Mathf.RoundToInt(Player.Instance.RoundXP);
		}

		MissionCompletionLabel.transform.localScale = Vector3.one;
		MissionCompletionLabel.alpha = 1f;

		Line.SetAlpha(1f);
		Line.rectTransform.sizeDelta = new Vector2(700f, 3f);

		// Check for First Weapon Upgrade
		int playerCurrency = Player.Instance.SoftCurrency;
		int weapon0Id = Player.Instance.Weapon0Id;
		int weapon1Id = Player.Instance.Weapon1Id;

		int[] weaponLevels = new int[8];
		int[] weaponCosts = new int[8];
		float[] weaponBars = new float[8];

		for (int i = 0; i < 8; i++)
		{
			if (i < 4 && weapon0Id < 0)
			{
				continue;
			}
			else if (i > 3 && weapon1Id < 0)
			{
				break;
			}

			int weaponId = (i < 4) ? weapon0Id : weapon1Id;
			int upgradeId = i % 4;

			weaponLevels[i] = Player.Instance.CheckWeaponUpgrade(weaponId, upgradeId);
			bool weaponLevelUnlocked = Player.Instance.CheckWeaponLevel(weaponId);
			int curWeaponLevel = weaponLevels[i];
			weaponCosts[i] = Mathf.RoundToInt(ProgressionBalance.Instance.WeaponUpgradeCost[weaponId].IntStat[curWeaponLevel]);
			weaponBars[i] = (weaponLevels[i] < 5) ? Mathf.Clamp01((float)playerCurrency / weaponCosts[i]) : -1;
		}

		int sequenceSlot = -1;
		int sequenceSlotCurrencyMissing = -1;
		int sequenceSlotWeapon = -1;

		for (int j = 0; j < 8; j++)
		{
			if (j < 4 && weapon0Id < 0)
			{
				continue;
			}
			else if (j > 3 && weapon1Id < 0)
			{
				break;
			}

			if (weaponBars[j] >= 0)
			{
				if (sequenceSlot < 0)
				{
					sequenceSlot = j;
					sequenceSlotWeapon = (j < 4) ? weapon0Id : weapon1Id;
					sequenceSlotCurrencyMissing = weaponCosts[j] - playerCurrency;
				}
				else if (sequenceSlotCurrencyMissing > (weaponCosts[j] - playerCurrency))
				{
					sequenceSlot = j;
					sequenceSlotWeapon = (j < 4) ? weapon0Id : weapon1Id;
					sequenceSlotCurrencyMissing = weaponCosts[j] - playerCurrency;
				}

				if (playerCurrency >= weaponCosts[j])
				{
					sequenceSlot = j;
					sequenceSlotWeapon = (j < 4) ? weapon0Id : weapon1Id;
					sequenceSlotCurrencyMissing = 0;
					break;
				}
			}
		}

		// Tutorial
		if (Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.WeaponUpgrade] > 0)
		{
			// Check if there is an upgrade to animate.
			if (sequenceSlot >= 0)
			{
				WeaponUpgradesCanvasGroup.alpha = 1f;
				WeaponSlot.sprite = WeaponSprites[WeaponLibrary.Instance.Order[sequenceSlotWeapon]];
				// The bar and sprite are set directly to their end values; the tint depends on the
				// weaponUpgradeUnlocked flag set while scheduling.
				WeaponUpgradeBar.SetValue(weaponBars[sequenceSlot]);

				// Visualize Weapon Upgrade
				if (weaponUpgradeUnlocked)
				{
					WeaponUpgradesSlotBackground.color = ColorPresets.Instance.Regular50;
				}
			}
			else
			{
				// All Weapons are upgraded
				WeaponUpgradesCanvasGroup.alpha = 0.25f;
				WeaponUpgradeBar.SetValue(1f);
			}
		}

		// Visualize XP gains
		NextLevelCanvasGroup.alpha = 1f;

		// The skipped state always shows the current level with the fraction within it, clamped to
		// 0 to 1, instead of stepping through a level-up.
		if (!reachedExtraction && !reachedXPCap)
		{
			float curXP = Player.Instance.CurXP;
			float lastLevelReq = Player.Instance.GetNextXPRequirement(-1);
			float nextLevelReq = Player.Instance.GetNextXPRequirement(0);
			float xpMissing = nextLevelReq - curXP;
			float progress = Mathf.Clamp01((curXP - lastLevelReq) / (nextLevelReq - lastLevelReq));
			int curLevel = Player.Instance.CurLevel;
			int nextLevel = Player.Instance.CurLevel + 1;

			NextLevelSlot.text = "Level " + curLevel;

			if (xpMissing <= 0f)
			{
				NextLevelDescription.text = "<sprite=\"Icons\" name=\"Currency_XP\"> FULL";
			}
			else
			{
				NextLevelDescription.text = "<sprite=\"Icons\" name=\"Currency_XP\"> " + Mathf.RoundToInt(xpMissing) + " to Level " + nextLevel;
			}

			NextLevelBar.SetValue(progress);

			// nextLevelUnlocked comes from StartSequence, so the highlight matches a level-up even
			// when the animation was skipped.
			if (nextLevelUnlocked)
			{
				NextLevelSlotBackground.color = ColorPresets.Instance.Regular50;
			}
		}
		else
		{
			// Max level
			int curLevel = Player.Instance.CurLevel;
			NextLevelSlot.text = "Level " + curLevel;
			NextLevelDescription.text = "FULL";
			NextLevelBar.SetValue(1f);
		}
		
		// Visualize Watch Ad Availability
		bool rewardedReady = AdManager.Instance.IsRewardedReady();

		// The ad button is restored as clickable if the ad is still unused and the tutorial allows
		// it. Once an ad replay has started, the button is kept hidden and unclickable.
		if (rewardedReady)
		{
			if (Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.FreeCrate] > 0 && !adAnimationStarted)
			{
				WatchAdCanvasGroup.alpha = 1f;
				WatchAdCanvasGroup.blocksRaycasts = true;
				WatchAdBtn.SetValue(1f);
				WatchAdForeground.color = ColorPresets.Instance.Yellow;
				WatchAdButtonParticles.Play();
			}
			else if (adAnimationStarted)
			{
				WatchAdCanvasGroup.alpha = 0f;
				WatchAdCanvasGroup.blocksRaycasts = false;
				WatchAdBtn.SetValue(0f);
				WatchAdForeground.color = ColorPresets.Instance.Yellow;
				WatchAdButtonParticles.Stop();
			}
		}

		// Hide Progress Bar
		progressBarCanvasGroup.alpha = 0f;
		PlaySound();
	}

	/// <summary>
	/// Replays the reward, weapon and XP panels after a successful rewarded ad, animating from the
	/// bars' current values. It starts its own timeline at 0.5 s.
	/// </summary>
	void VisualizeDoubleReward()
	{
		AudioManager.Instance.PlayClickSound();

		// Set first, so Continue pressed during the replay skips it instead of leaving the screen.
		adAnimationStarted = true;

		float animDuration = 0.25f;
		float lastDuration = 0.5f;

		// Highlight Rewards Area
		RewardHighlightCanvasGroup.DOFade(1f, animDuration).SetDelay(lastDuration).SetId("debriefing");
		// The highlight behind the reward expands from zero to 650 wide as it fades in.
		RewardHighlightTransform.DOSizeDelta(new Vector2(650f, 50f), animDuration).SetDelay(lastDuration).SetId("debriefing");

		// At 1.25 s the label switches to the bracketed pre-ad amounts with "+ 50%" and shrinks
		// back from 1.15 scale.
		DOVirtual.DelayedCall(lastDuration += animDuration * 3f, () => 
		{
			MissionCompletionLabel.text = "Mission Reward: [<sprite=\"Icons\" name=\"Currency_Soft\"> " + beforeRewardedAdRoundSoftCurrency + ", <sprite=\"Icons\" name=\"Currency_XP\"> " + Mathf.RoundToInt(beforeRewardedAdRoundXP) + "] <#29221C><b>+ 50%</b></color>";
			MissionCompletionLabel.transform.localScale = Vector3.one * 1.15f;
		}).Play().SetId("debriefing");
		MissionCompletionLabel.transform.DOScale(1f, animDuration * 1.75f).SetDelay(lastDuration).SetId("debriefing");
		DOVirtual.DelayedCall(lastDuration, PlayCoinz0Sound).Play().SetId("debriefing");

		// Visualize Weapon Upgrades
		if (!weaponUpgradeUnlocked)
		{
			// Check for First Weapon Upgrade
			int playerCurrency = Player.Instance.SoftCurrency;
			int weapon0Id = Player.Instance.Weapon0Id;
			int weapon1Id = Player.Instance.Weapon1Id;

			int[] weaponLevels = new int[8];
			int[] weaponCosts = new int[8];
			float[] weaponBars = new float[8];

			for (int i = 0; i < 8; i++)
			{
				if (i < 4 && weapon0Id < 0)
				{
					continue;
				}
				else if (i > 3 && weapon1Id < 0)
				{
					break;
				}

				int weaponId = (i < 4) ? weapon0Id : weapon1Id;
				int upgradeId = i % 4;

				weaponLevels[i] = Player.Instance.CheckWeaponUpgrade(weaponId, upgradeId);
				bool weaponLevelUnlocked = Player.Instance.CheckWeaponLevel(weaponId);
				int curWeaponLevel = weaponLevels[i];
				weaponCosts[i] = Mathf.RoundToInt(ProgressionBalance.Instance.WeaponUpgradeCost[weaponId].IntStat[curWeaponLevel]);
				weaponBars[i] = (weaponLevels[i] < 5) ? Mathf.Clamp01((float)playerCurrency / weaponCosts[i]) : -1;
			}

			int sequenceSlot = -1;
			int sequenceSlotCurrencyMissing = -1;
			int sequenceSlotWeapon = -1;

			for (int j = 0; j < 8; j++)
			{
				if (j < 4 && weapon0Id < 0)
				{
					continue;
				}
				else if (j > 3 && weapon1Id < 0)
				{
					break;
				}

				if (weaponBars[j] >= 0)
				{
					if (sequenceSlot < 0)
					{
						sequenceSlot = j;
						sequenceSlotWeapon = (j < 4) ? weapon0Id : weapon1Id;
						sequenceSlotCurrencyMissing = weaponCosts[j] - playerCurrency;
					}
					else if (sequenceSlotCurrencyMissing > (weaponCosts[j] - playerCurrency))
					{
						sequenceSlot = j;
						sequenceSlotWeapon = (j < 4) ? weapon0Id : weapon1Id;
						sequenceSlotCurrencyMissing = weaponCosts[j] - playerCurrency;
					}

					if (playerCurrency >= weaponCosts[j])
					{
						sequenceSlot = j;
						sequenceSlotWeapon = (j < 4) ? weapon0Id : weapon1Id;
						sequenceSlotCurrencyMissing = 0;
						break;
					}
				}
			}

			if (Player.Instance.TutorialProgress[(int)TutorialSystem.TutorialType.WeaponUpgrade] > 0)
			{
				// Check if there is an upgrade to animate.
				if (sequenceSlot >= 0)
				{
					// Visualize Weapon Upgrade
					WeaponUpgradesCanvasGroup.DOFade(1f, animDuration).SetEase(Ease.InCubic).SetDelay(lastDuration += animDuration * 3f).SetId("debriefing").OnComplete(() => PlayClickSound());

					WeaponSlot.sprite = WeaponSprites[WeaponLibrary.Instance.Order[sequenceSlotWeapon]];
					WeaponUpgradeDescription.text = "<sprite=\"Icons\" name=\"Currency_Soft\"> " + sequenceSlotCurrencyMissing + " to Next Upgrade";

					// GetValues starts the bar from where it currently stands, so the fill shows
					// only the gain up to the new fraction.
					DOVirtual.Float(WeaponUpgradeBar.GetValues(), weaponBars[sequenceSlot], animDuration, WeaponUpgradeBar.SetValue).SetEase(Ease.OutCubic).SetDelay(lastDuration += animDuration * 3f).SetId("debriefing");
					DOVirtual.DelayedCall(lastDuration, PlayProgressBarFill0Sound).Play().SetId("debriefing");
					
					if (playerCurrency >= weaponCosts[sequenceSlot])
					{
						weaponUpgradeUnlocked = true;
						WeaponUpgradeDescription.text = "Upgrade Available!";

						WeaponUpgradesSlotBackground.DOColor(ColorPresets.Instance.Regular50, animDuration).SetDelay(lastDuration + animDuration).SetId("debriefing");
						WeaponSlot.transform.DOScale(1.15f, animDuration).SetLoops(2, LoopType.Yoyo).SetDelay(lastDuration + animDuration).SetId("debriefing");
						WeaponSlot.transform.DOLocalRotate(new Vector3(0f, 0f, 45f), animDuration, RotateMode.FastBeyond360).SetLoops(2, LoopType.Yoyo).SetDelay(lastDuration + animDuration).SetId("debriefing");
						DOVirtual.DelayedCall(lastDuration + animDuration, () => { WeaponSlot.color = ColorPresets.Instance.Yellow; WeaponSlot.DOColor(Color.white, animDuration * 3f).SetEase(Ease.InCubic).SetId("debriefing"); }).Play().SetId("debriefing");
						DOVirtual.DelayedCall(lastDuration + animDuration, PlayProgressBarFullSound).Play().SetId("debriefing");
					}
					else
					{
						DOVirtual.DelayedCall(lastDuration + animDuration, PlayProgressSlotFillSound).Play().SetId("debriefing");
					}
					
				}
				else
				{
					// All Weapons are upgraded
					WeaponUpgradesCanvasGroup.DOFade(0.25f, animDuration).SetEase(Ease.InCubic).SetDelay(lastDuration += animDuration * 3f).SetId("debriefing");

					WeaponSlot.sprite = WeaponSprites[WeaponLibrary.Instance.Order[weapon1Id >= 0 ? weapon1Id : weapon0Id]];
					WeaponUpgradeDescription.text = "All weapons are fully upgraded";
					WeaponUpgradeBar.SetValue(1f);
					DOVirtual.DelayedCall(lastDuration + animDuration, PlayClickSound).Play().SetId("debriefing");
				}
			}
		}
		
		if (!reachedExtraction && !reachedXPCap)
		{
			// Visualize XP gains
			float curXP = Player.Instance.CurXP;
			float roundXP = Player.Instance.RoundXP;
			float lastLevelReq = Player.Instance.GetNextXPRequirement(-1);
			float nextLevelReq = Player.Instance.GetNextXPRequirement(0);
			int lastLevel = Player.Instance.CurLevel - 1;
			int curLevel = Player.Instance.CurLevel;
			int nextLevel = Player.Instance.CurLevel + 1;

			// Compares the XP held minus the ad's share of RoundXP against the current level's
			// threshold. For example, CurXP 620 and RoundXP 60 give 590; against a threshold of
			// 600, this counts as a level-up.
			bool levelUnlocked = (curXP - (roundXP * adRewardModifier)) < lastLevelReq;

			// The XP cap is rechecked here against the XP now held, so the reachedXPCap branch
			// below can show FULL.
			if (Player.Instance.CappedAreaId >= 0 && Player.Instance.ReachedAreaId + 1 >= Player.Instance.CappedAreaId)
			{
				if (curXP >= nextLevelReq)
				{
					reachedXPCap = true;
				}
			}

			if (levelUnlocked)
			{
				// Level up
				float xpMissing = lastLevelReq - (curXP - roundXP);
				float progress = 1f;

				NextLevelSlot.text = "Level " + lastLevel;
				NextLevelDescription.text = "<sprite=\"Icons\" name=\"Currency_XP\"> " + Mathf.RoundToInt(xpMissing) + " to Level " + curLevel;

				DOVirtual.Float(NextLevelBar.GetValues(), progress, animDuration, NextLevelBar.SetValue).SetEase(Ease.InOutCubic).SetDelay(lastDuration += animDuration * 3f).SetId("debriefing");
				DOVirtual.DelayedCall(lastDuration, PlayProgressBarFill1Sound).Play().SetId("debriefing");
				DOVirtual.DelayedCall(lastDuration + animDuration, PlayProgressBarFullSound).Play().SetId("debriefing");

				NextLevelSlotBackground.DOColor(ColorPresets.Instance.Regular50, animDuration).SetDelay(lastDuration + animDuration).SetId("debriefing");
				NextLevelSlot.transform.DOScale(1.15f, animDuration).SetLoops(2, LoopType.Yoyo).SetDelay(lastDuration + animDuration).SetId("debriefing").OnStepComplete(() => { NextLevelSlot.text = "Level " + curLevel; });
				NextLevelSlot.transform.DOLocalRotate(new Vector3(0f, 0f, 15f), animDuration, RotateMode.FastBeyond360).SetLoops(2, LoopType.Yoyo).SetDelay(lastDuration + animDuration).SetId("debriefing");
				DOVirtual.DelayedCall(lastDuration, () => { NextLevelSlot.text = "Level " + curLevel; }).Play().SetId("debriefing");
				DOVirtual.DelayedCall(lastDuration, () => { NextLevelDescription.text = "<sprite=\"Icons\" name=\"Currency_XP\"> level " + curLevel + " reached!"; }).Play().SetId("debriefing");

				DOVirtual.DelayedCall(lastDuration += animDuration * 3f, () => 
				{
					xpMissing = nextLevelReq - curXP;

					if (xpMissing < 0f)
					{
						NextLevelDescription.text = "<sprite=\"Icons\" name=\"Currency_XP\"> FULL";
					}
					else
					{
						NextLevelDescription.text = "<sprite=\"Icons\" name=\"Currency_XP\"> " + Mathf.RoundToInt(xpMissing) + " to Level " + nextLevel;
					}
				}).Play().SetId("debriefing");

				DOVirtual.DelayedCall(lastDuration, () => { NextLevelBar.SetValue(0f); }).Play().SetId("debriefing");
				DOVirtual.Float(0f, progress = (curXP - lastLevelReq) / (nextLevelReq - lastLevelReq), animDuration, NextLevelBar.SetValue).SetEase(Ease.InOutCubic).SetDelay(lastDuration).SetId("debriefing");
				DOVirtual.DelayedCall(lastDuration, PlayProgressBarFill1Sound).Play().SetId("debriefing");
				DOVirtual.DelayedCall(lastDuration + animDuration, PlayProgressBarFullSound).Play().SetId("debriefing");
			}
			else if (reachedXPCap)
			{
				// Max level
				NextLevelSlot.text = "Level " + curLevel;
				float progress = 1f;
				
				NextLevelDescription.text = "<sprite=\"Icons\" name=\"Currency_XP\"> FULL";

				DOVirtual.Float(NextLevelBar.GetValues(), progress, animDuration, NextLevelBar.SetValue).SetEase(Ease.InOutCubic).SetDelay(lastDuration += animDuration * 3f).SetId("debriefing");
				DOVirtual.DelayedCall(lastDuration, PlayProgressBarFill1Sound).Play().SetId("debriefing");
				DOVirtual.DelayedCall(lastDuration + animDuration, PlayProgressSlotFillSound).Play().SetId("debriefing");
			}
			else
			{
				// No level-up: the bar tweens from its current value to the fraction within the
				// current level.
				NextLevelSlot.text = "Level " + curLevel;

				float xpMissing = nextLevelReq - curXP;
				float progress = (curXP - lastLevelReq) / (nextLevelReq - lastLevelReq);

				if (xpMissing <= 0f)
				{
					NextLevelDescription.text = "<sprite=\"Icons\" name=\"Currency_XP\"> FULL";
				}
				else
				{
					NextLevelDescription.text = "<sprite=\"Icons\" name=\"Currency_XP\"> " + Mathf.RoundToInt(xpMissing) + " to Level " + nextLevel;
				}

				DOVirtual.Float(NextLevelBar.GetValues(), progress, animDuration, NextLevelBar.SetValue).SetEase(Ease.InOutCubic).SetDelay(lastDuration += animDuration * 3f).SetId("debriefing");
				DOVirtual.DelayedCall(lastDuration, PlayProgressBarFill1Sound).Play().SetId("debriefing");
				DOVirtual.DelayedCall(lastDuration + animDuration, PlayProgressSlotFillSound).Play().SetId("debriefing");
			}
		}

		// Fade in the progress bar
		progressBarCanvasGroup.DOFade(1f, animDuration).SetId("debriefing");
		DOVirtual.Float(0f, 1f, lastDuration + animDuration, ProgressBar.SetValue)
			.SetEase(Ease.Linear)
			.OnComplete(() => { progressBarCanvasGroup.DOFade(0f, animDuration * 3f).SetId("debriefing"); adAnimationCompleted = true; })
			.SetId("debriefing");
	}

	#region |  PRIVATE  |

	/// <summary>
	/// Plays armory sound 3; SkipSequence uses it to mark the jump to the end.
	/// </summary>
	void PlaySound()
	{
		AudioManager.Instance.PlayArmorySound(3);
	}

	void PlayClickSound()
	{
		AudioManager.Instance.PlayClickSound();
	}

	/// <summary>
	/// Coin sounds are staged: 1 plays at the reward label and 2 at the divider line in
	/// StartSequence, and 0 at the "+ 50%" label in the ad replay.
	/// </summary>
	void PlayCoinz0Sound()
	{
		AudioManager.Instance.PlayDebriefingCoinzSound(0);
	}

	void PlayCoinz1Sound()
	{
		AudioManager.Instance.PlayDebriefingCoinzSound(1);
	}

	void PlayCoinz2Sound()
	{
		AudioManager.Instance.PlayDebriefingCoinzSound(2);
	}

	/// <summary>
	/// Fill sound 0 goes with the weapon upgrade bar and fill sound 1 with the XP bar.
	/// </summary>
	void PlayProgressBarFill0Sound()
	{
		AudioManager.Instance.PlayDebriefingProgressionBarFillSound(0);
	}

	void PlayProgressBarFill1Sound()
	{
		AudioManager.Instance.PlayDebriefingProgressionBarFillSound(1);
	}

	/// <summary>
	/// Full sound plays when a slot becomes unlocked or the ad button finishes filling. The
	/// slot-fill sound below plays when a bar stops short of that.
	/// </summary>
	void PlayProgressBarFullSound()
	{
		AudioManager.Instance.PlayDebriefingProgressionBarFullSound();
	}

	void PlayProgressSlotFillSound()
	{
		AudioManager.Instance.PlayDebriefingProgressionSlotFillSound();
	}

	/// <summary>
	/// Plays watch-ad sound 1 when the ad slot pulses.
	/// </summary>
	void PlayWatchAdSound()
	{
		AudioManager.Instance.PlayWatchAdSound(1);
	}

	#endregion
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Challenges tab: the four daily challenges, chosen anew once a day has passed, and the general
/// challenges with their three tiers. Claim credits a completed row's reward.
/// </summary>
public class ChallengesContent : UIScreenContent
{
    public ChallengeUI[] DailyChallenges;
    public ChallengeUI[] GeneralChallenges;

    public float swipeDistancePercent = 0.05f;
    private Vector2 startPosition;
    private int touchId = -1;
    private float swipeDistanceInPixels;

    private void Start()
    {
        swipeDistanceInPixels = Screen.width * swipeDistancePercent;
    }

    /// <summary>
    /// The daily set is checked at once, so that the first mission already counts, and then on
    /// every tick of the base screen; DeInit unsubscribes.
    /// </summary>
    public override void Init(ScreenContentEventCallback callback, UIScreen screenReference)
    {
        base.Init(callback, screenReference);
        ((BaseScreen)screenReference).OnGlobalTimedUpdate += OnGlobalTimedUpdate;
        OnGlobalTimedUpdate();
    }

    public override void DeInit()
    {
        ((BaseScreen)screenReference).OnGlobalTimedUpdate -= OnGlobalTimedUpdate;
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        Refresh();
    }

    /// <summary>
    /// A new daily set when a day has passed since the last one was chosen. The first set (ids 0
    /// to 3) has no weapon challenges.
    /// </summary>
    void OnGlobalTimedUpdate()
    {
        Player p = Player.Instance;
        if (DateTime.Now - p.DailyChallengeTime < TimeSpan.FromDays(1))
        {
            return;
        }

        int firstNotOwned = p.FindNextNeapon();
        object[] set = ChallengeLibrary.Instance.ChooseDailyChallenges(firstNotOwned < 0 ? p.WeaponLibrary.Weapons.Length : firstNotOwned, p.DailyChallengeTime == DateTime.MinValue);
        ((List<int>)set[0]).CopyTo(p.DailyChallengeIds);
        ((List<int>)set[1]).CopyTo(p.DailyChallengeWeapons);
        Array.Clear(p.DailyChallengeCounts, 0, p.DailyChallengeCounts.Length);
        p.DailyChallengeTime = DateTime.Now;
        p.Save();

        FlurryWrapper.LogDailyChallengeReset(p.CurLevel, p.IsPayer);
        UnityAnalyticsWrapper.LogDailyChallengeReset(p.CurLevel, p.IsPayer);

        if (gameObject.activeSelf)
        {
            Refresh();
        }
    }

    void Refresh()
    {
        Player p = Player.Instance;
        ChallengeLibrary library = ChallengeLibrary.Instance;
        for (int i = 0; i < DailyChallenges.Length; i++)
        {
            // Init leaves Daily unset, and CheckIfCompleted reads a tier's count without it.
            DailyChallenges[i].Daily = true;
            DailyChallenges[i].Init(this, p.DailyChallengeIds[i], library.Daily[p.DailyChallengeIds[i]], p.DailyChallengeCounts[i], p.DailyChallengeWeapons[i]);
        }
        for (int i = 0; i < GeneralChallenges.Length; i++)
        {
            GeneralChallenges[i].Init(this, i, library.General[i], p.GeneralChallengeCounts[i], library.GeneralChallengeWeapon(i), p.GeneralChallengeTiers[i]);
        }
    }

    /// <summary>
    /// A daily row is marked collected; a general row moves to its next tier, and is collected
    /// after the last.
    /// </summary>
    public void Claim(ChallengeUI ui)
    {
        if (!ui.CheckIfCompleted())
        {
            return;
        }

        Player p = Player.Instance;
        ChallengeLibraryItem item = ui.Item;
        if (ui.Daily)
        {
            int row = Array.IndexOf(DailyChallenges, ui);
            p.GetChallengeRewardAnimated(item.RewardType, item.Reward, ui.ClaimBtn.transform.position);
            p.DailyChallengeCounts[row] = -1;
            ui.Init(this, ui.Id, item, -1, p.DailyChallengeWeapons[row]);
            p.DailyChallengesCompleted++;

            FlurryWrapper.LogDailyChallengeCompleted(ui.Id, p.DailyChallengesCompleted, p.CurLevel, p.IsPayer);
            UnityAnalyticsWrapper.LogDailyChallengeCompleted(ui.Id, p.DailyChallengesCompleted, p.CurLevel, p.IsPayer);
        }
        else
        {
            int tier = ui.Tier;
            p.GetChallengeRewardAnimated(item.RewardType, item.Rewards[tier], ui.ClaimBtn.transform.position);
            p.GeneralChallengeTiers[ui.Id] = tier + 1;
            if (tier + 1 >= item.Counts.Length)
            {
                p.GeneralChallengeCounts[ui.Id] = -1;
            }
            ui.RefreshTier(p.GeneralChallengeCounts[ui.Id], tier + 1);
            p.GeneralChallengesCompleted++;

            FlurryWrapper.LogGeneralChallengeCompleted(item.Name, tier, p.GeneralChallengesCompleted, p.CurLevel, p.IsPayer);
            UnityAnalyticsWrapper.LogGeneralChallengeCompleted(item.Name, tier, p.GeneralChallengesCompleted, p.CurLevel, p.IsPayer);
        }

        p.Save();
        LocalNotifications.Instance.OnChallengeRewardCollected();
        AudioManager.Instance.PlayClickSound();

        // The tutorial's steps after the tab is opened end with a claim.
        if (TutorialSystem.Instance.TutorialShown && TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.Challenges && TutorialSystem.Instance.CurStep >= 1)
        {
            TutorialSystem.Instance.CompleteTutorialStep();
        }
    }

    /// <summary>
    /// Escape goes back to the map and a vertical swipe to the next or previous tab, unless a
    /// tutorial window or the stats popup is up.
    /// </summary>
    protected override void Update()
    {
        if (TutorialSystem.Instance.TutorialShownCritical || ((BaseScreen)screenReference).StatsBar.HealthMoraleMoneyInfo.Visible)
        {
            touchId = -1;
            return;
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            BaseScreen.Instance.OnTabBtn(BaseScreenTabs.Mission, 1);
        }

        foreach (Touch touch in Input.touches)
        {
            if (touchId < 0 && touch.phase == TouchPhase.Began)
            {
                touchId = touch.fingerId;
                startPosition = touch.position;
            }
            else if (touch.fingerId == touchId)
            {
                float distance = touch.position.y - startPosition.y;
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    touchId = -1;
                }
                else if (Mathf.Abs(distance) > swipeDistanceInPixels)
                {
                    // Upward travel goes to the next tab, downward to the previous.
                    if (distance > 0f)
                    {
                        BaseScreen.Instance.NextTab();
                    }
                    else
                    {
                        BaseScreen.Instance.PrevTab();
                    }
                    touchId = -1;
                }
            }
        }
    }
}

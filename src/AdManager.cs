/*
 * Wraps the IronSource SDK in a scene singleton that runs interstitial and rewarded video ads.
 * Awake initializes the SDK once internet reachability is verified and subscribes the event
 * handlers, which OnDestroy removes. Interstitials follow a deadline that a once-per-second
 * coroutine checks: a load is requested within 75 seconds of the deadline, and a cached ad becomes
 * showable once the deadline passes. Each rewarded ad keeps its reward in curReward until both the
 * closed and rewarded SDK callbacks arrive, in either order. Abandoned rewards can be buffered in
 * rewardList and matched to later callbacks in list order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AdManager : MonoBehaviour
{
    public enum RewardedPlacement
    {
        Mission,
        FreeCrate,
        LootCrate
    }

    /// <summary>
    /// Amounts granted for one rewarded ad, plus two flags that record which SDK callbacks have
    /// arrived; the reward is paid only once both flags are set.
    /// </summary>
    public class Reward
    {
        public int SoftCurrency;
        public int HardCurrency;
        public float XP;
        public RewardedPlacement Source;

        public bool AdClosedCallbackReceived;
        public bool AdRewardedCallbackReceived;

        /// <summary>
        /// Amounts that are not given default to zero, and a missing source defaults to Mission.
        /// </summary>
        public Reward()
        {
            SoftCurrency = 0;
            HardCurrency = 0;
            XP = 0f;
            Source = RewardedPlacement.Mission;
        }
        public Reward(RewardedPlacement source)
        {
            SoftCurrency = 0;
            HardCurrency = 0;
            XP = 0f;
            Source = source;
        }
        public Reward(int sc, int hc, float xp, RewardedPlacement source)
        {
            SoftCurrency = sc;
            HardCurrency = hc;
            XP = xp;
            Source = source;
        }
        public Reward(int sc, float xp, RewardedPlacement source)
        {
            SoftCurrency = sc;
            HardCurrency = 0;
            XP = xp;
            Source = source;
        }
    }

    public string AndroidAppKey = "YOUR_IRONSOURCE_ANDROID_APP_KEY";
    public string IOSAppKey = "YOUR_IRONSOURCE_IOS_APP_KEY";
    private string actualAppKey;

    /// <summary>
    /// Set by the first AdManager to run Awake; any later instance returns from Awake early and
    /// leaves its own fields unset.
    /// </summary>
    public static AdManager Instance;

    public bool ForceInterstitials = false;

    private WaitForSeconds oneSecondDelay;

    private bool isConnectionUp;
    /// <summary>
    /// Guards against a second SDK init, gates interstitial load requests and IsRewardedReady, and
    /// decides whether OnDestroy removes handlers.
    /// </summary>
    private bool isAdsInitialized;

    // interstitials
    private DateTime nextInterstitalTime;

    /// <summary>
    /// Set by the schedule once the deadline is within 75 seconds and cleared by ShowInterstitial;
    /// LoadInterstitialIfReady needs it.
    /// </summary>
    private bool isInterstitialReadyToBeCached;
    /// <summary>
    /// True once the schedule has started; scheduled loads wait for it.
    /// </summary>
    private bool isInterstitialAfterTutorial;

    /// <summary>
    /// Set by the SDK ready event; IsInterstitialReady also needs isInterstitialTimeUp, which is
    /// set only when the deadline has passed.
    /// </summary>
    private bool isInterstitialCached;
    private bool isInterstitialLoading;
    private bool isInterstitialTimeUp;

    /// <summary>
    /// Cleared after the first close or click event reports true, so the caller hears true at most
    /// once per show.
    /// </summary>
    private Action<bool> onInterstitialCallback;
    private Action onInterstitialOpenedCallback;

    // rewarded
    private Action<bool> onRewardedAdRewardedCallback;                  // good or bad, we received the callback
    private WaitingForAdReward waitingForAdRewardWindow;

    private List<Reward> rewardList;                                // used to buffer rewarded ad rewards we didn't get yet
    private Reward curReward;
    /// <summary>
    /// Values below 2 buffer an abandoned reward and pick the softer timeout message; values above
    /// 0 report false to the caller when the error window closes.
    /// </summary>
    private int failRewardOnTimeout;

    private void Awake()
    {
        //Check if instance already exists
        if (Instance == null)

            //if not, set instance to this
            Instance = this;

        //If instance already exists and it's not this:
        else if (Instance != this)
            return;

        // The SDK is initialized with the Android key.
        actualAppKey = AndroidAppKey;

        enabled = true;

        oneSecondDelay = new WaitForSeconds(1.0f);
        IronSource.Agent.setAdaptersDebug(true);

        isConnectionUp = false;

        // ads
        TryConnectingIfNeeded();
        // The initialization attempt above does not touch this list, so creating it afterwards is
        // fine.
        rewardList = new List<Reward>();
    }

    /// <summary>
    /// Handlers were attached only if InitAds ran, so they are detached only in that case.
    /// </summary>
    private void OnDestroy()
    {
        StopCoroutine(RefreshTimer());

        if (isAdsInitialized)
        {
            // interstitials
            IronSourceEvents.onInterstitialAdReadyEvent -= InterstitialAdReadyEvent;
            IronSourceEvents.onInterstitialAdLoadFailedEvent -= InterstitialAdLoadFailedEvent;
            IronSourceEvents.onInterstitialAdShowSucceededEvent -= InterstitialAdShowSucceededEvent;
            IronSourceEvents.onInterstitialAdShowFailedEvent -= InterstitialAdShowFailedEvent;
            IronSourceEvents.onInterstitialAdClickedEvent -= InterstitialAdClickedEvent;
            IronSourceEvents.onInterstitialAdOpenedEvent -= InterstitialAdOpenedEvent;
            IronSourceEvents.onInterstitialAdClosedEvent -= InterstitialAdClosedEvent;

            // rewarded
            IronSourceEvents.onRewardedVideoAdClosedEvent -= RewardedVideoAdClosedEvent;
            IronSourceEvents.onRewardedVideoAdRewardedEvent -= RewardedVideoAdRewardedEvent;
            IronSourceEvents.onRewardedVideoAdShowFailedEvent -= RewardedVideoAdShowFailedEvent;
            IronSourceEvents.onRewardedVideoAvailabilityChangedEvent -= RewardedVideoAvailabilityChangedEvent;
        }
    }

    void OnApplicationPause(bool isPaused)
    {
        // Forwards the app's pause state to the SDK.
        IronSource.Agent.onApplicationPause(isPaused);
    }

    /// <summary>
    /// Needs a NetVerified status; with none, nothing is initialized and a later call can try
    /// again. Because isAdsInitialized is set after InitAds, further calls do nothing.
    /// </summary>
    public void TryConnectingIfNeeded()
    {
        if (!isAdsInitialized)
        {
            isConnectionUp = (InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified);
            if (isConnectionUp)
            {
                InitAds();
                isAdsInitialized = true;
            }
            else
            {
                print("AD No connection");
            }
        }
    }

    private void InitAds()
    {
        // Registers both ad units in one init call, before any handler is attached.
        IronSource.Agent.init(actualAppKey, IronSourceAdUnits.REWARDED_VIDEO, IronSourceAdUnits.INTERSTITIAL);

        InitInterstitial();
        InitRewarded();

        // A player whose first area level is already 6 or more starts the interstitial schedule
        // right away; otherwise the schedule waits for SetInterstitialAfterTutorial.
        if (Player.Instance.AreaLevels[0] >= 6 && !isInterstitialAfterTutorial)
        {
            SetInterstitialAfterTutorial();
        }
    }

    private void InitInterstitial()
    {
        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
    }

    // INTERSTITIALS

    public bool IsInterstitialAfterTutorial()
    {
        return isInterstitialAfterTutorial;
    }

    /// <summary>
    /// The first interstitial deadline is two minutes away, so caching can begin 45 seconds from
    /// now.
    /// </summary>
    public void SetInterstitialAfterTutorial()
    {
        isInterstitialAfterTutorial = true;
        nextInterstitalTime = DateTime.Now.AddMinutes(2d);
        StartCoroutine(RefreshTimer());
    }

    /// <summary>
    /// isInterstitialLoading blocks repeat requests from the per-second ticks. It stays set until a
    /// load failure or ShowInterstitial clears it.
    /// </summary>
    public void LoadInterstitialIfReady()
    {
        if (isAdsInitialized && isInterstitialAfterTutorial && !isInterstitialCached && !isInterstitialLoading && isInterstitialReadyToBeCached)
        {
            IronSource.Agent.loadInterstitial();
            isInterstitialLoading = true;
        }
    }

    public bool IsInterstitialReady()
    {
        // Both conditions are needed: an ad cached 60 seconds before the deadline is not ready
        // until the first tick after the deadline.
        return isInterstitialCached && isInterstitialTimeUp;
    }

    /// <summary>
    /// Resets every interstitial flag and moves the deadline four minutes ahead. The next cycle
    /// then starts caching 165 seconds after this show (240 minus 75).
    /// </summary>
    public void ShowInterstitial(Action<bool> interstitialCallback, Action interstitialOpenedCallback)
    {
        onInterstitialCallback = interstitialCallback;
        onInterstitialOpenedCallback = interstitialOpenedCallback;
        isInterstitialReadyToBeCached = false;
        isInterstitialCached = false;
        isInterstitialTimeUp = false;   // for next interstitial
        isInterstitialLoading = false;
        nextInterstitalTime = DateTime.Now.AddMinutes(4d);

        IronSource.Agent.showInterstitial();
        AudioManager.Instance.ToggleMuteSoundInternally(1);
    }

    /// <summary>
    /// Skips the tutorial and schedule checks and requests a load whenever nothing is cached or
    /// loading.
    /// </summary>
    public void ForceLoadInterstitial()
    {
        if (isAdsInitialized && !isInterstitialCached && !isInterstitialLoading)
        {
            IronSource.Agent.loadInterstitial();
            isInterstitialLoading = true;
        }
    }

    public bool IsInterstitialForceReady()
    {
        // Ignores the deadline and reports only whether an ad is cached.
        return isInterstitialCached;
    }

    /// <summary>
    /// Calls RefreshAds once a second for as long as the coroutine runs, reusing the cached
    /// WaitForSeconds on each loop.
    /// </summary>
    IEnumerator RefreshTimer()
    {
        while (true)
        {
            RefreshAds();
            yield return oneSecondDelay;
        }
    }

    /// <summary>
    /// Handles three cases: past the deadline with an ad cached, the ad becomes showable; within 75
    /// seconds with none cached, a load is requested; further out, nothing happens. With 60 seconds
    /// left, each tick asks for a load, but LoadInterstitialIfReady ignores the requests while one
    /// is in flight.
    /// </summary>
    private void RefreshAds()
    {
        DateTime now = DateTime.Now;
        TimeSpan ts = nextInterstitalTime - now;
        if (ts.TotalSeconds <= 0)
        {
            if (isInterstitialCached)
            {
                MarkInterstitialForShowing();
            }
        }
        else if (ts.TotalSeconds <= 75d)
        {
            if (!isInterstitialCached)
            {
                MarkInterstitialForCaching();
            }
        }
    }

    /// <summary>
    /// Moves the deadline only while less than 15 minutes remain. With 30 seconds left, 1.25
    /// minutes gives 105 seconds; an overdue deadline becomes now plus 75 seconds. It also clears
    /// time-up, so a cached ad must wait again.
    /// </summary>
    private void IncreaseIntersitialTimer(double minutes)
    {
        TimeSpan ts = nextInterstitalTime - DateTime.Now;
        if (ts.TotalMinutes < 15d)
        {
            if (ts.TotalSeconds < 0)
            {
                nextInterstitalTime = DateTime.Now.AddMinutes(minutes);
            }
            else
            {
                nextInterstitalTime = nextInterstitalTime.AddMinutes(minutes);
            }
            isInterstitialTimeUp = false;
        }
    }

    private void MarkInterstitialForCaching()
    {
        isInterstitialReadyToBeCached = true;
        LoadInterstitialIfReady();
    }

    private void MarkInterstitialForShowing()
    {
        isInterstitialTimeUp = true;
    }

    //interstitials
    private void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
        // A failed load ends the request, so a later tick of the schedule can ask again.
        isInterstitialLoading = false;
    }

    private void InterstitialAdShowSucceededEvent()
    {
    }

    /// <summary>
    /// Reports false but keeps the callback, and calls ToggleMuteSoundInternally with 0 to match
    /// the 1 sent when showing.
    /// </summary>
    private void InterstitialAdShowFailedEvent(IronSourceError error)
    {
        if (onInterstitialCallback != null)
        {
            onInterstitialCallback(false);
        }
        AudioManager.Instance.ToggleMuteSoundInternally(0);
    }

    /// <summary>
    /// A click and a close both report true; whichever arrives first clears the callback, so the
    /// other does not repeat it.
    /// </summary>
    private void InterstitialAdClickedEvent()
    {
        if (onInterstitialCallback != null)
        {
            onInterstitialCallback(true);
            onInterstitialCallback = null;
        }
        AudioManager.Instance.ToggleMuteSoundInternally(0);
    }

    private void InterstitialAdClosedEvent()
    {
        if (onInterstitialCallback != null)
        {
            onInterstitialCallback(true);
            onInterstitialCallback = null;
        }
        AudioManager.Instance.ToggleMuteSoundInternally(0);
    }

    private void InterstitialAdReadyEvent()
    {
        // The loading flag is left set, which keeps further loads from being requested until the
        // ad is shown.
        isInterstitialCached = true;
    }

    private void InterstitialAdOpenedEvent()
    {
        // This callback is not cleared and stays registered until the next ShowInterstitial
        // replaces it.
        if (onInterstitialOpenedCallback != null)
        {
            onInterstitialOpenedCallback();
        }
    }

    // REWARDED

    private void InitRewarded()
    {
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
    }

    public bool IsRewardedReady()
    {
        // Availability is asked of the SDK on each call and is false before init.
        return isAdsInitialized && IronSource.Agent.isRewardedVideoAvailable();
    }

    /// <summary>
    /// The waiting window opens first and gets the expiry handler. The placement enum becomes the
    /// SDK placement name, with "Mission" if no case matches. The interstitial deadline then moves
    /// 75 seconds later.
    /// </summary>
    public void ShowRewarded(WaitingForAdReward waitingForAdRewardWindow, int failRewardOnTimeout, Reward reward, Action<bool> adRewardedCallback, RewardedPlacement placement)
    {
        this.waitingForAdRewardWindow = waitingForAdRewardWindow;
        waitingForAdRewardWindow.ShowWaitingWindow(OnWaitingForRewardExpired);
        this.failRewardOnTimeout = failRewardOnTimeout;

        curReward = reward;
        onRewardedAdRewardedCallback = adRewardedCallback;

        string placementString = "Mission";
        switch (placement)
        {
            case RewardedPlacement.Mission:
                placementString = "Mission"; 
                break;
            case RewardedPlacement.FreeCrate:
                placementString = "FreeCrate";
                break;
            case RewardedPlacement.LootCrate:
                placementString = "LootCrate";
                break;
        }
        IronSource.Agent.showRewardedVideo(placementString);
        AudioManager.Instance.ToggleMuteSoundInternally(1);
        IncreaseIntersitialTimer(1.25);
    }

    /// <summary>
    /// Detaches the pending reward so later SDK callbacks take the buffer path. A
    /// failRewardOnTimeout of 0 or 1 keeps the reward in rewardList to be paid later; 2 or more
    /// drops it.
    /// </summary>
    public void AbandonLatestReward()
    {
        if (curReward == null)
        {
            return;
        }

        if (failRewardOnTimeout < 2)
        {
            AddReward(curReward);
        }

        curReward = null;
        onRewardedAdRewardedCallback = null;
    }
    /// <summary>
    /// Sets up the same state as ShowRewarded but never calls the SDK; the Alpha1 to Alpha3 keys in
    /// Update can then drive the callbacks.
    /// </summary>
    public void ShowRewardedDebug(WaitingForAdReward waitingForAdRewardWindow, int failRewardOnTimeout, Reward reward, Action<bool> adRewardedCallback, RewardedPlacement placement)
    {
        this.waitingForAdRewardWindow = waitingForAdRewardWindow;
        waitingForAdRewardWindow.ShowWaitingWindow(OnWaitingForRewardExpired);
        this.failRewardOnTimeout = failRewardOnTimeout;

        curReward = reward;
        onRewardedAdRewardedCallback = adRewardedCallback;

        AudioManager.Instance.ToggleMuteSoundInternally(1);

        IncreaseIntersitialTimer(1.25);
    }

    /// <summary>
    /// Hides the waiting window and shows an error whose text depends on whether an abandoned
    /// reward would be buffered.
    /// </summary>
    private void OnWaitingForRewardExpired()
    {
        waitingForAdRewardWindow.HideWaitingWindow();
        if (failRewardOnTimeout < 2) // Level mission is 0, freeCrate is 1, don't fail rewards on Loot crate
        {
            waitingForAdRewardWindow.ShowErrorWindow("Ad failed to complete", "Your reward might be canceled or delayed", OnWaitingForAdRewardErrorClosed);
        }
        else
        {
            waitingForAdRewardWindow.ShowErrorWindow("Ad failed to complete", "Please try again next time", OnWaitingForAdRewardErrorClosed);
        }
    }

    private void OnWaitingForAdRewardErrorClosed()
    {
        // With failRewardOnTimeout at 0, the caller is not told about the failure.
        if (failRewardOnTimeout > 0 && onRewardedAdRewardedCallback != null)
        {
            onRewardedAdRewardedCallback(false);
        }
    }

    /// <summary>
    /// With a current reward: if the rewarded flag is already set, the reward is paid; otherwise
    /// the window starts its five-second countdown for it. Without one, the first buffered entry
    /// still missing its closed flag receives it. That entry is paid if its rewarded flag is
    /// already set, and the break makes each callback mark exactly one entry.
    /// </summary>
    private void OnRewardedAdClosedCallbackReceived()
    {
        if (curReward != null)
        {
            curReward.AdClosedCallbackReceived = true;

            if (curReward.AdRewardedCallbackReceived)
            {
                ApplyCurReward();
            }
            else
            {
                waitingForAdRewardWindow.Start5SecondCountdown();
            }

            AudioManager.Instance.ToggleMuteSoundInternally(0);
        }
        else // apply delays
        {
            // Apply first delayed reward found (yes, first, or the rewards will be off
            int n = rewardList.Count;
            for (int i = 0; i < n; i++)
            {
                Reward reward = rewardList[i];
                if (!reward.AdClosedCallbackReceived)
                {
                    reward.AdClosedCallbackReceived = true;
                    if (reward.AdRewardedCallbackReceived)
                    {
                        ApplyDelayedReward(reward);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Mirrors the closed handler without the countdown or the sound call; if the close already
    /// came, the reward is paid here.
    /// </summary>
    private void OnRewardedAdRewardedCallbackReceived()
    {
        if (curReward != null)
        {
            curReward.AdRewardedCallbackReceived = true;

            if (curReward.AdClosedCallbackReceived)
            {
                ApplyCurReward();
            }
        }
        else // apply delays
        {
            // Apply first delayed reward found (yes, first, or the rewards will be off
            int n = rewardList.Count;
            for (int i = 0; i < n; i++)
            {
                Reward reward = rewardList[i];
                if (!reward.AdRewardedCallbackReceived)
                {
                    reward.AdRewardedCallbackReceived = true;
                    if (reward.AdClosedCallbackReceived)
                    {
                        ApplyDelayedReward(reward);
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// curReward is cleared before the error window opens, so later callbacks cannot pay it. With
    /// no current reward, the loop looks at index 0 only and removes the oldest buffered reward; an
    /// empty list is left as it is.
    /// </summary>
    private void OnRewardedFailedCallbackReceived()
    {
        if (curReward != null)
        {
            AudioManager.Instance.ToggleMuteSoundInternally(0);

            curReward = null;
            waitingForAdRewardWindow.HideWaitingWindow();
            waitingForAdRewardWindow.ShowErrorWindow("Ad failed to show", "Please try again next time!", OnWaitingForAdRewardErrorClosed);
        }
        else
        {
            int n = rewardList.Count;
            for (int i = 0; i < n; i++)
            {
                Reward reward = rewardList[i];
                RemoveReward(reward);
                break;
            }
        }
    }

    void Update()
    {
        // Keys 1, 2 and 3 simulate the closed, rewarded and failed callbacks; no platform check
        // guards this.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            OnRewardedAdClosedCallbackReceived();
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            OnRewardedAdRewardedCallbackReceived();
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            OnRewardedFailedCallbackReceived();
        }
    }

    public void AddReward(Reward value)
    {
        rewardList.Add(value);
    }

    public void RemoveReward(Reward reward)
    {
        rewardList.Remove(reward);
    }

    /// <summary>
    /// Pays the player, tells the caller true, hides every window and clears curReward, so a
    /// repeated callback falls through to the buffer path.
    /// </summary>
    private void ApplyCurReward()
    {
        if (curReward == null)
        {
            return;
        }

        Player.Instance.GetReward(curReward.SoftCurrency, curReward.HardCurrency, curReward.XP, curReward.Source);

        if (onRewardedAdRewardedCallback != null)
        {
            onRewardedAdRewardedCallback(true);
        }

        waitingForAdRewardWindow.HideAll(false);

        curReward = null;
    }

    public void ApplyDelayedReward(Reward reward)
    {
        // Pays the buffered reward and removes it, so it cannot be matched to another callback.
        Player.Instance.GetReward(reward.SoftCurrency, reward.HardCurrency, reward.XP, reward.Source);
        RemoveReward(reward);
    }

    //Invoked when the RewardedVideo ad view is about to be closed.
    //Your activity will now regain its focus.
    void RewardedVideoAdClosedEvent()
    {
        OnRewardedAdClosedCallbackReceived();
    }

    //Invoked when the user completed the video and should be rewarded. 
    //If using server-to-server callbacks you may ignore this event and wait for the ironSource server callback.
    void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        OnRewardedAdRewardedCallbackReceived();
    }

    //Invoked when the Rewarded Video failed to show
    void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        OnRewardedFailedCallbackReceived();
    }

    //Invoked when the RewardedVideo is not available after trying to show it.
    // RewardedVideoAvailabilityChangedEvent(false) gets the delayed “Unavailable” signal, not immediate after showing.  
    void RewardedVideoAvailabilityChangedEvent(bool canShowAd)
    {
    }
}

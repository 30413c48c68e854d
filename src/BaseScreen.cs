/*
 * Drives a tabbed home screen: each tab content has a matching button and icon transform, and one
 * tab is current at a time. Init wires every content and caches the base button color; BeforeShow
 * picks the tab, lays out buttons by the tutorial's unlock flags, shows the content and starts a
 * one-second tick that raises OnGlobalTimedUpdate. OnTabBtn swaps contents with a direction,
 * tweens the icons, resizes the delimiter and shadow bars around the selected button, and can
 * advance the tutorial. PrevTab and NextTab step to the nearest interactable button.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
public class BaseScreen : UIScreen
{
    public delegate void GlobalTimedUpdate();
    /// <summary>
    /// Raised once per second by GlobalUpdate while that coroutine runs; it is skipped when there
    /// are no subscribers.
    /// </summary>
    public event GlobalTimedUpdate OnGlobalTimedUpdate;

    public Button[] TabButtons;
    public RectTransform[] TabImagesTransform;
    [HideInInspector]
    Image[] tabImages;
    public UIScreenContent[] Tabs;
    public int StartingTab;
    private int curTabId;

    private Button curTabButton;
    private UIScreenContent curTab;
    private Color tabButtonColor;

    private Color tabIconColor0, tabIconColor1;

    public RectTransform DelimiterBar1;
    public RectTransform DelimiterBar2;
    public RectTransform ShadowBar1;
    public RectTransform ShadowBar2;
    public RectTransform MainWindow;
    public StatsBar StatsBar;

    public NotEnoughMoney NotEnoughMoney;

    public int CurTabId { get { return curTabId; } }
    public static BaseScreen Instance { get { return instance; } }
    static BaseScreen instance;
    public UIScreenContent CurTab { get { return curTab; } }

    private bool firstTime = true;

    /// <summary>
    /// One-shot request for the tab to open on the next show; -1 means none. It is ignored on the
    /// very first show and reset to -1 once used.
    /// </summary>
    public static int StartingTabOverride = -1;

    public override void Init(ScreenEventCallback callback)
    {
        // Init must run before BeforeShow, because tabImages and tabButtonColor are filled here.
        // TabImagesTransform and TabButtons need at least as many entries as Tabs.
        base.Init(callback);
        instance = this;
        int count = Tabs.Length;
        tabImages = new Image[count];
        for (int i = 0; i < count; i++)
        {
            Tabs[i].Init(OnScreenContentEvent, this);
            tabImages[i] = TabImagesTransform[i].GetComponent<Image>();
        }


        // Fully transparent copy of the first button's color: the selected button uses it as is,
        // and other buttons get a small alpha on top of it.
        tabButtonColor = TabButtons[0].GetComponent<Image>().color;
        tabButtonColor.a = 0;

        tabIconColor1 = tabImages[0].color;
        tabIconColor0 = tabIconColor1;
        tabIconColor0.a = 0.25f;
    }

    public override void DeInit()
    {
        for (int i = 0, count = Tabs.Length; i < count; i++)
            Tabs[i].DeInit();
    }

    protected override void Update()
    {
    }

    public override void BeforeShow()
    {
        base.BeforeShow();

        if (firstTime)
        {
            // StartingTab applies only to the first show; later shows keep the last tab unless an
            // override is pending.
            curTabId = StartingTab;
            firstTime = false;
        }
        else if (StartingTabOverride >= 0)
        {
            curTabId = StartingTabOverride;
            StartingTabOverride = -1;
        }

        RefreshTabButtons();

        curTab = Tabs[curTabId];
        // The first reveal always uses the from-right direction.
        curTab.Show(true);


        curTabButton = TabButtons[curTabId];


        StatsBar.Refresh();

        // Ticks every second and fires OnGlobalTimedUpdate for listeners such as tab contents.
        StartCoroutine(GlobalUpdate());
    }



    public void RefreshTabButtons()
    {
        int activeBtnCount = 0;
        int inactiveBtnCount = 0;
        for (int i = 0, count = Tabs.Length; i < count; i++)
        {
            // Counts hidden buttons before the current tab, so the delimiter offset below is
            // measured among visible buttons only.
            if (i < curTabId && !TabButtons[i].gameObject.activeSelf)
                inactiveBtnCount++;


            if (i != curTabId)
            {
                // Tabs the tutorial has not unlocked get their button deactivated, so they take no
                // space in the bar layout.
                if (TutorialSystem.Instance.CurTabState[i])
                {
                    Tabs[i].gameObject.SetActive(false);
                    TabButtons[i].gameObject.SetActive(true);
                    TabButtons[i].interactable = true;
                    Color color = tabButtonColor;
                    // Alpha grows with each visible button already passed, the current one
                    // included. The first visible button gets 0.125, the next 0.225, and so on.
                    color.a = 0.125f + activeBtnCount * 0.1f;
                    TabButtons[i].GetComponent<Image>().color = color;
                    TabImagesTransform[i].localScale = new Vector3(0.75f, 0.75f, 0.75f);
                    TabImagesTransform[i].anchoredPosition = new Vector2(3, 0);
                    activeBtnCount++;
                }
                else
                {
                    Tabs[i].gameObject.SetActive(false);
                    TabButtons[i].gameObject.SetActive(false);
                    TabButtons[i].interactable = false;
                    Color color = tabButtonColor;
                    color.a = 0.125f + activeBtnCount * 0.1f;
                    TabButtons[i].GetComponent<Image>().color = color;
                    TabImagesTransform[i].localScale = new Vector3(0.75f, 0.75f, 0.75f);
                    TabImagesTransform[i].anchoredPosition = new Vector2(3, 0);
                }
            }
            else
            {
                Tabs[i].gameObject.SetActive(true);
                TabButtons[i].interactable = false;
                TabButtons[i].GetComponent<Image>().color = tabButtonColor;
                TabImagesTransform[i].localScale = new Vector3(1, 1, 1);
                TabImagesTransform[i].anchoredPosition = new Vector2(0, 0);
                activeBtnCount++;
            }
        }

        int buttonCount = activeBtnCount;
        // Splits the window height evenly among visible buttons; bar 1 spans those above the
        // current one and bar 2 those below. For example, height 600 with 4 visible buttons and
        // curTabId 2 with one hidden before it gives h 150, offset 1, bar 1 150 and bar 2 300.
        float h = MainWindow.rect.height / buttonCount;
        int offset = Mathf.Max(curTabId - inactiveBtnCount, 0);
        Vector2 size = DelimiterBar1.sizeDelta;
        size.y = h * offset;
        DelimiterBar1.sizeDelta = size;

        Vector2 size2 = DelimiterBar2.sizeDelta;
        size2.y = h * (buttonCount - 1 - offset);
        DelimiterBar2.sizeDelta = size2;

        // The delimiter sizes are reused for the shadows, with the width forced to 10 and the
        // heights matching.
        size.x = 10f;
        ShadowBar1.sizeDelta = size;
        size2.x = 10f;
        ShadowBar2.sizeDelta = size2;
    }

    IEnumerator GlobalUpdate()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);

            if (OnGlobalTimedUpdate != null)
            {
                OnGlobalTimedUpdate();
            }
        }
    }

    public void PrevTab()
    {
        if (curTabId > 0)
        {
            int target = curTabId;
            // Walks downward past hidden and current buttons, which are non-interactable, to the
            // nearest usable one. Nothing happens if there is none.
            while (target > 0)
            {
                target--;
                if (TabButtons[target].interactable)
                {
                    OnTabBtn((BaseScreenTabs)target, 0);
                    break;
                }
            }
        }
    }
    public void NextTab()
    {
        int count = TabButtons.Length;
        if (curTabId < count - 1)
        {
            int target = curTabId;
            while (target < count - 1)
            {
                target++;
                if (TabButtons[target].interactable)
                {
                    OnTabBtn((BaseScreenTabs)target, 0);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// source matters only for the shop tab, where it labels the analytics event.
    /// </summary>
    public void OnTabBtn(BaseScreenTabs tab, int source)
    {
        OnTabBtn((int)tab);

        if (tab == BaseScreenTabs.Shop)
        {
            AnalyticsLogViewedShop(source);
        }
    }

    public void AnalyticsLogViewedShop(int source)
    {
        string sourceStr = string.Empty;

        // Maps source codes 0–4 to fixed labels; any other code logs as "Other".
        switch (source)
        {
            case 0:
                sourceStr = "HomeScreenTab";
                break;
            case 1:
                sourceStr = "WeaponUpgradeScreen";
                break;
            case 2:
                sourceStr = "WeaponPurchaseScreen";
                break;
            case 3:
                sourceStr = "CoinzButton";
                break;
            case 4:
                sourceStr = "GoldButton";
                break;
            default:
                sourceStr = "Other";
                break;
        }

        FlurryWrapper.LogViewedShop(sourceStr);
        UnityAnalyticsWrapper.LogViewedShop(sourceStr);
    }


    public void OnTabBtn(int id)
    {
        // Reselecting the current tab is a no-op.
        if (curTabId == id)
            return;

        // While the current content is not reported as shown, the switch is refused, so clicks
        // during a transition do nothing.
        if (!curTab.IsShown)
            return;

        // A move to a higher index counts as from the right. The same flag goes to both Hide and
        // Show, so the outgoing and incoming contents slide the same way.
        bool fromRight = (id > curTabId);

        curTab.Hide(fromRight);

        // The old button is re-enabled before curTabButton is reassigned to the new one.
        curTabButton.interactable = true;
        curTabId = id;
        curTab = Tabs[curTabId];
        curTab.Show(fromRight);
        curTabButton = TabButtons[curTabId];
        curTabButton.interactable = false;

        int activeBtnCounter = 0;
        int inactiveBtnCounter = 0;
        for (int i = 0, count = Tabs.Length; i < count; i++)
        {
            if (i == curTabId)
            {
                TabButtons[i].GetComponent<Image>().color = tabButtonColor;
                TabImagesTransform[i].DOScale(new Vector3(1, 1, 1), 0.25f);
                TabImagesTransform[i].DOAnchorPos(new Vector2(0, 0), 0.25f, false);
            }
            else
            {
                Color color = tabButtonColor;
                color.a = 0.125f + activeBtnCounter * 0.1f;
                TabButtons[i].GetComponent<Image>().color = color;
                TabImagesTransform[i].DOScale(new Vector3(0.75f, 0.75f, 0.75f), 0.25f);
                TabImagesTransform[i].DOAnchorPos(new Vector2(3, 0), 0.25f, false);
            }
            // Unlike RefreshTabButtons, the counter counts only active buttons, and it advances
            // after the alpha is computed.
            if (TabButtons[i].gameObject.activeSelf)
                activeBtnCounter++;

            if (i < curTabId && !TabButtons[i].gameObject.activeSelf)
                inactiveBtnCounter++;
        }

        int buttonCount = activeBtnCounter;
        float h = MainWindow.rect.height / buttonCount;
        int offset = Mathf.Max(curTabId - inactiveBtnCounter, 0);
        Vector2 size = DelimiterBar1.sizeDelta;
        size.y = h * offset;
        DelimiterBar1.sizeDelta = size;

        Vector2 size2 = DelimiterBar2.sizeDelta;
        size2.y = h * (buttonCount - 1 - offset);
        DelimiterBar2.sizeDelta = size2;

        size.x = 10f;
        ShadowBar1.sizeDelta = size;
        size2.x = 10f;
        ShadowBar2.sizeDelta = size2;

        AudioManager.Instance.PlayClickSound(-1);

        if (TutorialSystem.Instance.TutorialShown)
        {
            // Five tutorial steps each wait for a specific tab to be opened. When the step,
            // tutorial and target tab match, that step is completed.
            if ((TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponUpgrade && TutorialSystem.Instance.CurStep == 0 && id == (int)BaseScreenTabs.Armory) ||
               (TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponUpgrade && TutorialSystem.Instance.CurStep == 5 && id == (int)BaseScreenTabs.Mission) ||
               (TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponPurchase && TutorialSystem.Instance.CurStep == 0 && id == (int)BaseScreenTabs.Armory) ||
               (TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponPurchase && TutorialSystem.Instance.CurStep == 6 && id == (int)BaseScreenTabs.Mission) ||
               (TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.Challenges && TutorialSystem.Instance.CurStep == 0 && id == (int)BaseScreenTabs.Challenges))
            {
                StartCoroutine(DelayedTutorial());
            }
        }
    }

    IEnumerator DelayedTutorial()
    {
        // The short wait lets the tab switch start before the tutorial moves on.
        yield return new WaitForSeconds(0.0625f);
        TutorialSystem.Instance.CompleteTutorialStep(true);
    }



    void OnScreenContentEvent(int eventType, UIScreenContent content)
    {

    }

    public override void Hide(int nextScreenId, bool insta = false)
    {
        base.Hide(nextScreenId, insta);
        // After the base hide, the current tab gets its own HideSpecial handling.
        curTab.HideSpecial();
    }
}

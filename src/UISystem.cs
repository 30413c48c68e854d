/*
 * Runs the screens of one scene and the transitions between them, and covers scene loads with a
 * fade-to-black overlay that shows a random loading image. Start shows the starting screen at
 * once. SwitchTo hides the current screen while showing the next and records where Back returns,
 * and OnScreenEvent deactivates the old screen when its hide ends. The fade methods darken the
 * overlay before loading scenes, and PreFadeLoadingScreen shows it opaque and later lets a tap
 * start the menu load.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class UISystem : MonoBehaviour
{
    /// <summary>
    /// Static, so the sprite picked for a fade-out is still known when the next scene's UISystem
    /// wakes and shows the same image.
    /// </summary>
    public static int FadeToBlackSpriteId;

    public UIScreen[] Screens;
    public CanvasGroup FadeToBlackContainer;
    public Image FadeToBlackImage;
    public Button FadeToBlackButton;
    public GameObject FadeToBlackTapToContinueMessage;
    public Sprite[] FadeToBlackSprites;
    public int StartingScreen;
    public bool IsMenu;

    private static UISystem instance;
    public static UISystem Instance { get { return instance; } }

    private static int startingScreenOverride = -1;
    public static int StartingScreenOverride { get { return startingScreenOverride; } set { startingScreenOverride = value; } }

    private int curScreenId;
    private UIScreen curScreen;
    public UIScreen CurScreen { get { return curScreen; } }

    private int nextScreenId;
    private int prevScreenId;
    private UIScreen prevScreen;
    private bool goingBack;

    private bool switchingScenes;

    private bool waitingForTapToContinue;

    private int specialTransition = 1;

    void Awake()
    {
        // Without an earlier instance the loading image is hidden and sprite 1 is used; otherwise
        // the image keeps the sprite from the last fade.
        if (instance == null)
        {
            FadeToBlackImage.gameObject.SetActive(false);
            FadeToBlackSpriteId = 1;
            FadeToBlackImage.sprite = FadeToBlackSprites[FadeToBlackSpriteId];
        }
        else
        {
            FadeToBlackImage.sprite = FadeToBlackSprites[FadeToBlackSpriteId];
        }

        instance = this;

        switchingScenes = false;

        waitingForTapToContinue = false;
    }

    // Use this for initialization
    void Start()
    {
        // The override is used once and then cleared, so only the next UISystem to start opens on
        // it.
        if (startingScreenOverride >= 0)
        {
            curScreenId = startingScreenOverride;
            startingScreenOverride = -1;
        }
        else
        {
            curScreenId = StartingScreen;
        }
        nextScreenId = -1;
        prevScreenId = -1;

        int len = Screens.Length;

        for (int i = 0; i < len; i++)
        {
            Screens[i].Init(OnScreenEvent);

            if (i != curScreenId)
            {
                Screens[i].gameObject.SetActive(false);
            }
            else
            {
                Screens[i].gameObject.SetActive(true);
            }
        }

        curScreen = Screens[curScreenId];
        curScreen.Show(-1, true);

        FadeFromBlack();
    }

    void OnDestroy()
    {
        int len = Screens.Length;

        for (int i = 0; i < len; i++)
        {
            Screens[i].DeInit();
        }
    }

    public void SwitchTo(int screenId)
    {
        // A negative id means Back: the target comes from the current screen's BackScreen, and the
        // target's own BackScreen is left alone. Example: from 0, SwitchTo(2) sets screen 2's
        // BackScreen to 0, and SwitchTo(-1) then returns to 0.
        if (screenId >= 0)
        {
            nextScreenId = screenId;
            goingBack = false;
        }
        else
        {
            nextScreenId = curScreen.BackScreen;
            goingBack = true;
        }

        // Hide and Show run at the same time, so the two screens cross-fade.
        curScreen.Hide(nextScreenId);
        prevScreenId = curScreenId;
        curScreenId = nextScreenId;
        nextScreenId = -1;

        prevScreen = curScreen;
        curScreen = Screens[curScreenId];
        curScreen.gameObject.SetActive(true);
        curScreen.Show(prevScreenId);

        if (!goingBack)
        {
            curScreen.BackScreen = prevScreenId;
        }

        // The overlay is switched on but transparent during the transition; OnScreenEvent turns it
        // off when the old screen reports hidden.
        FadeToBlackContainer.gameObject.SetActive(true);
        FadeToBlackContainer.alpha = 0f;
    }

    public void OnScreenEvent(int eventType)
    {
        switch (eventType)
        {
            // A 0 comes from the screen that SwitchTo hid, so prevScreen is set when it arrives.
            case 0:
                prevScreen.gameObject.SetActive(false);
                FadeToBlackContainer.gameObject.SetActive(false);
                break;
            case 1:
               
                break;
        }
    }

    private void FadeFromBlack()
    {
        FadeToBlackContainer.gameObject.SetActive(true);
        FadeToBlackContainer.alpha = 1f;
        FadeToBlackContainer.DOFade(0f, 0.5f).OnComplete(OnFadeFromBlackComplete);
        FadeToBlackImage.gameObject.SetActive(false);
    }

    private void OnFadeFromBlackComplete()
    {
        FadeToBlackContainer.gameObject.SetActive(false);
    }

    public void FadeToGame(string scene, string scene2)
    {
        FadeToBlackContainer.gameObject.SetActive(true);
        FadeToBlackContainer.alpha = 0f;
        // FadeToBlackSprites must not be empty: Random.Range with int bounds excludes the maximum
        // and gives an index from 0 to Length - 1.
        FadeToBlackContainer.DOFade(1f, 0.5f).OnComplete(() => OnFadeToGameComplete(scene, scene2));

        FadeToBlackSpriteId = Random.Range(0, FadeToBlackSprites.Length);
        FadeToBlackImage.sprite = FadeToBlackSprites[FadeToBlackSpriteId];
        FadeToBlackImage.gameObject.SetActive(true);
    }

    private void OnFadeToGameComplete(string scene, string scene2)
    {
        // Once one fade has started a load, any other pending fade completion returns early, so
        // scenes load only once.
        if (switchingScenes)
        {
            return;
        }

        switchingScenes = true;
        SceneManager.LoadScene(scene);

        if (scene2 != null)
        {
            SceneManager.LoadScene(scene2, LoadSceneMode.Additive);
        }
    }

    public void FadeToMenu(string scene, bool save)
    {
        FadeToBlackContainer.gameObject.SetActive(true);
        FadeToBlackContainer.alpha = 0f;
        FadeToBlackContainer.DOFade(1f, 0.5f).OnComplete(() => OnFadeToMenuComplete(scene, save));

        FadeToBlackSpriteId = Random.Range(0, FadeToBlackSprites.Length);
        FadeToBlackImage.sprite = FadeToBlackSprites[FadeToBlackSpriteId];
        FadeToBlackImage.gameObject.SetActive(true);

        if (FadeToBlackButton != null)
        {
            FadeToBlackButton.interactable = false;
        }

        if (FadeToBlackTapToContinueMessage != null)
        {
            FadeToBlackTapToContinueMessage.SetActive(false);
        }
    }

    private void OnFadeToMenuComplete(string scene, bool save)
    {
        if (switchingScenes)
        {
            return;
        }

        if (save)
        {
            Player.Instance.Save();

            EffectsSystem.Instance.SaveBitmap();
        }

        switchingScenes = true;

        SceneManager.LoadScene(scene);

        // The counter picks the additive crate scene: going from 0 to 1 is odd and loads
        // "CratesDay", and the next call reaches 2 and loads "CratesNight".
        CrateUnlockScreen.CrateCount++;

        bool showNight = CrateUnlockScreen.CrateCount % 2 == 0 ? true : false;

        SceneManager.LoadScene(showNight ? "CratesNight" : "CratesDay", LoadSceneMode.Additive);
    }

    public void PreFadeLoadingScreen()
    {
        FadeToBlackContainer.gameObject.SetActive(true);
        // Unlike the fades, the overlay turns opaque at once, and the tap button stays disabled
        // until ActivateTappableLoadScreen enables it.
        FadeToBlackContainer.alpha = 1f;

        FadeToBlackSpriteId = Random.Range(0, FadeToBlackSprites.Length);
        FadeToBlackImage.sprite = FadeToBlackSprites[FadeToBlackSpriteId];
        FadeToBlackImage.gameObject.SetActive(true);

        if (FadeToBlackButton != null)
        {
            FadeToBlackButton.interactable = false;
        }

        if (FadeToBlackTapToContinueMessage != null)
        {
            FadeToBlackTapToContinueMessage.SetActive(false);
        }

        StartCoroutine(ActivateTappableLoadScreen());
    }

    private IEnumerator ActivateTappableLoadScreen()
    {
        waitingForTapToContinue = true;

        // WaitForSeconds uses scaled time, so this 3-second wait does not end while Time.timeScale
        // is 0. The flag check drops the unlock if DeactivateTappableLoadScreen ran in the
        // meantime.
        yield return new WaitForSeconds(3f);

        if (waitingForTapToContinue)
        {
            if (FadeToBlackButton != null)
            {
                FadeToBlackButton.interactable = true;
            }

            if (FadeToBlackTapToContinueMessage != null)
            {
                FadeToBlackTapToContinueMessage.SetActive(true);
            }
        }
    }

    public void OnTappableLoadScreen()
    {
        DeactivateTappableLoadScreen();

        PreFadeStartLoadingMenu();
    }

    public void DeactivateTappableLoadScreen(bool deactivateButton = true)
    {
        // Clearing the flag stops a pending ActivateTappableLoadScreen from enabling the controls;
        // passing false leaves the button as it is.
        waitingForTapToContinue = false;

        if (deactivateButton && FadeToBlackButton != null)
        {
            FadeToBlackButton.interactable = false;
        }

        if (FadeToBlackTapToContinueMessage != null)
        {
            FadeToBlackTapToContinueMessage.SetActive(false);
        }
    }

    public void PreFadeStartLoadingMenu()
    {
        // Restores normal time first, because the WaitForSeconds in LoadMenuCoroutine never ends
        // while Time.timeScale is 0.
        Time.timeScale = 1f;

        StartCoroutine(LoadMenuCoroutine());      
        
    }

    public IEnumerator LoadMenuCoroutine()
    {
        yield return new WaitForSeconds(0.25f);

        // Calls the fade completion directly because the overlay is already opaque; it saves the
        // player and loads the menu together with a crate scene.
        OnFadeToMenuComplete("Menu", true);
    }
}

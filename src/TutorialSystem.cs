/*
 * Shows step-by-step tutorials over the UI, reading the current step of each tutorial from
 * Player.Instance.TutorialProgress and its layout from TutorialLibrary. InitTutorial activates the
 * container and starts a coroutine that lays out the first step's window, highlight and arrow,
 * then fades the container in. CompleteTutorialStep advances the saved progress and picks one of
 * three transitions: hide the panel temporarily, bring it back from a temporary hide, or animate
 * the window into the next step's layout. The stepCompleted flag blocks repeated input from the
 * moment a step completes until that transition's animation ends. On the game screen, time is
 * slowed to 0.25 while the panel shows and restored to 1 when it hides.
 */
using System;
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TutorialSystem : MonoBehaviour
{
    /// <summary>
    /// Three rows of six flags, selected by Player.Instance.TutorialTabState. Row 0 sets flags 0, 4
    /// and 5, row 1 also sets flag 1, and row 2 sets all six. AdvanceTabState and SkipAllTutorials
    /// keep the index within these rows.
    /// </summary>
    private static readonly bool[][] TabStates = new[]
    {
        new[] { true, false, false, false, true, true },
        new[] { true, true, false, false, true, true },
        new[] { true, true, true, true, true, true }
    };

    private static TutorialSystem instance;
    public TutorialLibrary TutorialLibrary;
    public bool GameScreen;
    public CanvasGroup ContainerCanvasGroup;
    public ShadeHighlight ShadeHighlight;
    public TutorialArrow TutorialArrow;
    public RectTransform Window;
    public Transform TutorialLogo;
    public TextMeshProUGUI Name;
    public TextMeshProUGUI Description;
    public CanvasGroup ContinueBtn;
    public Button ContinueBtnBtn;
    public RectTransform ObjectToHighlight;
    public RectTransform DotObject;
    public RectTransform ObjectToPointTo;
    public int DotDetail = -1;
    /// <summary>
    /// Starts true so CompleteTutorialStep does nothing until the delayed setup has shown the first
    /// step.
    /// </summary>
    private bool stepCompleted = true;

    private Action onTutorialHidden;

    private TutorialType curTutorial;
    private int curStep;
    private bool tutorialShown;
    public bool TutorialShown => tutorialShown;

    /// <summary>
    /// True only when a tutorial is active, the arrow is not visible and the panel is not
    /// temporarily hidden.
    /// </summary>
    public bool TutorialShownCritical => tutorialShown && !TutorialArrow.IsVisible && !temporaryHidden;

    private CanvasGroup windowCanvasGroup;

    public TutorialType CurTutorial => curTutorial;

    public int CurStep => curStep;

    private bool temporaryHidden;
    public bool TemporaryHidden => temporaryHidden;

    /// <summary>
    /// When set, the next CompleteTutorialStep highlights this rect instead of the step's named
    /// object, with no dot, and then clears it.
    /// </summary>
    private RectTransform shadeHighlightOverride;

    public RectTransform ShadeHighlightOverride
    {
        set => shadeHighlightOverride = value;
        get => shadeHighlightOverride;
    }

    private void Awake()
    {
        instance = this;
        windowCanvasGroup = Window.GetComponent<CanvasGroup>();
        ContainerCanvasGroup.alpha = 0;
        ContainerCanvasGroup.gameObject.SetActive(false);
    }

    public enum TutorialType
    {
        AimAndShoot,
        Progression,
        WeaponUpgrade,
        WeaponPurchase,
        WeaponSwitch,
        RanOutOfAmmo,
        FreeCrate,
        Challenges,
        WeaponLevelUp,
    }

    public enum TutorialType27
    {
        AimAndShoot,
        MissionScreen,
        WeaponUpgrade,
        WeaponPurchase,
        WeaponSwitch,
        Progression,
        RanOutOfAmmo,
        LootCrates,
        FreeCrate,
        Challenges,
        WeaponLevelUp,
    }

    public static TutorialSystem Instance => instance;

    public bool[] CurTabState => TabStates[Player.Instance.TutorialTabState];

    /// <summary>
    /// The container is activated but kept at alpha 0 until the coroutine has laid out the step.
    /// </summary>
    public void InitTutorial(TutorialType type, Action onHidden = null)
    {
        gameObject.SetActive(true);
        tutorialShown = true;
        curTutorial = type;
        onTutorialHidden = onHidden;
        stepCompleted = true;

        ContainerCanvasGroup.gameObject.SetActive(true);
        ContainerCanvasGroup.alpha = 0;

        StartCoroutine(InitTutorialDelayed(type));
    }

    /// <summary>
    /// InitTutorial passes no rectTransform, so the highlight target is always found by the step's
    /// object name on that path.
    /// </summary>
    private IEnumerator InitTutorialDelayed(TutorialType type, RectTransform rectTransform = null)
    {
        // WaitForSeconds runs on scaled time, so this delay stretches if Time.timeScale is already
        // lowered.
        yield return new WaitForSeconds(0.5f);
        if (GameScreen)
        {
            DOTween.To(() => Time.timeScale,
                    x => Time.timeScale = x,
                    0.25f, 0.25f)
                .SetEase(Ease.InOutQuart).SetUpdate(true);
        }

        // Resumes at the step stored in saved progress, so a tutorial left halfway reopens where
        // it stopped.
        curStep = Player.Instance.TutorialProgress[(int)type];
        var step = TutorialLibrary.Tutorials[(int)type].Steps[curStep];

        Window.sizeDelta = step.WindowSize;
        Window.anchoredPosition = step.WindowPos;
        Name.text = step.Name;
        Description.text = step.Description;
        ContinueBtn.gameObject.SetActive(step.ContinueBtn);
        ContinueBtn.alpha = 1;
        ContinueBtnBtn.interactable = true;
        windowCanvasGroup.alpha = 1f;
        if (rectTransform)
        {
            ShadeHighlight.Init(rectTransform, step.Compact);
        }
        else
        {
            // GameObject.Find matches by name and only returns active objects; when nothing
            // matches, the parameterless Init is used instead. Any object found is assumed to have
            // a RectTransform.
            var objectToHighlight = GameObject.Find(step.ObjectToHighlight);
            if (objectToHighlight != null)
            {
                var rect = (RectTransform)objectToHighlight.transform;
                var dotObject = GameObject.Find(step.DotObject);
                RectTransform rectDot = null;
                if (dotObject != null)
                {
                    rectDot = (RectTransform)dotObject.transform;
                }

                ShadeHighlight.Init(rect, step.Compact, rectDot, step.DotDetail);
            }
            else
            {
                ShadeHighlight.Init();
            }
        }

        var objectToPointTo = GameObject.Find(step.ObjectToPointTo);
        if (objectToPointTo != null)
        {
            var rect = (RectTransform)objectToPointTo.transform;
            TutorialArrow.Init(rect);
            TutorialArrow.Show(false);
        }
        else
        {
            TutorialArrow.Init();
        }

        ContainerCanvasGroup.DOFade(1, 0.25f).SetUpdate(true);
        // Input counts only from here on, once the first step shows.
        stepCompleted = false;
    }

    /// <summary>
    /// Both skip methods also end in this method; silent suppresses the click sound.
    /// </summary>
    public void CompleteTutorialStep(bool silent = false)
    {
        if (tutorialShown)
        {
            // Ignores a second call until the current transition has finished, so a double tap
            // advances only one step.
            if (stepCompleted)
            {
                return;
            }

            stepCompleted = true;
            ContinueBtnBtn.interactable = false;
            // Progress is raised before the lookup. For example, with 3 steps and progress 2 it
            // becomes 3, 3 < 3 fails, and the tutorial hides.
            Player.Instance.TutorialProgress[(int)curTutorial]++;
            curStep = Player.Instance.TutorialProgress[(int)curTutorial];
            if (curStep < TutorialLibrary.Tutorials[(int)curTutorial].Steps.Length)
            {
                var step = TutorialLibrary.Tutorials[(int)curTutorial].Steps[curStep];

                // Here the panel fades out and time returns to 1; stepCompleted is cleared when
                // that fade ends, so a later call can bring the next step back.
                if (step.TemporaryHidden)
                {
                    TemporaryHideTutorial();
                    var objectToPointTo = GameObject.Find(step.ObjectToPointTo);
                    if (objectToPointTo != null)
                    {
                        var rect = (RectTransform)objectToPointTo.transform;
                        TutorialArrow.Move(rect);
                    }
                    else
                    {
                        TutorialArrow.Move();
                    }
                }
                else
                {
                    // Saved before ShowFromTemporary resets temporaryHidden, so the choice between
                    // re-creating and animating still sees the hidden state.
                    var continueTemporaryHidden = temporaryHidden;
                    if (temporaryHidden)
                    {
                        ShowFromTemporary();
                    }

                    // The panel is only now fading back in, so highlight, arrow and window are set
                    // instantly with Init rather than animated with Move. ShowFromTemporary's fade
                    // completion re-enables input.
                    if (continueTemporaryHidden)
                    {
                        if (shadeHighlightOverride != null)
                        {
                            ShadeHighlight.Init(shadeHighlightOverride, step.Compact);
                            shadeHighlightOverride = null;
                        }
                        else
                        {
                            var objectToHighlight = GameObject.Find(step.ObjectToHighlight);
                            if (objectToHighlight != null)
                            {
                                var rect = (RectTransform)objectToHighlight.transform;
                                var dotObject = GameObject.Find(step.DotObject);
                                RectTransform rectDot = null;
                                if (dotObject != null)
                                {
                                    rectDot = (RectTransform)dotObject.transform;
                                }

                                ShadeHighlight.Init(rect, step.Compact, rectDot, step.DotDetail);
                            }
                            else
                            {
                                ShadeHighlight.Init();
                            }
                        }

                        var objectToPointTo = GameObject.Find(step.ObjectToPointTo);
                        if (objectToPointTo != null)
                        {
                            var rect = (RectTransform)objectToPointTo.transform;
                            TutorialArrow.Init(rect);
                        }
                        else
                        {
                            TutorialArrow.Init();
                        }

                        Window.sizeDelta = step.WindowSize;
                        Window.anchoredPosition = step.WindowPos;
                        Name.text = step.Name;
                        Description.text = step.Description;
                        // ReSharper disable once Unity.InefficientPropertyAccess
                        ContinueBtn.gameObject.SetActive(step.ContinueBtn);
                        ContinueBtn.alpha = 1;
                    }
                    else
                    {
                        // The panel is already visible, so every element is moved or cross-faded
                        // into the next step's layout.
                        if (shadeHighlightOverride != null)
                        {
                            ShadeHighlight.Move(shadeHighlightOverride, step.Compact, null);
                            shadeHighlightOverride = null;
                        }
                        else
                        {
                            var objectToHighlight = GameObject.Find(step.ObjectToHighlight);
                            if (objectToHighlight != null)
                            {
                                var rect = (RectTransform)objectToHighlight.transform;
                                var dotObject = GameObject.Find(step.DotObject);
                                RectTransform rectDot = null;
                                if (dotObject != null)
                                {
                                    rectDot = (RectTransform)dotObject.transform;
                                }

                                ShadeHighlight.Move(rect, step.Compact, rectDot, step.DotDetail);
                            }
                            else
                            {
                                ShadeHighlight.Move();
                            }
                        }

                        var objectToPointTo = GameObject.Find(step.ObjectToPointTo);
                        if (objectToPointTo != null)
                        {
                            var rect = (RectTransform)objectToPointTo.transform;
                            TutorialArrow.Move(rect);
                        }
                        else
                        {
                            TutorialArrow.Move();
                        }

                        Window.DOAnchorPos(step.WindowPos, 0.33f).SetUpdate(true);
                        Window.DOSizeDelta(step.WindowSize, 0.33f).SetUpdate(true);

                        // Input is re-enabled only when the old name has faded out (0.25 s), not
                        // when the full cross-fade ends.
                        Name.DOFade(0f, 0.25f).SetUpdate(true).OnComplete(() =>
                        {
                            Name.text = step.Name;
                            Name.DOFade(1f, 0.25f).SetUpdate(true);
                            stepCompleted = false;
                        });
                        Description.DOFade(0f, 0.25f).SetUpdate(true).OnComplete(() =>
                        {
                            Description.text = step.Description;
                            Description.DOFade(1f, 0.25f).SetUpdate(true);
                        });
                        TutorialLogo.DOScale(1.5f, 0.25f).SetUpdate(true).OnComplete(() =>
                        {
                            TutorialLogo.DOScale(1f, 0.25f).SetUpdate(true);
                        });

                        // The button stays non-interactable, as set above, until its 0.5 s fade-in
                        // completes.
                        if (step.ContinueBtn)
                        {
                            ContinueBtn.gameObject.SetActive(true);
                            ContinueBtn.alpha = 0;
                            ContinueBtn.DOFade(1f, 0.5f).SetUpdate(true).OnComplete(() =>
                            {
                                ContinueBtnBtn.interactable = true;
                            });
                        }
                        else
                        {
                            ContinueBtn.DOFade(0f, 0.5f).SetUpdate(true).OnComplete(() =>
                            {
                                ContinueBtn.gameObject.SetActive(false);
                            });
                        }
                    }
                }
            }
            else
            {
                // stepCompleted stays true after the last step, so further calls do nothing until
                // InitTutorial resets it.
                HideTutorial();
            }

            if (!silent)
            {
                AudioManager.Instance.PlayClickSound();
            }
        }
    }

    /// <summary>
    /// Raises progress once here and once more inside CompleteTutorialStep. From step 1, progress
    /// goes 1 to 2 to 3, so the next step shown is step 3.
    /// </summary>
    public void SkipTutorialStep()
    {
        if (tutorialShown && !stepCompleted)
        {
            Player.Instance.TutorialProgress[(int)curTutorial]++;
            CompleteTutorialStep(false);
        }
    }

    /// <summary>
    /// Setting progress to the step count marks the tutorial finished, so a later InitTutorial for
    /// it would start past its last step.
    /// </summary>
    public void SkipTutorial()
    {
        if (tutorialShown)
        {
            Player.Instance.TutorialProgress[(int)curTutorial] =
                TutorialLibrary.Tutorials[(int)curTutorial].Steps.Length;
            HideTutorial();
        }
    }

    /// <summary>
    /// Changes only saved progress and tab state; it does not hide a tutorial that is on screen or
    /// refresh the tab buttons.
    /// </summary>
    public void SkipAllTutorials()
    {
        var count = TutorialLibrary.Tutorials.Length;
        for (var i = 0; i < count; i++)
        {
            Player.Instance.TutorialProgress[i] = TutorialLibrary.Tutorials[i].Steps.Length;
        }

        Player.Instance.TutorialTabState = TabStates.Length - 1;
    }

    /// <summary>
    /// Time goes back to full speed so the game can be played while the panel is hidden;
    /// temporaryHidden marks that the next step must re-create the panel.
    /// </summary>
    private void TemporaryHideTutorial()
    {
        temporaryHidden = true;
        ContainerCanvasGroup.DOFade(0f, 0.25f).SetUpdate(true).OnComplete(() =>
        {
            ContainerCanvasGroup.gameObject.SetActive(false);
            stepCompleted = false;
        });
        if (GameScreen)
        {
            DOTween.To(() => Time.timeScale,
                    x => Time.timeScale = x,
                    1f, 0.25f)
                .SetEase(Ease.InOutQuart).SetUpdate(true);
        }
    }

    /// <summary>
    /// The continue button is made interactable only if it is active, so steps without a continue
    /// button do not get one back.
    /// </summary>
    private void ShowFromTemporary()
    {
        temporaryHidden = false;
        ContainerCanvasGroup.gameObject.SetActive(true);
        ContainerCanvasGroup.DOFade(1f, 0.25f).SetUpdate(true).OnComplete(() =>
        {
            stepCompleted = false;
            ContinueBtnBtn.interactable = ContinueBtn.gameObject.activeSelf;
        });
        if (GameScreen)
        {
            DOTween.To(() => Time.timeScale,
                    x => Time.timeScale = x,
                    0.25f, 0.25f)
                .SetEase(Ease.InOutQuart).SetUpdate(true);
        }
    }

    /// <summary>
    /// The arrow is removed at once, while the container fades out; state is cleared only when the
    /// fade ends.
    /// </summary>
    private void HideTutorial()
    {
        ContainerCanvasGroup.DOFade(0f, 0.25f).SetUpdate(true).OnComplete(OnTutorialHidden);

        TutorialArrow.DeInit();

        if (GameScreen)
        {
            DOTween.To(() => Time.timeScale,
                    x => Time.timeScale = x,
                    1f, 0.25f)
                .SetEase(Ease.InOutQuart).SetUpdate(true);
        }
    }

    /// <summary>
    /// Flags are cleared and the container deactivated before the callback runs, so the callback
    /// can start another tutorial.
    /// </summary>
    private void OnTutorialHidden()
    {
        tutorialShown = false;
        temporaryHidden = false;
        ContainerCanvasGroup.gameObject.SetActive(false);
        if (onTutorialHidden != null)
        {
            onTutorialHidden();
        }
    }

    /// <summary>
    /// Clamped at the last row: from 2 it goes to 3, which is more than 2, so it is set back to 2.
    /// The tab buttons are then refreshed to match.
    /// </summary>
    public void AdvanceTabState()
    {
        Player.Instance.TutorialTabState++;
        if (Player.Instance.TutorialTabState > TabStates.Length - 1)
        {
            Player.Instance.TutorialTabState = TabStates.Length - 1;
        }
        BaseScreen.Instance.RefreshTabButtons();
    }
}

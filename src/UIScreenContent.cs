/*
 * Base for a panel inside a screen that slides and fades in or out. It reports each step to its
 * callback: -1 when a show starts, 1 when it ends, -2 when a hide starts and 0 when it ends, after
 * which the GameObject is deactivated. IsShown is true only once a show has finished and becomes
 * false as soon as a hide starts.
 */
using UnityEngine;
using DG.Tweening;

public class UIScreenContent : MonoBehaviour
{
    private ScreenContentEventCallback screenContentEventCallback;

    private CanvasGroup canvasGroup;
    protected UIScreen screenReference;
    private bool isShown;
    public bool IsShown
    {
        get
        {
            return isShown;
        }
    }

    private float slideInOffset = 120f;

    public delegate void ScreenContentEventCallback(int state, UIScreenContent content);

    public virtual void Init(ScreenContentEventCallback callback, UIScreen screenReference)
    {
        screenContentEventCallback = callback;
        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;

        this.screenReference = screenReference;
    }

    public virtual void DeInit()
    {

    }

    protected virtual void Update()
    {
    }

    public virtual void BeforeShow()
    {
    }

    public virtual void AfterHide()
    {
    }

    public virtual void Show(bool goUp, bool insta = false)
    {
        screenContentEventCallback(-1, this);
        gameObject.SetActive(true);

        BeforeShow();

        // Stops fade tweens still running on the CanvasGroup, such as an unfinished hide whose
        // completion would otherwise deactivate the panel just shown.
        canvasGroup.DOKill();

        if (insta)
        {
            canvasGroup.alpha = 1;
            screenContentEventCallback(1, this);
            isShown = true;
        }
        else
        {
            // From() tweens from the given offset back to the current position, zero here: going
            // up, the panel rises from -120 to 0; otherwise it drops from +120.
            canvasGroup.transform.localPosition = Vector3.zero;

            if (goUp)
            {
                canvasGroup.transform.DOLocalMoveY(-slideInOffset, 0.25f).From();
            }
            else
            {
                canvasGroup.transform.DOLocalMoveY(slideInOffset, 0.25f).From();
            }

            // Unlike UIScreen, these tweens have no SetUpdate(true), so they run on scaled time
            // and wait while Time.timeScale is 0.
            canvasGroup
                    .DOFade(1, 0.25f)
                    .OnComplete(() => OnTransitionComplete(1));
        }
    }

    public virtual void Hide(bool goUp, bool insta = false)
    {
        isShown = false;
        screenContentEventCallback(-2, this);

        if (insta)
        {
            canvasGroup.alpha = 0;
            AfterHide();
            screenContentEventCallback(0, this);
            gameObject.SetActive(false);
        }
        else
        {
            // The hide keeps moving the same way as the show, for example up to +120 when goUp,
            // and leaves the panel there until the next animated show resets it.
            canvasGroup.transform.localPosition = Vector3.zero;

            if (goUp)
            {
                canvasGroup.transform.DOLocalMoveY(slideInOffset, 0.25f);
            }
            else
            {
                canvasGroup.transform.DOLocalMoveY(-slideInOffset, 0.25f);
            }

            canvasGroup
                .DOFade(0f, 0.25f)
                .OnComplete(() => OnTransitionComplete(0));
        }
    }

    protected virtual void OnTransitionComplete(int state)
    {
        if (state == 0)
        {
            AfterHide();
            screenContentEventCallback(0, this);
            gameObject.SetActive(false);
        }
        else
        {
            screenContentEventCallback(1, this);
            isShown = true;
        }
    }

    public virtual void HideSpecial()
    {

    }
}

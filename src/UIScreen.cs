/*
 * Base for a full menu screen that UISystem shows and hides by fading a CanvasGroup. Init must run
 * first because it caches the CanvasGroup and the callback. Show and Hide then call the hooks and
 * report 1 when shown and 0 when hidden.
 */
using UnityEngine;
using DG.Tweening;

public class UIScreen : MonoBehaviour
{
    private ScreenEventCallback screenEventCallback;
    private CanvasGroup canvasGroup;
    /// <summary>
    /// Id of the screen that a back request returns to; UISystem fills it in on each forward
    /// switch.
    /// </summary>
    private int backScreen = 0;

    public int BackScreen { get { return backScreen; } set { backScreen = value; } }

    public delegate void ScreenEventCallback(int state);

    public virtual void Init(ScreenEventCallback callback)
    {
        screenEventCallback = callback;
        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
    }

    protected virtual void Update()
    {
    }

    public virtual void DeInit()
    {
    }

    public virtual void BeforeShow()
    {
    }

    public virtual void AfterShow()
    {

    }

    public virtual void AfterHide()
    {

    }    
    
    public virtual void Refresh()
    {

    }    

    public virtual void Show(int prevScreenId, bool insta = false)
    {
        BeforeShow();

        // The instant path reports the new state within this call, before Show returns.
        if (insta)
        {
            canvasGroup.alpha = 1;
            AfterShow();
            screenEventCallback(1);
        }
        else
        {
            // SetUpdate(true) runs the fade on unscaled time, so it still completes while
            // Time.timeScale is 0.
            canvasGroup
                .DOFade(1, 0.25f)
                .OnComplete(() => OnTransitionComplete(1))
                .SetUpdate(true);
        }
    }

    public virtual void Hide(int nextScreenId, bool insta = false)
    {
        if (insta)
        {
            canvasGroup.alpha = 0;
            AfterHide();
            screenEventCallback(0);
        }
        else
        {
            canvasGroup
                .DOFade(0f, 0.25f)
                .OnComplete(() => OnTransitionComplete(0))
                .SetUpdate(true);
        }
    }

    protected virtual void OnTransitionComplete(int state)
    {
        if (state == 0)
        {
            AfterHide();
            screenEventCallback(0);
        }
        else
        {
            AfterShow();
            screenEventCallback(1);
        }
    }
}

/*
 * Pause screen that pauses the game manager and tweens the time scale down to 0 on show, then
 * tweens it back to 1 on continue. It also offers settings and quit, and Escape acts as continue.
 */
using DG.Tweening;
using UnityEngine;
public class PauseScreen : UIScreen
{
    public override void BeforeShow()
    {
        base.BeforeShow();
        GameManager.Instance.Pause();
        // SetUpdate(true) runs the tween on unscaled time; otherwise it would slow itself down as
        // it drives timeScale toward 0.
        DOTween.To(() => Time.timeScale, delegate(float x)
        {
            Time.timeScale = x;
        }, 0f, 0.25f).SetEase(Ease.OutCubic).SetUpdate(true);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.ContinueBtn();
        }
    }

    public void ContinueBtn()
    {
        GameManager.Instance.Resume();
        DOTween.To(() => Time.timeScale, delegate(float x)
        {
            Time.timeScale = x;
        }, 1f, 0.25f).SetEase(Ease.InCubic).SetUpdate(true);
        UISystem.Instance.SwitchTo(0);
        AudioManager.Instance.PlayClickSound(-1);
    }

    public void SettingsBtn()
    {
        UISystem.Instance.SwitchTo(1);
        AudioManager.Instance.PlayClickSound(-1);
    }

    public void QuitBtn()
    {
        // Player data is reloaded before the level is quit.
        Player.Instance.Load();
        GameManager.Instance.QuitLevel();
        if (Player.Instance.Day == 0)
        {
            UISystem.Instance.FadeToMenu("Menu", false);
        }
        else {
            UISystem.Instance.FadeToMenu("Menu", false);
        }
        AudioManager.Instance.SelectMusicType(0);
        // Time scale is set straight to 1 because the pause tween left it at 0.
        Time.timeScale = 1f;
        AudioManager.Instance.PlayClickSound(-1);
    }
}

/*
 * Shows a message panel that fades in on Init; a button press stores its id, fades the panel out,
 * deactivates it and only then passes the id to the callback given to Init.
 */
using System;
using DG.Tweening;
using UnityEngine;
using TMPro;

public class ErrorWindow : MonoBehaviour
{
    public CanvasGroup CanvasGroup;
    public TextMeshProUGUI ErrorMessage;

    private Action<int> onResolved;
    private int buttonPressed = -1;

    public void Init(string text, Action<int> onResolved)
    {
        buttonPressed = -1;
        this.onResolved = onResolved;
        ErrorMessage.text = text;
        Show();

    }

    public void Refresh(string text)
    {
        ErrorMessage.text = text;
    }

    private void Show()
    {
        gameObject.SetActive(true);
        CanvasGroup.DOFade(1f, 0.25f);
    }

    private void Hide()
    {
        // Kills a fade still running from an earlier press, so OnHidden runs once.
        CanvasGroup.DOKill();
        var tween = CanvasGroup.DOFade(0f, 0.25f);
        tween.OnComplete(OnHidden);
    }

    private void OnHidden()
    {
        gameObject.SetActive(false);
        // Runs once the fade completes, so the callback sees the window already inactive.
        if (onResolved!=null) onResolved(buttonPressed);
    }

    public void OnButton(int id)
    {
        buttonPressed = id;
        Hide();
    }
}

/*
 * Opens a popup by stretching its background horizontally from the center to full width, then
 * fading the content in. It closes the popup by fading the whole group.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class HighlightedPopup : MonoBehaviour
{
	public CanvasGroup CanvasGroup;
	public RectTransform Background;
	public CanvasGroup ContentCanvasGroup;

	private Action onShown;
	private Action onHidden;
	private float backgroundWidth;
	private bool isShown;
	
	public bool Visible
	{
		get
		{
			// Reads false during the 0.125 s before the content fade starts, and stays true while
			// a non-instant Hide fades the outer group.
			return gameObject.activeInHierarchy && ContentCanvasGroup.alpha > 0;
		}
	}
	
	public void Init()
	{
		gameObject.SetActive(true);
		// Collapsing both anchors to the center gives Show a centered starting point to stretch
		// from.
		Background.anchorMin = new Vector2(0.5f, 0.5f);
		Background.anchorMax = new Vector2(0.5f, 0.5f);
		ContentCanvasGroup.alpha = 0;
		CanvasGroup.alpha = 1;
		Show();
	}
	
	public void Show()
	{
		Background.DOAnchorMin(new Vector2(0, 0.5f), 0.25f);
		Background.DOAnchorMax(new Vector2(1, 0.5f), 0.25f);
		ContentCanvasGroup.DOFade(1, 0.25f).SetDelay(0.125f);
	}
	
	public void Hide(bool instant = false)
	{
		if (instant)
		{
			CanvasGroup.alpha = 0;
			gameObject.SetActive(false);
			return;
		}
		CanvasGroup.DOFade(0, 0.25f).OnComplete(() => {gameObject.SetActive(false);});
	}
}

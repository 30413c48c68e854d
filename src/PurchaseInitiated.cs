/*
 * Shows a spinning overlay while a purchase is in progress. Awake starts an endless linear spin of
 * Rotator, one full turn every 2 s, which OnDestroy kills. Show and Hide fade a CanvasGroup and
 * toggle the music effect. Purchase flows call Init and then Hide when the store answers.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PurchaseInitiated : MonoBehaviour
{
	public RectTransform Rotator;

    private CanvasGroup canvasGroup;

	public bool Visible
	{
		get { return this.gameObject.activeInHierarchy && this.canvasGroup.alpha >= 0f; }
	}

	private void Awake()
	{
		this.canvasGroup = this.GetComponent<CanvasGroup>();
		this.Rotator.DORotate(new Vector3(0f, 0f, -360f), 2f, RotateMode.LocalAxisAdd).SetLoops(-1).SetEase(Ease.Linear);
	}

	public void Init()
	{
		this.Show();
	}

	public void Show()
	{
		gameObject.SetActive(true);
		// Stops any fade-out still running, so its OnComplete cannot deactivate the overlay right
		// after it is shown again.
		this.canvasGroup.DOKill();
		this.canvasGroup.alpha = 0f;
		this.canvasGroup.DOFade(1f, .25f);
		AudioManager.Instance.SetMusicEffect(true);
	}

	/// <summary>
	/// There is no click sound here. An instant hide deactivates at once, and otherwise OnHidden
	/// deactivates after the 0.25 s fade.
	/// </summary>
	public void Hide(bool instant = false)
	{
		if (instant)
		{
			gameObject.SetActive(false);
		} else
		{
			this.canvasGroup.DOFade(0f, .25f).OnComplete(this.OnHidden);
		}

		AudioManager.Instance.SetMusicEffect(false);
	}

	private void OnHidden()
	{
		gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		this.Rotator.DOKill();
	}
}

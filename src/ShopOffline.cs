/*
 * Shows a simple popup with a title and message, used for purchase failures and a missing store
 * connection. Init fills both texts and fades the popup in over 0.25 s. Escape fades it out with a
 * click sound, except while a critical tutorial is showing. Showing turns the music effect on and
 * hiding turns it off.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopOffline : MonoBehaviour
{
	public TextMeshProUGUI Title;
	public TextMeshProUGUI Label;

	private CanvasGroup canvasGroup;

	public bool Visible
	{
		get { return this.gameObject.activeInHierarchy && this.canvasGroup.alpha >= 0f; }
	}

	private void Awake()
	{
		this.canvasGroup = this.GetComponent<CanvasGroup>();
	}

	private void Update()
	{
		if (TutorialSystem.Instance.TutorialShownCritical)
			return;

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			this.Hide();
		}
	}

	public void Init(string title, string message)
	{
		Title.text = title;
		Label.text = message;

		this.Show();
	}

	public void Show()
	{
		gameObject.SetActive(true);
		this.canvasGroup.alpha = 0f;
		this.canvasGroup.DOFade(1f, .25f);
		AudioManager.Instance.SetMusicEffect(true);
	}

	/// <summary>
	/// An instant hide deactivates at once without the click. Otherwise the fade completes and
	/// OnHidden deactivates the popup.
	/// </summary>
	public void Hide(bool instant = false)
	{
		if (instant)
		{
			gameObject.SetActive(false);
		} else
		{
			this.canvasGroup.DOFade(0f, .25f).OnComplete(this.OnHidden);
			AudioManager.Instance.PlayClickSound();
		}

		AudioManager.Instance.SetMusicEffect(false);
	}

	private void OnHidden()
	{
		gameObject.SetActive(false);
	}
}

/*
 * A popup for unlocking an extraction point. Init clears the unlock state and shows it either with
 * a plain fade or with its Animation plus a sound 0.75 seconds in. UnlockNow advances Player area
 * progress once and closes it. Hide ignores requests while the inner Window group is not fully
 * opaque, runs the first callback at once and leaves the second until the fade ends.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UnlockExtractionPoint : MonoBehaviour
{
	public Animation Animation;
	public TextMeshProUGUI UnlockCost;
	public CanvasGroup Window;

	private CanvasGroup canvasGroup;
	private Action hideCallback;
	private Action hideCallback2;

	private bool unlocked;
	private bool clickedUnlock;

	public bool Visible
	{
		get { return gameObject.activeInHierarchy && canvasGroup.alpha >= 0.0f; }
	}

	public bool Unlocked
	{
		get { return unlocked; }
	}

	void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
	}

	void Update()
	{
		if (TutorialSystem.Instance.TutorialShownCritical)
		{
			return;
		}

		// Escape is ignored while the intro animation plays, as well as during a critical
		// tutorial.
		if (Input.GetKeyDown(KeyCode.Escape) && !Animation.isPlaying)
		{
			Hide();
		}
	}


	public void Init(bool animated, Action hideCallback = null, Action hideCallback2 = null)
	{
		this.hideCallback = hideCallback;
		this.hideCallback2 = hideCallback2;

		unlocked = false;
		UnlockCost.text = "Unlock Now!";
		clickedUnlock = false;

		if(animated)
		{
			ShowAnimated();
		}
		else
		{
			Show();
		}
	}

	public void UnlockNow()
	{
		// The flag stops a second click from advancing area progress twice; only Init clears it.
		// Progress is applied before Hide, so it stands even if Hide returns early.
		if (clickedUnlock) return;

		Player.Instance.IncreaseAreaProgress();
		unlocked = true;

		clickedUnlock = true;

		Hide();

		AudioManager.Instance.PlayPaperSound();
	}

	public void Show()
	{
		gameObject.SetActive(true);
		canvasGroup.alpha = 0.0f;
		canvasGroup.DOFade(1.0f, 0.25f);

		AudioManager.Instance.SetMusicEffect(true);
	}

	public void ShowAnimated()
	{
		gameObject.SetActive(true);
		canvasGroup.alpha = 1.0f;

		Animation.Play();
		AudioManager.Instance.SetMusicEffect(true);

		StartCoroutine(PlayAudio());
	}

	private IEnumerator PlayAudio()
	{
		yield return new WaitForSeconds(0.75f);

		AudioManager.Instance.PlayLocationUnlockedSound();
	}

	private void QuickHide()
	{
		Hide();
	}

	public void Hide(bool instant = false)
	{
		// Below full window alpha, e.g. mid-animation, Hide does nothing at all, so neither
		// callback runs.
		if(Window.alpha < 1f)
		{
			return;
		}

		if (instant)
		{
			gameObject.SetActive(false);
		}
		else
		{
			canvasGroup.DOFade(0.0f, 0.25f).OnComplete(OnHidden);
			AudioManager.Instance.PlayClickSound();
		}

		AudioManager.Instance.SetMusicEffect(false);

		if(hideCallback != null)
		{
			hideCallback();
		}
	}

	private void OnHidden()
	{
		gameObject.SetActive(false);
		// Alpha returns to 1 after the fade so the group is opaque for the next show;
		// hideCallback2 runs only here, never on the instant path.
		canvasGroup.alpha = 1;

		if (hideCallback2 != null)
		{
			hideCallback2();
		}
	}
}

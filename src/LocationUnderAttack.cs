/*
 * Alerts the player that a location is being overrun. Init stores the location id and the hide
 * callback, takes the title from LocationLibrary, and shows the alert through the Animation
 * component at full group alpha. A coroutine plays the alert sound 0.75 s later. Escape closes the
 * alert only once the animation has stopped, and Hide also waits until the inner Window is fully
 * opaque. Show offers a plain fade-in that Init does not use.
 */
using DG.Tweening;
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class LocationUnderAttack : MonoBehaviour
{
	public Animation Animation;
	public TextMeshProUGUI TitleLabel;
	public Color RegularColor;
	public CanvasGroup Window;

	CanvasGroup canvasGroup;
	Action hideCallback;
	int locationId;

	Color color0;

	public bool Visible { get { return this.gameObject.activeInHierarchy && this.canvasGroup.alpha >= 0; } }

	public int LocationId { get { return this.locationId; } }

	bool awoken;
	void Awake()
	{
		if (this.awoken)
			return;

		this.canvasGroup = this.GetComponent<CanvasGroup>();
		this.color0 = this.RegularColor;
		this.color0.a = 0;
		this.awoken = true;
	}

	void Update()
	{
		if (TutorialSystem.Instance.TutorialShownCritical)
			return;

		// While the intro animation is still playing, Escape does nothing.
		if (Input.GetKeyDown(KeyCode.Escape) && !this.Animation.isPlaying)
		{
			this.Hide();
		}
	}

	public void Init(int locationId, Action hideCallback = null)
	{
		this.hideCallback = hideCallback;
		this.locationId = locationId;
		if (!this.awoken)
			this.Awake();

		// The location id must be valid for LocationLibrary's indexer.
		this.TitleLabel.text = LocationLibrary.Instance[locationId].Name + " is being overrun";

		this.ShowAnimated();
	}

	public void Show()
	{
		this.gameObject.SetActive(true);
		this.canvasGroup.alpha = 0;
		this.canvasGroup.DOFade(1, 0.25f);
		AudioManager.Instance.SetMusicEffect(true);
	}

	public void ShowAnimated()
	{
		this.gameObject.SetActive(true);
		// The group is opaque at once, so Hide's check on canvasGroup passes; anything that
		// appears gradually comes from the Animation clip.
		this.canvasGroup.alpha = 1;

		this.Animation.Play();

		AudioManager.Instance.SetMusicEffect(true);

		// The coroutine is started after SetActive(true), because Unity cannot start a coroutine
		// on an inactive object.
		this.StartCoroutine(PlayAudio());
	}

	IEnumerator PlayAudio()
	{
		yield return new WaitForSeconds(0.75f);
		AudioManager.Instance.PlayLocationUnderAttack();
	}

	void QuickHide()
	{
		this.Hide();
	}

	public void Hide(bool instant = false)
	{
		// Ignored until the inner window is fully visible, so the hide callback cannot run early,
		// and while this window fades out, so it runs once.
		if (this.Window.alpha < 1 || this.canvasGroup.alpha < 1)
			return;

		if (instant)
			this.gameObject.SetActive(false);
		else
		{
			// The object stays active for 0.25 s and is deactivated when the fade completes.
			this.canvasGroup.DOFade(0, 0.25f).OnComplete(this.OnHidden);
			AudioManager.Instance.PlayClickSound();
		}
		AudioManager.Instance.SetMusicEffect(false);

		// The callback runs as soon as Hide is accepted, not at the end of the fade-out.
		if (this.hideCallback != null)
			this.hideCallback();
	}
	void OnHidden()
	{
		this.gameObject.SetActive(false);
	}
}

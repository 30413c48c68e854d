/*
 * A popup asking the player to allow device notifications. Init resets it to show only the request
 * button and fades it in. OnNotifyMe makes the request and starts a coroutine that later reads the
 * result and swaps in the enabled or not-enabled text. The coroutine then records the result in
 * Player, runs the refresh callback from Init and saves; only a success is logged to analytics,
 * labelled by the source number that Show stored.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TurnOnNotifications : MonoBehaviour
{
	public GameObject NotifyMeBtn;
	public GameObject NotifyMeEnabledText;
	public GameObject NotifyMeNotEnabledText;
	public GameObject NotifyMeNotEnabledText2;

	private CanvasGroup canvasGroup;
	private Action refreshCallback;
	private int source;


	public bool Visible
	{
		get { return gameObject.activeInHierarchy && canvasGroup.alpha >= 0.0f; }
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

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Hide();
		}
	}


	public void Init(Action refreshCallback)
	{
		this.refreshCallback = refreshCallback;

		NotifyMeBtn.SetActive(true);
		NotifyMeEnabledText.SetActive(false);
		NotifyMeNotEnabledText.SetActive(false);
		NotifyMeNotEnabledText2.SetActive(false);

		// Init always passes 1, so a success reached through Init is logged as "HomeScreen"; the
		// "InitialPopup" label needs a direct Show(0) call.
		Show(1);
	}

	public void OnOk()
	{
		Hide();
	}

	public void OnNotifyMe()
	{
		LocalNotifications.Instance.OnFreeCrateClaimed(true);

		StartCoroutine(OnNotifyMeComplete());

		AudioManager.Instance.PlayClickSound();
	}

	public IEnumerator OnNotifyMeComplete()
	{
		// The enabled state is read half a second after the request, not in the same frame as
		// OnNotifyMe.
		yield return new WaitForSeconds(0.5f);

		bool notificationsEnabled = LocalNotifications.Instance.OnCheckIfNotificationsEnabled();

		Player.Instance.DeviceNotificationsSuggested = true;

		if (notificationsEnabled)
		{
			NotifyMeBtn.SetActive(false);
			NotifyMeEnabledText.SetActive(true);
			NotifyMeNotEnabledText.SetActive(false);
			NotifyMeNotEnabledText2.SetActive(false);

			// Success resets the denied marker to 0 and a refusal sets it to 1, so the value
			// always reflects the latest check.
			Player.Instance.DeviceNotificationsDenied = 0;

			if (refreshCallback != null)
			{
				refreshCallback();
			}

			FlurryWrapper.LogNotificationsEnabled(source == 0 ? "InitialPopup" : "HomeScreen");
			UnityAnalyticsWrapper.LogNotificationsEnabled(source == 0 ? "InitialPopup" : "HomeScreen");
		}
		else
		{
			NotifyMeBtn.SetActive(false);
			NotifyMeEnabledText.SetActive(false);
			NotifyMeNotEnabledText.SetActive(true);
			NotifyMeNotEnabledText2.SetActive(false);

			Player.Instance.DeviceNotificationsDenied = 1;

			if (refreshCallback != null)
			{
				refreshCallback();
			}
		}

		// Save runs after both branches, so the suggested flag and the denied value persist
		// whichever way the check went.
		Player.Instance.Save();
	}

	public void Show(int source)
	{
		this.source = source;

		gameObject.SetActive(true);
		// Killing running tweens first stops an unfinished Hide fade from firing OnHidden and
		// deactivating the popup just after it reopens.
		canvasGroup.DOKill();
		canvasGroup.alpha = 0.0f;
		canvasGroup.DOFade(1.0f, 0.25f);

		AudioManager.Instance.SetMusicEffect(true);
	}

	public void Hide(bool instant = false)
	{
		if (instant)
		{
			gameObject.SetActive(false);
		}
		else
		{
			canvasGroup.DOFade(0.0f, 0.25f).OnComplete(OnHidden);
			AudioManager.Instance.PlayClickSound();
		}

		// Both paths switch the music effect off, but only the faded path plays the click sound
		// and deactivates through OnHidden.
		AudioManager.Instance.SetMusicEffect(false);
	}

	private void OnHidden()
	{
		gameObject.SetActive(false);
	}
}

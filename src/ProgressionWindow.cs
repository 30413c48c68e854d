/*
 * Plays the animated post-mission debriefing, covering mission slots, XP bar, location reveal and
 * crate progress. Init sizes the window by whether the last area played is the reached area, calls
 * the base Init, then starts the sequence. Every tween carries the id "debriefing", so
 * DOTween.Kill("debriefing") in StartSequence, Hide and OnContinueBtn cancels all pending steps
 * and their delayed sound callbacks together. Steps are spaced by a running delay, so each one
 * starts after the one before it.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProgressionWindow : ModalWindow
{
	public BaseScreen BaseScreen;
	public CanvasGroup MissionCanvasGroup;
	public Image LocationImageBack;
	public Image LocationImageFore;
	public RectTransform LocationImageForeMask;
	public StatBar MissionProgress;

	public ProgressBarContinuous XPProgress;
	public TextMeshProUGUI XPProgressLabel;

	public CanvasGroup CrateCanvasGroup;
	public Transform CrateContainer;
	public RawImage CrateImage;
	public StatBar CrateProgress;

	public Sprite[] LocationImages;

	public RenderTexture CrateRT;
	public Camera CrateCamera;
	public RawImage CrateRawImage;

	/// <summary>
	/// Whole XP between the previous and current area requirements. StartSequence sets it and
	/// SetXPProgress reads it for the label.
	/// </summary>
	private int xpGoalInt;
	private int xpGoalPrevInt;
	/// <summary>
	/// True only when LastAreaId equals ReachedAreaId. It controls the window height and whether
	/// the mission, XP and location steps run.
	/// </summary>
	private bool missionCanvasPresent;

	public void OnContinueBtn()
	{
		DOTween.Kill("debriefing");

		this.Hide();
	}

	private void OnDestroy()
	{
		LocationImages = null;

		if (LocationImageBack != null)
		{
			LocationImageBack.sprite = null;
		}

		if (LocationImageFore != null)
		{
			LocationImageFore.sprite = null;
		}
	}

	protected override void Update()
	{
		base.Update();
	}

	/// <summary>
	/// Killing the tagged tweens first stops delayed sounds and fills from firing after the window
	/// starts hiding.
	/// </summary>
	public override void Hide(bool instant = false)
	{
		DOTween.Kill("debriefing");

		base.Hide(instant);
	}

	public override void Init(System.Action onHide)
	{
		this.missionCanvasPresent = Player.Instance.LastAreaId == Player.Instance.ReachedAreaId;

		if (this.missionCanvasPresent)
		{
			RectTransform rt = base.transform as RectTransform;

			Vector2 size = rt.sizeDelta;
			// With the mission section the window is 630 tall and the crate group sits at y -320.
			// Without it the window is 390 tall and the crate group sits at -80.
			size.y = 480f + 150f;
			rt.sizeDelta = size;

			this.CrateCanvasGroup.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -160 - 160);
		} else
		{
			RectTransform rt = base.transform as RectTransform;

			Vector2 size = rt.sizeDelta;
			size.y = 390f;
			rt.sizeDelta = size;

			this.CrateCanvasGroup.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -80);
		}

		base.Init(onHide);

		this.StartSequence();
	}

	private void StartSequence()
	{
		const float baseDelay = .25f;

		DOTween.Kill("debriefing");

		// The running delay. With every step present it goes 0.25, then 0.75 for the mission fade,
		// 1.25 for the mission slot, 2.0 for XP, 2.75 for location, 3.5 for the crate fade and 4.0
		// for the crate slot. A skipped step adds nothing.
		float time = baseDelay;

		MissionCanvasGroup.alpha = 0f;

		if (this.missionCanvasPresent)
		{
			MissionCanvasGroup.DOFade(1f, baseDelay).SetDelay((time += baseDelay * 2)).SetId("debriefing").OnComplete(this.PlayClickSound);

			// The area after the reached one, capped at MaxAreaId, so the final area shows its own
			// image.
			int nextAreaId = Player.Instance.ReachedAreaId + 1;

			if (nextAreaId > Player.Instance.MaxAreaId)
			{
				nextAreaId = Player.Instance.MaxAreaId;
			}

			// Areas come in sets of 5. The set index is remapped through LocationOrder and the
			// spot is kept. For example, nextAreaId 12 gives set 2, spot 2, and if
			// LocationOrder[2] is 4 the sprite index is 22.
			int locationSetIndex = nextAreaId / 5;
			int locationSpotIndex = nextAreaId % 5;

			Sprite newLocationSprite = this.LocationImages[LocationLibrary.Instance.LocationOrder[locationSetIndex] * 5 + locationSpotIndex];

			this.LocationImageBack.sprite = newLocationSprite;

			this.LocationImageFore.sprite = newLocationSprite;

			int reachedAreaIndex = Player.Instance.ReachedAreaId;
			int areaLevel = Player.Instance.AreaLevels[reachedAreaIndex];

			// Above 10 the bar just shows full with no animation. Below 10, areaLevel must be at
			// least 1, or Items[areaLevel - 1] is out of range.
			if (areaLevel > MissionContent.MissionsToComplete)
			{
				this.MissionProgress.SetValues(MissionContent.MissionsToComplete);
			} else
			{
				this.MissionProgress.SetValues(areaLevel);

				// The newly earned slot starts at three times its size and transparent, then
				// shrinks to normal size and fades in together.
				this.MissionProgress.Items[areaLevel - 1].transform.localScale = Vector3.one * 3f;

				this.MissionProgress.Items[areaLevel - 1].transform.DOScale(1f, baseDelay).SetEase(Ease.InCubic).SetDelay(time += baseDelay * 2).SetId("debriefing");
				Color missionColor = this.MissionProgress.RegularColor;
				Color missionColorClear = missionColor;
				missionColorClear.a = 0f;

				this.MissionProgress.Items[areaLevel - 1].color = missionColorClear;
				this.MissionProgress.Items[areaLevel - 1].DOColor(missionColor, baseDelay).SetEase(Ease.InCubic).SetDelay(time).SetId("debriefing");
				// A zero-length move with a delay serves only as a timer that plays the slot-fill
				// sound when the slot lands.
				this.MissionProgress.Items[areaLevel - 1].transform.DOLocalMoveZ(0f, 0f).SetDelay(time).SetId("debriefing").OnComplete(this.OnMissionIncreaseComplete);
			}

			float xpCurrent = Player.Instance.CurXP;
			float xpGain = Player.Instance.RoundXP;
			float xpTo = Player.Instance.GetXPRequirementForLevel(Player.Instance.ReachedAreaId);
			float xpFrom = Player.Instance.GetXPRequirementForLevel(Player.Instance.ReachedAreaId - 1);

			// The XP span of the current area. For example, requirements of 100 and 300 give a
			// goal of 200.
			this.xpGoalInt = Mathf.RoundToInt(xpTo - xpFrom);

			// The before value removes this round's gain. With from 100, to 300, current 250 and
			// gain 100, before is 0.25 and after is 0.75. Both are clamped to 0–1.
			float xpPercentBefore = Mathf.Clamp01(((xpCurrent - xpFrom) - xpGain) / (xpTo - xpFrom));
			float xpPercentAfter = Mathf.Clamp01((xpCurrent - xpFrom) / (xpTo - xpFrom));

			this.SetXPProgress(xpPercentBefore);

			// If the bar was already full before this round, it stays full with no animation and
			// no sound.
			bool isXpIncreasing = xpPercentBefore < 1f;

			if (isXpIncreasing)
			{
				DOVirtual.Float(xpPercentBefore, xpPercentAfter, baseDelay, this.SetXPProgress).SetEase(Ease.InOutCubic).SetDelay(time += baseDelay * 3).SetId("debriefing");
				// A zero-length tween with a delay, used only to play the bar-fill sound at the
				// same moment the XP fill starts.
				DOVirtual.Float(0f, 1f, 0f, (x) => { }).SetDelay(time).SetId("debriefing").OnComplete(this.PlayXPIncreaseSound);
			}

			// Overall progress gives area level 20% and XP 80%. For example, areaLevel 3 with XP 0.5
			// to 0.75 gives 0.44 to 0.64.
			float areaLevelPercentStart = ((areaLevel - 1) / 10f) * 0.2f;
			float areaLevelPercentEnd = (areaLevel / 10f) * 0.2f;

			float xpPercentBeforeWeighted = xpPercentBefore * 0.8f;
			float xpPercentAfterWeighted = xpPercentAfter * 0.8f;

			float progressPercentBefore = areaLevelPercentStart + xpPercentBeforeWeighted;
			float progressPercentAfter = areaLevelPercentEnd + xpPercentAfterWeighted;

			// The foreground mask always starts at width 0. It grows only when progress changes by
			// at least 0.01, and 230 units is full progress.
			this.LocationImageForeMask.sizeDelta = new Vector2(0f, 100f);

			if (Mathf.Abs(progressPercentAfter - progressPercentBefore) >= 0.01f)
			{
				this.LocationImageForeMask.DOSizeDelta(new Vector2(230 * progressPercentAfter, 100), baseDelay).SetEase(Ease.InOutCubic).SetDelay(time += baseDelay * 3).SetId("debriefing");
				DOVirtual.Float(0f, 1f, 0f, (x) => { }).SetDelay(time).SetId("debriefing").OnComplete(this.PlayProgressIncreaseSound);
			}
		}

		CrateCanvasGroup.alpha = 0f;
		CrateCanvasGroup.DOFade(1f, baseDelay).SetEase(Ease.InCubic).SetDelay(time += baseDelay * 3).SetId("debriefing").OnComplete(this.PlayClickSound);

		int crateMissionCount = Player.Instance.NextCrateMissionCount;

		// Clamped to at least 1 so that Items[crateMissionCount - 1] is a valid index.
		if (crateMissionCount <= 0)
			crateMissionCount = 1;

		this.CrateProgress.SetValues(crateMissionCount);

		this.CrateProgress.Items[crateMissionCount - 1].transform.localScale = Vector3.one * 3f;

		this.CrateProgress.Items[crateMissionCount - 1].transform.DOScale(1f, baseDelay).SetEase(Ease.InCubic).SetDelay(time += baseDelay * 2).SetId("debriefing");
		Color crateColor = this.CrateProgress.RegularColor;
		Color crateColorClear = crateColor;
		crateColorClear.a = 0f;

		this.CrateProgress.Items[crateMissionCount - 1].color = crateColorClear;
		this.CrateProgress.Items[crateMissionCount - 1].DOColor(crateColor, baseDelay).SetEase(Ease.InCubic).SetDelay(time).SetId("debriefing");
		this.CrateProgress.Items[crateMissionCount - 1].transform.DOLocalMoveZ(0f, 0f).SetDelay(time).SetId("debriefing").OnComplete(this.OnCrateIncreaseComplete);
	}

	private void SetXPProgress(float percent)
	{
		XPProgress.SetValue(percent);
		// The label shows the fraction as whole XP. For example, a goal of 200 at 0.75 reads "XP:
		// 150/200".
		XPProgressLabel.text = "XP: " + Mathf.RoundToInt(this.xpGoalInt * percent) + "/" + this.xpGoalInt;
	}

	private void PlaySound()
	{
		AudioManager.Instance.PlayArmorySound(3);
	}

	private void PlayClickSound()
	{
		AudioManager.Instance.PlayClickSound();
	}

	private void OnMissionIncreaseComplete()
	{
		AudioManager.Instance.PlayDebriefingProgressionSlotFillSound();
	}

	private void PlayXPIncreaseSound()
	{
		AudioManager.Instance.PlayDebriefingProgressionBarFillSound(0);
	}

	private void PlayProgressIncreaseSound()
	{
		AudioManager.Instance.PlayDebriefingProgressionBarFillSound(1);
	}

	private void OnCrateIncreaseComplete()
	{
		AudioManager.Instance.PlayDebriefingProgressionSlotFillSound();
	}
}

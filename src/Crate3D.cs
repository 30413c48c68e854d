/*
 * Drives a 3D crate: it slides the model in or out, fires animator triggers for opening, closing,
 * fast-forward and light spikes, and runs the opened and closed callbacks through DOTween delayed
 * calls timed per crate. CrateId indexes the three timing tables and is passed to the audio calls,
 * so it must stay within 0 to 3. Open and Close each store their callback in a field that the
 * matching On method reads later.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class Crate3D : MonoBehaviour
{
	public Transform CrateModel;
	public Animator CrateAnimator;
	public Transform CameraPosition;
	public Transform HidePosition;
	public int CrateId;

	public ParticleSystem Particles;

	private Action onCrateOpened;
	private Action onCrateClosed;
	
	/// <summary>
	/// Durations in seconds per crate, indexed by CrateId.
	/// </summary>
	private float[] openAnimationTimes = new float[] { 2.133f, 2.3f, 2.133f, 2.8f };
	/// <summary>
	/// These are fractions of the open animation, not seconds, and are multiplied by
	/// openAnimationTimes.
	/// </summary>
	private float[] openAnimationParticleTimes = new float[] { 0.5f, 0.6f, 0.5f, 0.65f };
	private float[] closeAnimationTimes = new float[] { 1.333f, 1.833f, 1.333f, 1.933f };
	
	void Awake()
	{
	}
	
	public void Show(bool instant = false)
	{
		gameObject.SetActive(true);
		if (instant)
			CrateModel.localPosition = Vector3.zero;
		else
			CrateModel.DOLocalMove(Vector3.zero, 0.5f);
	}
	
	public void Hide(bool instant = false)
	{
		if (instant)
		{
			CrateModel.localPosition = HidePosition.localPosition;
			gameObject.SetActive(false);
		}
		CrateModel.localPosition = HidePosition.localPosition;
		gameObject.SetActive(false);
	}
	
	public void Open(Action onCrateOpened)
	{
		this.onCrateOpened = onCrateOpened;
		// Stops any Show slide still running on the model before the open animation starts.
		CrateModel.DOKill();
		CrateAnimator.SetTrigger("Open");
		// For CrateId 1 this gives 2.3 × 0.6 = 1.38 s before OnCrateOpened runs and the particles
		// start.
		float openedDelay = openAnimationTimes[CrateId] * openAnimationParticleTimes[CrateId];
		DOVirtual.DelayedCall(openedDelay, OnCrateOpened).Play();
		AudioManager.Instance.PlayCrateSound(CrateId, true);
	}
	
	public void OnCrateOpened()
	{
		if (onCrateOpened != null)
		{
			onCrateOpened();
		}
		// Particles is optional and is skipped when unassigned.
		if (Particles != null)
			Particles.Play();
	}

	public void FastForwardOpen()
	{
		CrateAnimator.SetTrigger("FastForward");
	}
	
	public void PlayLightSpike()
	{
		CrateAnimator.SetTrigger("NewLoot");
		AudioManager.Instance.PlayCrateLightSpikeSound();
		if (Particles != null)
			Particles.Play();
	}
	
	public void Close(Action onCrateClosed)
	{
		this.onCrateClosed = onCrateClosed;
		CrateAnimator.SetTrigger("Close");
		
		DOVirtual.DelayedCall(closeAnimationTimes[CrateId], OnCrateClosed).Play();
		AudioManager.Instance.PlayCrateSound(CrateId, false);
	}
	
	public void OnCrateClosed()
	{
		if (onCrateClosed != null)
			onCrateClosed();
	}
}

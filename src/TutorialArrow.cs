/*
 * Tutorial pointer that parents itself to the UI element it points at. Move fades it out; when the
 * fade ends, OnHidden either reattaches it to the queued target and fades it back in, or returns
 * it, hidden, to ParentContainer. TemporaryHide and ShowFromTemporary only fade, leaving parent
 * and queue untouched. Fades use unscaled time.
 */
using UnityEngine;
using DG.Tweening;
using PathologicalGames;

public class TutorialArrow : MonoBehaviour {
	public Transform ParentContainer;
	public CanvasGroup CanvasGroup;

	private bool nextPositionQueued;
	private RectTransform nextRectTransform;
	
	private bool awoken;

	public bool IsVisible {
		get {
			// Counts as visible only when active in the hierarchy and not fully transparent; with
			// no CanvasGroup it reports hidden.
			if (CanvasGroup != null) return gameObject.activeInHierarchy && CanvasGroup.alpha > 0;
			else return false;
		}
	}
	
	void Start () {
	}
	
	void Update () {
	}
	
	public void Init () {
		transform.SetParent(ParentContainer);
		
		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		transform.localScale = Vector3.one;
		
		nextRectTransform = null;
		nextPositionQueued = false;
		
		CanvasGroup.alpha = 0f;
	}
	
	public void Init (RectTransform rectTransform) {
		transform.SetParent(rectTransform);
		
		// After reparenting, zeroing the anchored position and scale puts the arrow at its anchors
		// inside the target at unit size, still transparent until Show.
		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		transform.localScale = Vector3.one;
		
		nextRectTransform = null;
		nextPositionQueued = false;
		
		CanvasGroup.alpha = 0f;
	}
	
	public void Move() {
		nextPositionQueued = false;
		Hide();
	}
	
	public void Move (RectTransform rectTransform) {
		nextPositionQueued = true;
		nextRectTransform = rectTransform;
		
		Hide();
	}
	
	public void Show (bool instant = false) {
		if (instant) CanvasGroup.alpha = 1f;
		else CanvasGroup.DOFade(1f, 0.25f).SetUpdate(true);
	}

	public void Hide (bool instant = false) {
		// An instant hide skips OnHidden, so any queued move is not applied.
		if (instant) CanvasGroup.alpha = 0f;
		else CanvasGroup.DOFade(0f, 0.25f).SetUpdate(true).OnComplete(OnHidden);
	}
	
	private void OnHidden () {
		if (nextPositionQueued) {
			Init(nextRectTransform);
			Show();
		}
		else {
			Init();
		}
	}
	
	public void TemporaryHide () {
		CanvasGroup.DOFade(0f, 0.25f).SetUpdate(true);
	}
	
	public void ShowFromTemporary () {
		CanvasGroup.DOFade(1f, 0.25f).SetUpdate(true);
	}
	
	public void DeInit () {
		Move();
	}
	
	public void DebugShow (RectTransform rectTransform = null) {
		if (rectTransform != null) {
			transform.position = rectTransform.position;

			// Copies the target's world position, then zeroes local z so the arrow lies in its
			// parent's plane.
			Vector3 v = transform.localPosition;
			v.z = 0;
			transform.localPosition = v;

			transform.localScale = Vector3.one;
			CanvasGroup.alpha = 1f;
		}
		else {
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.one;
			CanvasGroup.alpha = 0f;
		}
	}
}

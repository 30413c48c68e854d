/*
 * Frames a target UI element with a shaded box, an optional dot and one optional detail object.
 * Init snaps straight to a target, or hides the frame when given none. Move collapses the box
 * vertically; OnCollapsed then repositions it over the queued target and Expand grows it back, or
 * switches the frame off if nothing is queued. Tweens use unscaled time, so they keep running
 * while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ShadeHighlight : MonoBehaviour {

	public RectTransform ShadeOrigin;
	
	public Image ShadeL;
	public Image ShadeR;
	public Image ShadeT;
	public Image ShadeB;
	
	public GameObject Frame;
	
	public CanvasGroup Dot;
	
	public GameObject[] Details;
	
	public bool Compact;

	private bool nextPositionQueued;
	private RectTransform nextRectTransform;
	private RectTransform nextDotPosition;
	private int nextDetails = -1;
	
	private bool awoken;
	
	private Vector2 sizeExpand;
	
	void Awake () {
		// Init can call Awake before Unity does, so the flag keeps the setup to one run.
		if (awoken) return;
		
		awoken = true;
		
		// Non-compact boxes grow 8 units per axis, 4 per side: a 100x40 target gives a 108x48 box.
		sizeExpand = Vector2.one * 8;
	}
	
	public void Init () {
		if (!awoken) Awake ();
		
		Vector2 pos = Vector2.one * 0.01f;
		Vector2 size = Vector2.one * 0.01f;
		
		ShadeOrigin.anchoredPosition = pos;
		ShadeOrigin.sizeDelta = size;

		Dot.alpha = 0f;
		
		nextRectTransform = null;
		nextPositionQueued = false;
		nextDotPosition = null;
		nextDetails = -1;
		
		Frame.gameObject.SetActive(false);
	}
	
	public void Init (RectTransform rectTransform, bool compact, RectTransform dotPosition = null, int details = -1) {
		if (!awoken) Awake ();
		
		Compact = compact;
		
		// The target centre is taken to world space and back into this object's local space, so
		// the box lines up even when the target has a different parent.
		Vector2 pos = rectTransform.TransformPoint(rectTransform.rect.center);
		pos = transform.InverseTransformPoint(pos);
		
		Vector2 size = rectTransform.rect.size;
		if (!Compact) size += sizeExpand;
		
		ShadeOrigin.anchoredPosition = pos;
		ShadeOrigin.sizeDelta = size;
		
		if (dotPosition != null) {
			Vector2 dp = dotPosition.TransformPoint(dotPosition.rect.center);
			// The dot's point is converted into ShadeOrigin's local space before it becomes the
			// dot's anchored position.
			dp = ShadeOrigin.transform.InverseTransformPoint(dp);

			Dot.transform.GetComponent<RectTransform>().anchoredPosition = dp;
			
			Dot.alpha = 1f;
		}
		else {
			Dot.alpha = 0f;	
		}

		// Only the entry at index details stays active; -1 or any other out-of-range index hides
		// them all.
		for (int i = 0, cnt = Details.Length; i < cnt; i++) {
			if (i != details) Details[i].SetActive(false);
			else Details[i].SetActive(true);
		}
		
		nextRectTransform = null;
		nextPositionQueued = false;
		nextDotPosition = null;
		nextDetails = -1;
		
		Frame.gameObject.SetActive(true);
	}
	
	public void Move() {
		nextPositionQueued = false;
		nextRectTransform = null;
		Collapse();
	}
	
	public void Move (RectTransform rectTransform, bool compact, RectTransform dotPosition, int details = -1) {
		// nextRectTransform stays set after an expand finishes, so repeat calls for the same
		// non-null target are ignored.
		if (rectTransform == nextRectTransform && rectTransform != null) return;
		
		Compact = compact;
		
		nextRectTransform = rectTransform;
		nextPositionQueued = true;
		nextDotPosition = dotPosition;
		nextDetails = details;
			
		Collapse();
	}

	private void Collapse () {
		Vector2 size = ShadeOrigin.sizeDelta;
		// Only the height shrinks, so the box closes to a horizontal line before it jumps.
		size.y = 0.01f;
		ShadeOrigin.DOSizeDelta(size, 0.25f).SetUpdate(true).OnComplete (OnCollapsed);
		
		Dot.DOFade(0f, 0.25f).SetUpdate(true);
	}

	private void OnCollapsed () {
		if (nextPositionQueued) {
			Vector2 pos = nextRectTransform.TransformPoint(nextRectTransform.rect.center);
			pos = transform.InverseTransformPoint(pos);
			
			ShadeOrigin.anchoredPosition = pos;
			// The box jumps while collapsed and restarts from a near-zero size, so the move is
			// hidden.
			ShadeOrigin.sizeDelta = Vector2.one * 0.01f;

			if (nextDotPosition != null) {
				Vector2 dp = nextDotPosition.TransformPoint(nextDotPosition.rect.center);
				dp = ShadeOrigin.transform.InverseTransformPoint(dp);
				
				Dot.transform.GetComponent<RectTransform>().anchoredPosition = dp;
			}

			for (int i = 0, cnt = Details.Length; i < cnt; i++) {
				if (i != nextDetails) Details[i].SetActive(false);
				else Details[i].SetActive(true);
			}
			
			Expand(nextRectTransform);
		}
		else {
			Frame.gameObject.SetActive(false);
		}
	}

	private void Expand (RectTransform rectTransform) {
		if (!Frame.gameObject.activeSelf) Frame.gameObject.SetActive(true);
		
		Vector2 size = nextRectTransform.rect.size;
		if (!Compact) size += sizeExpand;
		ShadeOrigin.DOSizeDelta(size, 0.25f).SetUpdate(true).OnComplete (delegate () {
			// Clearing the queue flag here means a later Move() with no target hides the frame
			// instead of reopening it.
			nextPositionQueued = false;
			nextDetails = -1;
		});

		if (nextDotPosition != null) Dot.DOFade(1f, 0.25f).SetUpdate(true);
	}

}

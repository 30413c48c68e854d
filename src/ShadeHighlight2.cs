/*
 * A simpler highlight box with the same collapse-then-expand cycle, without compact mode, details
 * or unscaled time, plus Move2, which slides and resizes straight to a new target. Box sizes are
 * the target rect shrunk by 2 units per axis.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ShadeHighlight2 : MonoBehaviour {

	public RectTransform ShadeOrigin;
	public Image Shade;
	public Image Dot;
	
	private bool nextPositionQueued;
	private RectTransform nextRectTransform;
	
	private Sprite sprite;

	void Awake () {
		sprite = Shade.sprite;
	}
	
	public void Init () {
		Vector2 pos = Vector2.zero;
		Vector2 size = Vector2.zero;
		
		ShadeOrigin.anchoredPosition = pos;
		ShadeOrigin.sizeDelta = size;
	}
	
	public void Init (RectTransform rectTransform) {
		Vector2 pos = rectTransform.TransformPoint(rectTransform.rect.center);
		pos = transform.InverseTransformPoint(pos);
		
		// A 100x40 target yields a 98x38 box, one unit inside the target on each side.
		Vector2 size = rectTransform.rect.size - (Vector2.one * 2);
		
		ShadeOrigin.anchoredPosition = pos;
		ShadeOrigin.sizeDelta = size;
	}
	
	public void Move() {
		nextPositionQueued = false;
		Collapse();
	}
	
	public void Move (RectTransform rectTransform) {
		nextRectTransform = rectTransform;
		nextPositionQueued = true;
			
		Collapse();
	}
	
	public void Move2 (RectTransform rectTransform) {
		Vector2 pos = rectTransform.TransformPoint(rectTransform.rect.center);
		pos = transform.InverseTransformPoint(pos);
			
		Vector2 size = rectTransform.rect.size - (Vector2.one * 2);
		
		// Slides to the new target instead of collapsing, then expands around it.
		ShadeOrigin.DOAnchorPos(pos, 0.25f).OnComplete(delegate () {
			Expand (rectTransform);
		});
		
		// Size and position tween side by side for 0.25 s; Expand, started when the slide ends,
		// then tweens to the same size again and fades the dot in.
		ShadeOrigin.DOSizeDelta(size, 0.25f).OnComplete(delegate () {
			nextPositionQueued = false;
		});
	}

	public void Collapse () {
		Vector2 size = ShadeOrigin.sizeDelta;
		size.y = 0;
		ShadeOrigin.DOSizeDelta(size, 0.25f).OnComplete (OnCollapsed);
		Dot.DOFade(0f, 0.25f);
	}

	private void OnCollapsed () {
		// With nothing queued the box just stays at zero height with the dot faded; no object is
		// switched off.
		if (nextPositionQueued) {
			Vector2 pos = nextRectTransform.TransformPoint(nextRectTransform.rect.center);
			pos = transform.InverseTransformPoint(pos);
			
			ShadeOrigin.anchoredPosition = pos;
			ShadeOrigin.sizeDelta = Vector2.zero;
			
			Expand (nextRectTransform);
		}
	}

	public void Expand (RectTransform rectTransform) {
		Vector2 size = rectTransform.rect.size - (Vector2.one * 2);
		ShadeOrigin.DOSizeDelta(size, 0.25f).OnComplete (delegate () {
			nextPositionQueued = false;
		});
		
		Dot.DOFade(1f, 0.25f);
	}
}

/*
 * A modal loading panel with a spinner that turns forever and a text that Refresh can change while
 * the panel is open.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CloudSaveLoading : ModalWindow
{
	public RectTransform Rotator;
	public TextMeshProUGUI Text;

	protected override void Awake()
	{
		base.Awake();

	    // Adds -360 degrees every 2 s with linear easing and endless loops, so the spinner turns
	    // at a steady speed.
	    this.Rotator.DORotate(new Vector3(0, 0, -360), 2, RotateMode.LocalAxisAdd).SetLoops(-1).SetEase(Ease.Linear);
	}

	public void Init(string text)
	{
		this.Text.text = text;
		base.Init(null);
	}

	public void Refresh(string text)
	{
		this.Text.text = text;
	}
}

/*
 * Animates one score notification. The text pops from quarter to full size while a flash image
 * squashes into a thin line and fades, and after a one-second hold the whole group fades out and
 * returns itself to ScoreNotificationSystem. Offset pushes it up 50 units relative to where it is.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using com.ootii.Messages;

public class ScoreNotificationItem : MonoBehaviour {
	public TextMeshProUGUI Message;
	public Image Image;
	
	private CanvasGroup canvasGroup;
	
	static Color ImageStartColor = new Color(1, 1, 1, 0.75f);
	
	void Awake () {
		canvasGroup = GetComponent<CanvasGroup>();
	}

	public void Show (string message) {
		Message.text = message;
		
		canvasGroup.alpha = 1;
		canvasGroup.DOFade(0, 0.5f).SetDelay(1).OnComplete(OnHidden);
		
		Message.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
		Message.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f);
		
		Image.color = ImageStartColor;
		Image.DOFade(0, 0.25f).SetDelay(0.2f);

		Image.transform.localScale = Vector3.one;
		Image.transform.DOScale(new Vector3(5f, 0.01f, 1f), 0.2f);
	}

	private void OnHidden () {
		ScoreNotificationSystem.Instance.RemoveItem(this);
	}

	public void Offset () {
		transform.DOLocalMoveY(50, 0.25f).SetRelative(true);
	}
}

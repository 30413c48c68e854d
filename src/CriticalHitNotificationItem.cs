/*
 * Plays a one-second critical-hit popup on world-space text: it grows to 1.5 scale and drifts up
 * and left, fading over the last half second, then hands itself back to the notification system
 * for despawning.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;
using com.ootii.Messages;

public class CriticalHitNotificationItem : MonoBehaviour {
	public TextMeshPro Message;
	
	void Awake () {

	}

	public void Show () {
		Message.alpha = 1f;
		Message.DOFade(0f, 0.5f).SetDelay(0.5f).OnComplete(OnHidden);

		Message.transform.localScale =  Vector3.one;
		Message.transform.DOScale(new Vector3(1.5f, 1.5f, 1.5f), 1f);

		Message.transform.localPosition = new Vector3(-0.5f, 0, 0);
		Message.transform.DOLocalMove(new Vector3(-0.75f, 0.25f, 0), 1f, false);
	}

	private void OnHidden () {
		CriticalHitNotificationSystem.Instance.RemoveItem(this);
	}	
}

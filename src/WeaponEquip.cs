/*
 * A weapon-equip panel that fades its CanvasGroup in on InitWeapon or Show, and fades out on Hide
 * or Escape, deactivating once the fade ends. The music effect is on while it is open and off
 * after any Hide.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WeaponEquip : MonoBehaviour
{
	private CanvasGroup canvasGroup;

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


	public void InitWeapon(int id)
	{
		Show();
	}

	public void Show()
	{
		gameObject.SetActive(true);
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

		AudioManager.Instance.SetMusicEffect(false);
	}

	private void OnHidden()
	{
		gameObject.SetActive(false);
	}
}

/*
 * Shows a popup telling the player they lack soft or premium currency and offers a way to the
 * Shop. Init sets the text for the currency, stores the shop source and an optional callback, then
 * fades the popup in. The button opens the Shop tab with the stored source, runs the callback and
 * fades the popup out. Escape closes it, except while a critical tutorial is showing.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NotEnoughMoney : MonoBehaviour
{
	public BaseScreen BaseScreen;
	public TextMeshProUGUI Title;
	public TextMeshProUGUI Description;
	public GameObject ContinueBtn;

	private CanvasGroup canvasGroup;
	private System.Action btnCallback;
	private int source;

	private void Awake()
	{
		this.canvasGroup = this.GetComponent<CanvasGroup>();
	}

	private void Update()
	{
		if (TutorialSystem.Instance.TutorialShownCritical)
			return;

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			this.Hide();
		}
	}

	/// <summary>
	/// A currency of 0 selects the soft-currency text and any other value selects the premium text.
	/// The source is kept only so that OnBtn can pass it to BaseScreen.OnTabBtn.
	/// </summary>
	public void Init(int currency, System.Action btnCallback, int source)
	{
		if (currency == 0)
		{
			Title.text = "Not Enough <sprite=\"Icons\" name=\"Currency_Soft\">";
			Description.text = "You're missing some <sprite=\"Icons\" name=\"Currency_Soft\"> to complete this transaction. You can purchase more <sprite=\"Icons\" name=\"Currency_Soft\"> in the Shop";
		} else
		{
			Title.text = "Not Enough <sprite=\"Icons\" name=\"Currency_Premium\">";
			Description.text = "You're missing some <sprite=\"Icons\" name=\"Currency_Premium\"> to complete this transaction. You can purchase more <sprite=\"Icons\" name=\"Currency_Premium\"> in the Shop";
		}

		this.source = source;
		this.btnCallback = btnCallback;

		this.Show();
	}

	public void OnBtn()
	{
		this.BaseScreen.OnTabBtn(BaseScreenTabs.Shop, source);

		if (btnCallback != null)
		{
			btnCallback();
		}

		this.Hide();
	}

	public void Show()
	{
		gameObject.SetActive(true);
		canvasGroup.alpha = 0f;
		canvasGroup.DOFade(1f, .25f);
		AudioManager.Instance.SetMusicEffect(true);
	}

	/// <summary>
	/// When instant is true the popup is deactivated at once with no click sound. Otherwise it
	/// fades out over 0.25 s and OnHidden deactivates it. The music effect is turned off in both
	/// cases.
	/// </summary>
	public void Hide(bool instant = false)
	{
		if (instant)
		{
			gameObject.SetActive(false);
		} else
		{
			canvasGroup.DOFade(0f, .25f).OnComplete(this.OnHidden);
			AudioManager.Instance.PlayClickSound();
		}

		AudioManager.Instance.SetMusicEffect(false);
	}

	private void OnHidden()
	{
		gameObject.SetActive(false);
	}
}

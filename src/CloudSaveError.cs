/*
 * A modal message with a title, a body text and one active button group. Each button records an id
 * (0 OK, 1 Cancel, 2 Retry), plays a click and hides the window. The onHide callback passed to
 * Init can then read ButtonId to learn which button closed it.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CloudSaveError : ModalWindow
{
	public TextMeshProUGUI ErrorName;
	public TextMeshProUGUI ErrorText;
	public GameObject[] ButtonGroups;

	float alphaEnabled = 1;
	float alphaDisabled = 0.25f;

	/// <summary>
	/// buttonId is not reset by Init, so it holds the id of the last button pressed.
	/// </summary>
	int buttonId;
	public int ButtonId { get { return this.buttonId; } }

	public void Init(int buttonGroup, string name, string text, Action onHide)
	{
		int buttonGroupsCount = this.ButtonGroups.Length;
		for (int i = 0; i < buttonGroupsCount; i++)
		{
			this.ButtonGroups[i].SetActive(false);
		}
		// An index outside the array, such as -1, leaves every button group hidden.
		if (buttonGroup >= 0 && buttonGroup < buttonGroupsCount)
			this.ButtonGroups[buttonGroup].SetActive(true);

		this.ErrorName.text = name;
		this.ErrorText.text = text;

		base.Init(onHide);
	}

	public void OnOkBtn()
	{
		this.buttonId = 0;
		AudioManager.Instance.PlayClickSound();
		this.Hide();
	}

	public void OnCancelBtn()
	{
		this.buttonId = 1;
		AudioManager.Instance.PlayClickSound();
		this.Hide();
	}

	public void OnRetryBtn()
	{
		this.buttonId = 2;
		AudioManager.Instance.PlayClickSound();
		this.Hide();
	}
}

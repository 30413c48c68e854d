/*
 * A modal that logs out by deleting the stored token preference key, then hides and runs onHide.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CloudSaveLogout : ModalWindow
{
	public CloudSaveUI CloudSaveUI;

	public void Init(Action onHide)
	{
		base.Init(onHide);
	}

	public void OnLogoutBtn()
	{
		PlayerPrefs.DeleteKey("facebookToken");
		this.Hide();
	}
}

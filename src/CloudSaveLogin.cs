using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CloudSaveLogin : ModalWindow
{
	public TextMeshProUGUI FacebookLabel;
	public CloudSaveUI CloudSaveUI;

	float alphaEnabled = 1;
	float alphaDisabled = 0.25f;

	bool loadedFromTheCloud;
	public bool LoadedFromTheCloud { get { return this.loadedFromTheCloud; } }

	public void Init(Action onHide)
	{
		// Reset on each open, so a value from a previous session is never read.
		this.loadedFromTheCloud = false;
		base.Init(onHide);
	}

	public void OnFacebookBtn()
	{
		// Closing, once the login is done, runs the onHide callback given to Init.
		this.CloudSaveUI.PlayFabWrapper.Login(fromCloud => { this.loadedFromTheCloud = fromCloud; this.Hide(); });
	}
}

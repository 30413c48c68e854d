/*
 * Shows the local and cloud save summaries side by side and lets the player pick one. Init stores
 * both records and the two choice actions, fills the labels through Refresh, then opens through
 * the ModalWindow base with no hide callback. For each of the four stats, the side with the
 * smaller value is tinted OlderColor, and on a tie both sides keep NewerColor. Picking the cloud
 * save calls onUseCloud straight away. Picking the local save first opens the CloudSaveError
 * window and calls onUseLocal only when that window closes with button id 0.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CloudSaveConflict : ModalWindow
{
	public TextMeshProUGUI LocalDateLabel;
	public TextMeshProUGUI LocalMissionsLabel;
	public TextMeshProUGUI LocalLocationsLabel;
	public TextMeshProUGUI LocalWeaponsLabel;

	public TextMeshProUGUI CloudDateLabel;
	public TextMeshProUGUI CloudMissionsLabel;
	public TextMeshProUGUI CloudLocationsLabel;
	public TextMeshProUGUI CloudWeaponsLabel;

	public CloudSaveError ConfirmationWindow;
	public Color NewerColor;
	public Color OlderColor;

	float alphaEnabled = 1;
	float alphaDisabled = 0.25f;

	CloudSaveConflictData localData;
	CloudSaveConflictData cloudData;

	Action onUseLocal;
	Action onUseCloud;

	public void Init(CloudSaveConflictData localData, CloudSaveConflictData cloudData, Action onUseLocal, Action onUseCloud)
	{
		this.localData = localData;
		this.cloudData = cloudData;
		this.onUseLocal = onUseLocal;
		this.onUseCloud = onUseCloud;

		// The labels are filled before base.Init starts the fade-in, so the window never shows
		// stale text.
		this.Refresh();

		base.Init(null);
	}

	void Refresh()
	{
		// Every label is reset to NewerColor first, so colours from an earlier comparison do not
		// carry over when Refresh runs again.
		LocalDateLabel.color = this.LocalWeaponsLabel.color = this.LocalLocationsLabel.color = this.LocalMissionsLabel.color
			= CloudDateLabel.color = this.CloudWeaponsLabel.color = this.CloudLocationsLabel.color = this.CloudMissionsLabel.color = this.NewerColor;
		LocalDateLabel.text = "Date: " + this.localData.date.ToString();
		LocalMissionsLabel.text = "Missions Completed: " + this.localData.totalMissionsPlayed.ToString();
		LocalLocationsLabel.text = "Locations Unlocked: " + this.localData.locationsUnlocked.ToString();
		LocalWeaponsLabel.text = "Weapons Unlocked: " + this.localData.weaponsUnlocked.ToString();

		CloudDateLabel.text = "Date: " + this.cloudData.date.ToString();
		CloudMissionsLabel.text = "Missions Completed: " + this.cloudData.totalMissionsPlayed.ToString();
		CloudLocationsLabel.text = "Locations Unlocked:" + this.cloudData.locationsUnlocked.ToString();
		CloudWeaponsLabel.text = "Weapons Unlocked: " + this.cloudData.weaponsUnlocked.ToString();

		// For example, a local date earlier than the cloud date tints only the local date label,
		// and equal dates leave both labels in NewerColor.
		if (this.localData.date < this.cloudData.date) LocalDateLabel.color = this.OlderColor;
		else if (this.localData.date > this.cloudData.date) CloudDateLabel.color = this.OlderColor;

		if (this.localData.totalMissionsPlayed < this.cloudData.totalMissionsPlayed) LocalMissionsLabel.color = this.OlderColor;
		else if (this.localData.totalMissionsPlayed > this.cloudData.totalMissionsPlayed) CloudMissionsLabel.color = this.OlderColor;

		if (this.localData.locationsUnlocked < this.cloudData.locationsUnlocked) LocalLocationsLabel.color = this.OlderColor;
		else if (this.localData.locationsUnlocked > this.cloudData.locationsUnlocked) CloudLocationsLabel.color = this.OlderColor;

		if (this.localData.weaponsUnlocked < this.cloudData.weaponsUnlocked) LocalWeaponsLabel.color = this.OlderColor;
		else if (this.localData.weaponsUnlocked > this.cloudData.weaponsUnlocked) CloudWeaponsLabel.color = this.OlderColor;
	}

	public void OnUseLocalSave()
	{
		// With one Action argument this call goes to ModalWindow.Init, so the button groups and
		// texts keep whatever the prefab or an earlier call set.
		this.ConfirmationWindow.Init(this.OnConfirmationWindowClosed);
	}

	public void OnUseCloudSave()
	{
		// This window is not hidden here, so closing it is left to the onUseCloud action.
		this.onUseCloud();
	}

	void OnConfirmationWindowClosed()
	{
		if (this.ConfirmationWindow.ButtonId == 0) //yes - otherwise no and cancel
			this.onUseLocal();
	}
}

/*
 * Shows a crate in a slot. SetCrate activates the one model that matches the crate type, fades the
 * crate image and status text in, and writes a locked or unlocked label; a negative type fades
 * them out instead. Awake records the container's rest pose so that Highlight can return to it
 * before each shake. Select and Deselect fade the slot background.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CrateSlot : MonoBehaviour
{
	public Transform CrateContainer;
	public RawImage CrateImage;
	public TextMeshProUGUI Title;
	public TextMeshProUGUI Status;
	public GameObject[] CrateModels;
	
	static public Vector2 OffscreenPos = new Vector2(0, -200);
	
	private Vector3 pos;
	private Quaternion rot;
	private Image image;
	private int crateType = -1;
	
	void Awake()
	{
		pos = CrateContainer.localPosition;
		rot = CrateContainer.localRotation;
		image = GetComponent<Image>();
	}
	
	public void SetCrate(int crateType, int crateState)
	{
		if (crateType >= 0)
		{
			for (int i = 0, len = CrateModels.Length; i < len; i++)
			{
				if (i == crateType)
				{
					CrateModels[i].SetActive(true);
				}
				else
				{
					CrateModels[i].SetActive(false);
				}
			}
		
			CrateContainer.DOKill();
			CrateContainer.localRotation = Quaternion.identity;
		
			CrateImage.gameObject.SetActive(crateType >= 0);
			CrateImage.DOFade(1, 0.25f);
			Status.DOFade(1, 0.25f);
			
			// States 0 and 1 both read Locked and any other state reads Unlocked; a countdown
			// appears only through MarkAsUnlocking.
			if (crateState == 0 || crateState == 1)
			{
				MarkAsLocked();
			}
			else
			{
				MarkAsUnlocked();
			}
		}
		else
		{
			CrateImage.DOFade(0, 0.25f);
			Status.DOFade(0, 0.25f);
		}
		
	}
	
	public void MarkAsLocked()
	{
		Status.text = "Locked";
	}
	
	public void MarkAsUnlocking(TimeSpan timeRemaining)
	{
		// Hours wraps at a day, so 1 day, 2 h, 3 min and 4 s shows as 02:03:04.
		Status.text = timeRemaining.Hours.ToString("D2") + ":" + timeRemaining.Minutes.ToString("D2") + ":" + timeRemaining.Seconds.ToString("D2");
	}
	
	public void MarkAsUnlocked()
	{
		Status.text = "Unlocked";
	}
	
	public void Highlight()
	{
		// Killing the running shake and restoring the saved pose stops repeated highlights from
		// stacking rotation.
		CrateContainer.DOKill();
		CrateContainer.localPosition = pos;
		CrateContainer.localRotation = rot;
		CrateContainer.DOShakeRotation(0.75f, 25, 7, 90, true);
	}
	
	public void Select()
	{
		image.DOFade(0.33f, 0.25f);
	}
	
	public void Deselect()
	{
		image.DOFade(0.125f, 0.25f);
	}
}

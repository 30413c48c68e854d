/*
 * Shows fire modes, with index 0 for full auto, 1 for burst and 2 for single. It shows one dot per
 * allowed mode and the icon of the current mode, and it brightens that mode's dot.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FireSelector : MonoBehaviour
{
	public Image[] Dots;
	public GameObject[] Images;
	
	private Image image;
	
	private Color inactiveColor = new Color(1f, 1f, 1f, 0.25f);
	private Color activeColor = new Color(1f, 1f, 1f, 1f);
	
	void Awake()
	{
		image = GetComponent<Image>();
	}
	
	public void Refresh(bool fullAuto, bool burst, bool single, int curMode)
	{
		for (int i = 0; i < 3; i++)
		{
			Dots[i].gameObject.SetActive((i == 0 && fullAuto) || (i == 1 && burst) || (i == 2 && single));
			Images[i].SetActive(i == curMode);
			Dots[i].color = i == curMode ? activeColor : inactiveColor;
		}
		// Exactly one allowed mode dims the background to alpha 0.25; two or more, or none, use
		// 0.5.
		if ((fullAuto && !burst && !single) || (!fullAuto && burst && !single) || (!fullAuto && !burst && single))
		{
			image.color = new Color(0, 0, 0, 0.25f);
		}
		else
		{
			image.color = new Color(0, 0, 0, 0.5f);
		}
	}
	
	/// <summary>
	/// Only the current mode changes here; dot visibility and background stay as the last full
	/// Refresh set them.
	/// </summary>
	public void Refresh(int curMode)
	{
		for (int i = 0; i < 3; i++)
		{
			Images[i].SetActive(i == curMode);
			Dots[i].color = i == curMode ? activeColor : inactiveColor;
		}
	}
}

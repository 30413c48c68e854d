/*
 * Draws an energy battery: Refresh shows the first total bars, colors the first current ones as
 * full and the rest as empty, and resizes the frame to fit.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EnergyBar : MonoBehaviour
{
	public Image Battery;
	public Image[] Bars;
	
	public Color RegularColor;
	public Color EmptyColor;
	
	private int totalBarCount;
	private int curBarCount;
	
	void Awake()
	{
	}
	
	/// <summary>
	/// The frame is 27 wide plus 16 per visible bar, so 4 bars give a width of 91.
	/// </summary>
	public void Refresh()
	{
		for (int i = 0, len = Bars.Length; i < len; i++)
		{
			if (i < totalBarCount)
					Bars[i].gameObject.SetActive(true);
			else
				Bars[i].gameObject.SetActive(false);
				
			if (i < curBarCount)
				Bars[i].color = RegularColor;
			else
				Bars[i].color = EmptyColor;
		}
		
		(this.transform as RectTransform).sizeDelta = new Vector2(27 + totalBarCount * 16, 18);
	}
	
	public void SetCurValue(int cur)
	{
		curBarCount = cur;
		Refresh();
	}
	
	public void SetValues(int total, int cur)
	{
		totalBarCount = total;
		curBarCount = cur;
		Refresh();
	}
}

/*
 * Shows spawn progress as a bar whose right anchor moves from near zero to one as enemies leave
 * the waiting queue. Start registers the bar with the player's enemy manager.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class EnemySpawnProgress : MonoBehaviour
{
	public Image Bar;
	
	private RectTransform barTransform;
	private float anchorMaxY;
	private float curValue = 0.001f;
	
	void Start()
	{
		this.barTransform = Bar.rectTransform;
		
		Player.Instance.EnemyManager2D.EnemySpawnProgress = this;
		curValue = 0.001f;
		anchorMaxY = barTransform.anchorMax.y;
		Vector2 anchorMax = barTransform.anchorMax;
		anchorMax.x = curValue;
		barTransform.anchorMax = anchorMax;
		
		Bar.SetAlpha(0.25f);
	}
	
	public void ReportSpawn(int waitingForSpawn, int total)
	{
		// With 3 of 12 still waiting, the anchor goes to 1 - 0.25 = 0.75.
		float waitingFraction = ((float)waitingForSpawn / (float)total);
		curValue = 1f - waitingFraction;
		
		barTransform.DOAnchorMax(new Vector2(curValue, anchorMaxY), 0.25f);
		
		// Once every enemy has spawned, the bar flashes to full alpha and fades to 0.125.
		if (waitingForSpawn == 0)
		{
			Bar.SetAlpha(1f);
			Bar.DOFade(0.125f, 1f).SetEase(Ease.InOutCubic);
		}
	}
}

/*
 * Shows one loot entry as a UI card. Init writes the card's text or icon from the entry's type
 * code. Show pops the card in at a showcase position, Archive shrinks it to a resting spot, and
 * Hide fades it out. Highlight reruns Init with the bonus suffix and replays a scale pulse. All
 * motion uses 0.25 s DOTween tweens.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CrateLootUI : MonoBehaviour
{
	public CanvasGroup CanvasGroup;
	public TextMeshProUGUI Text;
	public Image[] Images;
	public CanvasGroup HighlightContainer;
	public CanvasGroup ContentContainer;
	
	private CrateLootItem lootItem;
	
	public CrateLootItem LootItem
	{
		get
		{
			return lootItem;
		}
	}
	
	public void Init(CrateLootItem item, bool doubling = false)
	{
		lootItem = item;
		// Types 0 and 1 read the int value, type 2 rounds floatValue, and type 3 uses value as an
		// index into BoosterLibrary; any other type leaves the text and images as they were.
		switch (lootItem.type)
		{
		case 0:
			if (doubling)
				Text.text = "<sprite=\"Icons\" name=\"Currency_Soft\"> x " + lootItem.value + " <#29221C><b>+ 50%</b></color>";
			else
				Text.text = "<sprite=\"Icons\" name=\"Currency_Soft\"> x " + lootItem.value;
			break;
		case 1:
			if (doubling)
				Text.text = "<sprite=\"Icons\" name=\"Currency_Hard\"> x " + lootItem.value + " <#29221C><b>+ 50%</b></color>";
			else
				Text.text = "<sprite=\"Icons\" name=\"Currency_Hard\"> x " + lootItem.value;
			break;
		case 2:
			if (doubling)
				Text.text = "<sprite=\"Icons\" name=\"Currency_XP\"> x " + Mathf.RoundToInt(lootItem.floatValue) + " <#29221C><b>+ 50%</b></color>";
			else
				Text.text = "<sprite=\"Icons\" name=\"Currency_XP\"> x " + Mathf.RoundToInt(lootItem.floatValue);
			break;
		case 3:
			Text.text = string.Empty;
			Images[0].sprite = BoosterLibrary.Instance.Boosters[lootItem.value].Portrait;
			break;
		}
	}
	
	public void Show(Vector3 startPos, Vector3 showcasePos)
	{
		HighlightContainer.alpha = 1;
		HighlightContainer.gameObject.SetActive(true);
		// The highlight starts at half width and grows to double height, while the content grows
		// from half to double size; Archive later brings the content back to 1.
		HighlightContainer.transform.localScale = new Vector3(0.5f, 1f, 1f);
		HighlightContainer.transform.DOScale(new Vector3(1f, 2f, 1f), 0.25f);
		ContentContainer.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
		ContentContainer.transform.DOScale(new Vector3(2f, 2f, 1f), 0.25f);
		CanvasGroup.DOFade(1, 0.25f);
		(this.transform as RectTransform).anchoredPosition3D = startPos;
		(this.transform as RectTransform).DOAnchorPos3D(showcasePos, 0.25f);
		
		gameObject.SetActive(true);
	}
	
	public void Archive(Vector3 pos)
	{
		HighlightContainer.DOFade(0, 0.25f);
		ContentContainer.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f);
		(this.transform as RectTransform).DOAnchorPos3D(pos, 0.25f).OnComplete(OnArchived);
	}
	
	void OnArchived()
	{
		HighlightContainer.gameObject.SetActive(false);
	}
	
	public void Highlight()
	{
		Init(lootItem, true);
		// From makes the content jump to 2x and tween back to its current scale, which gives a
		// pulse.
		ContentContainer.transform.DOScale(new Vector3(2f, 2f, 1f), 0.25f).From();
	}
	
	public void Hide(bool instant = false)
	{
		// The instant path hides and deactivates at once, while the faded path deactivates in
		// OnHidden after the 0.25 s fade.
		if (instant)
		{
			CanvasGroup.alpha = 0;
			gameObject.SetActive(false);
		}
		else
		CanvasGroup.DOFade(0, 0.25f).OnComplete(OnHidden);
	}
	
	private void OnHidden()
	{
		gameObject.SetActive(false);
	}
}

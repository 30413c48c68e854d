/*
 * Fills one shop item card from a tier and a size index, then lays the card out at frame end, when
 * its rect size is settled. Width is static and shared: a card with resource type 0 records its
 * width there, and cards of other types copy it, so type 0 cards need to lay out first. SOIAP
 * reads the same field. Portrait and tag positions scale with the card width relative to 273.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class IAP : MonoBehaviour
{
	public CanvasGroup CanvasGroup;
	public Image Portrait;
	public TextMeshProUGUI Value;
	public TextMeshProUGUI Name;
	public TextMeshProUGUI Price;
	public GameObject TagPopular;
	public GameObject TagBestValue;
	public Sprite[] PortraitSprites;
	
	private int size;
	private int amount;

	static public float Width;
	
	private int resourceType;
	private Button button;
	
	static Color color0 = new Color(1, 1, 1, 0);
	static Color color1 = new Color(1, 1, 1, 1);
	
	public int Size
	{
		get
		{
			return size;
		}
	}
	
	public int Amount
	{
		get
		{
			return amount;
		}
	}
	
	void Awake()
	{
		button = GetComponent<Button>();
		button.interactable = true;
		CanvasGroup.alpha = 1;
	}
	
	public void Init(IAPTier tier, int type, int size, string name, string price, bool showTags)
	{
		this.size = size;
		
		// The modulo wraps size over the sprite list, so size 5 with 4 sprites uses sprite 1.
		Portrait.sprite = PortraitSprites[size % PortraitSprites.Length];
		Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		Vector2 pos = new Vector2(0, 15);
		// Dividing the sprite's pixel pivot by its pixel size gives the normalized pivot that
		// RectTransform expects, so the portrait sits on the sprite's own pivot.
		Vector2 spritePivot = Portrait.sprite.pivot / Portrait.sprite.rect.size;
		Portrait.rectTransform.anchorMin = anchorMin;
		Portrait.rectTransform.anchorMax = anchorMax;
		Portrait.rectTransform.anchoredPosition = pos;
		Portrait.rectTransform.pivot = spritePivot;
		StartCoroutine(WaitToInitSize());

		int i = name.IndexOf('(');
		if (i >= 0)
		{
			// Cuts from one character before the first parenthesis, which also drops a space, so
			// "Pack (x)" becomes "Pack".
			name = name.Substring(0, i-1);
		}
		Name.text = name;
		Price.text = price;
		Value.text = tier.Value[size];
		amount = tier.Amount[size];
        // Size 1 gets the popular tag and size 3 the best value tag, and only when showTags is
        // set.
        TagPopular.SetActive(showTags && size == 1);
		TagBestValue.SetActive(showTags && size == 3);
		resourceType = type;
		
		Refresh();
	}

	IEnumerator WaitToInitSize()
	{
		yield return new WaitForEndOfFrame();
		RectTransform rt = transform as RectTransform;
		if (resourceType == 0)
			Width = rt.sizeDelta.x;
		else
		{
			Vector2 size = rt.sizeDelta;
			size.x = Width;
			rt.sizeDelta = size;
		}
		// The portrait area is the card height minus 145, scaled so that the last sprite fills it;
		// every other sprite uses the same ratio.
		float originalRatio = (rt.rect.height - 145) / PortraitSprites[PortraitSprites.Length - 1].rect.height;
		float maxH = Portrait.sprite.rect.height * originalRatio;
		float maxW = Portrait.sprite.rect.width * originalRatio;
		float containerRatio = rt.sizeDelta.x / 273;
		
		// Narrower cards shrink the height but not the width: at a width of 136.5 the ratio is 0.5
		// and the height halves, while wider cards keep maxH.
		float h = Mathf.Min(maxH, maxH * containerRatio);
		Vector2 portraitSize = new Vector2(maxW, h);
		Portrait.rectTransform.sizeDelta = portraitSize;
		
		float maxTagX = 46;
		RectTransform bestValueTagRt = TagBestValue.transform as RectTransform;
		Vector2 bestValueTagPos = bestValueTagRt.anchoredPosition;
		// Squaring the ratio pulls the tags in faster, so a ratio of 0.5 gives 46 × 0.25 = 11.5.
		bestValueTagPos.x = Mathf.Min(maxTagX, maxTagX * containerRatio * containerRatio);
		bestValueTagRt.anchoredPosition = bestValueTagPos;

		RectTransform popularTagRt = TagPopular.transform as RectTransform;
		Vector2 popularTagPos = popularTagRt.anchoredPosition;
		popularTagPos.x = Mathf.Min(maxTagX, maxTagX * containerRatio * containerRatio);
		popularTagRt.anchoredPosition = popularTagPos;
	}
	
	public void Refresh()
	{
		button.interactable = true;
		CanvasGroup.alpha = 1;
	}
}

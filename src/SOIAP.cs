/*
 * Fills a special offer card with two currency amounts, a price, a discount and a live countdown.
 * Init picks the portrait, trims the name, groups the digits of each amount and starts two
 * coroutines. One lays the card out at frame end using the width shared through IAP.Width, and the
 * other refreshes the timer every second. The countdown reads the offer state on Player.Instance:
 * a positive SpecialOfferShown is a running offer and a negative one has ended, and on expiry this
 * class flips the sign and saves. Expired or purchased cards become non-interactive and half
 * transparent.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SOIAP : MonoBehaviour
{
	public CanvasGroup CanvasGroup;
	public Image Effect;
	public Image Portrait;
	public RectTransform DiscountTagTransform;
	public TextMeshProUGUI Value;
	public TextMeshProUGUI Name;
	public TextMeshProUGUI Price;
	public TextMeshProUGUI Discount;
	public TextMeshProUGUI Timer;
	public Sprite[] PortraitSprites;
	
	private bool isStarterPack;
	private int tierId;
	private int scAmount;
	private int pcAmount;
	
	static Color color0 = new Color(1, 1, 1, 0);
	static Color color1 = new Color(1, 1, 1, 1);
	private Button button;
	private string tierName;

	private string scColor = "<#F8F5E9>";
	private string pcColor = "<#FFC300>";
	
	public bool IsStarterPack
	{
		get
		{
			return isStarterPack;
		}
	}
	
	public int TierId
	{
		get
		{
			return tierId;
		}
	}
	
	public int SCAmount
	{
		get
		{
			return scAmount;
		}
	}
	
	public int PCAmount
	{
		get
		{
			return pcAmount;
		}
	}
	
	void Awake()
	{
		button = GetComponent<Button>();
		button.interactable = true;
		CanvasGroup.alpha = 1;
	}
	
	public void Init(SOTier tier, bool isStarterPack, int tierId, string name, string price, string discount)
	{
		this.isStarterPack = isStarterPack;
		this.tierId = tierId;
		
		CanvasGroup.interactable = true;
		CanvasGroup.alpha = 1;

		// Starter packs use the first sprite and other offers the second.
		Portrait.sprite = PortraitSprites[isStarterPack ? 0 : 1];
		Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		Vector2 pos = new Vector2(6, 25);
		Vector2 spritePivot = Portrait.sprite.pivot / Portrait.sprite.rect.size;
		Portrait.rectTransform.anchorMin = anchorMin;
		Portrait.rectTransform.anchorMax = anchorMax;
		Portrait.rectTransform.anchoredPosition = pos;
		Portrait.rectTransform.pivot = spritePivot;
		StartCoroutine(WaitToInitSize());

		int i = name.IndexOf('(');
		if (i >= 0)
		{
			name = name.Substring(0, i-1);
		}
		
		// The trimmed name plus a newline prefixes every timer text.
		tierName = name + "\n";
		
		// Name is optional here and is skipped when unassigned.
		if (Name != null)
			Name.text = name;
		Price.text = price;
		Discount.text = discount;
		
		scAmount = tier.SCAmount;
		pcAmount = tier.PCAmount;

		String scString = scAmount.ToString();
		// Scanning right to left inserts a small space before each three-digit group counted from
		// the end but the first, so 12500 becomes 12, a small space, then 500.
		scString = Regex.Replace(scString, "(?<=.).{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);
		scString = scColor + scString.Trim() + "</color>";
		String pcString = pcAmount.ToString();
		pcString = Regex.Replace(pcString, "(?<=.).{3}", "<size=30%> </size>$0", RegexOptions.RightToLeft);
		pcString = pcColor + pcString.Trim() + "</color>";

		// Each amount follows its currency sprite tag, with a space between the two.
		Value.text = BalanceLoader.SoftCurrencySprite + scString + " " + BalanceLoader.PremiumCurrencySprite + pcString;

		Refresh();

		StartCoroutine(UpdateTimers());
	}

	IEnumerator WaitToInitSize()
	{
		yield return new WaitForEndOfFrame();
		RectTransform rt = transform as RectTransform;
		Vector2 size = rt.sizeDelta;
		size.x = IAP.Width;
		rt.sizeDelta = size;

		// Same sizing as in IAP, except that every card takes the shared width and the effect
		// image matches the portrait.
		float originalRatio = (rt.rect.height - 145) / PortraitSprites[PortraitSprites.Length - 1].rect.height;
		float maxH = Portrait.sprite.rect.height * originalRatio;
		float maxW = Portrait.sprite.rect.width * originalRatio;
		float containerRatio = rt.sizeDelta.x / 273;
		
		float h = Mathf.Min(maxH, maxH * containerRatio);
		Vector2 portraitSize = new Vector2(maxW, h);
		
		Portrait.rectTransform.sizeDelta = portraitSize;
		Effect.rectTransform.sizeDelta = portraitSize;

		// The discount tag scales directly with the width ratio, so at half of 273 it is half
		// size.
		DiscountTagTransform.transform.localScale = new Vector3(containerRatio, containerRatio, 1);
	}

	public void Refresh()
	{
		button.interactable = true;
		CanvasGroup.alpha = 1;
	}

	IEnumerator UpdateTimers()
	{
		// Loops for as long as the coroutine runs; Unity stops it when the object is deactivated
		// or destroyed.
		while (true)
		{
			RefreshSpecialOfferTimes();
			yield return new WaitForSeconds(1);
		}
	}
	
	void RefreshSpecialOfferTimes()
    {
		if (Player.Instance.SpecialOfferShown > 0)
        {
            int n = Player.Instance.SpecialOfferShown;
            DateTime now = DateTime.Now;
            TimeSpan dif = now - Player.Instance.SpecialOfferTime;
            // The first showing (n of 1) lasts 48 hours and later showings last 20 minutes.
            TimeSpan max = n < 2 ? new TimeSpan(0, 48, 00, 00) : new TimeSpan(0, 00, 20, 00);
            TimeSpan timeLeft = max - dif;
            // Negating the count keeps its size while marking the offer ended, so later ticks take
            // the negative branches.
            if (dif > max)
            {
                if (Player.Instance.SpecialOfferShown > 0)
                {
                    Player.Instance.SpecialOfferShown = -Player.Instance.SpecialOfferShown;
                }
                SetOfferTimedOut();
                Player.Instance.Save();
            }
            else
            {
                // Hours wraps at 24, so whole days are added back: 1 day, 3 h, 5 min and 9 s shows
                // as 27:05:09.
                int h = timeLeft.Hours;
                if (timeLeft.Days > 0)
                {
                    h += timeLeft.Days * 24;
                }
                String str = h.ToString("D2") + ":" + timeLeft.Minutes.ToString("D2") + ":" + timeLeft.Seconds.ToString("D2");
                Timer.text = tierName + str;
            }
        }
        else if (Player.Instance.SpecialOfferShown < 0 && Player.Instance.SpecialOfferPurchased)
        {
            // Purchase is checked before timeout, so an ended offer that was bought reads
            // Purchased.
            SetOfferPurchased();
        }
		else if (Player.Instance.SpecialOfferShown < 0)
		{
			SetOfferTimedOut();
		}
	}

	private void SetOfferTimedOut()
	{
		// Init sets interactable to true, so the first of the expired or purchased calls after it
		// takes effect and later ones do nothing.
		if (CanvasGroup.interactable)
		{
			Timer.text = "Expired";
			CanvasGroup.interactable = false;
			CanvasGroup.alpha = 0.5f;
		}
	}

	private void SetOfferPurchased()
	{
		if (CanvasGroup.interactable)
		{
			Timer.text = "Purchased";
			CanvasGroup.interactable = false;
			CanvasGroup.alpha = 0.5f;
		}
	}
}

/*
 * Shop tab of the base screen. It lists soft-currency, premium-currency and special-offer purchase
 * buttons for the player's reached area and starts store purchases through Purchaser. Refresh
 * rebuilds the buttons from the progression tiers and the store metadata, and Purchaser's online
 * callback reruns it while the screen is shown. A buy press shows the purchase-in-progress panel
 * and passes this object as the initiator; BuyError and ConfirmBuy hide that panel again, and
 * ConfirmBuy also plays a reward effect. Swipe and Escape handling work as on the settings tab,
 * with the purchase and offline popups also counted as modal.
 */
using UnityEngine;
using UnityEngine.Purchasing;

public class ShopContent : UIScreenContent, IPurchaseInitiator
{
    /// <summary>
    /// Button arrays indexed by pack size. Refresh needs each tier to have no more entries than its
    /// array and the matching fallback name and price arrays (4 soft, 3 premium).
    /// </summary>
    public IAP[] SoftCurrencyIAP;
    public IAP[] PremiumCurrencyIAP;
    public SOIAP SpecialOfferIAP;

    public PurchaseInitiated PurchaseInitiated;

    public ShopOffline ShopOffline;

    public float swipeDistancePercent = 0.05f;
    private Vector2 startPosition;
    private bool isMouseDown;
    private int touchId = -1;
    private float swipeDistanceInPixels;
    private bool modalWindowOnTop = false;

    private Color color0 = new Color(1, 1, 1, 0.25f);
    private Color color1 = new Color(1, 1, 1, 1);

    /// <summary>
    /// Fallback titles and price labels, used when the store returns no metadata for a product.
    /// </summary>
    private string[] SCPacks = new string[] { "Small Pack", "Medium Pack", "Large Pack", "Ultimate Pack" };
    private string[] PCPacks = new string[] { "Medium Pack", "Large Pack", "Ultimate Pack" };
    private string[] SOPacks = new string[] { "Starter Pack", "Limited Time Pack" };

    private string[] SCPrices = new string[] { "Buy", "Buy", "Buy", "Buy" };
    private string[] PCPrices = new string[] { "Buy", "Buy", "Buy" };
    private string[] SOPrices = new string[] { "Buy", "Buy" };

    /// <summary>
    /// Cached by Refresh; the buy handlers read this value instead of asking Purchaser again.
    /// </summary>
    private bool isOnline;

    private void Start()
    {
        var pixels = Screen.width;
        swipeDistanceInPixels = (pixels * swipeDistancePercent);
    }

    protected override void Update()
    {
        if (TutorialSystem.Instance.TutorialShownCritical || PurchaseInitiated.Visible || ShopOffline.Visible || ((BaseScreen)screenReference).StatsBar.HealthMoraleMoneyInfo.Visible)
        {
            modalWindowOnTop = true;
        }
        else
        {
            modalWindowOnTop = false;
        }

        if (!modalWindowOnTop)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                BaseScreen.Instance.OnTabBtn(BaseScreenTabs.Mission, 1);
            }
        }
        if (modalWindowOnTop)
        {
            touchId = -1;
        }
        else
        {
            var touches = Input.touches;
            if (touchId < 0)
            {
                for (int i = 0, cnt = touches.Length; i < cnt; i++)
                {
                    if (touches[i].phase == TouchPhase.Began)
                    {
                        touchId = touches[i].fingerId;
                        startPosition = touches[i].position;

                        break;
                    }
                }
            }
            else
            {
                int index = -1;
                for (int i = 0, cnt = touches.Length; i < cnt; i++)
                {
                    if (touches[i].fingerId == touchId)
                    {
                        index = i;
                        break;
                    }
                }
                if (index >= 0)
                {
                    if (Input.touches[index].phase == TouchPhase.Ended || Input.touches[index].phase == TouchPhase.Canceled)
                    {
                        touchId = -1;
                    }
                    else
                    {
                        Vector2 distance = Input.touches[index].position - startPosition;

                        if (!ShopOffline.Visible && !PurchaseInitiated.Visible)
                        {
                            if (distance.y > swipeDistanceInPixels)
                            {
                                BaseScreen.Instance.NextTab();
                                touchId = -1;
                            }
                            else if (distance.y < -swipeDistanceInPixels)
                            {
                                BaseScreen.Instance.PrevTab();
                                touchId = -1;
                            }
                        }
                    }
                }
            }
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();

        Refresh();

        // Registering the callback while the screen is shown lets a later store initialisation
        // redraw the shop. AfterHide clears it so a hidden shop is not refreshed.
        Purchaser.Instance.ShopOnlineCallback = RefreshOnlineState;
    }

    public override void AfterHide()
    {
        base.AfterHide();
        Purchaser.Instance.ShopOnlineCallback = null;
    }

    public void RefreshOnlineState(bool value)
    {
        Refresh();
    }

    public void Refresh()
    {
        isOnline = Purchaser.Instance.IsInitialized();

        // Every button is hidden first, and then only as many as the current tier defines are
        // turned back on, so a smaller tier leaves the extra buttons hidden.
        for (int i = 0, cnt = SoftCurrencyIAP.Length; i < cnt; i++)
        {
            SoftCurrencyIAP[i].gameObject.SetActive(false);
        }

        for (int i = 0, cnt = PremiumCurrencyIAP.Length; i < cnt; i++)
        {
            PremiumCurrencyIAP[i].gameObject.SetActive(false);
        }

        SpecialOfferIAP.gameObject.SetActive(false);

        bool specialOffer = Player.Instance.SpecialOfferShown > 0;

        IAPTier tier = ProgressionBalance.Instance.GetCurSCTier(Player.Instance.ReachedAreaId);
        for (int i = 0, cnt = tier.Amount.Length; i < cnt; i++)
        {
            // Product type 0 is soft currency, 1 premium, 2 the starter offer and 3 the
            // limited-time offer. The same numbers go to BuyProduct and come back as ConfirmBuy's
            // type.
            var metadata = Purchaser.Instance.GetProductMetadata(0, i);
            string title = SCPacks[i];
            string price = SCPrices[i];
            if (metadata != null)
            {
                title = metadata.localizedTitle;
                price = metadata.localizedPriceString;
            }
            SoftCurrencyIAP[i].gameObject.SetActive(true);
            // The last argument is false while a special offer is active.
            SoftCurrencyIAP[i].Init(tier, 0, i, title, price, !specialOffer);
        }

        tier = ProgressionBalance.Instance.GetCurHCTier(Player.Instance.ReachedAreaId);
        for (int i = 0, cnt = tier.Amount.Length; i < cnt; i++)
        {
            var metadata = Purchaser.Instance.GetProductMetadata(1, i);
            string title = PCPacks[i];
            string price = PCPrices[i];
            if (metadata != null)
            {
                title = metadata.localizedTitle;
                price = metadata.localizedPriceString;
            }
            PremiumCurrencyIAP[i].gameObject.SetActive(true);
            PremiumCurrencyIAP[i].Init(tier, 1, i, title, price, !specialOffer);
        }

        int reachedArea = Player.Instance.ReachedAreaId;
        int tierForBonus = ProgressionBalance.Instance.GetCurTier(reachedArea);

        SOTier specialOfferIAPTier = ProgressionBalance.Instance.GetCurSOTier(reachedArea);
        if (Player.Instance.SpecialOfferShown > 0)
        {
            // SpecialOfferShown of 1 means the starter pack; any other positive value means the
            // limited-time pack.
            bool isStarterPack = Player.Instance.SpecialOfferShown == 1;
            int defIndex = isStarterPack ? 2 : 3;
            int id = Player.Instance.SpecialOfferId;

            var metadata = Purchaser.Instance.GetProductMetadata(defIndex, id);
            // Subtracting 2 maps type 2 to "Starter Pack" and type 3 to "Limited Time Pack"; the
            // fallback price is the first "Buy" label.
            string title = SOPacks[defIndex - 2];
            string price = SOPrices[0];
            if (metadata != null)
            {
                title = metadata.localizedTitle;
                price = metadata.localizedPriceString;
            }

            // The discount is rounded to a whole percent, e.g. 24.6 becomes "25% OFF".
            string discount = Mathf.RoundToInt(Player.Instance.SpecialOfferDiscount) + "% OFF";

            SpecialOfferIAP.gameObject.SetActive(true);
            SpecialOfferIAP.Init(specialOfferIAPTier, isStarterPack, tierForBonus, title, price, discount);
        }
    }

    public void OnSoftCurrencyBtn(IAP iap)
    {
        if (isOnline)
        {
            // The button's Size serves as the product index for the purchase and for the analytics
            // pack name.
            int amountId = iap.Size;
            // The panel is shown before BuyProduct and stays up until BuyError or ConfirmBuy hides
            // it.
            PurchaseInitiated.Init();
            Purchaser.Instance.BuyProduct(0, amountId, this);

            string item = Purchaser.CoinzPacks[amountId];
            FlurryWrapper.LogInitiatedCoinz(item);
            UnityAnalyticsWrapper.LogInitiatedCoinz(item);

            AudioManager.Instance.PlayClickSound();
        }
        else
        {
            // isOnline reflects the last Refresh, so this message keeps appearing until a refresh
            // finds the store initialised.
            ShopOffline.Init("Shop Offline", "Please connect to the Internet to make a purchase.");
        }
    }

    public void OnPremiumCurrencyBtn(IAP iap)
    {
        if (isOnline)
        {
            int amountId = iap.Size;
            PurchaseInitiated.Init();
            Purchaser.Instance.BuyProduct(1, amountId, this);

            string item = Purchaser.GoldPacks[amountId];
            FlurryWrapper.LogInitiatedGold(item);
            UnityAnalyticsWrapper.LogInitiatedGold(item);

            AudioManager.Instance.PlayClickSound();
        }
        else
        {
            ShopOffline.Init("Shop Offline", "Please connect to the Internet to make a purchase.");
        }
    }

    public void OnSpecialOfferPackBtn(SOIAP iap)
    {
        if (isOnline)
        {
            // Whether this is the starter or the limited-time product comes from the button
            // itself, while the product id comes from the player's current offer.
            bool isStarterPack = iap.IsStarterPack;

            // With no active offer, an online press does nothing, not even the click sound.
            if (Player.Instance.SpecialOfferShown > 0)
            {
                PurchaseInitiated.Init();

                int defIndex = isStarterPack ? 2 : 3;
                Purchaser.Instance.BuyProduct(defIndex, Player.Instance.SpecialOfferId, this);
                AudioManager.Instance.PlayClickSound();
            }
        }
        else
        {
            ShopOffline.Init("Shop Offline", "Please connect to the Internet to make a purchase.");
        }
    }

    public void BuyError(string title, string message, bool dontShowError = false)
    {
        PurchaseInitiated.Hide(false);
        // With dontShowError set, the panel is hidden silently and no error popup is shown.
        if (!dontShowError)
        {
            ShopOffline.Init(title, message);
        }
    }

    public void ConfirmBuy(int type, int id)
    {
        // id indexes the button arrays so the effect starts at the bought pack. Both offer types
        // add coin and gold effects at the offer button, and any other type leaves the purchase
        // panel showing.
        switch (type)
        {
            case 0:
                PurchaseInitiated.Hide(false);
                StatsUpdateEffectSystem.Instance.Add(StatsUpdateEffect.Types.CoinzPurchase, SoftCurrencyIAP[id].transform.position);
                break;

            case 1:
                PurchaseInitiated.Hide(false);
                StatsUpdateEffectSystem.Instance.Add(StatsUpdateEffect.Types.GoldPurchase, PremiumCurrencyIAP[id].transform.position);
                break;

            case 2:
                PurchaseInitiated.Hide(false);
                StatsUpdateEffectSystem.Instance.Add(StatsUpdateEffect.Types.CoinzPurchase, SpecialOfferIAP.transform.position);
                StatsUpdateEffectSystem.Instance.Add(StatsUpdateEffect.Types.GoldPurchase, SpecialOfferIAP.transform.position);
                break;

            case 3:
                PurchaseInitiated.Hide(false);
                StatsUpdateEffectSystem.Instance.Add(StatsUpdateEffect.Types.CoinzPurchase, SpecialOfferIAP.transform.position);
                StatsUpdateEffectSystem.Instance.Add(StatsUpdateEffect.Types.GoldPurchase, SpecialOfferIAP.transform.position);
                break;
        }
    }
}

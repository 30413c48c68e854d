using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;


/// <summary>
/// Holds all the magic purchasing things for the game.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Instance for the class (to call non-statics in a static environment)
    /// </summary>
    private static Purchaser instance;

    /// <summary>
    /// Callback to be run in the shop window once the online catalogue is loaded (successful or unsuccessful)
    /// </summary>
    public Action<bool> ShopOnlineCallback;

	/// <summary>
	/// Id list of coinz IAP packs
	/// </summary>
    public static string[] CoinzPacks = {
        "com.renvevex.deadzed.coinpack1",
		"com.renvevex.deadzed.coinpack2",
		"com.renvevex.deadzed.coinpack3",
		"com.renvevex.deadzed.coinpack4"
	};

	/// <summary>
	/// Id list of gold IAP packs
	/// </summary>
    public static string[] GoldPacks = {
        "com.renvevex.deadzed.goldpack1",
		"com.renvevex.deadzed.goldpack2",
		"com.renvevex.deadzed.goldpack3"
	};

	/// <summary>
	/// Id list of starter IAP packs
	/// </summary>
    public static string[] StarterPacks = {
        "com.renvevex.deadzed.starterpacka",
		"com.renvevex.deadzed.starterpackb"
	};

	/// <summary>
	/// Id list of limited time IAP packs
	/// </summary>
	public static string[] TimeLimitedPacks = {
		"com.renvevex.deadzed.ltopurchase",
		"com.renvevex.deadzed.ltonopurchase"
	};

    /// <summary>
    /// Reference to the purchasing framework
    /// </summary>
    private static IStoreController storeController;
    /// <summary>
    /// Reference to the purchase event processing/result framework
    /// </summary>
    private static IExtensionProvider storeExtensionProvider;


    /// <summary>
    /// Reference to the purchase initiator (usually the shop)
    /// </summary>
    private static IPurchaseInitiator purchaseInitiator;

    /// <summary>
    /// Instance for the class (read only)
    /// </summary>
    public static Purchaser Instance { get { return instance; } }

    /// <summary>
    /// Awake of monobehaviour
    /// </summary>
    private void Awake()
    {
        // Only the first Purchaser becomes the static instance; a later copy still runs its own
        // Awake but never replaces it.
        if (instance == null)
        {
            instance = this;
        }

        // The store controller is static, so any later copy skips initialization once the first
        // one has succeeded.
        if (storeController == null)
        {
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Initializes the purchasing framework with the available products (planned) in the game as of time of writing.
    /// </summary>
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // Every product id from the four arrays is registered as consumable, so each purchase can
        // be bought again and is credited each time ProcessPurchase completes it.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        //temp debug fix
        builder.useCatalogProvider = false;

        // The index in each array is the "id" that callers pass in and that the Player purchase
        // methods receive, so reordering an array changes which pack the player is given.
        for (int i = 0; i < CoinzPacks.Length; i++)
	    {
            builder.AddProduct(CoinzPacks[i], ProductType.Consumable);
	    }

        for (int i = 0; i < GoldPacks.Length; i++)
        {
            builder.AddProduct(GoldPacks[i], ProductType.Consumable);
        }

        for (int i = 0; i < StarterPacks.Length; i++)
        {
            builder.AddProduct(StarterPacks[i], ProductType.Consumable);
        }

		for (int i = 0; i < TimeLimitedPacks.Length; i++)
		{
			builder.AddProduct(TimeLimitedPacks[i], ProductType.Consumable);
		}

        // Initialization is asynchronous; the result arrives later in OnInitialized or
        // OnInitializeFailed, which call ShopOnlineCallback with true or false.
        UnityPurchasing.Initialize(this, builder);
    }

    /// <summary>
    /// Determines whether the Purchaser is initialized
    /// </summary>
    public bool IsInitialized()
    {
        return storeController != null && storeExtensionProvider != null;
    }

    /// <summary>
    /// Gets the specification/metadata of the product corresponding to the provided product
    /// </summary>
    /// <returns>Either <see cref="ProductMetadata"/> object containing information or null if the id doesn't exist</returns>
    /// <param name="type">Product type: 0- coinz, 1- gold, 2- starter pack, 3- time-limited pack</param>
    /// <param name="id">Product item id</param>
    public ProductMetadata GetProductMetadata(int type, int id)
    {
        // Returns null before the store is ready, so the shop must handle missing prices.
        if (!IsInitialized())
            return null;

        // An id outside the chosen array throws an index exception rather than returning null; an
        // unknown type falls through to null.
        switch (type)
        {
            case 0:
                return storeController.products.WithID(CoinzPacks[id]).metadata;
            
            case 1:
                return storeController.products.WithID(GoldPacks[id]).metadata;

            case 2:
                return storeController.products.WithID(StarterPacks[id]).metadata;

			case 3:
				return storeController.products.WithID(TimeLimitedPacks[id]).metadata;
        }

        return null;
    }

    /// <summary>
    /// Purchase products
    /// </summary>
    /// <param name="type">Product type: 0- coinz, 1- gold, 2- starter pack, 3- time-limited pack</param>
    /// <param name="id">Product item id</param>
    /// <param name="shopReference">Shop window reference, so that a success or failure may be announced</param>
    public void BuyProduct(int type, int id, IPurchaseInitiator shopReference)
    {
        // The initiator is remembered before the purchase starts because the result comes back
        // later through ProcessPurchase or OnPurchaseFailed, which report to whoever bought last.
        purchaseInitiator = shopReference;

        // An unknown type starts no purchase, yet the initiator above is still replaced.
        switch (type)
        {
            case 0:
                BuyProductID(CoinzPacks[id]);
                break;
            case 1:
                BuyProductID(GoldPacks[id]);
                break;
            case 2:
                BuyProductID(StarterPacks[id]);
                break;
			case 3:
				BuyProductID(TimeLimitedPacks[id]);
				break;
        }
    }

    /// <summary>
    /// Start the purchase process
    /// </summary>
    /// <param name="productId">Product identification</param>
    private void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
            Product product = storeController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                // ... buy the product.
                storeController.InitiatePurchase(product);
            }
            else if (purchaseInitiator != null)
            {
                purchaseInitiator.BuyError("Purchase error", "The product is not available to purchase on the store.", false);
            }
        }
        else if (purchaseInitiator != null)
        {
            purchaseInitiator.BuyError("Purchase error", "The system purchasing feature is unavailable.", false);
        }
    }


    /// <summary>
    /// Called when Unity IAP is ready to make purchases.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.

        // Overall Purchasing system, configured with products for this application.
        storeController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        storeExtensionProvider = extensions;

        if (ShopOnlineCallback != null)
            ShopOnlineCallback(true);
    }


    /// <summary>
    /// Called when Unity IAP encounters an unrecoverable initialization error.
    ///
    /// Note that this will not be called if Internet is unavailable; Unity IAP
    /// will attempt initialization until it becomes available.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Debug log the reason why?
        Debug.Log("OnInitializeFailed: InitializationFailureReason:" + error);
        if (ShopOnlineCallback != null)
            ShopOnlineCallback(false);
    }


    /// <summary>
    /// Called when a purchase completes.
    ///
    /// May be called at any time after OnInitialized().
    /// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// The purchase counts as valid unless the receipt fails to validate or does not list the
		// purchased product id.
		bool ValidPurchase = true;

		// Validate receipt. It may be invalid if product fetched offline from the fake (offline/dummy) catalog
		CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(),
				Application.identifier);

		// Validation needs the receipt to contain the exact purchased id; the match is ordinal, so
		// case differences count as a mismatch.
		try
		{
			IPurchaseReceipt[] result = validator.Validate(args.purchasedProduct.receipt);

			bool foundProduct = false;
			//go through the receipt map to figure whether this receipt is a valid response
			foreach (IPurchaseReceipt productReceipt in result)
			{
				//if we found the purchased product in the receipt map...
				if (string.Equals(args.purchasedProduct.definition.id, productReceipt.productID, StringComparison.Ordinal))
				{
					foundProduct = true;
					//product validity is TRUE as set by default
					break;
				}
			}

			//we didn't find the product here at all. Bad.
			if (!foundProduct)
			{
				//cheaters! No receipt? Bad product? Your hacking days are done!
				ValidPurchase = false;
			}
		}
		catch (IAPSecurityException)
		{
			//cheaters! No receipt? Bad product? Your hacking days are done!
			ValidPurchase = false;
		}

		// Only a valid receipt credits the player; each branch below matches the id against one
		// pack list and returns on the first match.
		if (ValidPurchase)
		{
			//CoinzPacks
			for (int i = 0; i < CoinzPacks.Length; i++)
			{
				// Order per branch: credit, mark as payer, stamp the time, count the purchase,
				// then save, so the reward is persisted before any analytics or UI call can fail.
				if (String.Equals(args.purchasedProduct.definition.id, CoinzPacks[i], StringComparison.Ordinal))
				{
					Player.Instance.PurchaseSoftCurrency(i);
					Player.Instance.IsPayer = true;
					Player.Instance.LastPurchaseTime = DateTime.Now;
					Player.Instance.TotalPurchases++;
					Player.Instance.Save();

					//log purchase
					string IdCopy = CoinzPacks[i];
					int CurLevelCopy = Player.Instance.CurLevel;
					// Days since install are truncated toward zero, e.g. 2.9 days is logged as 2.
					int DaysSinceInstallCopy = (int)(DateTime.Now - Player.Instance.InstallDate).TotalDays;
					int TotalWeaponsUnlockedCopy = Player.Instance.TotalWeaponsUnlocked;
					int TotalMissionsPlayedCopy = Player.Instance.TotalMissionsPlayed;
					// Read after the increment above, so the first purchase is logged as 1.
					int TotalPurchasesCopy = Player.Instance.TotalPurchases;

					FlurryWrapper.LogPurchasedIAP(IdCopy, CurLevelCopy, DaysSinceInstallCopy, TotalWeaponsUnlockedCopy, TotalMissionsPlayedCopy, TotalPurchasesCopy);
					FlurryWrapper.LogPurchasedCoinz(IdCopy, CurLevelCopy, DaysSinceInstallCopy, TotalWeaponsUnlockedCopy, TotalMissionsPlayedCopy, TotalPurchasesCopy);

					UnityAnalyticsWrapper.LogPurchasedIAP(IdCopy, CurLevelCopy, DaysSinceInstallCopy, TotalWeaponsUnlockedCopy, TotalMissionsPlayedCopy, TotalPurchasesCopy);
					UnityAnalyticsWrapper.LogPurchasedCoinz(IdCopy, CurLevelCopy, DaysSinceInstallCopy, TotalWeaponsUnlockedCopy, TotalMissionsPlayedCopy, TotalPurchasesCopy);

					// A fresh NumberFormatInfo gives a "." decimal point and no grouping whatever
					// the device locale, e.g. 1234.5 becomes "1234.5" rather than "1 234,5".
					System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
					nfi.NumberDecimalSeparator = ".";
					nfi.NumberGroupSeparator = string.Empty;
					string CostCopy = args.purchasedProduct.metadata.localizedPrice.ToString(nfi);
					string CurrencyCopy = args.purchasedProduct.metadata.isoCurrencyCode;
					// Price and currency come from store metadata, so the logged amount is the
					// localized price the player saw.
					AppsFlyerWrapper.LogPurchase(CostCopy, CurrencyCopy, 1, CostCopy, IdCopy);

					//if purchase initiator exists, then call the confirmation dialog on the initiator, which would perform the contextual visual updates
					//otherwise an alternate visual update would be neccessary, but that can be applicable to weaponz/skinz/boostz which cannot be purchased
					//in such a manner that is detached from an "initiator" (shop window), which I define as such to standardize the donation process for
					//any potential mailing list features.
					if (purchaseInitiator != null)
						purchaseInitiator.ConfirmBuy(0, i);
					else
						Player.Instance.VisualChangeSoftCurrency();

					// Complete tells Unity IAP the transaction is finished, so it will not be
					// delivered again on the next launch.
					return PurchaseProcessingResult.Complete;
				}
			}

			//GoldPacks
			for (int i = 0; i < GoldPacks.Length; i++)
			{
				if (String.Equals(args.purchasedProduct.definition.id, GoldPacks[i], StringComparison.Ordinal))
				{
					Player.Instance.PurchasePremiumCurrency(i);
					Player.Instance.IsPayer = true;
					Player.Instance.LastPurchaseTime = DateTime.Now;
					Player.Instance.TotalPurchases++;
					Player.Instance.Save();

					string IdCopy = GoldPacks[i];
					int CurLevelCopy = Player.Instance.CurLevel;
					int DaysSinceInstallCopy = (int)(DateTime.Now - Player.Instance.InstallDate).TotalDays;
					int TotalWeaponsUnlockedCopy = Player.Instance.TotalWeaponsUnlocked;
					int TotalMissionsPlayedCopy = Player.Instance.TotalMissionsPlayed;
					int TotalPurchasesCopy = Player.Instance.TotalPurchases;

					FlurryWrapper.LogPurchasedIAP(IdCopy, CurLevelCopy, DaysSinceInstallCopy, TotalWeaponsUnlockedCopy, TotalMissionsPlayedCopy, TotalPurchasesCopy);
					FlurryWrapper.LogPurchasedGold(IdCopy, CurLevelCopy, DaysSinceInstallCopy, TotalWeaponsUnlockedCopy, TotalMissionsPlayedCopy, TotalPurchasesCopy);

					UnityAnalyticsWrapper.LogPurchasedIAP(IdCopy, CurLevelCopy, DaysSinceInstallCopy, TotalWeaponsUnlockedCopy, TotalMissionsPlayedCopy, TotalPurchasesCopy);
					UnityAnalyticsWrapper.LogPurchasedGold(IdCopy, CurLevelCopy, DaysSinceInstallCopy, TotalWeaponsUnlockedCopy, TotalMissionsPlayedCopy, TotalPurchasesCopy);

					System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
					nfi.NumberDecimalSeparator = ".";
					nfi.NumberGroupSeparator = string.Empty;
					string CostCopy = args.purchasedProduct.metadata.localizedPrice.ToString(nfi);
					string CurrencyCopy = args.purchasedProduct.metadata.isoCurrencyCode;
					AppsFlyerWrapper.LogPurchase(CostCopy, CurrencyCopy, 1, CostCopy, IdCopy);

					//if purchase initiator exists, then call the confirmation dialog on the initiator, which would perform the contextual visual updates
					//otherwise an alternate visual update would be neccessary, but that can be applicable to weaponz/skinz/boostz which cannot be purchased
					//in such a manner that is detached from an "initiator" (shop window), which I define as such to standardize the donation process for
					//any potential mailing list features.
					if (purchaseInitiator != null)
						purchaseInitiator.ConfirmBuy(1, i);
					else
						Player.Instance.VisualChangePremiumCurrency();

					return PurchaseProcessingResult.Complete;
				}
			}

			//StarterPacks
			for (int i = 0; i < StarterPacks.Length; i++)
			{
				if (String.Equals(args.purchasedProduct.definition.id, StarterPacks[i], StringComparison.Ordinal))
				{
					// Starter and time-limited packs can give both currencies, so the fallback
					// below refreshes both displays.
					Player.Instance.PurchaseStarterPack(i);
					Player.Instance.IsPayer = true;
					Player.Instance.LastPurchaseTime = DateTime.Now;
					Player.Instance.TotalPurchases++;

					//if shown, consider this a purchase, thus negative. Converted to positive in next screen
					if (Player.Instance.SpecialOfferShown > 0)
					{
						// SpecialOfferShown is stored negated to mark that the offer led to a
						// purchase; a later screen flips it back to positive. At zero or below it
						// stays unchanged.
						Player.Instance.SpecialOfferShown = -Player.Instance.SpecialOfferShown;
						Player.Instance.SpecialOfferPurchased = true;
					}

					Player.Instance.Save();

					string IdCopy = StarterPacks[i];
					int CurLevelCopy = Player.Instance.CurLevel;
					int DaysSinceInstallCopy = (int)(DateTime.Now - Player.Instance.InstallDate).TotalDays;
					int TotalWeaponsUnlockedCopy = Player.Instance.TotalWeaponsUnlocked; ;
					int TotalMissionsPlayedCopy = Player.Instance.TotalMissionsPlayed;
					int TotalPurchasesCopy = Player.Instance.TotalPurchases;

					FlurryWrapper.LogPurchasedIAP(IdCopy, CurLevelCopy, DaysSinceInstallCopy, TotalWeaponsUnlockedCopy, TotalMissionsPlayedCopy, TotalPurchasesCopy);
					FlurryWrapper.LogPurchasedStarterPack(IdCopy, CurLevelCopy, DaysSinceInstallCopy, TotalWeaponsUnlockedCopy, TotalMissionsPlayedCopy, TotalPurchasesCopy);

					UnityAnalyticsWrapper.LogPurchasedIAP(IdCopy, CurLevelCopy, DaysSinceInstallCopy, TotalWeaponsUnlockedCopy, TotalMissionsPlayedCopy, TotalPurchasesCopy);
					UnityAnalyticsWrapper.LogPurchasedStarterPack(IdCopy, CurLevelCopy, DaysSinceInstallCopy, TotalWeaponsUnlockedCopy, TotalMissionsPlayedCopy, TotalPurchasesCopy);

					System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
					nfi.NumberDecimalSeparator = ".";
					nfi.NumberGroupSeparator = string.Empty;
					string CostCopy = args.purchasedProduct.metadata.localizedPrice.ToString(nfi);
					string CurrencyCopy = args.purchasedProduct.metadata.isoCurrencyCode;
					AppsFlyerWrapper.LogPurchase(CostCopy, CurrencyCopy, 1, CostCopy, IdCopy);

					//if purchase initiator exists, then call the confirmation dialog on the initiator, which would perform the contextual visual updates
					//otherwise an alternate visual update would be neccessary, but that can be applicable to weaponz/skinz/boostz which cannot be purchased
					//in such a manner that is detached from an "initiator" (shop window), which I define as such to standardize the donation process for
					//any potential mailing list features.
					if (purchaseInitiator != null)
						purchaseInitiator.ConfirmBuy(2, i);
					else
					{
						Player.Instance.VisualChangeSoftCurrency();
						Player.Instance.VisualChangeHardCurrency();
					}

					return PurchaseProcessingResult.Complete;
				}
			}

			//TimeLimitedPacks
			for (int i = 0; i < TimeLimitedPacks.Length; i++)
			{
				if (String.Equals(args.purchasedProduct.definition.id, TimeLimitedPacks[i], StringComparison.Ordinal))
				{
					// The value returned here is passed on only to the time-limited offer
					// analytics events.
					int PurchaseValue = Player.Instance.PurchaseTimeLimitedPack(i);
					Player.Instance.IsPayer = true;
					Player.Instance.LastPurchaseTime = DateTime.Now;
					Player.Instance.TotalPurchases++;

					//if shown, consider this a purchase, thus negative. Converted to positive in next screen
					if (Player.Instance.SpecialOfferShown > 0)
					{
						Player.Instance.SpecialOfferShown = -Player.Instance.SpecialOfferShown;
						Player.Instance.SpecialOfferPurchased = true;
					}

					Player.Instance.Save();

					string IdCopy = TimeLimitedPacks[i];
					int CurLevelCopy = Player.Instance.CurLevel;
					int DaysSinceInstallCopy = (int)(DateTime.Now - Player.Instance.InstallDate).TotalDays;
					int TotalWeaponsUnlockedCopy = Player.Instance.TotalWeaponsUnlocked; ;
					int TotalMissionsPlayedCopy = Player.Instance.TotalMissionsPlayed;
					int TotalPurchasesCopy = Player.Instance.TotalPurchases;

					FlurryWrapper.LogPurchasedIAP(IdCopy, CurLevelCopy, DaysSinceInstallCopy, TotalWeaponsUnlockedCopy, TotalMissionsPlayedCopy, TotalPurchasesCopy);
					FlurryWrapper.LogPurchasedLimitedTimeOffer(IdCopy, PurchaseValue, CurLevelCopy, DaysSinceInstallCopy, TotalWeaponsUnlockedCopy, TotalMissionsPlayedCopy, TotalPurchasesCopy);

					UnityAnalyticsWrapper.LogPurchasedIAP(IdCopy, CurLevelCopy, DaysSinceInstallCopy, TotalWeaponsUnlockedCopy, TotalMissionsPlayedCopy, TotalPurchasesCopy);
					UnityAnalyticsWrapper.LogPurchasedLimitedTimeOffer(IdCopy, PurchaseValue, CurLevelCopy, DaysSinceInstallCopy, TotalWeaponsUnlockedCopy, TotalMissionsPlayedCopy, TotalPurchasesCopy);

					System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
					nfi.NumberDecimalSeparator = ".";
					nfi.NumberGroupSeparator = string.Empty;
					string CostCopy = args.purchasedProduct.metadata.localizedPrice.ToString(nfi);
					string CurrencyCopy = args.purchasedProduct.metadata.isoCurrencyCode;
					AppsFlyerWrapper.LogPurchase(CostCopy, CurrencyCopy, 1, CostCopy, IdCopy);

					//if purchase initiator exists, then call the confirmation dialog on the initiator, which would perform the contextual visual updates only on the reward that can be used in shop.
					//otherwise an alternate visual update would be neccessary, but that can be applicable to weaponz/skinz/boostz which cannot be purchased
					//in such a manner that is detached from an "initiator" (shop window), which I define as such to standardize the donation process for
					//any potential mailing list features.
					if (purchaseInitiator != null)
						purchaseInitiator.ConfirmBuy(3, i);
					else
					{
						Player.Instance.VisualChangeSoftCurrency();
						Player.Instance.VisualChangeHardCurrency();
					}

					return PurchaseProcessingResult.Complete;
				}
			}

			// A valid receipt whose id matches no list is still completed, so it is consumed
			// without any reward.
			return PurchaseProcessingResult.Complete;
		}
		else
		{
			// An invalid receipt is also completed, so the store will not offer it again; the
			// player only sees the error and it is logged.
			if (purchaseInitiator != null)
				purchaseInitiator.BuyError("Purchase error", "Receipt validation failed.", false);

			FlurryWrapper.LogErrorIAP(args.purchasedProduct.definition.id, "Receipt validation failed");
			UnityAnalyticsWrapper.LogErrorIAP(args.purchasedProduct.definition.id, "Receipt validation failed");
			return PurchaseProcessingResult.Complete;
		}
    }


	/// <summary>
	/// Called when a purchase fails.
	/// </summary>
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		//Error index: https://docs.unity3d.com/ScriptReference/Purchasing.PurchaseFailureReason.PurchasingUnavailable.html
		if (purchaseInitiator != null)
			switch (failureReason)
			{
				// Each failure reason maps to a message for the initiator; without an initiator
				// only the analytics calls below run.
				case PurchaseFailureReason.DuplicateTransaction:
					purchaseInitiator.BuyError("Purchase error", "Duplicate transaction error. The transaction has already been completed.", false);
					break;
				case PurchaseFailureReason.ExistingPurchasePending:
					purchaseInitiator.BuyError("Purchase error", "A purchase was already in progress when a new purchase was requested.", false);
					break;
				case PurchaseFailureReason.PaymentDeclined:
					purchaseInitiator.BuyError("Purchase error", "Payment was declined.", false);
					break;
				case PurchaseFailureReason.ProductUnavailable:
					purchaseInitiator.BuyError("Purchase error", "The product is not available to purchase on the store.", false);
					break;
				case PurchaseFailureReason.PurchasingUnavailable:
					purchaseInitiator.BuyError("Purchase error", "The system purchasing feature is unavailable.", false);
					break;
				case PurchaseFailureReason.SignatureInvalid:
					purchaseInitiator.BuyError("Purchase error", "Signature validation of the purchase's receipt failed.", false);
					break;
				case PurchaseFailureReason.UserCancelled:
					// Cancellation passes empty texts and true, so the initiator can close quietly
					// without showing an error.
					purchaseInitiator.BuyError(string.Empty, string.Empty, true);
					break;
				default:
					purchaseInitiator.BuyError("Purchase error", "Unknown error. Please check your Internet connection or try again later.", false);
					break;
			}

		// Failures are logged even when no initiator is set.
		FlurryWrapper.LogErrorIAP(product.definition.id, failureReason.ToString());
		UnityAnalyticsWrapper.LogErrorIAP(product.definition.id, failureReason.ToString());
	}

}

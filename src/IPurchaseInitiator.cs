/// <summary>
/// A window that starts a purchase through Purchaser.BuyProduct and hears how it ended. type is
/// the product category: 0 soft, 1 premium currency, 2 starter pack, 3 limited pack.
/// </summary>
public interface IPurchaseInitiator
{
    void ConfirmBuy(int type, int id);
    void BuyError(string title, string message, bool dontShowError);
}

// Stand-in for the AppsFlyer SDK's AFInAppEvents: the event and parameter name constants the game uses.
public class AFInAppEvents
{
    public const string LEVEL_ACHIEVED = "af_level_achieved";
    public const string PURCHASE = "af_purchase";
    public const string REVENUE = "af_revenue";
    public const string CURRENCY = "af_currency";
    public const string QUANTITY = "af_quantity";
    public const string PRICE = "af_price";
    public const string CONTENT_ID = "af_content_id";
    public const string SUCCESS = "af_success";
}

/// <summary>
/// The currency packs sold from an area on; Value is each Amount as shop text.
/// </summary>
[System.Serializable]
public class IAPTier
{
    public int StartingLocation;
    public int[] Amount;
    public string[] Value;
}

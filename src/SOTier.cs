/// <summary>
/// The special offer sold from an area on; Value shows both amounts as shop text.
/// </summary>
[System.Serializable]
public class SOTier
{
    public int StartingLocation;
    public int SCAmount;
    public int PCAmount;
    public string Value;
}

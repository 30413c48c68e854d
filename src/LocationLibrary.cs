using UnityEngine;

public class LocationLibrary : ScriptableObject
{
    private static LocationLibrary instance;
    public static LocationLibrary Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// One item per location; a location holds five areas.
    /// </summary>
    public LocationLibraryItem[] Locations;

    /// <summary>
    /// Location group (area id / 5) to the location, and its art, shown there.
    /// </summary>
    public int[] LocationOrder;

    /// <summary>
    /// Seconds between free crates, and before an owned area may come under attack.
    /// </summary>
    public int FreeCrateTime;
    public int LocationAttackTime;

    void OnEnable()
    {
        instance = this;
    }

    public LocationLibraryItem this[int areaId]
    {
        get { return Locations[LocationOrder[areaId / 5]]; }
    }

    /// <summary>
    /// The location of the selected area (of area 0 while none is selected).
    /// </summary>
    public LocationLibraryItem CurrentLocation
    {
        get { return this[Mathf.Max(Player.Instance.SelectedAreaId, 0)]; }
    }
}

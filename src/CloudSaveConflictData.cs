using System;

/// <summary>
/// Summary of one save, local or cloud, compared side by side by CloudSaveConflict.
/// </summary>
public class CloudSaveConflictData
{
    public DateTime date;
    public int totalMissionsPlayed;
    public int locationsUnlocked;
    public int weaponsUnlocked;
}

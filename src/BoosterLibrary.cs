/*
 * A ScriptableObject asset holding the booster entries. When enabled it becomes the static
 * Instance and renumbers every booster's Id to its array index, so the Id set in the inspector is
 * overwritten and always matches the entry's position.
 */
using UnityEngine;
using System;

[Serializable]
public class BoosterLibraryItem
{
    public int Id;
    public Sprite Portrait;
    public string Name;
    public string Description;
}

[Serializable]
public class CollectibleLibraryItem
{
    public int Id;
    public Sprite Portrait;
    public string Name;
    public string Description;
}
	
public class BoosterLibrary : ScriptableObject 
{
    public BoosterLibraryItem[] Boosters;

	private static BoosterLibrary instance;
	public static BoosterLibrary Instance
	{
		get { return instance; }
	}
	
	void OnEnable()
	{
		instance = this;

        for (int i = 0, length = Boosters.Length; i < length; i++)
        {
            Boosters[i].Id = i;
        }
	}
}

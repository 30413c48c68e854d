/*
 * Collects loot entries for a crate in a list. Each entry is a type code plus one payload, which
 * is an int, an int array, a float or a float array. Each AddLoot overload picks the matching
 * CrateLootItem constructor, and the Loot property returns the list itself.
 */
using System.Collections.Generic;
using UnityEngine;

public struct CrateLootItem
{
	public int type;
	public int value;
	public int[] values;
	public float floatValue;
	public float[] floatValues;
	
	public CrateLootItem(int type, int value)
	{
		this.type = type;
		this.value = value;
		this.values = null;
		// Unused scalar payloads are marked -1 and unused arrays null, so a reader must use the
		// type code to know which field holds data.
		this.floatValue = -1;
		this.floatValues = null;
	}
	
	public CrateLootItem(int type, int[] values)
	{
		this.type = type;
		this.value = -1;
		this.values = values;
		this.floatValue = -1;
		this.floatValues = null;
	}
	
	public CrateLootItem(int type, float value)
	{
		this.type = type;
		this.value = -1;
		this.values = null;
		this.floatValue = value;
		this.floatValues = null;
	}
	
	public CrateLootItem(int type, float[] values)
	{
		this.type = type;
		this.value = -1;
		this.values = null;
		this.floatValue = -1;
		this.floatValues = values;
	}
}

public class CrateLoot
{
	List<CrateLootItem> loot;

	public CrateLoot()
	{
		loot = new List<CrateLootItem>();
	}

	public List<CrateLootItem> Loot
	{
		get
		{
			return loot;
		}
	}

	/// <summary>
	/// C# overload resolution picks the overload from the argument type, so AddLoot(2, 5) stores
	/// value 5 and leaves floatValue at -1, while AddLoot(2, 5f) does the reverse.
	/// </summary>
	public void AddLoot(int type, int value)
	{
		loot.Add(new CrateLootItem(type, value));
	}

	public void AddLoot(int type, int[] values)
	{
		loot.Add(new CrateLootItem(type, values));
	}

	public void AddLoot(int type, float value)
	{
		loot.Add(new CrateLootItem(type, value));
	}

	public void AddLoot(int type, float[] values)
	{
		loot.Add(new CrateLootItem(type, values));
	}
}

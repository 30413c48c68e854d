/*
 * Spawns critical-hit popups from a named pool and returns them when their fade ends. Awake stores
 * the single instance that items call back into, so it must have run before any item finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

public class CriticalHitNotificationSystem : MonoBehaviour {
	private static CriticalHitNotificationSystem instance;
	public static CriticalHitNotificationSystem Instance { get { return instance; } }

	public Transform itemPrefab;

	private List<CriticalHitNotificationItem> items;

	void Awake () {
		instance = this;
		items = new List<CriticalHitNotificationItem>();
	}
	
	public void Add (Vector3 pos) {
		CriticalHitNotificationItem item = PoolManager.Pools["CriticalHitNotification"].Spawn(itemPrefab).GetComponent<CriticalHitNotificationItem>();

		// Z is always set to 10; only x and y come from the caller.
		Vector3 p = new Vector3(pos.x, pos.y, 10);
		item.transform.position = p;
		
		items.Add(item);

		item.Show();
	}

	public void RemoveItem (CriticalHitNotificationItem item) {
		items.Remove(item);
		
		PoolManager.Pools["CriticalHitNotification"].Despawn(item.transform);
	}
}

/*
 * Keeps a stack of pooled score messages. Each new message first shifts every message already
 * showing up by 50 units, then spawns at the origin and is tracked until its fade completes and
 * RemoveItem despawns it.
 */
using UnityEngine;
using PathologicalGames;
using System.Collections.Generic;

public class ScoreNotificationSystem : MonoBehaviour {
	private static ScoreNotificationSystem instance;
	public static ScoreNotificationSystem Instance { get { return instance; } }

	public Transform itemPrefab;

	private List<ScoreNotificationItem> items;

	void Awake () {
		instance = this;
		items = new List<ScoreNotificationItem>();
	}
	
	public void AddToQueue (string message) {
		// Shifting runs before the spawn, so the new item is not yet in the list and stays at
		// zero.
		for (int i = 0, cnt = items.Count; i < cnt; i++) {
			items[i].Offset();
		}

		ScoreNotificationItem item = PoolManager.Pools["ScoreNotification"].Spawn(itemPrefab).GetComponent<ScoreNotificationItem>();
		
		item.transform.localPosition = Vector2.zero;
		item.transform.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;
		
		items.Add(item);

		item.Show(message);
	}

	public void RemoveItem (ScoreNotificationItem item) {
		items.Remove(item);
		
		PoolManager.Pools["ScoreNotification"].Despawn(item.transform);
	}
}

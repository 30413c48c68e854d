/*
 * Spawns flying stat icons from the "StatsUpdateItems" pool. As each one lands, it tells Player to
 * apply the visual change for that stat, plays a matching sound and despawns the icon. Awake
 * publishes the component as the static Instance, replacing any earlier one. Add uses type as an
 * index into both Items and ToPos, while OnItemComplete branches on the spawned item's own
 * StatType, 0 to 3.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;

public class StatsUpdateEffectSystem : MonoBehaviour
{
    private struct QueueItem
    {
        public int type;
        public Vector3 fromPos;

        /// <summary>
        /// The Vector2 start position is widened to a Vector3 with z 0.
        /// </summary>
        public QueueItem(int type, Vector2 fromPos)
        {
            this.type = type; this.fromPos = fromPos;
        }
    }

    public GameObject[] Items;
    public Transform[] ToPos;

    private static StatsUpdateEffectSystem instance;

    private CanvasGroup canvasGroup;
    private List<QueueItem> queue;

    private bool[] ready = new bool[3] { true, true, true };

    public static StatsUpdateEffectSystem Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        canvasGroup = GetComponent<CanvasGroup>();
       
        queue = new List<QueueItem>();
    }

    public void Add(int type, Vector3 fromPos, bool customToPos = false, Vector3 toPos = default(Vector3))
    {


        // type must be a valid index into Items, and into ToPos unless customToPos is set.
        var item = PoolManager.Pools["StatsUpdateItems"].Spawn(Items[type]).GetComponent<StatsUpdateEffectItem>();
        // A custom target uses toPos as given; otherwise the icon flies to ToPos[type]'s world
        // position as read at spawn time.
        if (customToPos)
        {
            item.Init(fromPos, toPos, OnItemComplete);
        }
        else
        {
            item.Init(fromPos, ToPos[type].position, OnItemComplete);
        }
       
    }

    /// <summary>
    /// A StatType outside 0..3 still despawns, but with no player update and no sound.
    /// </summary>
    void OnItemComplete(StatsUpdateEffectItem item)
    {
        if (item.StatType == 0)
        {
            Player.Instance.VisualChangeSoftCurrency();

            AudioManager.Instance.PlayShopSound();
        }
        else if (item.StatType == 1)
        {
            Player.Instance.VisualChangeHardCurrency();

            AudioManager.Instance.PlayPaperSound();
        }
        else if (item.StatType == 2)
        {
            Player.Instance.VisualChangeXP();

            AudioManager.Instance.PlayXPSound();
        }
        else if (item.StatType == 3)
        {
            Player.Instance.VisualChangePremiumCurrency();

            AudioManager.Instance.PlayShopSound();
        }

        // The icon returns to the pool for reuse; Init kills any fade left over from its previous
        // flight.
        PoolManager.Pools["StatsUpdateItems"].Despawn(item.transform);
    }
}

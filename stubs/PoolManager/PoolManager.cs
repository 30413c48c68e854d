// Stand-in for PathologicalGames PoolManager: the pools by name; a pool no scene made is made on first use.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();

        static PoolManager()
        {
            StandIn.Engine.Resetting += Pools.Clear;
        }
    }

    public class SpawnPoolsDict
    {
        private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        internal SpawnPoolsDict()
        {
        }

        // The pool of that name; when no live pool has it, a new GameObject named for it, carrying the pool, is made in the current scene.
        public SpawnPool this[string key]
        {
            get
            {
                SpawnPool pool;
                if (pools.TryGetValue(key, out pool) && pool != null)
                    return pool;
                GameObject go = new GameObject(key);
                pool = go.AddComponent<SpawnPool>();
                pool.poolName = key;
                pools[key] = pool;
                return pool;
            }
        }

        public bool ContainsKey(string poolName)
        {
            SpawnPool pool;
            return pools.TryGetValue(poolName, out pool) && pool != null;
        }

        internal void Add(SpawnPool pool)
        {
            pools[pool.poolName] = pool;
        }

        internal void Remove(SpawnPool pool)
        {
            SpawnPool current;
            if (pools.TryGetValue(pool.poolName, out current) && ReferenceEquals(current, pool))
                pools.Remove(pool.poolName);
        }

        internal void Clear()
        {
            pools.Clear();
        }
    }
}

// Stand-in for PathologicalGames SpawnPool: Spawn reuses a despawned instance of the prefab or instantiates one; Despawn deactivates it under the pool.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public sealed class SpawnPool : MonoBehaviour
    {
        // Empty: the GameObject's name without "Pool" (a scene's "ParticlesPool" is the pool "Particles").
        public string poolName = "";

        // How long a spawned particle system plays before the pool despawns it (scaled seconds).
        internal static float ParticleLifetime = 2f;

        private readonly Dictionary<GameObject, List<Transform>> despawned = new Dictionary<GameObject, List<Transform>>();
        private readonly Dictionary<Transform, GameObject> spawned = new Dictionary<Transform, GameObject>();
        private readonly Dictionary<Transform, int> spawnIds = new Dictionary<Transform, int>();
        private int spawnCount;
        private int instanceCount;

        static SpawnPool()
        {
            StandIn.Engine.Resetting += () => ParticleLifetime = 2f;
        }

        void Awake()
        {
            if (poolName == "")
                poolName = gameObject.name.Replace("Pool", "").Replace("(Clone)", "");
            PoolManager.Pools.Add(this);
        }

        void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
        }

        public Transform Spawn(GameObject prefab)
        {
            return Spawn(prefab.transform, Vector3.zero, Quaternion.identity, null);
        }

        public Transform Spawn(Transform prefab)
        {
            return Spawn(prefab, Vector3.zero, Quaternion.identity, null);
        }

        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            return Spawn(prefab, pos, rot, null);
        }

        // Under parent, or under the pool when parent is null; at pos and rot in world space; active.
        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent)
        {
            GameObject prefabObject = prefab.gameObject;
            Transform inst = null;
            List<Transform> free;
            if (despawned.TryGetValue(prefabObject, out free))
            {
                // Instances destroyed with a parent they were spawned under are gone from the pool.
                free.RemoveAll(t => t == null);
                if (free.Count > 0)
                {
                    inst = free[0];
                    free.RemoveAt(0);
                }
            }
            if (inst == null)
            {
                instanceCount++;
                GameObject go = Instantiate(prefabObject);
                go.name = prefabObject.name + instanceCount.ToString("000");
                inst = go.transform;
            }

            inst.SetParent(parent != null ? parent : transform);
            inst.position = pos;
            inst.rotation = rot;
            spawned[inst] = prefabObject;
            spawnIds[inst] = ++spawnCount;
            inst.gameObject.SetActive(true);
            return inst;
        }

        // Plays the particle system and despawns it when it has played (ParticleLifetime), as the pool does when its particles die.
        public ParticleSystem Spawn(ParticleSystem prefab, Vector3 pos, Quaternion rot, Transform parent)
        {
            Transform inst = Spawn(prefab.transform, pos, rot, parent);
            ParticleSystem particles = inst.GetComponent<ParticleSystem>();
            particles.Play();
            StartCoroutine(DespawnWhenPlayed(inst, spawnIds[inst]));
            return particles;
        }

        private IEnumerator DespawnWhenPlayed(Transform inst, int spawnId)
        {
            yield return new WaitForSeconds(ParticleLifetime);
            int currentId;
            if (inst != null && spawnIds.TryGetValue(inst, out currentId) && currentId == spawnId && spawned.ContainsKey(inst))
                Despawn(inst);
        }

        public void Despawn(Transform instance)
        {
            GameObject prefabObject;
            if (instance == null || !spawned.TryGetValue(instance, out prefabObject))
            {
                Debug.LogWarning("SpawnPool " + poolName + ": " + (instance == null ? "null" : instance.name) + " is not a spawned instance of this pool");
                return;
            }
            spawned.Remove(instance);
            instance.gameObject.SetActive(false);
            instance.SetParent(transform);
            List<Transform> free;
            if (!despawned.TryGetValue(prefabObject, out free))
            {
                free = new List<Transform>();
                despawned[prefabObject] = free;
            }
            free.Add(instance);
        }
    }
}

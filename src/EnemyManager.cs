/*
 * Tracks the enemies of a round and decides when the round is won. Static counters of planned and
 * died 2D and 3D enemies are shared by every manager, and Update completes the level once all
 * planned enemies have died. Awake creates the list, then subclasses fill it through SpawnEnemies,
 * which StartRound calls. Subclasses also override the hit checks, whose defaults hit nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyManager : MonoBehaviour

{
    /// <summary>
    /// These are static, so 2D and 3D managers add to the same totals; RoundComplete stops
    /// CompleteLevel from being called a second time.
    /// </summary>
    public static bool RoundComplete;
    public static int Enemies2DPlanned;
    public static int Enemies3DPlanned;
    public static int Enemies2DDied;
    public static int Enemies3DDied;

    public Enemy[] EnemyPrefabs;
    public LayerMask LayerMask;
    protected List<Enemy> enemyList;
    /// <summary>
    /// Number of enemies scheduled this round; unlike RealEnemyCount, it does not shrink as enemies
    /// leave the list.
    /// </summary>
    protected int enemyCount;
    protected int hitDetectionLayerMask;
    protected float difficulty = 1.0F;
    protected int waitingToSpawnCount;
    protected EnemySpawnProgress enemySpawnProgress;

    public int EnemyCount { get { return enemyCount; } }

    public int RealEnemyCount { get { return enemyList.Count; } }

    public int EnemyOnScreenCount
    {
        get
        {
            int count = 0;
            int size = enemyList.Count;

            for (int i = 0; i < size; i++)
            {
                if (enemyList[i].CanBeHitChecked)
                {
                    count++;
                }
            }

            return count;
        }
    }

    /// <summary>
    /// Picks a uniform rank among hit-checkable enemies, then walks the list to that rank. With
    /// none, Random.Range(0, 0) returns 0, nothing matches, and the method returns null.
    /// </summary>
    public Enemy GetRandomEnemyOnScreen()
    {
        int count = EnemyOnScreenCount;
        int index = Random.Range(0, count);
        int onScreenIndex = 0;
        int size = enemyList.Count;

        for (int i = 0; i < size; i++)
        {
            if (enemyList[i].CanBeHitChecked)
            {
                if (onScreenIndex == index)
                {
                    return enemyList[i];
                }
                else
                {
                    onScreenIndex++;
                }
            }
        }

        return null;
    }

    public int WaitingToSpawnCount { get { return waitingToSpawnCount; } }

    public EnemySpawnProgress EnemySpawnProgress { get { return enemySpawnProgress; } set { enemySpawnProgress = value; } }

    public float Difficulty { get { return difficulty; } }

    private float time;

    protected virtual void Awake()
    {
        enemyList = new List<Enemy>();
        hitDetectionLayerMask = LayerMask.NameToLayer("Enemy3D");
        RoundComplete = false;
    }

    public virtual void StartRound()
    {
        SpawnEnemies();
        time = Time.time;
    }

    protected virtual void Update()
    {
        // Requiring a planned total above 0 keeps an empty round from completing before spawning.
        // Completion also waits while the tutorial is shown and not temporarily hidden.
        if (Enemies2DPlanned + Enemies3DPlanned > 0 && Enemies2DDied >= Enemies2DPlanned && Enemies3DDied >= Enemies3DPlanned && !RoundComplete)
        {
            if (!TutorialSystem.Instance.TutorialShown || TutorialSystem.Instance.TutorialShown && TutorialSystem.Instance.TemporaryHidden)
            {
                GameManager.Instance.CompleteLevel();
                RoundComplete = true;
                // Turns the start time recorded in StartRound into the round's duration.
                time = Time.time - time;
            }
        }
    }

    protected virtual int SpawnEnemies()
    {
        return 0;
    }

    public virtual float CheckHit(Vector2 crosshairPos, Projectile projectile)
    {
        return 0.0F;
    }

    public virtual float CheckHit3D(Ray ray, Projectile projectile)
    {
        return 0.0F;
    }

    public virtual bool CheckSurvivorShot(int damage)
    {
        return false;
    }

    /// <summary>
    /// Called as each enemy's spawn timer runs out.
    /// </summary>
    public void ReportSpawn()
    {
        waitingToSpawnCount--;
        if (enemySpawnProgress != null)
        {
            enemySpawnProgress.ReportSpawn(waitingToSpawnCount, enemyCount);
        }
    }

    public virtual void FastForward()
    {
    }

    public virtual void RemoveEnemy(Enemy enemy)
    {
        enemyList.Remove(enemy);
    }

    public void MarkEnemyAsDead(bool enemyIs3D)
    {
        if (enemyIs3D)
        {
            Enemies3DDied++;
        }
        else
        {
            Enemies2DDied++;
        }
    }
}

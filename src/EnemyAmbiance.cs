/*
 * Makes random on-screen enemies roar while a game is in progress. After a 5 second grace period,
 * five independent timers run with periods of 8 to 24 seconds. Each timer roars only if at least
 * its threshold of enemies (3 to 19) is on screen.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class EnemyAmbiance : MonoBehaviour
{
    public EnemyManager EnemyManager;

    private float[] lastTimes;
    private float[] times;
    private int[] thresholds;

    private int lastSound = 0;
    private float startingTime = 5f;
    private int totalCount = 5;

    void Start()
    {
        lastTimes = new float[totalCount];
        times = new float[totalCount];
        thresholds = new int[totalCount];
        
        times[0] = 8f;
        times[1] = 12f;
        times[2] = 16f;
        times[3] = 20f;
        times[4] = 24f;
        
        float t = Time.time;
        lastTimes[0] = t;
        lastTimes[1] = t;
        lastTimes[2] = t;
        lastTimes[3] = t;
        lastTimes[4] = t;
        
        thresholds[0] = 3;
        thresholds[1] = 7;
        thresholds[2] = 11;
        thresholds[3] = 15;
        thresholds[4] = 19;
    }

    void Update()
    {
        if (!GameManager.Instance.IsGameInProgress)
        {
            return;
        }

        // The grace period counts down only on frames where the game is in progress.
        if (startingTime > 0f)
        {
            startingTime -= Time.deltaTime;
            return;
        }

        float time = Time.time;
        for (int i = 0; i < totalCount; i++)
        {
            // The timer restarts whether or not an enemy roars. For example, timer 2 checks every
            // 16 s and needs 11 or more enemies; with fewer, the next chance is a full 16 s later.
            if (time - lastTimes[i] >= times[i])
            {
                lastTimes[i] = time;
                if (EnemyManager.EnemyOnScreenCount >= thresholds[i])
                {
                    Enemy enemy = EnemyManager.GetRandomEnemyOnScreen();
                    if (enemy != null)
                    {
                        enemy.RoarSound.PlaySound();
                    }
                }
            }
        }
    }
}

/*
 * Runs 2D enemies on a trapezoid lane between a far start edge and a near end edge taken from four
 * corner transforms. Rescale and GetZ map height linearly to scale and depth. StartRound derives
 * the lane, then SpawnEnemies picks the round's difficulty and per-type enemy counts from
 * EnemyLibrary data and gives each enemy a spawn delay. Update keeps the list sorted by depth.
 * CheckHit walks that list, testing the crosshair first against each sprite's bounds and then
 * against its mask pixels.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class EnemyManager2D : EnemyManager
{
    public Image ColorSample;
    /// <summary>
    /// Corners 0 and 1 are the far left and far right; corners 3 and 2 are the near left and near
    /// right.
    /// </summary>
    public Transform[] ActiveAreaCorners;

    private float startX1 = -0.70F;
    private float startX2 = +0.70F;
    private float spanStartX = +1.00F;
    private float endX1 = -4.0F;
    private float endX2 = +5.0F;
    private float spanEndX = 1.0F;

    public float StartX1 { get { return startX1; } }

    public float StartX2 { get { return startX2; } }

    public float EndX1 { get { return endX1; } }

    public float EndX2 { get { return endX2; } }

    /// <summary>
    /// Static so that Enemy2D can rescale through Rescale; StartRound overwrites these values from
    /// the corners.
    /// </summary>
    public static float StartY = 2.4F;
    public static float EndYInitial = -5.12F;
    public static float EndY = -5.12F;
    public static float SpanYInitial = 1.0F;
    public static float SpanY = 1.0F;
    public static float SpanZ = 1.0F;
    public static float StartScale = 0.30F;
    public static float EndScale = 1.75F; 
    public static float SpanScale = EndScale - StartScale;

    private static class EnemyDepthSorter
    {
        /// <summary>
        /// Sorts by ascending world z, so CheckHit tests lower-z enemies first and stops at the
        /// first hit.
        /// </summary>
        public static int Compare(Enemy x, Enemy y)
        {
            if (x.transform.position.z < y.transform.position.z)
            {
                return -1;
            }
            if (x.transform.position.z > y.transform.position.z)
            {
                return 1;
            }
            return 0;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        EnemyManager.Enemies2DPlanned = EnemyManager.Enemies2DDied = 0;
    }

    public override void StartRound()
    {
        startX1 = ActiveAreaCorners[0].localPosition.x;
        startX2 = ActiveAreaCorners[1].localPosition.x;
        StartY = ActiveAreaCorners[0].localPosition.y;

        // Near x widens with the screen aspect relative to 1.775: the factor is about 1.0016 at
        // 1920x1080 and about 0.75 on a 4:3 screen.
        float aspect = (float)Screen.width / (float)Screen.height / 1.775F;
        endX1 = ActiveAreaCorners[3].localPosition.x * aspect;
        endX2 = ActiveAreaCorners[2].localPosition.x * aspect;
        EndYInitial = EndY = ActiveAreaCorners[2].localPosition.y;

        // k and m are the slope and intercept of each side edge, written as y = kx + m. Solving
        // for y = EndY - 2 extends the lane along its slanted sides, so the bottom line lies 2
        // units below the near corners.
        float k3 = (EndY - StartY) / (endX1 - startX1);
        float k4 = (EndY - StartY) / (endX2 - startX2);
        float m3 = StartY - k3 * startX1;
        float m4 = StartY - k4 * startX2;

        float x1 = (EndY - 2.0F - m3) / k3;
        float x2 = (EndY - 2.0F - m4) / k4;

        EndY = EndY - 2.0F;
        endX1 = x1;
        endX2 = x2;

        spanStartX = startX2 - startX1;
        spanEndX = endX2 - endX1;
        SpanY = EndY - StartY;
        SpanYInitial = EndYInitial - StartY;
        SpanScale = EndScale - StartScale;
        // A SpanZ of -100 makes GetZ run from 0 at StartY to -100 at EndY.
        SpanZ = -100;
        
        base.StartRound();
    }

    protected override void Update()
    {
        base.Update();
        enemyList.Sort(EnemyDepthSorter.Compare);
    }

    protected override int SpawnEnemies()
    {
        int locationId = Player.Instance.LastAreaId;
        int level = Player.Instance.GetAreaLevel(locationId);
        EnemyAreaSpawn areaSpawn = EnemyLibrary.Instance.Spawns[locationId];
        
        int dynamicMaxLevel = 10; 
        
        int eliteLevel = level; 
        bool isElite = level >= dynamicMaxLevel; 
        float randomVariance = Random.Range(-1f, 1f); 
        
        // A saved level of 10 or more is elite and is redrawn as 9 plus a rounded variance from -2
        // to +2, giving 7 to 11. For example, variance 0.5 rounds 1.25 to 1, giving level 10.
        if (level >= dynamicMaxLevel)
        {
            level = dynamicMaxLevel - 1 + Mathf.RoundToInt(randomVariance * dynamicMaxLevel / 4f);
            eliteLevel = level;
        }
        int missionId = Mathf.Clamp(level, 0, dynamicMaxLevel - 1);

        // Only redrawn levels 10 and 11 use elite difficulty: the level-9 value shifted by
        // variance times the gap between entries 2 and 0 (10 / 4 is 2 in integer division).
        // Redrawn levels 7 to 9 use the table, but isElite still shuffles powers below.
        if (eliteLevel >= dynamicMaxLevel)
        {
            float diffCap = areaSpawn.MissionDifficulty[dynamicMaxLevel - 1];
            float eliteDelta = areaSpawn.MissionDifficulty[dynamicMaxLevel / 4] - areaSpawn.MissionDifficulty[0];
           
            difficulty = diffCap + randomVariance * eliteDelta;
        }
        else
        {
            difficulty = areaSpawn.MissionDifficulty[missionId];
        }
        
        float weightSum = 0.0F;
        float localWeight = 0.0F;
        // Location 0 reads row 0 of LocalDifficulty, and every other location reads row 10. The
        // mission's share of its row's ten weights scales TargetCount: weights 1 to 10 give
        // mission 4 a share of 5/55, so a TargetCount of 110 gives 10.
        int rowOffset = locationId == 0 ? 0 : 10; 
        float[] locData = EnemyLibrary.Instance.LocalDifficulty;
        for (int i = 0; i < 10; i++)
        {
            weightSum += locData[rowOffset + i];
        }
        localWeight = locData[rowOffset + missionId] / weightSum;

        float targetCount = areaSpawn.TargetCount;
        float totalEnemiesInMission = targetCount * localWeight;

        float[] powers = new float[areaSpawn.EnemyPower.Length];
        for (int i = 0; i < areaSpawn.EnemyPower.Length; i++)
        {
            powers[i] = areaSpawn.EnemyPower[i];
        }

        float avgPower = 0.0F;
        float hpSum = 0.0F;
        for (int i = 0; i < powers.Length; i++)
        {
            hpSum += powers[i];
        }
            avgPower = hpSum / powers.Length;

        int powerCount = powers.Length;
        // Elite rounds reshuffle the above-average powers among their own slots. Below-average
        // slots keep their values, and the number of powers above average does not change.
        if (isElite)
        {
            System.Collections.Generic.List<float> elitePowers = new System.Collections.Generic.List<float>();
            for (int i = 0; i < powerCount; i++)
                if (powers[i] > avgPower) elitePowers.Add(powers[i]);

            UsefulStuff.ShuffleArrayBest(elitePowers);

            for (int i = 0; i < powerCount; i++)
            {
                if (powers[i] > avgPower)
                {
                    powers[i] = elitePowers[0];
                    elitePowers.RemoveAt(0);
                }
            }
        }

        int highHpEnemyCount = 0;
        for (int i = 0; i < powers.Length; i++)
        {
            if (powers[i] > avgPower) highHpEnemyCount++;
        }

        // Above-average types unlock in order at rounded multiples of 6 / (count + 1), so with two
        // such types they unlock at missions 2 and 4. Weaker types always have unlock level 0.
        float stepSize = 6.0F / (highHpEnemyCount + 1);
        int[] enemyUnlockLevel = new int[powers.Length];
        int counter = 0;

        for (int i = 0; i < powers.Length; i++)
        {
            if (powers[i] > avgPower)
            {
                counter++;
                enemyUnlockLevel[i] = Mathf.RoundToInt(stepSize * counter);
            }
            else
            {
                enemyUnlockLevel[i] = 0;
            }
        }

        float totalSum = 0.0F;
        for (int i = 0; i < powers.Length; i++)
        {
            if (missionId >= enemyUnlockLevel[i])
            {
                totalSum += powers[i];
            }
        }

        // Weights are inversely proportional to power, and the division by totalSum cancels when
        // normalized by totalW. Powers 1 and 3 give shares of 0.75 and 0.25, so 20 enemies become
        // 15 and 5. Because each type is rounded separately, the total can differ from
        // totalEnemiesInMission.
        float[] enemyWeights = new float[powers.Length];
        float totalW = 0.0F;
        for (int i = 0; i < powers.Length; i++)
        {
            if (missionId >= enemyUnlockLevel[i])
            {
                enemyWeights[i] = (1.0F / powers[i]) / totalSum;
                totalW += enemyWeights[i];
            }
            else
            {
                enemyWeights[i] = 0.0F;
            }
        }

        int[] howManyWillSpawn = new int[powers.Length];
        for (int i = 0; i < powers.Length; i++)
        {
            howManyWillSpawn[i] = Mathf.RoundToInt((enemyWeights[i] / totalW) * totalEnemiesInMission);
        }

        // Each type gets a start delay fraction: n evenly spaced values from 0 up to just under
        // 0.5 are shuffled, then each is redrawn between half of itself and its full value.
        // EnemyId is indexed in parallel with EnemyPower, so it must not be longer.
        int steps = powers.Length; 
        System.Collections.Generic.List<float> startDelays = new System.Collections.Generic.List<float>();
        float delayStep = 0.5F / steps;
        for (int i = 0; i < steps; i++)
        {
            startDelays.Add(delayStep * i);
        }
        UsefulStuff.ShuffleArrayBest(startDelays);
        for (int i = 0; i < steps; i++)
        {
            startDelays[i] = Random.Range(startDelays[i] * 0.5F, startDelays[i]);
        }

        float time = areaSpawn.MissionTime[missionId];
        // Stretches mission time by up to 12.5%; DebugTimeInMissions gets this time plus 30
        // seconds.
        float timeVariance = Random.Range(0f, 0.125f);
        time += time * timeVariance;
        float spawnJitter = 0.25f;
        Player.Instance.DebugTimeInMissions += time + 30f;

        int count = areaSpawn.EnemyId.Length;
        for (int i = 0; i < count; i++)
        {
            int enemyId = areaSpawn.EnemyId[i];
            int spawnCount = howManyWillSpawn[i];

            // Spawns of a type are spaced evenly from its start delay to the mission's end. Each
            // is jittered by up to a quarter interval and kept at 0 or later. A stretched time of
            // 60 with delay 0.2 and 4 enemies spawns near 12, 24, 36 and 48 seconds. With 0
            // enemies the interval is infinite but never used.
            float startTime = startDelays[i] * time;
            float remainingTime = time - startTime;
            float interval = remainingTime / spawnCount;
            
            for (int k = 0; k < spawnCount; k++)
            {
                float finalSpawnTime = Mathf.Max(startTime + k * interval + Random.Range(-spawnJitter, spawnJitter) * interval, 0f);
                InitRandomEnemy(k, finalSpawnTime, enemyId, EnemyPrefabs[enemyId]);
            }
            enemyCount += spawnCount;
        }

        // waitingToSpawnCount then drops by one as each enemy's ReportSpawn arrives.
        Player.Instance.RoundPotentialKills += enemyCount;
        waitingToSpawnCount = enemyCount;
        return enemyCount;
    }

    /// <summary>
    /// Estimates a mission's enemy count without spawning. Mission weights are 1 + 0.2 per mission
    /// instead of the LocalDifficulty table (they sum to 19, so mission 4 gets 1.8 / 19). Types at
    /// or above the average power count as strong, and unlock steps use integer division, so 10 / 3
    /// gives unlocks at 3, 6 and 9.
    /// </summary>
    public static int DebugCalculateEnemyCount(int locationId, int missionId) {
        EnemyAreaSpawn areaSpawn = EnemyLibrary.Instance.Spawns[locationId];
        int maxLevel = 10;
        missionId = Mathf.Clamp(missionId, 0, maxLevel - 1);
        
        float difficulty = areaSpawn.MissionDifficulty[missionId];
        float weightSum = 0.0F;
        float localWeight = 0.0F;
        for (int i = 0; i < maxLevel; i++) weightSum += 1.0F + i * 0.2F;
        localWeight = (missionId * 0.2F + 1.0F) / weightSum;

        float targetCount = areaSpawn.TargetCount;
        float totalEnemiesInMission = targetCount * localWeight;

        float[] powers = new float[areaSpawn.EnemyPower.Length];
        for (int i = 0; i < areaSpawn.EnemyPower.Length; i++)
            powers[i] = areaSpawn.EnemyPower[i];

        float avgPower = 0.0F;
        int count = powers.Length;
        float sumHp = 0.0F;
        for (int i = 0; i < count; i++) sumHp += powers[i];
        avgPower = sumHp / count;

        int highHpEnemyCount = 0;
        for (int i = 0; i < count; i++) if (powers[i] >= avgPower) highHpEnemyCount++;

        int stepSize = Mathf.RoundToInt(maxLevel / highHpEnemyCount);
        int[] enemyUnlockLevel = new int[powers.Length];
        int counter = 0;
        for (int i = 0; i < powers.Length; i++) {
            if (powers[i] >= avgPower) {
                counter++;
                enemyUnlockLevel[i] = stepSize * counter;
            } else {
                enemyUnlockLevel[i] = 0;
            }
        }

        float totalSum = 0.0F;
        for (int i = 0; i < powers.Length; i++) {
            if (missionId >= enemyUnlockLevel[i]) totalSum += powers[i];
        }

        float[] enemyWeights = new float[powers.Length];
        float totalW = 0.0F;
        for (int i = 0; i < powers.Length; i++) {
            if (missionId >= enemyUnlockLevel[i]) {
                enemyWeights[i] = (1.0F / powers[i]) / totalSum;
                totalW += enemyWeights[i];
            } else enemyWeights[i] = 0.0F;
        }

        int[] howManyWillSpawn = new int[powers.Length];
        for (int i = 0; i < powers.Length; i++)
            howManyWillSpawn[i] = Mathf.RoundToInt((enemyWeights[i] / totalW) * totalEnemiesInMission);

        float missionTime = areaSpawn.MissionTime[missionId];
        missionTime += missionTime * Random.Range(0f, 0.5f);
        Player.Instance.DebugTimeInMissions += missionTime + 30f;

        int enemyTypeCount = areaSpawn.EnemyId.Length;
        int totalEnemiesInScene = 0;
        for (int i = 0; i < enemyTypeCount; i++) {
            int spawnCount = howManyWillSpawn[i];
            totalEnemiesInScene += spawnCount;
        }
        return totalEnemiesInScene;
    }

    /// <summary>
    /// Each enemy starts at a random x on the far edge and heads for the proportional point on the
    /// near edge. speedX and speedZ keep speed's ratio to SpanY, so covering SpanY vertically also
    /// covers spanX and SpanZ. For example, starting at the middle of the far edge aims at the
    /// middle of the near edge.
    /// </summary>
    private void InitRandomEnemy(int index, float spawnTime, int enemyId, Enemy enemyPrefab)
    {
        EnemyLibraryEnemyStats stats = EnemyLibrary.Instance.Stats[enemyId];
        Enemy enemy = Instantiate<Enemy>(enemyPrefab);

        float x1 = Random.Range(startX1, startX2);
        float x2 = endX1 + (x1 - startX1) / spanStartX * spanEndX;
        float spanX = x2 - x1;
        float speed = Random.Range(stats.Speed0, stats.Speed1);
        float speedX = spanX * speed / SpanY;
        float speedZ = SpanZ * speed / SpanY;
        // Difficulty above 1 counts half for life: 1.6 becomes 1.3, so StartLife 100 with
        // LifeIncrease 50 gives 115. Difficulty below 1 counts fully, which lowers life. Integer
        // Random.Range makes damage run from Damage0 up to Damage1 - 1.
        float lifeDifficulty = difficulty > 1.0F ? 1.0F + (difficulty - 1.0F) * 0.5F : difficulty;
        float life = stats.StartLife + (lifeDifficulty - 1.0F) * stats.LifeIncrease;
        int damage = Random.Range(stats.Damage0, stats.Damage1);
        int reward = stats.Reward;

        // The cast for Init requires every prefab to be an Enemy2D; Enemies2DPlanned then counts
        // the enemy toward completion.
        enemy.transform.SetParent(transform);
        //initialing every enemy and using the values in enemy2d class
        (enemy as Enemy2D).Init(this, spawnTime, x1, StartY, speedX, speed, speedZ, EndY, difficulty, life, damage, reward);
        enemyList.Add(enemy);

        EnemyManager.Enemies2DPlanned++;
    }

    /// <summary>
    /// Linear in y: with the default scales it gives 0.30 at StartY, 1.025 halfway, 1.75 at EndY,
    /// and more below EndY.
    /// </summary>
    public static float Rescale(float y)
    {
        return StartScale + ((y - StartY) / SpanY) * SpanScale;
    }

    public static float GetZ(float y)
    {
        return ((y - StartY) / SpanY) * SpanZ;
    }

    /// <summary>
    /// A crosshair inside a sprite's bounds is mapped into the mask texture, and only a non-black
    /// pixel counts. A black pixel lets the test fall through to enemies behind.
    /// </summary>
    public override float CheckHit(Vector2 crosshairPos, Projectile projectile)
    {
        float damage = 0.0F;
        bool shot = false;

        int size = enemyList.Count;
        for (int i = 0; i < size; i++)
        {
            Enemy2D e = (Enemy2D)enemyList[i];
            if (e == null || !e.CanBeHitChecked)
            {
                continue;
            }

            Bounds bounds = e.SpriteRenderer.bounds;
            Rect rect = new Rect(bounds.min.x, bounds.min.y, bounds.max.x - bounds.min.x, bounds.max.y - bounds.min.y);
            if (rect.Contains(crosshairPos))
            {
                Sprite sprite = e.maskSprites;
                Texture2D texture = sprite.texture;
                Rect textureRect = sprite.textureRect;
                Transform enemyTransform = e.transform;
                Vector3 wp = new Vector3(crosshairPos.x, crosshairPos.y, enemyTransform.position.z);
                // Converts the world point to enemy-local units, then to pixels through
                // pixelsPerUnit. Offsetting by the sprite's rect origin plus its pivot gives a
                // texel in the mask texture. Outside the sprite's rect the color stays black, and
                // GetPixel needs a readable texture.
                Vector3 lp = enemyTransform.InverseTransformPoint(wp);
                Vector3 pixelPos = lp * sprite.pixelsPerUnit;
                Vector2 pivot = textureRect.min + sprite.pivot;
                Vector2 textureCoords = pivot + (Vector2)pixelPos;
                Color col = Color.black;
                if (textureRect.Contains(textureCoords))
                {
                    col = texture.GetPixel((int)textureCoords.x, (int)textureCoords.y);
                }
                if (ColorSample != null)
                {
                    ColorSample.color = col;
                }

                if (col != Color.black)
                {
                    shot = true;
                    damage = e.TakeDamage(col, wp, projectile);
                }

                if (shot)
                {
                    break;
                }
            }
        }

        // A complete miss below StartY hits the ground, placing particles, a decal and a sound at
        // that height's depth and scale. At or above StartY, nothing happens.
        if (!shot)
        {
            if (crosshairPos.y < StartY)
            {
                float scale = Rescale(crosshairPos.y);
                float z = GetZ(crosshairPos.y);
                Vector3 pos = new Vector3(crosshairPos.x, crosshairPos.y, this.transform.position.z + z);
                EffectsSystem.Instance.CreateGroundParticles(pos, scale);
                EffectsSystem.Instance.BlitDecal(-2, crosshairPos, Quaternion.identity,
                    new Vector3(scale, scale, scale));
                BulletImpactSoundSystem.Instance.PlayGroundImpactSound(pos);
            }
        }

        return damage;
    }

    /// <summary>
    /// Makes up to 11 random picks looking for a hit-checkable enemy. Returns false for an empty
    /// list or when every pick fails, so it can miss even when such an enemy exists.
    /// </summary>
    public override bool CheckSurvivorShot(int damage)
    {
        bool success = false;
        int numTries = 0;
        bool stopTrying = false;
        Enemy enemy = null;

        if (enemyList.Count <= 0)
            return false;

        while (!stopTrying)
        {
            numTries++;

            int index = Random.Range(0, enemyList.Count);
            enemy = enemyList[index];

            if (enemy != null && enemy.CanBeHitChecked)
                break;

            if (numTries > 10)
            {
                return false;
            }
        }

        if (enemy != null)
        {
            enemy.TakeSurvivorDamage(damage);
            success = true;
        }

        return success;
    }

    /// <summary>
    /// Ends the round at once by summing RealDamageBreakIn for hit-checkable enemies only, so
    /// waiting enemies add nothing. If Player.CheckDamage returns true the level fails; otherwise
    /// it completes.
    /// </summary>
    public override void FastForward()
    {
        int size = enemyList.Count;
        int numDamage = 0;
        for (int i = 0; i < size; i++)
        {
            if (enemyList[i].CanBeHitChecked)
            {
                numDamage += enemyList[i].RealDamageBreakIn;
            }
        }

        if (Player.Instance.CheckDamage(numDamage))
        {
            GameManager.Instance.FailLevel();
        }
        else
        {
            GameManager.Instance.CompleteLevel();
        }
    }
}

/*
 * Runs one sprite enemy that walks down a perspective lane toward the player. Update steps it
 * through waiting, fade-in, moving and fade-out states, but only while GameManager reports the
 * game as moving. EnemyManager2D instantiates it, calls Init, and routes crosshair hits here with
 * a color sampled from the mask sprite. TakeDamage turns that color into a body area and an amount
 * of damage, Die credits the kill, and Remove unregisters the enemy, counts it and destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Enemy2D : Enemy
{
    /// <summary>
    /// CheckHit samples this mask at the crosshair; while it is null, CanBeHitChecked is false and
    /// shots pass through the enemy.
    /// </summary>
    [HideInInspector]
    public Sprite maskSprites;
    
    private EnemyManager2D enemyManager;
    private SpriteRenderer mySpriteRenderer;

    /// <summary>
    /// Holds one of the STATE_ constants; the default of 0 makes each enemy start by counting down
    /// its spawn timer.
    /// </summary>
    private int state;
    public const int STATE_GETTING_READY = 0;
    public const int STATE_SHOWING_UP = 1;
    public const int STATE_MOVING = 2;
    public const int STATE_DYING = 3;
    public const int STATE_DISSAPEARING = 4;

    private bool stopped = false;
    /// <summary>
    /// The enemy reaches the player when it crosses this line going down; Init replaces the default
    /// with the manager's EndY.
    /// </summary>
    private float bottom = 3.84f;
    /// <summary>
    /// Pure (1, 1, 0), to match the high helmet mask color; Unity's Color.yellow is (1, 0.92,
    /// 0.016) and would not match.
    /// </summary>
    private Color yellow = new Color(1.0F, 1.0F, 0.0F, 1.0F);

    public SpriteRenderer SpriteRenderer
    {
        get { return mySpriteRenderer; }
    }

    /// <summary>
    /// Only fading-in or moving enemies with a mask qualify, so hit checks, survivor shots,
    /// on-screen counts and FastForward's damage sum all skip waiting and dying enemies.
    /// </summary>
    public override bool CanBeHitChecked
    {
        get
        {
            if (state == STATE_SHOWING_UP || state == STATE_MOVING)
            {
                if (maskSprites != null)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Starts fully transparent so the fade-in can raise alpha from 0 to 1.
    /// </summary>
    protected override void Awake()
    {
        mySpriteRenderer = GetComponent<SpriteRenderer>();
        myAnimator = GetComponent<Animator>();

        Color color = mySpriteRenderer.color;
        color.a = 0f; 
        mySpriteRenderer.color = color;
    }

    /// <summary>
    /// Called by EnemyManager2D right after instantiation. Copies the body-area damage multiplier
    /// ranges from EnemyLibrary and places the enemy at (x, y) with z 0.
    /// </summary>
    public void Init(EnemyManager2D enemyManager, float timeToSpawn, float x, float y, float speedX, float speedY, float speedZ, float bottom,
        float difficulty, float life, int damage, int reward)
    {
        lHelmetMultiplier0 = EnemyLibrary.Instance.EnemyLHelmetMulitplier0;
        lHelmetMultiplier1 = EnemyLibrary.Instance.EnemyLHelmetMulitplier1;
        hHelmetMultiplier0 = EnemyLibrary.Instance.EnemyHHelmetMulitplier0;
        hHelmetMultiplier1 = EnemyLibrary.Instance.EnemyHHelmetMulitplier1;
        armorMultiplier0 = EnemyLibrary.Instance.EnemyArmorMulitplier0;
        armorMultiplier1 = EnemyLibrary.Instance.EnemyArmorMulitplier1;
        legMultiplier0 = EnemyLibrary.Instance.EnemyLegMulitplier0;
        legMultiplier1 = EnemyLibrary.Instance.EnemyLegMulitplier1;
        armMultiplier0 = EnemyLibrary.Instance.EnemyArmMulitplier0;
        armMultiplier1 = EnemyLibrary.Instance.EnemyArmMulitplier1;

        this.enemyManager = enemyManager;
        this.timeToSpawn = timeToSpawn;
        speed = new Vector3(speedX, speedY, speedZ);
        this.bottom = bottom;

        transform.localPosition = new Vector3(x, y, 0.0F);
        float scale = EnemyManager2D.Rescale(transform.localPosition.y);
        transform.localScale = new Vector3(scale, scale, 1.0F);

        this.life = startLife = life;
        this.DamageBreakIn = damage;
        this.reward = reward;
        roarFrequency = 3.0F;
    }

    protected override void Update()
    {
        if (!GameManager.Instance.IsGameMoving)
        {
            return;
        }
        
        switch (state)
        {
            case STATE_GETTING_READY:
                timeToSpawn -= Time.deltaTime;
                if (timeToSpawn <= 0f)
                {
                    ReadyUp();
                }
                break;

            case STATE_SHOWING_UP:
                Color color = mySpriteRenderer.color;
                // Alpha rises by 1 per second, so the fade-in lasts about one second.
                color.a += Time.deltaTime;
                if (color.a >= 1F)
                {
                    StartMoving();
                }
                mySpriteRenderer.color = color;
                break;

            case STATE_MOVING:
                if (!stopped)
                {
                    // Velocity is multiplied by the depth scale, so on-screen speed grows as the
                    // enemy comes closer. With the default scales it is 0.30 at StartY and 1.75 at
                    // EndY, almost six times faster.
                    float scale = EnemyManager2D.Rescale(transform.localPosition.y);
                    transform.localPosition += speed * Time.deltaTime * scale;
                    
                    // Once past the bottom line, the enemy hits the player and is removed, and the
                    // rescale is skipped.
                    if (transform.localPosition.y < bottom)
                    {
                        DealDamage();
                    }
                    else
                    {
                        transform.localScale = new Vector3(scale, scale, 1.0F);
                    }

                    if (Time.time > nextRoar)
                    {
                        // The random factor spans -25% to +50%, so with roarFrequency at 3 the
                        // next roar is 2.25 to 4.5 seconds ahead.
                        nextRoar = Time.time + roarFrequency + roarFrequency * Random.Range(-0.25F, 0.5F);
                    }
                }
                break;

            case STATE_DISSAPEARING:
                color = mySpriteRenderer.color;
                // Alpha falls by 0.1 per second, so going from full opacity to Remove takes about
                // ten seconds.
                color.a -= Time.deltaTime * 0.1f;
                if (color.a <= 0f)
                {
                    Remove();
                }
                mySpriteRenderer.color = color;
                break;
        }
    }

    /// <summary>
    /// ReportSpawn lowers the manager's waiting count and updates any spawn progress display.
    /// </summary>
    private void ReadyUp()
    {
        state = STATE_SHOWING_UP;
        myAnimator.SetTrigger("StartMoving");
        enemyManager.ReportSpawn();
    }

    private void StartMoving()
    {
        state = STATE_MOVING;
        myAnimator.SetTrigger("StartMoving");
    }

    /// <summary>
    /// lastAreaHit codes are 10 head, 11 helmet, 1 torso, 0 holster, 2 arms and 3 legs; Die treats
    /// 10 or more as a headshot. A color that matches no branch deals 0 damage but still plays
    /// effects. Returns the damage dealt.
    /// </summary>
    public float TakeDamage(Color hitColor, Vector3 hitPos, Projectile projectile)
    {
        float damage = 0.0F;
        
        if (hitColor == Color.red) // Headshot
        {
            damage = projectile.DamageHeadshot;
            lastAreaHit = 10;
        }
        else if (hitColor == Color.magenta) // Large Helmet
        {
            damage = projectile.DamageHeadshot;
            // Rolls between two scaled bounds: 100 headshot damage with multipliers 0.2 and 0.4
            // gives 20 to 40.
            damage = Random.Range(damage * lHelmetMultiplier0, damage * lHelmetMultiplier1);
            lastAreaHit = 11;
        }
        else if (hitColor == yellow) // High Helmet
        {
            damage = projectile.DamageHeadshot;
            damage = Random.Range(damage * hHelmetMultiplier0, damage * hHelmetMultiplier1);
            lastAreaHit = 11;
        }
        else if (hitColor == Color.cyan) // Torso
        {
            damage = projectile.Damage;
            damage = Random.Range(damage * armorMultiplier0, damage * armorMultiplier1);
            lastAreaHit = 1;
        }
        else if (hitColor == Color.white) // Right Holster
        {
            damage = projectile.Damage;
            lastAreaHit = 0;
        }
        else if (hitColor == Color.green) // Legs
        {
            damage = projectile.Damage;
            damage = Random.Range(damage * legMultiplier0, damage * legMultiplier1);
            lastAreaHit = 3;
        }
        else if (hitColor == Color.blue) // Arms
        {
            damage = projectile.Damage;
            damage = Random.Range(damage * armMultiplier0, damage * armMultiplier1);
            lastAreaHit = 2;
        }

        life -= damage;
        // CheckHit only reaches this method for hit-checkable enemies, so a dying enemy isn't
        // killed a second time that way.
        if (life <= 0F)
        {
            life = 0F;
            Die(false);
        }

        float scale = EnemyManager2D.Rescale(transform.localPosition.y);
        
        // The third flag is true only for a head or helmet hit while the state is dying, as Die
        // sets it on a killing blow. The fourth flag is true for helmet and torso hits.
        EffectsSystem.Instance.CreateBloodParticles(hitPos - transform.forward * 5F, scale, 
            lastAreaHit >= 10 && state == STATE_DYING, 
            lastAreaHit == 11 || lastAreaHit == 1);
        
        EffectsSystem.Instance.BlitDecal(-1, new Vector2(hitPos.x, hitPos.y), Quaternion.identity, transform.localScale);

        // Helmet and torso hits use the armor sound; the bare head, like every other area, uses
        // the body sound.
        if (lastAreaHit == 11 || lastAreaHit == 1)
        {
            BulletImpactSoundSystem.Instance.PlayArmorImpactSound(transform.position);
        }
        else
        {
            BulletImpactSoundSystem.Instance.PlayBodyImpactSound(transform.position);
        }

        this.EnemyHitSound.RegisterHit();
        return damage;
    }

    /// <summary>
    /// Setting lastAreaHit to 0 keeps survivor kills from ever counting as headshots, and Die(true)
    /// labels them friendly. Effects land at a small random offset above and beside the enemy.
    /// </summary>
    public override void TakeSurvivorDamage(int damage)
    {
        lastAreaHit = 0;

        life -= damage;
        if (life <= 0F)
        {
            life = 0F;
            Die(true);
        }

        float scale = EnemyManager2D.Rescale(transform.localPosition.y);
        
        EffectsSystem.Instance.CreateBloodParticles(transform.position - transform.forward * 5F +
            transform.up * Random.Range(.05F, .1F) + transform.right * Random.Range(-.05F, +.05F), scale, false, false);
        
        EffectsSystem.Instance.BlitDecal(-1, new Vector2(transform.position.x + Random.Range(-.05F, +.05F), 
            transform.position.y + Random.Range(.05F, .1F)), Quaternion.identity, transform.localScale);
    }

    public override void TakeExplosiveDamage(float damage)
    {
        // Explosive damage counts as area 0, as survivor damage does, so an earlier head hit
        // doesn't make its kill a headshot.
        lastAreaHit = 0;
        life -= damage;
        if (life <= 0F)
        {
            life = 0F;
            Die(false);
        }

        float scale = EnemyManager2D.Rescale(transform.localPosition.y);
        EffectsSystem.Instance.CreateBloodParticles(transform.position - transform.forward * 5F, scale, false, false);
        EffectsSystem.Instance.BlitDecal(-1, new Vector2(transform.position.x, transform.position.y), 
            Quaternion.identity, transform.localScale);
    }

    /// <summary>
    /// The dying state ends hit checks, and the player gets score, a kill and weapon challenge
    /// progress.
    /// </summary>
    private void Die(bool friendlies = false)
    {
        state = STATE_DYING;

        int dieAnimation = Random.Range(0, 2);
        myAnimator.SetInteger("Die", dieAnimation);

        // Headshots, helmets included, pay double: a reward of 50 gives 100.
        int score = lastAreaHit >= 10 ? reward * 2 : reward;
        
        if (!friendlies)
        {
            ScoreNotificationSystem.Instance.AddToQueue(lastAreaHit >= 10 ? "Headshot" : "Kill");
        }
        else
        {
            ScoreNotificationSystem.Instance.AddToQueue(lastAreaHit >= 10 ? "Friendly Headshot" : "Friendly Kill");
        }
        AudioManager.Instance.PlayKillSound(lastAreaHit >= 10);
        
        Player.Instance.AddScore(score);
        Player.Instance.AddKills(1, lastAreaHit >= 10, Player.Instance.CurWeapon.IsIronSighted1);
        Player.Instance.ChallengeAddKill(1, Player.Instance.CurWeapon.Id);
        
        if (lastAreaHit >= 10)
        {
            Player.Instance.ChallengeAddHeadshot(1, Player.Instance.CurWeapon.Id);
        }
    }

    /// <summary>
    /// Costs the player RealDamageBreakIn and removes the enemy without awarding any score.
    /// </summary>
    private void DealDamage()
    {
        Player.Instance.TakeDamage(this, RealDamageBreakIn);
        Remove();
    }

    private void Dissapear()
    {
        EffectsSystem.Instance.BlitSprite(mySpriteRenderer.sprite, colorVariation, 
            transform.position, Quaternion.identity, transform.localScale, false);
        
        Remove();
    }

    /// <summary>
    /// Every removal counts as a 2D death for round completion, including enemies that reached the
    /// player. The list entry is dropped at once, while Unity's Destroy waits until the frame ends.
    /// </summary>
    private void Remove()
    {
        state = STATE_DISSAPEARING;
        enemyManager.RemoveEnemy(this);
        enemyManager.MarkEnemyAsDead(false);

        Destroy(gameObject);
    }
}

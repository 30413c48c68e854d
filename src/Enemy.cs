/*
 * Base for enemies: holds shared health, reward, armour multipliers and sound references, caches
 * the Animator in Awake, and leaves the update and damage hooks for subclasses to override.
 */
using PathologicalGames;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public RandomSound RoarSound;
    public RandomSound DeathSound;
    public EnemyHitSound EnemyHitSound;

    protected Animator myAnimator;

    protected float showingUpProgress = 0f;

    protected float timeToSpawn = 1f;

    protected Vector3 speed;

    public int Reward = 1;
    protected float startLife = 100f;
    protected float life = 100f;

    protected float lHelmetMultiplier0;
    protected float lHelmetMultiplier1;
    protected float hHelmetMultiplier0;
    protected float hHelmetMultiplier1;
    protected float armorMultiplier0;
    protected float armorMultiplier1;
    protected float legMultiplier0;
    protected float legMultiplier1;
    protected float armMultiplier0;
    protected float armMultiplier1;

    protected Color colorVariation = Color.white;

    protected int lastAreaHit = -1;
    protected int DamageBreakIn = 1;

    protected int reward;

    protected float roarFrequency;
    protected float nextRoar;

    public int RealDamageBreakIn
    {
        // Scales DamageBreakIn by the life fraction left and rounds: DamageBreakIn 5 at half life
        // gives RoundToInt(2.5) = 2, since halves round to even.
        get { return Mathf.RoundToInt(DamageBreakIn * (life / startLife)); }
    }

    public virtual bool CanBeHitChecked
    {
        get { return true; }
    }

    protected virtual void Awake()
    {
        // Cached once so subclasses can drive animations without repeated lookups.
        myAnimator = GetComponent<Animator>();
    }

    // Use this for initialization
    protected virtual void Start()
    {
        
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        
    }

    /// <summary>
    /// The base does nothing; subclasses that can be hurt by survivors override it.
    /// </summary>
    public virtual void TakeSurvivorDamage(int damage)
    {
    }

    /// <summary>
    /// The base ignores explosions; overriding types apply their own damage.
    /// </summary>
    public virtual void TakeExplosiveDamage(float damage)
    {
    }
}

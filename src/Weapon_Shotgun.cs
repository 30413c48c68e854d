/*
 * Fires a shotgun spread: each shot drops StatProjectilesPerShot pellets at random points inside
 * the crosshair circle and resolves each through EnemyManager2D.CheckHit. Update ties the
 * crosshair's DistanceSize to its height between EnemyManager2D.StartY and StartY + SpanYInitial,
 * and Shoot reads that size to set the spread, so higher crosshair positions give a tighter cone.
 * When IsDamageDistanceScaled is set, the same height ratio also scales each pellet's damage.
 * PullTrigger either starts a shot or, with an empty magazine, counts presses toward an auto
 * reload or a weapon swap. Each shot then drives recoil, cartridge, muzzle flash, crosshair,
 * animation and shoot-button feedback.
 */
using UnityEngine;
using DG.Tweening;

public class Shotgun : Weapon
{
   
    public bool StatDoubleBarrel;
    [Space(20f)]
    public int StatProjectilesPerShot = 12;
    /// <summary>
    /// Spread multiplier at the bottom of the height range (ratio 0). It eases to EndScale at ratio
    /// 1.
    /// </summary>
    const float StartScale = 1.125f;
    const float EndScale = 1f;
    /// <summary>
    /// Damage factor at ratio 0, rising to EndDamage at ratio 1 when distance scaling is on.
    /// </summary>
    const float StartDamage = 0.25f;
    const float EndDamage = 1f;
    /// <summary>
    /// Both spans are overwritten in Awake, which must run before Update or CalculateDamageScale
    /// use them.
    /// </summary>
    float spanScale = 1f;
    float spanDamage = 1f;
    /// <summary>
    /// While false, every pellet uses a damage factor of 1 whatever its height.
    /// </summary>
    bool isDamageDistanceScaled = false;

    //=========================================================================================================================
    public bool IsDamageDistanceScaled
    {
        get
        {
            return isDamageDistanceScaled;
        }
        set
        {
            isDamageDistanceScaled = value;
        }
    }
    //=========================================================================================================================
    //Awake
    protected override void Awake()
    {
        base.Awake();
        // Negative, so the multiplier shrinks as the crosshair rises: (1.125 - 1) * -1 = -0.125,
        // and 1.125 + 1 * -0.125 = 1 at the top.
        spanScale = (StartScale - EndScale) * -1f;
        // 1 - 0.25 = 0.75, so the damage factor runs from 0.25 up to 1 over the span.
        spanDamage = (EndDamage - StartDamage);
    }
    //=========================================================================================================================
    //StartRound
    public override void StartRound(bool leveled, int damageUpgradeLevel, int accuracyUpgradeLevel, int reloadSpeedUpgradeLevel, int totalAmmoCountUpgradeLevel)
    {
        base.StartRound(leveled, damageUpgradeLevel, accuracyUpgradeLevel, reloadSpeedUpgradeLevel, totalAmmoCountUpgradeLevel);
        // Single takes priority when both flags are set. Mode 0 fires again on each call while the
        // trigger stays held, and mode 1 enables the double shot in Shoot.
        if (StatFireModeSingle)
        {
            CurFireMode = 2;
        }
        else if (StatFireModeBurst)
        {
            CurFireMode = 1;
        }
        else
        {
            CurFireMode = 0;
        }
    }
    //=========================================================================================================================
    //PutAway
    public override bool PutAway()
    {
        if (!base.PutAway())
        {
            return false;
        }
        // Runs only after the base put-away succeeds, easing the spread multiplier back to 1 over
        // the put-away time.
        DOTween.To(() => Crosshair.DistanceSize, x => Crosshair.DistanceSize = x, 1f, StatPutAwayTime).SetEase(Ease.OutQuart);
        return true;
    }
    //=========================================================================================================================
    //PullTrigger
    public override void PullTrigger()
    {
        // The first call of a press takes this branch. Later calls while IsTriggerPulled stays
        // true go to the else branch.
        if (!IsTriggerPulled)
        {
            IsTriggerPulled = true;
            // The dry click plays on an empty magazine even when the weapon isn't ready.
            if (MagazineAmmoLeft <= 0)
            {
                AudioSource.PlayOneShot(PullTriggerSnd);
            }
            if (IsReadyToUse)
            {
                if (MagazineAmmoLeft > 0)
                {
                    if (CurFireMode == 1)
                    {
                        BurstCount = 1;
                    }
                    Shoot();
                }
                else
                {
                    // Each empty press advances the counter. It reaches 0 only if it was -1 before
                    // the press. At 1 the first indicator lights, and at 2 both light and a reload
                    // or swap follows. Values above 2 start no new fade.
                    AutoReloadCounter++;

                    // Old fades are killed first so two tweens never drive the same alpha.
                    if (ShootButtonReloadAnimatedPart0Tween != null)
                    {
                        ShootButtonReloadAnimatedPart0Tween.Kill();
                    }
                    if (ShootButtonReloadAnimatedPart1Tween != null)
                    {
                        ShootButtonReloadAnimatedPart1Tween.Kill();
                    }
                    if (AutoReloadCounter == 0)
                    {
                        ShootButtonReloadAnimatedPart0Tween = ShootButtonReloadAnimatedPart0.DOFade(0.25f, 0.25f);
                        ShootButtonReloadAnimatedPart1Tween = ShootButtonReloadAnimatedPart1.DOFade(0.25f, 0.25f);
                    }
                    else if (AutoReloadCounter == 1)
                    {
                        ShootButtonReloadAnimatedPart0Tween = ShootButtonReloadAnimatedPart0.DOFade(1f, 0.25f);
                        ShootButtonReloadAnimatedPart1Tween = ShootButtonReloadAnimatedPart1.DOFade(0.25f, 0.25f);
                    }
                    else if (AutoReloadCounter == 2)
                    {
                        ShootButtonReloadAnimatedPart0Tween = ShootButtonReloadAnimatedPart0.DOFade(1f, 0.25f);
                        ShootButtonReloadAnimatedPart1Tween = ShootButtonReloadAnimatedPart1.DOFade(1f, 0.25f);
                    }
                    if (AutoReloadCounter == 2)
                    {
                        // With no reserve ammo, the player swaps weapons with -1 instead of
                        // reloading.
                        if (TotalAmmoLeft <= 0)
                        {
                            PlayerController.Instance.SwapWeapons(-1);
                        }
                        else
                        {
                            Reload();
                        }
                    }
                    // With no reserve left, the ammo text pops to 1.25 scale and red, then eases
                    // back to 1 and white over 0.25 s.
                    if (TotalAmmoLeft <= 0)
                    {
                        if (AmmoTextTween1 != null)
                        {
                            AmmoTextTween1.Kill();
                        }
                        if (AmmoTextTween2 != null)
                        {
                            AmmoTextTween2.Kill();
                        }
                        AmmoText.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
                        AmmoTextTween1 = AmmoText.DOScale(1f, 0.25f);
                        AmmoText.color = Color.red;
                        AmmoTextTween2 = AmmoText.DOColor(Color.white, 0.25f);
                    }
                }
            }
        }
        else
        {
            if (CurFireMode == 0)
            {
                if (IsReadyToUse && MagazineAmmoLeft > 0)
                {
                    Shoot();                    
                }
            }
        }
    }
    //=========================================================================================================================
    //Shoot
    public override void Shoot()
    {
        //Base
        IsReadyToUse = false;
        // Computed before ammo is taken. In mode 1 with exactly one round left, a normal single
        // shot fires.
        bool specialDoubleShot = CurFireMode == 1 && MagazineAmmoLeft > 1;
        //Stats
        MagazineAmmoLeft -= 1; 
        if (specialDoubleShot)
        {
            MagazineAmmoLeft -= 1;
        }
        AmmoText.text = MagazineAmmoLeft.ToString() + " - " + AmmoLeft.ToString();
        AmmoText.transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
        if (AmmoTextTween1 != null)
        {
            AmmoTextTween1.Kill();
        }
        AmmoTextTween1 = AmmoText.DOScale(1f, 0.25f);
        if (AmmoSlider != null)
        {
            // For example, 6 rounds left of 8 gives a slider value of 0.75.
            AmmoSlider.value = MagazineAmmoLeft / (float)FinalMagazineSize;
        }
        //Projectile
        Vector2 pos = Vector2.zero;
        bool foundCrit = false;
        // Every pellet rolls its own position, critical flag and damage.
        for (int i = 0; i < StatProjectilesPerShot; i++)
        {
            if (IsIronSighted && StatProjectilesPerShot < 2)
            {
                pos = Crosshair.transform.position;
            }
            else
            {
                // insideUnitCircle has radius 1, so the halving makes the spread's diameter Size *
                // DistanceSize. For example, Size 2 at DistanceSize 1.125 gives a radius of 1.125.
                Vector2 randomPosInCicrle = UnityEngine.Random.insideUnitCircle * (Crosshair.Size * Crosshair.DistanceSize) * 0.5f;
                pos = (Vector2)Crosshair.transform.position + randomPosInCicrle;
            }
            bool hit = false;
            bool critical = UnityEngine.Random.value <= FinalCritChance;
            // The critical multiplier applies to body damage only. Headshot damage below never
            // gets it.
            float damage = UnityEngine.Random.Range(FinalDamageMin, FinalDamageMax) * BoosterDamage * (critical ? FinalCritMulitplier : 1f);
            float damageHeadshot = UnityEngine.Random.Range(FinalDamageHeadshotMin, FinalDamageHeadshotMax) * BoosterDamage;
            // Scaling uses the pellet's own y, so pellets in one shot can deal different damage.
            float damageScale = isDamageDistanceScaled ? CalculateDamageScale(pos.y) : 1f;
            Projectile projectile = new Projectile(this, critical, damage * damageScale, damageHeadshot * damageScale, pos);
            if (EnemyManager2D.CheckHit(pos, projectile) > 0f)
            {
                hit = true;
            }
            // A critical roll counts only if that pellet actually hit.
            if (hit && critical)
            {
                foundCrit = true;
            }
        }
        // The second volley repeats the first for the second round spent by the double shot.
        if (specialDoubleShot)
        {
            for (int i = 0; i < StatProjectilesPerShot; i++)
            {
                if (IsIronSighted && StatProjectilesPerShot < 2)
                {
                    pos = Crosshair.transform.position;
                }
                else
                {
                    Vector2 randomPosInCicrle = UnityEngine.Random.insideUnitCircle * (Crosshair.Size * Crosshair.DistanceSize) * 0.5f;
                    pos = (Vector2)Crosshair.transform.position + randomPosInCicrle;
                }
                bool hit = false;
                bool critical = UnityEngine.Random.value <= FinalCritChance;
                float damage = UnityEngine.Random.Range(FinalDamageMin, FinalDamageMax) * BoosterDamage * (critical ? FinalCritMulitplier : 1f);
                float damageHeadshot = UnityEngine.Random.Range(FinalDamageHeadshotMin, FinalDamageHeadshotMax) * BoosterDamage;
                float damageScale = isDamageDistanceScaled ? CalculateDamageScale(pos.y) : 1f;
                Projectile projectile = new Projectile(this, critical, damage * damageScale, damageHeadshot * damageScale, pos);
                if (EnemyManager2D.CheckHit(pos, projectile) > 0f)
                {
                    hit = true;
                }
                if (hit && critical)
                {
                    foundCrit = true;
                }
            }
        }
        if (foundCrit)
        {
            // At this point pos holds the last pellet's position from the final loop, not
            // necessarily the critical pellet's.
            CriticalHitNotificationSystem.Instance.Add(pos);
            AudioManager.Instance.PlayCriticalSound();
        }
        //Recoil
        AddRecoil(StatRecoil);
        // The double shot applies recoil twice.
        if (specialDoubleShot)
        {
            AddRecoil(StatRecoil);
        }
        //Cartridge
        if ((!StatSpecialLastShot || MagazineAmmoLeft != 0) && CartridgeType >= 0)
        {
            // No cartridge is ejected when CartridgeType is negative, or when StatSpecialLastShot
            // is set and the magazine just emptied. A positive delay defers spawning to a
            // coroutine.
            if (CartridgeSpawnDelay <= 0f)
            {
                Vector3 dir = ShootingEffectsSystem.Instance.SpawnCartridge(this);
                if (CartridgeParticles != null)
                {
                    // Particles are aimed along the direction SpawnCartridge returns.
                    CartridgeParticles.transform.rotation = Quaternion.LookRotation(dir);
                    CartridgeParticles.Emit(10);
                }
                if (CartridgeParticles2 != null && DistortionNeeded)
                {
                    CartridgeParticles2.transform.rotation = Quaternion.LookRotation(dir);
                    CartridgeParticles2.Emit(10);
                }
            }
            else
            {
                StartCoroutine(CartridgeSpawn());
            }
        }
        //MuzzleFlash
        MuzzleFlash.gameObject.SetActive(true);
        // Small positional jitter of ±0.01 keeps repeated flashes from looking identical.
        MuzzleFlash.localPosition = new Vector3(UnityEngine.Random.Range(-0.01f, 0.01f), UnityEngine.Random.Range(-0.01f, 0.01f), 0f);
        // The int overload of Random.Range is used, so the rotation is a whole degree from -10 to
        // 9.
        MuzzleFlash.localRotation = Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-10, 10));
        MuzzleFlash.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        // Grows from 0.1 to full scale in 0.05 s, then hands off to OnMuzzleFlashShown.
        MuzzleFlash.DOScale(Vector3.one, 0.05f).OnComplete(OnMuzzleFlashShown);
        //Particles
        if (MuzzleParticles != null)
        {
            MuzzleParticles.Emit(10);
        }
        if (MuzzleParticles2 != null && DistortionNeeded)
        {
            MuzzleParticles2.Emit(1);
        }
        //Crosshair
        if (MagazineAmmoLeft <= 0)
        {
            // Empty magazine: the crosshair starts at 0.75 alpha and fades to 0.25 while widening
            // to the maximum dispersion. OnKill clears each reference, so later null checks skip
            // finished tweens.
            if (CrosshairAlphaTween != null)
            {
                CrosshairAlphaTween.Kill();
            }
            if (CrosshairSizeTween != null)
            {
                CrosshairSizeTween.Kill();
            }
            Crosshair.Alpha = 0.75f;
            CrosshairAlphaTween = DOTween.To(() => Crosshair.Alpha, x => Crosshair.Alpha = x, 0.25f, CrosshairAimingTime).SetEase(Ease.OutQuart).OnKill(() => CrosshairAlphaTween = null);
            CrosshairSizeTween = DOTween.To(() => Crosshair.Size, x => Crosshair.Size = x, FinalStatMaxDispersion, CrosshairAimingTime).SetEase(Ease.OutQuart).OnKill(() => CrosshairSizeTween = null);
        }
        else
        {
            if (CrosshairAlphaTween != null)
            {
                CrosshairAlphaTween.Kill();
            }
            if (CrosshairSizeTween != null)
            {
                CrosshairSizeTween.Kill();
            }
            // The size starts 1.5x the minimum dispersion and eases back in.
            Crosshair.Alpha = 0.25f;
            Crosshair.Size = FinalStatMinDispersion * 1.5f;
            CrosshairAlphaTween = DOTween.To(() => Crosshair.Alpha, x => Crosshair.Alpha = x, 0.75f, CrosshairAimingTime).SetEase(Ease.OutQuart).OnKill(() => CrosshairAlphaTween = null);
            CrosshairSizeTween = DOTween.To(() => Crosshair.Size, x => Crosshair.Size = x, FinalStatMinDispersion, CrosshairAimingTime).SetEase(Ease.OutQuart).OnKill(() => CrosshairSizeTween = null);
        }
        //Effects
        if ((StatSpecialLastShot && MagazineAmmoLeft == 0) || specialDoubleShot)
        {
            // The special animation and sound play for a special last shot or a double shot. The
            // sound falls back to ShootSnd when no special clip is set.
            WeaponAnimator.SetTrigger("ShootSpecial");
            CharacterAnimator.SetTrigger("ShootSpecial");
            AudioSource.PlayOneShot(ShootSpecialSnd != null ? ShootSpecialSnd : ShootSnd);

            StartCoroutine(OnShootTimer(true));
        }
        else
        {
            WeaponAnimator.SetTrigger("Shoot");
            CharacterAnimator.SetTrigger("Shoot");            
            AudioSource.PlayOneShot(ShootSnd);

            StartCoroutine(OnShootTimer(false));
        }

        //ShootButton
        if (MagazineAmmoLeft <= 0)
        {
            // An empty magazine swaps the shoot button for the reload button. The shoot group
            // fades out and shrinks to 0.01 while the reload group fades in and scales to 1. Both
            // animated parts reset to 0.25, the dim state PullTrigger lights up press by press.
            if (ShootButtonShootTween != null)
            {
                ShootButtonShootTween.Kill();
            }
            if (ShootButtonReloadTween != null)
            {
                ShootButtonReloadTween.Kill();
            }
            if (ShootButtonShootTween2 != null)
            {
                ShootButtonShootTween2.Kill();
            }
            if (ShootButtonReloadTween2 != null)
            {
                ShootButtonReloadTween2.Kill();
            }
            if (ShootButtonReloadAnimatedPart0Tween != null)
            {
                ShootButtonReloadAnimatedPart0Tween.Kill();
            }
            if (ShootButtonReloadAnimatedPart1Tween != null)
            {
                ShootButtonReloadAnimatedPart1Tween.Kill();
            }
            ShootButtonShootTween = ShootButtonShootGroup.DOFade(0f, 0.25f);
            ShootButtonReloadTween = ShootButtonReloadGroup.DOFade(1f, 0.25f);
            ShootButtonShootTween2 = ShootButtonShootTransform.DOScale(new Vector3(0.01f, 0.01f, 0.01f), 0.25f);
            ShootButtonReloadTween2 = ShootButtonReloadTransform.DOScale(Vector3.one, 0.25f);
            ShootButtonReloadAnimatedPart0.alpha = 0.25f;
            ShootButtonReloadAnimatedPart1.alpha = 0.25f;
        }
        if (TotalAmmoLeft <= 0)
        {
            // Runs after the shot once no reserve ammo remains.
            Player.Instance.RanOutOfAmmo();
        }
    }
    //=========================================================================================================================
    //Update
    protected override void Update()
    {
        base.Update();

        // Once shown, the spread multiplier snaps to the height-based value. While taking out, it
        // eases toward it at a rate of 10 per second.
        if (GlobalState == GlobalStateShown)
        {
            // ratio is 0 at StartY and 1 at StartY + SpanYInitial, and it isn't clamped. For
            // example, StartY 0, span 10 and y 5 give ratio 0.5 and a multiplier of 1.125 - 0.0625
            // = 1.0625.
            float valueY = (Crosshair.transform.position.y - EnemyManager2D.StartY);
            float ratio = valueY / EnemyManager2D.SpanYInitial;
            float valueNew = StartScale + ratio * spanScale;            
            Crosshair.DistanceSize = valueNew;
        }
        else if (GlobalState == GlobalStateTakingOut)
        {
            float valueY = (Crosshair.transform.position.y - EnemyManager2D.StartY);
            float ratio = valueY / EnemyManager2D.SpanYInitial;
            float valueNew = StartScale + ratio * spanScale;
            // The lerp factor of deltaTime * 10 closes about a sixth of the gap per frame at 60
            // fps.
            Crosshair.DistanceSize = Mathf.Lerp(Crosshair.DistanceSize, valueNew, Time.deltaTime * 10f);
        }
    }
    //=========================================================================================================================
    //CalculateDamageScale
    protected float CalculateDamageScale(float y)
    {
        // For example, y halfway up the span gives 0.25 + 0.5 * 0.75 = 0.625. A ratio below -1/3
        // clamps to 0. There is no upper clamp, so y above the span gives a factor over 1.
        float valueY = y - EnemyManager2D.StartY;
        float ratio = valueY / EnemyManager2D.SpanYInitial;
        float valueNew = StartDamage + ratio * spanDamage;
        return valueNew < 0f ? 0f : valueNew;
    }
    //=========================================================================================================================
}
//=========================================================================================================================
public struct Projectile
{
    /// <summary>
    /// A value type, so each pellet passed to CheckHit carries its own copy of the weapon reference
    /// and damage.
    /// </summary>
    public Weapon Weapon;
    public bool Critical;
    public float Damage;
    public float DamageHeadshot;
    public Vector3 HitPos;
    public Ray Ray;

    /// <summary>
    /// Position-based hit. Ray is left as a default Ray. The shotgun passes a Vector2, which
    /// converts with z = 0.
    /// </summary>
    public Projectile(Weapon weapon, bool critical, float damage, float damageHeadshot, Vector3 hitPos)
    {
        Weapon = weapon;
        Critical = critical;
        Damage = damage;
        DamageHeadshot = damageHeadshot;
        HitPos = hitPos;
        Ray = new Ray();
    }

    /// <summary>
    /// Ray-based hit. HitPos is set to Vector3.zero, so readers must know which constructor was
    /// used.
    /// </summary>
    public Projectile(Weapon weapon, bool critical, float damage, float damageHeadshot, Ray ray)
    {
        Weapon = weapon;
        Critical = critical;
        Damage = damage;
        DamageHeadshot = damageHeadshot;
        HitPos = Vector3.zero;
        Ray = ray;
    }
}
//=========================================================================================================================

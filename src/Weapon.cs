/*
 * Runs one firearm of a first-person shooter: it turns trigger input into hits on a 2D enemy
 * layer, and drives the crosshair, the ammo HUD and the shoot/reload button. A host calls Init
 * once to hand over animators, crosshair, enemy manager and UI widgets. It then calls StartRound,
 * which derives damage, dispersion, reload durations and ammo from the WeaponLibrary entry and
 * upgrade levels. TakeOut and PutAway step GlobalState through timed transitions that report to
 * Player. While IsReadyToUse, PullTrigger calls Shoot, which locks the weapon until OnShootTimer
 * frees it or chains the next burst shot. Reloads run either as a three-phase coroutine chain or,
 * while holstered, as a tween-driven assisted reload; tween handles are killed before being
 * replaced.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Weapon : MonoBehaviour {
	[Space (20)]
	public string Name = "Weapon";

	public Transform CameraNormal;
	public Transform CameraIronsight;

	public Transform ShootingOrigin;

	public Transform CartridgeOrigin;

	public AudioClip ShootSnd;
	public AudioClip ShootSpecialSnd;

	public AudioClip Reload0Snd;
	public AudioClip Reload1Snd;
	public AudioClip Reload2Snd;

	public AudioClip PullTriggerSnd;
	public AudioClip ReleaseTriggerSnd;

	/// <summary>
	/// Seconds for holstering and drawing. StartRound scales them by BoosterSpeed into PutAwayTimer
	/// and TakeOutTimer, and reuses them as Reload0Time and Reload2Time, so the first and last
	/// reload phases last exactly as long as putting away and taking out.
	/// </summary>
	public float StatTakeOutTime = 0.733f;
	public float StatPutAwayTime = 0.733f;

	/// <summary>
	/// Copied into FireDelay and baked into ShootTimer once in Awake, so changing it later does not
	/// change the fire rate.
	/// </summary>
	public float StatFireDelay = 0.25f;

	/// <summary>
	/// The three flags enable full-auto, burst and single modes, which CurFireMode encodes as 0, 1
	/// and 2.
	/// </summary>
	public bool StatFireModeSingle = true;

	public bool StatFireModeBurst = false;
	/// <summary>
	/// Shots per burst. PullTrigger starts BurstCount at 1, and OnShootTimer fires again while
	/// BurstCount is below this value. With 3 the counts run 1, 2, 3, giving three shots.
	/// </summary>
	public int StatBurstSize = 3;

	public bool StatFireModeFull = true;

	/// <summary>
	/// When set, the shot that empties the magazine uses the ShootSpecial animation and sound,
	/// waits on the shorter ShootTimerSpecial, and ejects no cartridge.
	/// </summary>
	public bool StatSpecialLastShot = false;

	[Space (20)]
	public Transform MuzzleFlash;


	/// <summary>
	/// A negative value turns off cartridge ejection in Shoot.
	/// </summary>
	public int CartridgeType = -1;
	public int CartridgeSound = -1;

	/// <summary>
	/// Not read within this class; Shoot passes the whole weapon to
	/// ShootingEffectsSystem.SpawnCartridge.
	/// </summary>
	public float CartridgeSpawnForce = 2.0f;
	public float CartridgeSpawnTorque = 15.0f;

	/// <summary>
	/// Zero or less ejects in the same frame as the shot; a positive value defers ejection through
	/// the CartridgeSpawn coroutine, whose timer Awake builds once.
	/// </summary>
	public float CartridgeSpawnDelay = 0.0f;

	public float PosX1Modifier = 0.001f;
	public float PosX2Modifier = 0.035f;

	public float PosY1Modifier = 0.024f;
	public float PosY2Modifier = 0.024f;

	public float PosZ1Modifier = -0.025f;
	public float PosZ2Modifier = 0.010f;

	[Space (20)]
	public ParticleSystem MuzzleParticles;
	/// <summary>
	/// The second muzzle and cartridge particle systems emit only while DistortionNeeded is true.
	/// </summary>
	public ParticleSystem MuzzleParticles2;
	public Material DistortionMaterial;

	public ParticleSystem CartridgeParticles;
	public ParticleSystem CartridgeParticles2;

	protected Animator WeaponAnimator;
	protected Animator CharacterAnimator;

	protected AudioSource AudioSource;

	protected EnemyManager2D EnemyManager2D;
	protected Crosshair Crosshair;

	/// <summary>
	/// Defaults only; StartRound overwrites every Final* stat from the library entry.
	/// </summary>
	protected float FinalDamageMin = 25.0f;
	protected float FinalDamageMax = 75.0f;

	protected float FinalDamageHeadshotMin = 150.0f;
	protected float FinalDamageHeadshotMax = 250.0f;

	/// <summary>
	/// Multiplies body damage on a crit; headshot damage never gets it.
	/// </summary>
	protected float FinalCritMulitplier = 2.0f;
	protected float FinalCritChance = 0.1f;

	/// <summary>
	/// Crosshair size bounds: the minimum is the settled aim size and the maximum is shown while
	/// holstered, reloading or empty. Hip-fire shots land within half the current Crosshair.Size of
	/// its centre.
	/// </summary>
	protected float FinalStatMinDispersion = 0.25f;
	protected float FinalStatMaxDispersion = 1.00f;

	public float FinalStatMinDispersion1 { get { return FinalStatMinDispersion; } }

	protected float FireDelay = 1.0f;
	/// <summary>
	/// Awake fixes this at 0.16667 seconds for the special last shot.
	/// </summary>
	protected float FireDelaySpecial = 1.0f;

	/// <summary>
	/// Seconds the crosshair takes to recover after each shot.
	/// </summary>
	protected float CrosshairAimingTime = 1.0f;

	protected Transform RecoilPivot;

	/// <summary>
	/// Event ids passed to Player.OnWeaponEvent once a put-away or take-out timer finishes.
	/// </summary>
	public const int PUT_AWAY = 1;
	public const int TAKEN_OUT = 2;

	protected int WeaponId;

	/// <summary>
	/// Cycles Hidden, TakingOut, Shown, PuttingAway, Hidden; CanBeSwapped holds only in Shown.
	/// </summary>
	protected int GlobalState;
	public int Id { get { return WeaponId; } }
	public bool CanBeSwapped { get { return GlobalState == GlobalStateShown; } }
	public const int GlobalStateHidden = 0;
	public const int GlobalStateTakingOut = 1;
	public const int GlobalStateShown = 2;
	public const int GlobalStatePuttingAway = 3;

	protected float CurDispersion = 0.0f;

	protected Tween CrosshairAlphaTween;
	protected Tween CrosshairSizeTween;
	protected Tween CrosshairVisibilityTween;

	/// <summary>
	/// Gate for shooting, reloading and fire-mode changes. Shoot, Reload and PutAway clear it.
	/// OnShootTimer, the last reload phase and the take-out timer set it again.
	/// </summary>
	protected bool IsReadyToUse = false;
	/// <summary>
	/// While true, Update calls PullTrigger every frame. The first call is the press; later calls
	/// only repeat fire in full-auto.
	/// </summary>
	protected bool IsTriggerPulled = false;

	/// <summary>
	/// Cached yield instructions rebuilt in StartRound. Coroutines yield these objects rather than
	/// the float durations, so a changed duration takes effect only when its timer is rebuilt.
	/// </summary>
	protected WaitForSeconds PutAwayTimer = null;
	protected WaitForSeconds TakeOutTimer = null;

	protected bool IsIronSighted = false;
	public bool IsIronSighted1 { get { return IsIronSighted; } }

	/// <summary>
	/// Eases between 0 (hip) and 1 (iron sight) over 0.25 seconds in ToggleIronSight; other
	/// components read it through IronSightBalance1.
	/// </summary>
	protected float IronSightBalance = 0.0f;
	public float IronSightBalance1 { get { return IronSightBalance; } }
	protected Tween IronSightBalanceTween;

	protected WaitForSeconds ShootTimer = null;
	protected WaitForSeconds ShootTimerSpecial = null;
	 
	protected WaitForSeconds CartridgeSpawnTimer = null;

	/// <summary>
	/// AddRecoil pushes Recoil and the destinations up. Update decays both toward zero and moves
	/// RecoilX/RecoilY toward the destinations, so the visible offset rises and then settles.
	/// </summary>
	protected float Recoil = 0.0f;
	protected float RecoilDestX = 0.0f;
	protected float RecoilDestY = 0.0f;
	public float RecoilX1 { get { return RecoilX; } }
	protected float RecoilX = 0.0f;
	public float RecoilY1 { get { return RecoilY; } }
	protected float RecoilY = 0.0f;

	protected float StatRecoil = 0.1f;
	protected float StatRecoilCompensation = 5.0f;

	/// <summary>
	/// Counts trigger pulls on an empty magazine; the second pull starts a reload or a weapon swap.
	/// A completed reload, CancelReload and AssistedReload reset it to zero.
	/// </summary>
	protected int AutoReloadCounter = 0;

	protected int MagazineAmmoLeft = 30;

	/// <summary>
	/// -1 when no reload runs; 0, 1 and 2 are the stages OnReloadTimer steps through.
	/// </summary>
	protected int ReloadPhase = -1;

	protected float Reload0Time = 1.0f;
	protected float Reload1Time = 1.0f;
	protected float Reload2Time = 1.0f;

	protected WaitForSeconds Reload0Timer = null;
	protected WaitForSeconds Reload1Timer = null;
	protected WaitForSeconds Reload2Timer = null;

	protected Coroutine ReloadCoroutine;

	/// <summary>
	/// PutAway starts an assisted reload only when FinalAssistedReload is below 100, and
	/// OnAssistedReload multiplies Reload1Time by it. AssistedReloadInProgress is -1 when idle, 0
	/// while the slider drains and 1 while it refills.
	/// </summary>
	protected float FinalAssistedReload = -1.0f;
	protected int AssistedReloadInProgress = -1;

	protected float FinalReloadSpeed = 1.0f;

	protected CanvasGroup AmmoActiveGroup;
	protected Slider AmmoSlider;

	protected TextMeshProUGUI AmmoText;

	protected Tween AmmoSliderTween;

	protected Tween AssistedReloadTween;

	/// <summary>
	/// The total includes the magazine, while AmmoLeft is the reserve outside it; with these
	/// defaults 240 - 30 leaves 210.
	/// </summary>
	protected int FinalTotalAmmoCount = 240;
	protected int FinalMagazineSize = 30;

	protected int AmmoLeft = 210;

	protected Tween AmmoTextTween1;
	protected Tween AmmoTextTween2;

	protected CanvasGroup ShootButtonShootGroup;
	protected CanvasGroup ShootButtonReloadGroup;
	protected CanvasGroup ShootButtonReloadAnimatedPart0;
	protected CanvasGroup ShootButtonReloadAnimatedPart1;
	protected RectTransform ShootButtonReloadAnimatedPart;

	protected Transform ShootButtonShootTransform;
	protected Transform ShootButtonReloadTransform;

	protected Tween ShootButtonShootTween;
	protected Tween ShootButtonReloadTween;

	protected Tween ShootButtonShootTween2;
	protected Tween ShootButtonReloadTween2;

	protected Tween ShootButtonReloadAnimatedPart0Tween;
	protected Tween ShootButtonReloadAnimatedPart1Tween;

	/// <summary>
	/// 0 is full-auto and 1 is burst. Any other value fires once per press.
	/// </summary>
	public int CurFireMode;

	/// <summary>
	/// -1 outside a burst.
	/// </summary>
	protected int BurstCount = -1;

	/// <summary>
	/// StartRound resets both to 1. Damage rolls and all timers are multiplied by them.
	/// </summary>
	protected float BoosterDamage = 1.0f;
	protected float BoosterSpeed = 1.0f;

	public int TutorialAmmoLeft { get { return MagazineAmmoLeft; } }
	public int TutorialAutoReloadCounter { get { return AutoReloadCounter; } }
	/// <summary>
	/// Magazine plus reserve; zero triggers the out-of-ammo paths in PullTrigger and Shoot.
	/// </summary>
	public int TotalAmmoLeft { get { return MagazineAmmoLeft + AmmoLeft; } }

	public float DebugFinalDamageMin { get { return FinalDamageMin; } set { FinalDamageMin = value; } }
	public float DebugFinalDamageMax { get { return FinalDamageMax; } set { FinalDamageMax = value; } }
	public float DebugFinalDispersionMin { get { return FinalStatMinDispersion; } set { FinalStatMinDispersion = value; } }
	public float DebugFinalDispersionMax { get { return FinalStatMaxDispersion; } set { FinalStatMaxDispersion = value; } }
	/// <summary>
	/// The setter also rebuilds Reload1Timer because phase 1 yields that object; the next
	/// StartRound overwrites both.
	/// </summary>
	public float DebugReloadTime { get { return Reload1Time; } set { Reload1Time = value; Reload1Timer = new WaitForSeconds (Reload1Time); } }
	public float DebugRecoil { get { return StatRecoil; } set { StatRecoil = value; } }
	public float DebugRecoilCompensation { get { return StatRecoilCompensation; } set { StatRecoilCompensation = value; } }

	/// <summary>
	/// Adds one magazine's worth to the reserve and refreshes the text. FinalTotalAmmoCount is
	/// untouched, so a later Resupply recomputes the reserve without this extra.
	/// </summary>
	public void DebugAddMag () {
		AmmoLeft += FinalMagazineSize;
		AmmoText.text = MagazineAmmoLeft + " - " + AmmoLeft;
	}

	delegate void WeaponCallback (Weapon weapon, int eventId);

	/// <summary>
	/// Caches the animator and audio source and bakes the shot timers. It also hides the muzzle
	/// flash, which Shoot shows briefly.
	/// </summary>
	protected virtual void Awake () {
		WeaponAnimator = GetComponent<Animator> ();
		AudioSource = GetComponent<AudioSource> ();

		FireDelay = StatFireDelay;
		FireDelaySpecial = 0.16667f;

		ShootTimer = new WaitForSeconds (FireDelay);
		ShootTimerSpecial = new WaitForSeconds (FireDelaySpecial);

		CartridgeSpawnTimer = new WaitForSeconds (CartridgeSpawnDelay);

		if (MuzzleFlash != null) {
			MuzzleFlash.gameObject.SetActive (false);
		}
	}

	private WeaponCallback weaponCallback;

	/// <summary>
	/// Stores scene references and must run before StartRound, TakeOut or Shoot, which dereference
	/// them. The RectTransforms of the two button groups are fetched here for the scale tweens.
	/// DistortionNeeded is taken from Settings and needs both the distortion option and a
	/// ColorGrading above zero.
	/// </summary>
	public virtual void Init (int id, Animator characterAnimator, Crosshair crosshair, EnemyManager2D enemyManager2D, Transform recoilPivot, CanvasGroup ammoActiveGroup, Slider ammoSlider, TextMeshProUGUI ammoText, CanvasGroup shootButtonShootGroup, CanvasGroup shootButtonReloadGroup, RectTransform shootButtonReloadAnimatedPart, CanvasGroup shootButtonReloadAnimatedPart0, CanvasGroup shootButtonReloadAnimatedPart1) {
		WeaponId = id;

		CharacterAnimator = characterAnimator;

		Crosshair = crosshair;

		EnemyManager2D = enemyManager2D;

		RecoilPivot = recoilPivot;

		AmmoActiveGroup = ammoActiveGroup;

		AmmoSlider = ammoSlider;

		AmmoText = ammoText;

		ShootButtonShootGroup = shootButtonShootGroup;
		ShootButtonReloadGroup = shootButtonReloadGroup;
		ShootButtonReloadAnimatedPart = shootButtonReloadAnimatedPart;

		ShootButtonShootTransform = shootButtonShootGroup.GetComponent<RectTransform> ();
		ShootButtonReloadTransform = shootButtonReloadGroup.GetComponent<RectTransform> ();

		ShootButtonReloadAnimatedPart0 = shootButtonReloadAnimatedPart0;
		ShootButtonReloadAnimatedPart1 = shootButtonReloadAnimatedPart1;

		DistortionNeeded = (Settings.Instance.Distortion && Settings.Instance.ColorGrading > 0);
	}

	/// <summary>
	/// Gates the secondary particle systems; SetDistortionNeeded can override the value Init
	/// derived.
	/// </summary>
	protected bool DistortionNeeded = true;

	public void SetDistortionNeeded (bool value) {
		DistortionNeeded = value;
	}

	/// <summary>
	/// Derives every round stat from the library entry. When leveled, each main stat counts as
	/// level 5 of its per-level upgrade plus the extra [1] bonus. Otherwise it is the level times
	/// the per-level value. Each secondary bonus unlocks only at level 5 or higher of its paired
	/// main stat: damage gives crit multiplier, accuracy gives crit chance, reload gives assisted
	/// reload and total ammo gives magazine size.
	/// </summary>
	public virtual void StartRound (bool leveled, int damageUpgradeLevel, int accuracyUpgradeLevel, int reloadSpeedUpgradeLevel, int totalAmmoUpgradeLevel) {
		WeaponLibraryItem weaponLibraryItem = WeaponLibrary.Instance[WeaponId];

		float baseDamage0 = weaponLibraryItem.BaseDamage0;
		float baseDamage1 = weaponLibraryItem.BaseDamage1;

		float baseHeadshotDamage0 = weaponLibraryItem.BaseHeadshotDamage0;
		float baseHeadshotDamage1 = weaponLibraryItem.BaseHeadshotDamage1;

		float baseAccuracy0 = weaponLibraryItem.BaseAccuracy0;
		float baseAccuracy1 = weaponLibraryItem.BaseAccuracy1;

		float baseReloadSpeed = weaponLibraryItem.BaseReloadSpeed;
		int baseTotalAmmo = weaponLibraryItem.BaseTotalAmmo;

		float damageUpgrade = 0.0f;
		if (leveled) {
			// Example: DamageUpgrade {2, 10} gives 5 * 2 + 10 = 20 when leveled, or 3 * 2 = 6 at
			// level 3.
			damageUpgrade = 5.0f * weaponLibraryItem.DamageUpgrade[0] + weaponLibraryItem.DamageUpgrade[1];
		} else {
			damageUpgrade = damageUpgradeLevel * weaponLibraryItem.DamageUpgrade[0];
		}

		float accuracyUpgrade = 0.0f;
		if (leveled) {
			accuracyUpgrade = 5.0f * weaponLibraryItem.AccuracyUpgrade[0] + weaponLibraryItem.AccuracyUpgrade[1];
		} else {
			accuracyUpgrade = accuracyUpgradeLevel * weaponLibraryItem.AccuracyUpgrade[0];
		}

		float reloadSpeedUpgrade = 0.0f;
		if (leveled) {
			reloadSpeedUpgrade = 5.0f * weaponLibraryItem.ReloadSpeedUpgrade[0] + weaponLibraryItem.ReloadSpeedUpgrade[1];
		} else {
			reloadSpeedUpgrade = reloadSpeedUpgradeLevel * weaponLibraryItem.ReloadSpeedUpgrade[0];
		}

		int totalAmmoUpgrade = 0;
		if (leveled) {
			totalAmmoUpgrade = 5 * weaponLibraryItem.TotalAmmoUpgrade[0] + weaponLibraryItem.TotalAmmoUpgrade[1];
		} else {
			totalAmmoUpgrade = totalAmmoUpgradeLevel * weaponLibraryItem.TotalAmmoUpgrade[0];
		}

		float baseCritMultiplier = weaponLibraryItem.BaseCritMultiplier;
		float baseCritChance = weaponLibraryItem.BaseCritChance;

		float baseAssistedReload = weaponLibraryItem.BaseAssistedReloadSpeed;
		int baseMagazineSize = weaponLibraryItem.BaseMagazineSize;

		float critMultiplierUpgrade = 0.0f;
		if (leveled) {
			critMultiplierUpgrade = weaponLibraryItem.CritMultiplierUpgrade[0] + weaponLibraryItem.CritMultiplierUpgrade[1];
		} else {
			// The whole [0] bonus applies at level 5 and nothing below it; there is no partial
			// step.
			critMultiplierUpgrade = (damageUpgradeLevel >= 5) ? weaponLibraryItem.CritMultiplierUpgrade[0] : 0.0f;
		}

		float critChanceUpgrade = 0.0f;
		if (leveled) {
			critChanceUpgrade = weaponLibraryItem.CritChanceUpgrade[0] + weaponLibraryItem.CritChanceUpgrade[1];
		} else {
			critChanceUpgrade = (accuracyUpgradeLevel >= 5) ? weaponLibraryItem.CritChanceUpgrade[0] : 0.0f;
		}

		float assistedReloadUpgrade = 0.0f;
		if (leveled) {
			assistedReloadUpgrade = weaponLibraryItem.AssistedReloadSpeedUpgrade[0] + weaponLibraryItem.AssistedReloadSpeedUpgrade[1];
		} else {
			assistedReloadUpgrade = (reloadSpeedUpgradeLevel >= 5) ? weaponLibraryItem.AssistedReloadSpeedUpgrade[0] : 0.0f;
		}

		int magazineSizeUpgrade = 0;
		// A negative first entry disables the magazine upgrade in both modes.
		if (weaponLibraryItem.MagazineSizeUpgrade[0] >= 0) {
			if (leveled) {
				magazineSizeUpgrade = weaponLibraryItem.MagazineSizeUpgrade[0] + weaponLibraryItem.MagazineSizeUpgrade[1];
			} else {
				magazineSizeUpgrade = (totalAmmoUpgradeLevel >= 5) ? weaponLibraryItem.MagazineSizeUpgrade[0] : 0;
			}
		}

		BoosterDamage = 1.0f;
		BoosterSpeed = 1.0f;

		// The weapon starts the round hidden and not ready, so TakeOut must run before it can
		// fire.
		GlobalState = GlobalStateHidden;
		IsReadyToUse = false;
		IsTriggerPulled = false;

		FinalDamageMin = baseDamage0 + damageUpgrade;
		FinalDamageMax = baseDamage1 + damageUpgrade;

		// Headshot damage gets the same flat damage upgrade as body damage.
		FinalDamageHeadshotMin = baseHeadshotDamage0 + damageUpgrade;
		FinalDamageHeadshotMax = baseHeadshotDamage1 + damageUpgrade;

		FinalStatMinDispersion = baseAccuracy0 + accuracyUpgrade;
		FinalStatMaxDispersion = baseAccuracy1 + accuracyUpgrade;

		FinalReloadSpeed = baseReloadSpeed + reloadSpeedUpgrade;

		TakeOutTimer = new WaitForSeconds (StatTakeOutTime * BoosterSpeed);
		PutAwayTimer = new WaitForSeconds (StatPutAwayTime * BoosterSpeed);

		// FinalReloadSpeed is used as a duration in seconds. Example: 0.733 + 2 + 0.733 gives a
		// 3.466-second reload at booster 1.
		Reload0Time = StatPutAwayTime * BoosterSpeed;
		Reload1Time = FinalReloadSpeed * BoosterSpeed;
		Reload2Time = StatTakeOutTime * BoosterSpeed;

		Reload0Timer = new WaitForSeconds (Reload0Time);
		Reload2Timer = new WaitForSeconds (Reload2Time);
		Reload1Timer = new WaitForSeconds (Reload1Time);

		FinalCritMulitplier = baseCritMultiplier + critMultiplierUpgrade;
		FinalCritChance = baseCritChance + critChanceUpgrade;

		FinalAssistedReload = baseAssistedReload + assistedReloadUpgrade;

		FinalMagazineSize = baseMagazineSize + magazineSizeUpgrade;
		// The magazine starts full and the slider full to match.
		MagazineAmmoLeft = FinalMagazineSize;

		if (AmmoSlider != null) {
			AmmoSlider.value = 1.0f;
		}

		FinalTotalAmmoCount = baseTotalAmmo + totalAmmoUpgrade;
		// Example: a total of 240 with a 30-round magazine leaves 210 in reserve.
		AmmoLeft = FinalTotalAmmoCount - FinalMagazineSize;

		AmmoText.text = MagazineAmmoLeft + " - " + AmmoLeft;

		// Preference is full-auto, then burst, then single. Single is chosen whenever full and
		// burst are both off, whatever StatFireModeSingle says.
		if (StatFireModeFull) {
			CurFireMode = 0;
		}
		else if (StatFireModeBurst) {
			CurFireMode = 1;
		}
		else {
			CurFireMode = 2;
		}

		BurstCount = -1;

		StatRecoil = weaponLibraryItem.Recoil;
		StatRecoilCompensation = weaponLibraryItem.RecoilCompensation;

		// Starts dim and at the widest spread, as for a holstered weapon; TakeOut tweens it to
		// 0.75 alpha and the minimum spread.
		Crosshair.Alpha = 0.25f;
		Crosshair.Size = FinalStatMaxDispersion;
	}

	public virtual void Resupply () {
		// The total includes the rounds in the magazine, as in Init.
		AmmoLeft = FinalTotalAmmoCount - MagazineAmmoLeft;
		AmmoText.text = MagazineAmmoLeft + " - " + AmmoLeft;
	}

	/// <summary>
	/// Polls the held trigger, then decays recoil. Mathf.Lerp clamps its factor to 1. With
	/// compensation 5 at 60 fps the factor is about 0.083, so each value loses about 8% of its
	/// distance to the target per frame.
	/// </summary>
	protected virtual void Update () {
		if (IsTriggerPulled) {
			PullTrigger ();
		}

		Recoil = Mathf.Lerp (Recoil, 0.0f, Time.deltaTime * StatRecoilCompensation);

		RecoilDestX = Mathf.Lerp (RecoilDestX, 0.0f, Time.deltaTime * StatRecoilCompensation);
		RecoilDestY = Mathf.Lerp (RecoilDestY, 0.0f, Time.deltaTime * StatRecoilCompensation);

		RecoilX = Mathf.Lerp (RecoilX, RecoilDestX, Time.deltaTime * StatRecoilCompensation);
		RecoilY = Mathf.Lerp (RecoilY, RecoilDestY, Time.deltaTime * StatRecoilCompensation);

		// The crosshair's own Distance is kept as the z component.
		Crosshair.Recoil = new Vector3 (RecoilX, RecoilY, Crosshair.Distance);
	}

	/// <summary>
	/// True as soon as a single round is spent.
	/// </summary>
	protected virtual bool IsReloadNeeded {
		get {
			return MagazineAmmoLeft < FinalMagazineSize;
		}
	}

	/// <summary>
	/// Aborts any assisted reload, which slides the slider back to the real fill, then starts the
	/// take-out timer. The character animator adopts this weapon's controller before the triggers
	/// are set so both play TakeOut. Crosshair tweens last Reload2Time, which equals the take-out
	/// duration.
	/// </summary>
	public virtual void TakeOut () {
		if (AssistedReloadInProgress >= 0) {
			CancelAssistedReload ();
		}

		GlobalState = GlobalStateTakingOut;
		StartCoroutine (OnGlobalStateTimer ());

		CharacterAnimator.runtimeAnimatorController = WeaponAnimator.runtimeAnimatorController;

		WeaponAnimator.SetTrigger ("TakeOut");
		CharacterAnimator.SetTrigger ("TakeOut");

		WeaponAnimator.SetFloat ("SpeedBooster", BoosterSpeed);
		CharacterAnimator.SetFloat ("SpeedBooster", BoosterSpeed);

		AudioSource.PlayOneShot (Reload2Snd);

		if (CrosshairAlphaTween != null) {
			CrosshairAlphaTween.Kill ();
		}
		if (CrosshairSizeTween != null) {
			CrosshairSizeTween.Kill ();
		}
		if (CrosshairVisibilityTween != null) {
			CrosshairVisibilityTween.Kill ();
		}

		Crosshair.Alpha = 0.25f;
		CrosshairAlphaTween = DOTween.To (
			() => Crosshair.Alpha,
			(x) => Crosshair.Alpha = x,
			0.75f,
			Reload2Time
		).SetEase (Ease.OutQuart).OnKill (delegate () {
			CrosshairAlphaTween = null;
		});

		CrosshairSizeTween = DOTween.To (
			() => Crosshair.Size,
			(x) => Crosshair.Size = x,
			FinalStatMinDispersion,
			Reload2Time
		).SetEase (Ease.OutQuart).OnKill (delegate () {
			CrosshairSizeTween = null;
		});

		if (IsIronSighted) {
			CrosshairVisibilityTween = DOTween.To (
				() => Crosshair.Visibility,
				(x) => Crosshair.Visibility = x,
				0.0f,
				0.25f
			).SetEase (Ease.OutQuad).OnKill (delegate () {
				CrosshairVisibilityTween = null;
			});
		} else {
			CrosshairVisibilityTween = DOTween.To (
				() => Crosshair.Visibility,
				(x) => Crosshair.Visibility = x,
				1.0f,
				0.25f
			).SetEase (Ease.OutQuad).OnKill (delegate () {
				CrosshairVisibilityTween = null;
			});
		}

		if (ShootButtonShootTween != null) {
			ShootButtonShootTween.Kill ();
		}
		if (ShootButtonReloadTween != null) {
			ShootButtonReloadTween.Kill ();
		}

		if (ShootButtonShootTween2 != null) {
			ShootButtonShootTween2.Kill ();
		}
		if (ShootButtonReloadTween2 != null) {
			ShootButtonReloadTween2.Kill ();
		}

		if (ShootButtonReloadAnimatedPart0Tween != null) {
			ShootButtonReloadAnimatedPart0Tween.Kill ();
		}
		if (ShootButtonReloadAnimatedPart1Tween != null) {
			ShootButtonReloadAnimatedPart1Tween.Kill ();
		}

		// An empty magazine shows the reload button instead of the shoot button.
		ShootButtonShootTween = ShootButtonShootGroup.DOFade ((MagazineAmmoLeft > 0) ? 1.0f : 0.0f, 0.25f);
		ShootButtonReloadTween = ShootButtonReloadGroup.DOFade ((MagazineAmmoLeft > 0) ? 0.0f : 1.0f, 0.25f);

		ShootButtonShootTween2 = ShootButtonShootTransform.DOScale ((MagazineAmmoLeft > 0) ? new Vector3 (1.0f, 1.0f, 1.0f) : new Vector3 (0.01f, 0.01f, 0.01f), 0.25f);
		ShootButtonReloadTween2 = ShootButtonReloadTransform.DOScale ((MagazineAmmoLeft > 0) ? new Vector3 (0.01f, 0.01f, 0.01f) : new Vector3 (1.0f, 1.0f, 1.0f), 0.25f);

		ShootButtonReloadAnimatedPart.DOKill ();
		// localEulerAngles.z lies in [0, 360), so the target is a whole number of turns; for
		// example 270 truncates to 0, unwinding the spinner left by a reload.
		ShootButtonReloadAnimatedPart.DOLocalRotate (new Vector3 (0.0f, 0.0f, (int) (ShootButtonReloadAnimatedPart.localEulerAngles.z / 360) * 360), 0.25f, RotateMode.FastBeyond360);

		// Restores the pip shading for the empty-pull count: both dim at 0, the first lit at 1.
		if (AutoReloadCounter == 0) {
			ShootButtonReloadAnimatedPart0Tween = ShootButtonReloadAnimatedPart0.DOFade (0.25f, 0.25f);
			ShootButtonReloadAnimatedPart1Tween = ShootButtonReloadAnimatedPart1.DOFade (0.25f, 0.25f);
		} else if (AutoReloadCounter == 1) {
			ShootButtonReloadAnimatedPart0Tween = ShootButtonReloadAnimatedPart0.DOFade (1.0f, 0.25f);
			ShootButtonReloadAnimatedPart1Tween = ShootButtonReloadAnimatedPart1.DOFade (0.25f, 0.25f);
		}

		AmmoActiveGroup.DOFade (1.0f, 0.25f);
	}

	/// <summary>
	/// Returns false, so the weapon stays out, unless it is ready or mid-reload; during a shot
	/// cooldown or take-out nothing happens. A spent magazine with reserve left, and
	/// FinalAssistedReload below 100, turns into an assisted reload even if no reload was running.
	/// Otherwise a running reload is cancelled.
	/// </summary>
	public virtual bool PutAway () {
		if (!IsReadyToUse && ReloadPhase < 0) {
			return false;
		}

		if (FinalAssistedReload < 100.0f && IsReloadNeeded && AmmoLeft > 0) {
			AssistedReload ();
		} else if (ReloadPhase >= 0) {
			CancelReload ();
		}

		GlobalState = GlobalStatePuttingAway;
		IsReadyToUse = false;
		StartCoroutine (OnGlobalStateTimer ());

		WeaponAnimator.SetTrigger ("PutAway");
		CharacterAnimator.SetTrigger ("PutAway");

		AudioSource.PlayOneShot (Reload0Snd);

		if (CrosshairAlphaTween != null) {
			CrosshairAlphaTween.Kill ();
		}
		if (CrosshairSizeTween != null) {
			CrosshairSizeTween.Kill ();
		}

		Crosshair.Alpha = 0.75f;
		CrosshairAlphaTween = DOTween.To (
			() => Crosshair.Alpha,
			(x) => Crosshair.Alpha = x,
			0.25f,
			Reload0Time
		).SetEase (Ease.OutQuart).OnKill (delegate () {
			CrosshairAlphaTween = null;
		});
		
		CrosshairSizeTween = DOTween.To (
			() => Crosshair.Size,
			(x) => Crosshair.Size = x,
			FinalStatMaxDispersion,
			Reload0Time
		).SetEase (Ease.OutQuart).OnKill (delegate () {
			CrosshairSizeTween = null;
		});

		AmmoActiveGroup.DOFade (0.25f, 0.25f);

		return true;
	}

	/// <summary>
	/// On the press the empty-click plays if the magazine is empty. A ready weapon with rounds
	/// fires, with a burst counted from 1. A ready weapon without rounds counts the empty pull: the
	/// second such pull reloads, or swaps weapons when nothing is left, and each empty pull with no
	/// ammo at all flashes the text red.
	/// </summary>
	public virtual void PullTrigger () {
		if (!IsTriggerPulled) {
			IsTriggerPulled = true;
			if (MagazineAmmoLeft <= 0) {
				AudioSource.PlayOneShot (PullTriggerSnd);
			}
			if (IsReadyToUse) {
				if (MagazineAmmoLeft > 0) {
					if (CurFireMode == 1) {
						BurstCount = 1;
					}
					Shoot ();
				} else {
					AutoReloadCounter += 1;

					if (ShootButtonReloadAnimatedPart0Tween != null) {
						ShootButtonReloadAnimatedPart0Tween.Kill ();
					}
					if (ShootButtonReloadAnimatedPart1Tween != null) {
						ShootButtonReloadAnimatedPart1Tween.Kill ();
					}

					if (AutoReloadCounter == 0) {
						ShootButtonReloadAnimatedPart0Tween = ShootButtonReloadAnimatedPart0.DOFade (0.25f, 0.25f);
						ShootButtonReloadAnimatedPart1Tween = ShootButtonReloadAnimatedPart1.DOFade (0.25f, 0.25f);
					} else if (AutoReloadCounter == 1) {
						ShootButtonReloadAnimatedPart0Tween = ShootButtonReloadAnimatedPart0.DOFade (1.0f, 0.25f);
						ShootButtonReloadAnimatedPart1Tween = ShootButtonReloadAnimatedPart1.DOFade (0.25f, 0.25f);
					} else if (AutoReloadCounter == 2) {
						ShootButtonReloadAnimatedPart0Tween = ShootButtonReloadAnimatedPart0.DOFade (1.0f, 0.25f);
						ShootButtonReloadAnimatedPart1Tween = ShootButtonReloadAnimatedPart1.DOFade (1.0f, 0.25f);
					}

					if (AutoReloadCounter == 2) {
						if (TotalAmmoLeft <= 0) {
							// Asks PlayerController to swap with the argument -1.
							PlayerController.Instance.SwapWeapons (-1);
						} else {
							Reload ();
						}
					}

					if (TotalAmmoLeft <= 0) {
						if (AmmoTextTween1 != null) {
							AmmoTextTween1.Kill ();
						}
						if (AmmoTextTween2 != null) {
							AmmoTextTween2.Kill ();
						}
						AmmoText.transform.localScale = new Vector3 (1.25f, 1.25f, 1.25f);
						AmmoTextTween1 = AmmoText.DOScale (1.0f, 0.25f);
						AmmoText.color = Color.red;
						AmmoTextTween2 = AmmoText.DOColor (Color.white, 0.25f);
					}
				}
			}
		} else {
			// Holding repeats fire only in full-auto; Shoot clearing IsReadyToUse keeps the rate
			// at one shot per ShootTimer.
			if (CurFireMode == 0 && IsReadyToUse && MagazineAmmoLeft > 0) {
				Shoot ();
			}
		}
	}

	/// <summary>
	/// Clears the hold so Update stops polling, and clicks again when the magazine is empty.
	/// </summary>
	public virtual void ReleaseTrigger () {
		IsTriggerPulled = false;
		if (MagazineAmmoLeft <= 0) {
			AudioSource.PlayOneShot (ReleaseTriggerSnd);
		}
	}

	/// <summary>
	/// Consumes a round, then rolls crit and damage. Example: range 25 to 75, a roll of 50 and a
	/// multiplier of 2 give 100 on a crit. EnemyManager2D.CheckHit resolves the hit at a crosshair
	/// point. Recoil, effects, crosshair kick and button swap follow, and a shot timer frees the
	/// weapon.
	/// </summary>
	public virtual void Shoot () {
		IsReadyToUse = false;

		MagazineAmmoLeft -= 1;

		AmmoText.text = MagazineAmmoLeft + " - " + AmmoLeft;
		AmmoText.transform.localScale = new Vector3 (1.25f, 1.25f, 1.25f);
		if (AmmoTextTween1 != null) {
			AmmoTextTween1.Kill ();
		}
		AmmoTextTween1 = AmmoText.DOScale (1.0f, 0.25f);

		if (AmmoSlider != null) {
			AmmoSlider.value = (float) MagazineAmmoLeft / (float) FinalMagazineSize;
		}

		bool crit = Random.value <= FinalCritChance;
		float damage = (Random.Range (FinalDamageMin, FinalDamageMax)) * BoosterDamage * (crit ? FinalCritMulitplier : 1.0f);
		float damageHeadshot = (Random.Range (FinalDamageHeadshotMin, FinalDamageHeadshotMax)) * BoosterDamage;

		Vector2 position;
		if (IsIronSighted) {
			position = Crosshair.transform.position;
		} else {
			// Hip fire picks a uniform point within radius Size * 0.5; at Size 1 that is within
			// 0.5 units of the centre. Iron sight always hits the exact centre.
			Vector2 randomPoint = Random.insideUnitCircle * Crosshair.Size * 0.5f;
			position = (Vector2) Crosshair.transform.position + randomPoint;
		}

		Projectile projectile = new Projectile (this, crit, damage, damageHeadshot, position);
		float damageDealt = EnemyManager2D.CheckHit (position, projectile);

		// The crit notification and sound need the hit to have dealt damage.
		if (crit && damageDealt > 0.0f) {
			CriticalHitNotificationSystem.Instance.Add (position);
			AudioManager.Instance.PlayCriticalSound ();
		}

		AddRecoil (StatRecoil);

		// The muzzle flash setting gates every visual effect, cartridges included.
		if (Settings.Instance.MuzzleFlash) {
			if (!StatSpecialLastShot || MagazineAmmoLeft != 0) {
				if (CartridgeType >= 0) {
					if (CartridgeSpawnDelay <= 0.0f) {
						Vector3 ejectVector = ShootingEffectsSystem.Instance.SpawnCartridge (this);
						if (CartridgeParticles != null) {
							CartridgeParticles.transform.rotation = Quaternion.LookRotation (ejectVector);
							CartridgeParticles.Emit (10);
						}
						if (CartridgeParticles2 != null && DistortionNeeded) {
							CartridgeParticles2.transform.rotation = Quaternion.LookRotation (ejectVector);
							CartridgeParticles2.Emit (10);
						}
					} else {
						StartCoroutine (CartridgeSpawn ());
					}
				}
			}

			if (MuzzleFlash != null) {
				MuzzleFlash.gameObject.SetActive (true);
				// Integer Random.Range excludes its maximum, so the roll is a whole angle from -10
				// to 9 degrees.
				MuzzleFlash.localPosition = new Vector3 (Random.Range (-0.01f, 0.01f), Random.Range (-0.01f, 0.01f), 0.0f);
				MuzzleFlash.localRotation = Quaternion.Euler (0.0f, 0.0f, Random.Range (-10, 10));
				MuzzleFlash.localScale = new Vector3 (0.1f, 0.1f, 0.1f);

				// Grows from 0.1 to full size in 0.05 seconds, then OnMuzzleFlashShown hides it.
				MuzzleFlash.DOScale (Vector3.one, 0.05f).OnComplete (OnMuzzleFlashShown);
			}

			if (MuzzleParticles != null) {
				MuzzleParticles.Emit (10);
			}
			if (MuzzleParticles2 != null && DistortionNeeded) {
				MuzzleParticles2.Emit (1);
			}
		}

		// An emptied magazine fades the crosshair to dim and wide; otherwise the crosshair kicks
		// out and recovers.
		if (MagazineAmmoLeft <= 0) {
			if (CrosshairAlphaTween != null) {
				CrosshairAlphaTween.Kill ();
			}
			if (CrosshairSizeTween != null) {
				CrosshairSizeTween.Kill ();
			}

			Crosshair.Alpha = 0.75f;
			CrosshairAlphaTween = DOTween.To (
				() => Crosshair.Alpha,
				(x) => Crosshair.Alpha = x,
				0.25f,
				CrosshairAimingTime
			).SetEase (Ease.OutQuart).OnKill (delegate () {
				CrosshairAlphaTween = null;
			});

			CrosshairSizeTween = DOTween.To (
				() => Crosshair.Size,
				(x) => Crosshair.Size = x,
				FinalStatMaxDispersion,
				CrosshairAimingTime
			).SetEase (Ease.OutQuart).OnKill (delegate () {
				CrosshairSizeTween = null;
			});
		} else {
			if (CrosshairAlphaTween != null) {
				CrosshairAlphaTween.Kill ();
			}
			if (CrosshairSizeTween != null) {
				CrosshairSizeTween.Kill ();
			}

			Crosshair.Alpha = 0.25f;
			// Example: a minimum of 0.25 jumps to 0.5, then eases back to 0.25 over
			// CrosshairAimingTime.
			Crosshair.Size = FinalStatMinDispersion * 2.0f;
			CrosshairAlphaTween = DOTween.To (
				() => Crosshair.Alpha,
				(x) => Crosshair.Alpha = x,
				0.75f,
				CrosshairAimingTime
			).SetEase (Ease.OutQuart).OnKill (delegate () {
				CrosshairAlphaTween = null;
			});

			CrosshairSizeTween = DOTween.To (
				() => Crosshair.Size,
				(x) => Crosshair.Size = x,
				FinalStatMinDispersion,
				CrosshairAimingTime
			).SetEase (Ease.OutQuart).OnKill (delegate () {
				CrosshairSizeTween = null;
			});
		}

		// The magazine-emptying shot of a weapon with StatSpecialLastShot uses the special trigger
		// and the shorter timer.
		if (StatSpecialLastShot && MagazineAmmoLeft == 0) {
			WeaponAnimator.SetTrigger ("ShootSpecial");
			CharacterAnimator.SetTrigger ("ShootSpecial");

			AudioSource.PlayOneShot (ShootSpecialSnd ?? ShootSnd);

			StartCoroutine (OnShootTimer (true));
		} else {
			WeaponAnimator.SetTrigger ("Shoot");
			CharacterAnimator.SetTrigger ("Shoot");

			AudioSource.PlayOneShot (ShootSnd);

			StartCoroutine (OnShootTimer ());
		}

		// Swaps to the reload button and resets both pips to dim, matching an empty-pull count of
		// zero.
		if (MagazineAmmoLeft <= 0) {
			if (ShootButtonShootTween != null) {
				ShootButtonShootTween.Kill ();
			}
			if (ShootButtonReloadTween != null) {
				ShootButtonReloadTween.Kill ();
			}

			if (ShootButtonShootTween2 != null) {
				ShootButtonShootTween2.Kill ();
			}
			if (ShootButtonReloadTween2 != null) {
				ShootButtonReloadTween2.Kill ();
			}

			if (ShootButtonReloadAnimatedPart0Tween != null) {
				ShootButtonReloadAnimatedPart0Tween.Kill ();
			}
			if (ShootButtonReloadAnimatedPart1Tween != null) {
				ShootButtonReloadAnimatedPart1Tween.Kill ();
			}

			ShootButtonShootTween = ShootButtonShootGroup.DOFade (0.0f, 0.25f);
			ShootButtonReloadTween = ShootButtonReloadGroup.DOFade (1.0f, 0.25f);

			ShootButtonShootTween2 = ShootButtonShootTransform.DOScale (new Vector3 (0.01f, 0.01f, 0.01f), 0.25f);
			ShootButtonReloadTween2 = ShootButtonReloadTransform.DOScale (new Vector3 (1.0f, 1.0f, 1.0f), 0.25f);

			ShootButtonReloadAnimatedPart0.alpha = 0.25f;
			ShootButtonReloadAnimatedPart1.alpha = 0.25f;
		}

		// Reached on the shot that spends the last round of all ammo.
		if (TotalAmmoLeft <= 0) {
			Player.Instance.RanOutOfAmmo ();
		}
	}

	protected void OnMuzzleFlashShown () {
		MuzzleFlash.gameObject.SetActive (false);
	}

	/// <summary>
	/// Same ejection as the immediate path, after CartridgeSpawnDelay. Each shot starts its own
	/// coroutine, so rapid fire can have several pending.
	/// </summary>
	protected IEnumerator CartridgeSpawn () {
		yield return CartridgeSpawnTimer;
		Vector3 ejectVector = ShootingEffectsSystem.Instance.SpawnCartridge (this);
		if (CartridgeParticles != null) {
			CartridgeParticles.transform.rotation = Quaternion.LookRotation (ejectVector);
			CartridgeParticles.Emit (10);
		}
		if (CartridgeParticles2 != null && DistortionNeeded) {
			CartridgeParticles2.transform.rotation = Quaternion.LookRotation (ejectVector);
			CartridgeParticles2.Emit (10);
		}
	}

	/// <summary>
	/// Frees the weapon after the shot delay unless a burst continues. A burst that runs dry stops
	/// early and frees the weapon.
	/// </summary>
	protected IEnumerator OnShootTimer (bool special = false) {
		if (special) {
			yield return ShootTimerSpecial;
		} else {
			yield return ShootTimer;
		}

		if (CurFireMode == 1 && BurstCount < StatBurstSize) {
			if (MagazineAmmoLeft > 0) {
				BurstCount += 1;
				Shoot ();
			} else {
				IsReadyToUse = true;
				BurstCount = -1;
			}
		}
		else {
			IsReadyToUse = true;
			BurstCount = -1;
		}
	}

	/// <summary>
	/// Recoil accumulates, so quick follow-up shots kick harder. Example with StatRecoil 0.1: the
	/// first shot adds 0.05 to 0.1 on X and 0.1 to 0.3 on Y. A second shot before any decay has
	/// Recoil 0.2 and adds 0.2 to 0.6 on Y.
	/// </summary>
	protected void AddRecoil (float value) {
		Recoil += value;
		RecoilDestX += Random.Range (Recoil * 0.5f, Recoil);
		RecoilDestY += Recoil + Random.Range (0.0f, Recoil * 2.0f);
	}

	/// <summary>
	/// Needs a ready weapon and reserve ammo; a full magazine is not checked, and phase 2 then
	/// moves zero rounds. Phase 0 starts, the crosshair widens and dims, and the slider drains over
	/// Reload0Time. The spinner turns -1080 degrees, three turns, over the whole reload.
	/// </summary>
	public virtual void Reload () {
		if (IsReadyToUse && AmmoLeft > 0) {
			IsReadyToUse = false;

			ReloadPhase = 0;

			BurstCount = -1;

			WeaponAnimator.SetTrigger ("Reload");
			CharacterAnimator.SetTrigger ("Reload");

			AudioSource.PlayOneShot (Reload0Snd);

			ReloadCoroutine = StartCoroutine (OnReloadTimer ());

			if (CrosshairAlphaTween != null) {
				CrosshairAlphaTween.Kill ();
			}
			if (CrosshairSizeTween != null) {
				CrosshairSizeTween.Kill ();
			}

			Crosshair.Alpha = 0.75f;
			CrosshairAlphaTween = DOTween.To (
				() => Crosshair.Alpha,
				(x) => Crosshair.Alpha = x,
				0.25f,
				Reload0Time
			).SetEase (Ease.OutQuart).OnKill (delegate () {
				CrosshairAlphaTween = null;
			});

			CrosshairSizeTween = DOTween.To (
				() => Crosshair.Size,
				(x) => Crosshair.Size = x,
				FinalStatMaxDispersion,
				Reload0Time
			).SetEase (Ease.OutQuart).OnKill (delegate () {
				CrosshairSizeTween = null;
			});

			if (AmmoSliderTween != null) {
				AmmoSliderTween.Kill ();
			}

			AmmoSliderTween = DOTween.To (
				() => AmmoSlider.value,
				(x) => AmmoSlider.value = x,
				0.0f,
				Reload0Time
			).SetEase (Ease.Linear).OnKill (delegate () {
				AmmoSliderTween = null;
			});

			if (ShootButtonShootTween != null) {
				ShootButtonShootTween.Kill ();
			}
			if (ShootButtonReloadTween != null) {
				ShootButtonReloadTween.Kill ();
			}

			if (ShootButtonShootTween2 != null) {
				ShootButtonShootTween2.Kill ();
			}
			if (ShootButtonReloadTween2 != null) {
				ShootButtonReloadTween2.Kill ();
			}

			ShootButtonShootTween = ShootButtonShootGroup.DOFade (0.0f, 0.25f);
			ShootButtonReloadTween = ShootButtonReloadGroup.DOFade (1.0f, 0.25f);

			ShootButtonShootTween2 = ShootButtonShootTransform.DOScale (new Vector3 (0.01f, 0.01f, 0.01f), 0.25f);
			ShootButtonReloadTween2 = ShootButtonReloadTransform.DOScale (new Vector3 (1.0f, 1.0f, 1.0f), 0.25f);

			ShootButtonReloadAnimatedPart.DOKill ();
			ShootButtonReloadAnimatedPart.DOLocalRotate (new Vector3 (0.0f, 0.0f, -1080.0f), Reload0Time + Reload1Time + Reload2Time, RotateMode.FastBeyond360).SetEase (Ease.InOutQuint);
		}
	}

	/// <summary>
	/// Each run waits out one phase, applies its effects, then starts a fresh coroutine for the
	/// next phase and stores it in ReloadCoroutine, so CancelReload always stops the current link.
	/// </summary>
	protected IEnumerator OnReloadTimer () {
		if (ReloadPhase == 0) {
			yield return Reload0Timer;

			ReloadPhase = 1;

			WeaponAnimator.SetTrigger ("Reload");
			CharacterAnimator.SetTrigger ("Reload");

			AudioSource.PlayOneShot (Reload1Snd);

			if (AmmoSliderTween != null) {
				AmmoSliderTween.Kill ();
			}

			// Refills the slider across phases 1 and 2 so it reaches full as the rounds transfer.
			AmmoSliderTween = DOTween.To (
				() => AmmoSlider.value,
				(x) => AmmoSlider.value = x,
				1.0f,
				Reload1Time + Reload2Time
			).SetEase (Ease.Linear).OnKill (delegate () {
				AmmoSliderTween = null;
			});

			ReloadCoroutine = StartCoroutine (OnReloadTimer ());
		} else if (ReloadPhase == 1) {
			yield return Reload1Timer;

			ReloadPhase = 2;

			WeaponAnimator.SetTrigger ("Reload");
			CharacterAnimator.SetTrigger ("Reload");

			// Stops any clip still playing on this source before the final reload sound.
			AudioSource.Stop ();
			AudioSource.PlayOneShot (Reload2Snd);

			if (CrosshairAlphaTween != null) {
				CrosshairAlphaTween.Kill ();
			}
			if (CrosshairSizeTween != null) {
				CrosshairSizeTween.Kill ();
			}

			CrosshairAlphaTween = DOTween.To (
				() => Crosshair.Alpha,
				(x) => Crosshair.Alpha = x,
				0.75f,
				Reload2Time
			).SetEase (Ease.OutQuart).OnKill (delegate () {
				CrosshairAlphaTween = null;
			});

			CrosshairSizeTween = DOTween.To (
				() => Crosshair.Size,
				(x) => Crosshair.Size = x,
				FinalStatMinDispersion,
				Reload2Time
			).SetEase (Ease.OutQuart).OnKill (delegate () {
				CrosshairSizeTween = null;
			});

			// The new coroutine runs at once only until its first wait on Reload2Timer, so the
			// button tweens below still start this frame.
			ReloadCoroutine = StartCoroutine (OnReloadTimer ());

			if (ShootButtonShootTween != null) {
				ShootButtonShootTween.Kill ();
			}
			if (ShootButtonReloadTween != null) {
				ShootButtonReloadTween.Kill ();
			}

			if (ShootButtonShootTween2 != null) {
				ShootButtonShootTween2.Kill ();
			}
			if (ShootButtonReloadTween2 != null) {
				ShootButtonReloadTween2.Kill ();
			}

			// The delay makes the swap finish as the reload ends; with Reload2Time 0.733 it starts
			// at 0.483 and ends at 0.733.
			ShootButtonShootTween = ShootButtonShootGroup.DOFade (1.0f, 0.25f).SetDelay (Reload2Time - 0.25f);
			ShootButtonReloadTween = ShootButtonReloadGroup.DOFade (0.0f, 0.25f).SetDelay (Reload2Time - 0.25f);

			ShootButtonShootTween2 = ShootButtonShootTransform.DOScale (new Vector3 (1.0f, 1.0f, 1.0f), 0.25f).SetDelay (Reload2Time - 0.25f);
			ShootButtonReloadTween2 = ShootButtonReloadTransform.DOScale (new Vector3 (0.01f, 0.01f, 0.01f), 0.25f).SetDelay (Reload2Time - 0.25f);
		} else if (ReloadPhase == 2) {
			yield return Reload2Timer;

			ReloadPhase = -1;

			IsReadyToUse = true;

			// Example: a 30-round magazine holding 5, with 10 in reserve, needs 25. That exceeds
			// the reserve, so the magazine ends at 15 and the reserve at 0.
			int ammoNeeded = FinalMagazineSize - MagazineAmmoLeft;
			if (ammoNeeded > AmmoLeft) {
				MagazineAmmoLeft += AmmoLeft;
				AmmoLeft = 0;
			} else {
				MagazineAmmoLeft = FinalMagazineSize;
				AmmoLeft -= ammoNeeded;
			}

			AmmoText.text = MagazineAmmoLeft + " - " + AmmoLeft;
			AmmoText.transform.localScale = new Vector3 (1.25f, 1.25f, 1.25f);
			if (AmmoTextTween1 != null) {
				AmmoTextTween1.Kill ();
			}
			AmmoTextTween1 = AmmoText.DOScale (1.0f, 0.25f);

			AutoReloadCounter = 0;
		}
	}

	/// <summary>
	/// Stops the current phase without moving rounds and slides the slider back to the real fill
	/// over StatPutAwayTime. IsReadyToUse stays false; PutAway, its caller, clears it anyway, and
	/// the take-out timer restores it.
	/// </summary>
	protected virtual void CancelReload () {
		ReloadPhase = -1;
		AutoReloadCounter = 0;

		StopCoroutine (ReloadCoroutine);

		if (AmmoSliderTween != null) {
			AmmoSliderTween.Kill ();
		}

		AmmoSliderTween = DOTween.To (
			() => AmmoSlider.value,
			(x) => AmmoSlider.value = x,
			(float) MagazineAmmoLeft / (float) FinalMagazineSize,
			StatPutAwayTime
		).SetEase (Ease.Linear).OnKill (delegate () {
			AmmoSliderTween = null;
		});
	}

	/// <summary>
	/// Reloads while holstered using only tweens. The slider drains over Reload0Time, and its
	/// OnComplete calls OnAssistedReload, which refills it and then transfers rounds.
	/// </summary>
	protected virtual void AssistedReload () {
		ReloadPhase = -1;
		AutoReloadCounter = 0;

		if (ReloadCoroutine != null) {
			StopCoroutine (ReloadCoroutine);
		}

		AssistedReloadInProgress = 0;

		if (AmmoSliderTween != null) {
			AmmoSliderTween.Kill ();
		}

		AmmoSliderTween = DOTween.To (
			() => AmmoSlider.value,
			(x) => AmmoSlider.value = x,
			0.0f,
			Reload0Time
		).SetEase (Ease.Linear).OnKill (delegate () {
			// DOTween fires OnKill after OnComplete. By then OnAssistedReload has moved to state 1
			// and stored the fill tween, so this guard keeps that handle from being cleared.
			if (AssistedReloadInProgress == 0) {
				AmmoSliderTween = null;
			}
		}).OnComplete (OnAssistedReload);
	}

	/// <summary>
	/// State 0 starts the refill, whose completion calls back here in state 1 to move rounds.
	/// Example: FinalAssistedReload 0.5, Reload1Time 2 and Reload2Time 0.733 give a 1.733-second
	/// refill.
	/// </summary>
	protected virtual void OnAssistedReload ()
	{
		AmmoSliderTween = null;

		if (AssistedReloadInProgress == 0) {
			AssistedReloadInProgress = 1;

			if (AmmoSliderTween != null) {
				AmmoSliderTween.Kill ();
			}

			AmmoSliderTween = DOTween.To (
				() => AmmoSlider.value,
				(x) => AmmoSlider.value = x,
				1.0f,
				Reload1Time * FinalAssistedReload + Reload2Time
			).SetEase (Ease.Linear).OnKill (delegate () {
				AmmoSliderTween = null;
			}).OnComplete (OnAssistedReload);
		} else if (AssistedReloadInProgress == 1) {
			// Same transfer as the final reload phase; a short reserve is emptied into the
			// magazine.
			int ammoNeeded = FinalMagazineSize - MagazineAmmoLeft;
			if (ammoNeeded > AmmoLeft) {
				MagazineAmmoLeft += AmmoLeft;
				AmmoLeft = 0;
			} else {
				MagazineAmmoLeft = FinalMagazineSize;
				AmmoLeft -= ammoNeeded;
			}

			AmmoText.text = MagazineAmmoLeft + " - " + AmmoLeft;
			AmmoText.transform.localScale = new Vector3 (1.25f, 1.25f, 1.25f);
			if (AmmoTextTween1 != null) {
				AmmoTextTween1.Kill ();
			}
			AmmoTextTween1 = AmmoText.DOScale (1.0f, 0.25f);

			AssistedReloadInProgress = -1;
		}
	}

	/// <summary>
	/// Setting -1 first leaves the drain tween's OnKill guard inactive. Killing does not fire
	/// OnComplete, so no rounds move. The slider slides back to the real fill over StatTakeOutTime.
	/// </summary>
	protected virtual void CancelAssistedReload () {
		AssistedReloadInProgress = -1;

		if (AmmoSliderTween != null) {
			AmmoSliderTween.Kill ();
		}

		AmmoSliderTween = DOTween.To (
			() => AmmoSlider.value,
			(x) => AmmoSlider.value = x,
			(float) MagazineAmmoLeft / (float) FinalMagazineSize,
			StatTakeOutTime
		).SetEase (Ease.Linear).OnKill (delegate () {
			AmmoSliderTween = null;
		});
	}

	/// <summary>
	/// Cycles full, burst, single, back to full, skipping disabled modes, and stays put if no other
	/// mode is enabled. The mode only changes while ready. The click plays even when the weapon
	/// isn't ready, and stays silent only when no other mode is available.
	/// </summary>
	public virtual void SwitchFireMode () {
		bool sound = true;

		if (IsReadyToUse) {
			if (CurFireMode == 0) {
				if (StatFireModeBurst) {
					CurFireMode = 1;
				} else if (StatFireModeSingle) {
					CurFireMode = 2;
				} else {
					sound = false;
				}
			} else if (CurFireMode == 1) {
				if (StatFireModeSingle) {
					CurFireMode = 2;
				} else if (StatFireModeFull) {
					CurFireMode = 0;
				} else {
					sound = false;
				}
			} else if (CurFireMode == 2) {
				if (StatFireModeFull) {
					CurFireMode = 0;
				} else if (StatFireModeBurst) {
					CurFireMode = 1;
				} else {
					sound = false;
				}
			}
		}

		if (sound) {
			AudioSource.PlayOneShot (Reload0Snd);
		}
	}

	/// <summary>
	/// Flips the flag, eases IronSightBalance and fades the crosshair in 0.25 seconds. Shoot reads
	/// the flag, so spread disappears the moment the sight is toggled, not when the balance
	/// finishes.
	/// </summary>
	public virtual void ToggleIronSight () {
		IsIronSighted = !IsIronSighted;
		if (IsIronSighted) {
			if (IronSightBalanceTween != null) {
				IronSightBalanceTween.Kill ();
			}
			IronSightBalanceTween = DOTween.To (
				() => IronSightBalance,
				(x) => IronSightBalance = x,
				1.0f,
				0.25f
			).SetEase (Ease.OutCubic).OnKill (delegate () {
				IronSightBalanceTween = null;
			});

			if (CrosshairVisibilityTween != null) {
				CrosshairVisibilityTween.Kill ();
			}
			CrosshairVisibilityTween = DOTween.To (
				() => Crosshair.Visibility,
				(x) => Crosshair.Visibility = x,
				0.0f,
				0.25f
			).SetEase (Ease.OutQuad).OnKill (delegate () {
				CrosshairVisibilityTween = null;
			});
		} else {
			if (IronSightBalanceTween != null) {
				IronSightBalanceTween.Kill ();
			}
			IronSightBalanceTween = DOTween.To (
				() => IronSightBalance,
				(x) => IronSightBalance = x,
				0.0f,
				0.25f
			).SetEase (Ease.OutCubic).OnKill (delegate () {
				IronSightBalanceTween = null;
			});

			if (CrosshairVisibilityTween != null) {
				CrosshairVisibilityTween.Kill ();
			}
			CrosshairVisibilityTween = DOTween.To (
				() => Crosshair.Visibility,
				(x) => Crosshair.Visibility = x,
				1.0f,
				0.25f
			).SetEase (Ease.OutQuad).OnKill (delegate () {
				CrosshairVisibilityTween = null;
			});
		}
	}

	/// <summary>
	/// Reads GlobalState once when started, then waits the matching timer. Only the take-out branch
	/// makes the weapon ready, since PutAway already cleared it.
	/// </summary>
	protected virtual IEnumerator OnGlobalStateTimer () {
		switch (GlobalState) {
		case GlobalStateTakingOut:
			yield return TakeOutTimer;
			GlobalState = GlobalStateShown;
			IsReadyToUse = true;
			Player.Instance.OnWeaponEvent (this, TAKEN_OUT);
			break;
		case GlobalStatePuttingAway:
			yield return PutAwayTimer;
			GlobalState = GlobalStateHidden;
			Player.Instance.OnWeaponEvent (this, PUT_AWAY);
			break;
		}
	}
}

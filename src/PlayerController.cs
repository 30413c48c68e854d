/*
 * Drives aiming each frame. Touch-pad movement, scaled by sensitivity, moves a crosshair inside
 * the camera's visible rectangle. The crosshair's position maps proportionally onto a camera
 * offset within a background larger than the view. The same position aims the character pivot and
 * blends weapon offsets between hip and iron-sight poses by the weapon's iron-sight balance.
 * Public methods forward fire, reload, swap and sight toggles to Player, advance tutorial steps,
 * and keep touchSensitivity matched to the zoom state. CalculateScreenSize runs from Awake so that
 * the limits Update clamps against exist before the first frame.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Plugins;
using UnityEngine.PostProcessing;

public class PlayerController : MonoBehaviour
{
    public MyTouchPad TouchPad;
    public Camera MainCamera;
    public Transform AimingOrigin;
    public Crosshair Crosshair;
    public Transform WeaponCamera;
    public Transform CharacterPivot;
    public Transform DummyOffsetRot;
    public Transform DummyOffsetPos;
    public RectTransform ButtonLayout;
    public Transform World3D;

    /// <summary>
    /// Set in every Awake without a duplicate check, so the controller that woke most recently is
    /// the one returned.
    /// </summary>
    static PlayerController instance;

    public static PlayerController Instance { get { return instance; } }

    /// <summary>
    /// Background size in pixels. CalculateScreenSize converts it to world units at 100 pixels per
    /// unit.
    /// </summary>
    public float BackgroundWidth = 2048;
    public float BackgroundHeight = 1024;

    private Vector2 scrollDistance;
    /// <summary>
    /// A 0 to 1 slider value, mapped as touchSensitivity = Lerp(0.25, 1.75, balance × zoom
    /// modifier). Mathf.Lerp clamps t, so out-of-range input gives the end values. For example,
    /// balance 0.5 with modifier 1 gives 1.0, and with a zoom modifier of 0.5 t becomes 0.25 and
    /// sensitivity 0.625.
    /// </summary>
    private float touchSensitivityBalance = 0.5f;
    private float touchSensitivityBalanceZoomModifier = 1;
    private float touchSensitivity = 1;
    /// <summary>
    /// The zoom modifier used while iron-sighted; the modifier is 1 otherwise.
    /// </summary>
    private float isTouchSensitivity = 0.5f;
    private float smoothing = 30;

    private const float TouchMinSensitivity = 0.25f;
    private const float TouchMaxSensitivity = 1.75f;

    private float tutorialDistanceTraveled = 0;
    private Vector2 newCrosshairPos;
    private Vector2 crosshairPos;
    /// <summary>
    /// The camera's visible rectangle centred on the origin; the crosshair target is clamped inside
    /// it.
    /// </summary>
    private Rect crosshairLimits;
    private Vector2 crosshairHalfScrollableArea;
	public float CrosshairLeftLimit = 1;
	public float CrosshairRightLimit = 1;
	public float CrosshairTopLimit = 1;
	public float CrosshairBottomLimit = 1;
    private float breathingSpeed = 3;
    private float breathingAmplitude = 1;
    private float breathing;
    private float breathingX;
    private float breathingY;
    private float breathingWeaponX;
    private float breathingWeaponY;
    private float breathingCrosshairX;
    private float breathingCrosshairY;
    private float weapon0ShakeIntensity;
    private float weapon1ShakeIntensity = 1;
    private float weaponShakeIntensityBalance;
    private float weaponShakeIntensity;
    private float verticalShakeIntensityAmplifier = 1;

    /// <summary>
    /// Half of how far the background extends past the view on each axis; the camera offset is
    /// clamped to it.
    /// </summary>
    private Vector2 cameraHalfScrollableArea;
    private Vector2 cameraPosition;

    [HideInInspector]
    public float CubeDistance = 6.65f;

    [HideInInspector]
    public float WeaponX1Modifier = 0.001f;
    [HideInInspector]
    public float WeaponX2Modifier = 0.035f;
    [HideInInspector]
    public float WeaponY1Modifier = 0.024f;
    [HideInInspector]
    public float WeaponY2Modifier = 0.024f;
    [HideInInspector]
    public float WeaponZ1Modifier = -0.025f;
    [HideInInspector]
    public float WeaponZ2Modifier = 0.01f;

    private PostProcessingBehaviour postProcessingBehaviour;

    float timeSlowValue = 0.25f;
    bool timeSlow;

    /// <summary>
    /// Starts true, and ToggleLayout flips it before applying, so the first toggle docks the
    /// buttons right.
    /// </summary>
    bool layoutLeft = true;
     
    private void Awake() {
        instance = this;
		CalculateScreenSize();
    }

    private void Start()
    {
        postProcessingBehaviour = WeaponCamera.GetComponent<PostProcessingBehaviour>();
        EffectsSystem.Instance.InitColorCorrection(postProcessingBehaviour);

        touchSensitivityBalance = Settings.Instance.TouchSensitivity;
        isTouchSensitivity = Settings.Instance.ISTouchSensitivity;
        touchSensitivity = Mathf.Lerp(TouchMinSensitivity, TouchMaxSensitivity, touchSensitivityBalance * touchSensitivityBalanceZoomModifier);
    }

    /// <summary>
    /// Waits the given scaled seconds, then recomputes all limits from the current screen and
    /// camera size.
    /// </summary>
    IEnumerator RecalculateScreenSize(float time)
    {
        yield return new WaitForSeconds(time);
        CalculateScreenSize();
    }

    private void CalculateScreenSize()
    {
        float screenAspect = (float)Screen.width / (float)Screen.height;
        float cameraHalfHeight = MainCamera.orthographicSize;
        // Orthographic size is half the view height, so times aspect gives half the width. At
        // size 5 on a 16:9 screen it is about 8.89.
        float cameraHalfWidth = cameraHalfHeight * screenAspect;

        float cameraWorldHeight = cameraHalfHeight * 2;
        float cameraWorldWidth = cameraHalfWidth * 2;
        // Converts to pixels at 100 per world unit so the view can be compared with
        // BackgroundWidth and BackgroundHeight.
        float cameraPixelHeight = cameraWorldHeight * 100;
        float cameraPixelWidth = cameraWorldWidth * 100;
        crosshairLimits = new Rect(-cameraHalfWidth, -cameraHalfHeight, cameraWorldWidth, cameraWorldHeight);
        crosshairHalfScrollableArea = new Vector2(crosshairLimits.width * 0.5f, crosshairLimits.height * 0.5f);

        // Example at orthographic size 5 on 16:9: the view is 1000 by about 1778 pixels. Against
        // 2048 by 1024, the half scrollable area is about (1.35, 0.12) world units. A background
        // smaller than the view gives negative values.
        float scrollableAreaHeight = BackgroundHeight - cameraPixelHeight;
        float scrollableAreaHeightWorld = scrollableAreaHeight / 100;
        float scrollableHalfAreaHeightWorld = scrollableAreaHeightWorld / 2;

        float scrollableAreaWidth = BackgroundWidth - cameraPixelWidth;
        float scrollableAreaWidthWorld = scrollableAreaWidth / 100;
        float halfScrollableAreaWidthWorld = scrollableAreaWidthWorld / 2;

        cameraHalfScrollableArea = new Vector2(halfScrollableAreaWidthWorld, scrollableHalfAreaHeightWorld);

        // Scales each touch delta by four half-views. At size 5 that is 20 world units vertically
        // per unit of normalized delta, before sensitivity.
        float scrollThreshold = 4;
        scrollDistance = new Vector2(cameraHalfWidth, cameraHalfHeight) * scrollThreshold;
    }

    private void Update() {
        // Nothing here runs while the game is not moving, including the dev keys at the end.
        if (!GameManager.Instance.IsGameMoving) return;

        float ironSightBalance = Player.Instance.CurWeapon.IronSightBalance1;
        float minDispersion = Player.Instance.CurWeapon.FinalStatMinDispersion1 * 0.33f;
        Weapon weapon = Player.Instance.CurWeapon;

        #region Breathing

        // Cos at three quarters the rate of Sin traces a looping sway. Its size is a third of the
        // weapon's minimum dispersion.
        breathing += Time.deltaTime * breathingSpeed;
        breathingX = Mathf.Cos(breathing * 0.75f) * minDispersion;
        breathingY = Mathf.Sin(breathing) * minDispersion;

		// The iron-sight balance splits the sway: at 1 it all goes to the crosshair, at 0 all to
		// the weapon, at 0.5 half to each.
		breathingCrosshairX = Mathf.Lerp(0, breathingX, ironSightBalance);
		breathingCrosshairY = Mathf.Lerp(0, breathingY, ironSightBalance);

		breathingWeaponX = Mathf.Lerp(breathingX, 0, ironSightBalance);
		breathingWeaponY = Mathf.Lerp(breathingY, 0, ironSightBalance);

        Vector2 distance = TouchPad.DeltaNormalizedDelete;
        // Scale multiplies componentwise, so x uses the view half-width and y the half-height. At
        // sensitivity 1, size 5 and 16:9, a delta of (0.1, 0.1) moves about (3.56, 2).
        distance.Scale(scrollDistance * touchSensitivity);
        newCrosshairPos += distance;

        // Each frame's squared move length is summed, so the threshold of 2 is in squared units.
        // Many small moves add up to less than one move of the same total length.
        if (TutorialSystem.Instance.TutorialShown && TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.AimAndShoot && TutorialSystem.Instance.CurStep == 0) {
            tutorialDistanceTraveled += distance.sqrMagnitude;
            if (tutorialDistanceTraveled > 2) {
                TutorialSystem.Instance.CompleteTutorialStep();
            }
        }

        // Breathing is added as a rate times deltaTime into the accumulated target, so the
        // crosshair drifts along the sway rather than just wobbling around a point.
        newCrosshairPos.x += breathingCrosshairX * Time.deltaTime;
        newCrosshairPos.y += breathingCrosshairY * Time.deltaTime;

        // Clamping the target before smoothing keeps the smoothed crosshair inside the view too.
        newCrosshairPos.x = Mathf.Clamp(newCrosshairPos.x, crosshairLimits.xMin, crosshairLimits.xMax);
        newCrosshairPos.y = Mathf.Clamp(newCrosshairPos.y, crosshairLimits.yMin, crosshairLimits.yMax);

        // t is deltaTime × 30: about 0.5 at 60 fps, closing half the gap each frame. At 30 fps or
        // slower t reaches 1 and the crosshair snaps to the target.
        crosshairPos = Vector2.Lerp(crosshairPos, newCrosshairPos, Time.deltaTime * smoothing);
        AimingOrigin.localPosition = crosshairPos;

        // Maps proportionally: a crosshair at the view edge puts the camera at the edge of its
        // range. In the example above, crosshair x 8.89 of half-width 8.89 gives camera x 1.35,
        // before 30% of recoil is added and the result clamped.
        float cameraPositionX = (crosshairPos.x / crosshairHalfScrollableArea.x) * cameraHalfScrollableArea.x;
        float cameraPositionY = (crosshairPos.y / crosshairHalfScrollableArea.y) * cameraHalfScrollableArea.y;

        cameraPosition = new Vector2(cameraPositionX, cameraPositionY) + (Vector2)Crosshair.Recoil * 0.3f;
        cameraPosition.x = Mathf.Clamp(cameraPosition.x, -cameraHalfScrollableArea.x, cameraHalfScrollableArea.x);
        cameraPosition.y = Mathf.Clamp(cameraPosition.y, -cameraHalfScrollableArea.y, cameraHalfScrollableArea.y);

        MainCamera.transform.localPosition = cameraPosition;

        // World3D turns to face the camera's position pushed out to CubeDistance in depth.
        Vector3 position3D = MainCamera.transform.localPosition;
        position3D.z = CubeDistance;
        World3D.transform.rotation = Quaternion.LookRotation(position3D - World3D.transform.position);

        #endregion

        #region Weapon transform

        // The weapon aims at the crosshair at CubeDistance depth, shifted by the full recoil
        // rather than the 30% used for the camera.
        Vector3 recoilOffset = (Vector2)Crosshair.Recoil;
        Vector3 weaponTargetVector = new Vector3(crosshairPos.x, crosshairPos.y, CubeDistance) + recoilOffset;

        float posX;

        // Each axis picks one of two per-weapon modifiers by the crosshair's side of centre. X is
        // negated only on the right, so with positive modifiers posX is negative on both sides.
        if (crosshairPos.x <= 0) {
            posX = crosshairPos.x * weapon.PosX1Modifier;
        } else {
            posX = -crosshairPos.x * weapon.PosX2Modifier;
        }

        float posY = 0;

        if (crosshairPos.y <= 0) {
            posY = -crosshairPos.y * weapon.PosY1Modifier;
        } else {
            posY = -crosshairPos.y * weapon.PosY2Modifier;
        }

        float posZ;

        if (crosshairPos.y <= 0) {
            posZ = crosshairPos.y * weapon.PosZ1Modifier;
        } else {
            posZ = crosshairPos.y * weapon.PosZ2Modifier;
        }

        Quaternion pivotNormalRotation = Quaternion.LookRotation(weaponTargetVector - CharacterPivot.position);
        Vector3 pivotNormalPosition = new Vector3(posX, posY, posZ);
        Quaternion pivotIronSightRotation = Quaternion.LookRotation(weaponTargetVector - CharacterPivot.position);
        Vector3 pivotIronSightPosition = Vector3.zero;

        Quaternion dummyNormalRotation = Quaternion.identity;
        // These are the negated position of each camera anchor in the weapon's local space. For
        // iron sight, the rotation is the inverse of that anchor's rotation relative to the
        // weapon. The balance blends from the normal anchor to the iron-sight one.
        Vector3 dummyNormalPosition = -weapon.transform.InverseTransformPoint(weapon.CameraNormal.position);
        Quaternion dummyIronSightRotation = Quaternion.Inverse(Quaternion.Inverse(weapon.transform.rotation) * weapon.CameraIronsight.rotation);
        Vector3 dummyIronSightPosition = -weapon.transform.InverseTransformPoint(weapon.CameraIronsight.position);

        CharacterPivot.localRotation = Quaternion.Slerp(pivotNormalRotation, pivotIronSightRotation, ironSightBalance);
        CharacterPivot.localPosition = Vector3.Lerp(pivotNormalPosition, pivotIronSightPosition, ironSightBalance);
        DummyOffsetRot.localRotation = Quaternion.Lerp(dummyNormalRotation, dummyIronSightRotation, ironSightBalance);
        DummyOffsetPos.localPosition = Vector3.Lerp(dummyNormalPosition, dummyIronSightPosition, ironSightBalance);

        #endregion

        #region Dev controls

        // Keyboard shortcuts to the public actions. Shift held acts as the trigger, and Tab swaps
        // with the default id of -1, so it also counts for the swap tutorial.
        if (Input.GetKeyDown(KeyCode.LeftShift))
        {
            PullTrigger();
        }

        if (Input.GetKeyUp(KeyCode.LeftShift))
        {
            ReleaseTrigger();
        }

        if (Input.GetKeyDown(KeyCode.R)) {
            Reload();
        }

        if (Input.GetKeyDown(KeyCode.Tab))
        {
            SwapWeapons();
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            ToggleIronSight();
        }

        #endregion
    }

    /// <summary>
    /// Sets Unity's global time scale; values under 1 mark slow motion. Scaled time also slows the
    /// breathing and the end-of-level delays.
    /// </summary>
    public void SetTimeSlow(float value) {
        timeSlow = value < 1;
        timeSlowValue = value;
        Time.timeScale = value;
    }

    /// <summary>
    /// The checks run in order and at most one step completes per pull. Tutorial ammo 14 completes
    /// a step in any step, 8 only in step 2, 0 only in step 4, and an auto-reload count of 2
    /// otherwise.
    /// </summary>
    public void PullTrigger() {
        Player.Instance.PullTrigger();

        if (TutorialSystem.Instance.TutorialShown) {
            if (TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.AimAndShoot) {
                if (Player.Instance.CurWeapon.TutorialAmmoLeft == 14) {
                    TutorialSystem.Instance.CompleteTutorialStep();
                } else if (TutorialSystem.Instance.CurStep == 2 && Player.Instance.CurWeapon.TutorialAmmoLeft == 8) {
                    TutorialSystem.Instance.CompleteTutorialStep();
                } else if (TutorialSystem.Instance.CurStep == 4 && Player.Instance.CurWeapon.TutorialAmmoLeft == 0) {
                    TutorialSystem.Instance.CompleteTutorialStep();
                } else if (Player.Instance.CurWeapon.TutorialAutoReloadCounter == 2) {
                    TutorialSystem.Instance.CompleteTutorialStep();
                }
            }
        }
    }

    public void ReleaseTrigger()
    {
        Player.Instance.ReleaseTrigger();
    }

    public void Reload()
    {
        Player.Instance.Reload();
    }

    /// <summary>
    /// An id of -1 is the default swap. During the weapon-switch tutorial an explicit id is
    /// refused, and only the default swap completes a step. The returned iron-sight state picks the
    /// zoom modifier.
    /// </summary>
    public void SwapWeapons(int id = -1)  {
        if (TutorialSystem.Instance.TutorialShown && TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponSwitch && id >= 0) return;

        bool isIronSighted = Player.Instance.SwapWeapons(id);

        if (isIronSighted)
            SetZoomSensitivity(isTouchSensitivity);
        else
            SetZoomSensitivity(1);

        if (TutorialSystem.Instance.TutorialShown && TutorialSystem.Instance.CurTutorial == TutorialSystem.TutorialType.WeaponSwitch && id < 0) {
            TutorialSystem.Instance.CompleteTutorialStep();
        }
    }

    public void SwitchFireMode() {
        Player.Instance.SwitchFireMode();
    }

    public void ToggleIronSight()
    {
        Player.Instance.ToggleIronSight();

        if (Player.Instance.CurWeapon.IsIronSighted1)
            SetZoomSensitivity(isTouchSensitivity);
        else
            SetZoomSensitivity(1);
    }

	public void SetTouch(bool value){
		if (!value) {
			return;
		}
	}

	public void SetGyro1(bool value){
		if (!value) {
			return;
		}
	}

	public void SetGyro2(bool value){
		if (!value) {
			return;
		}
	}

    /// <summary>
    /// Keeps the current zoom modifier, so a new slider value made while iron-sighted stays
    /// reduced.
    /// </summary>
    public void SetTouchSensitivity(float value) {
        touchSensitivityBalance = value;
        touchSensitivity = Mathf.Lerp(TouchMinSensitivity, TouchMaxSensitivity, touchSensitivityBalance * touchSensitivityBalanceZoomModifier);
    }

    /// <summary>
    /// Takes effect now only if iron-sighted; otherwise it is stored for the next sight toggle or
    /// swap.
    /// </summary>
    public void SetISTouchSensitivity(float value) {
        isTouchSensitivity = value;
        if (Player.Instance.CurWeapon.IsIronSighted1)
            SetZoomSensitivity(isTouchSensitivity);
        else
            SetZoomSensitivity(1);
    }

    public void SetZoomSensitivity(float value) {
        touchSensitivityBalanceZoomModifier = value;
        touchSensitivity = Mathf.Lerp(TouchMinSensitivity, TouchMaxSensitivity, touchSensitivityBalance * touchSensitivityBalanceZoomModifier);
    }

    /// <summary>
    /// Only the x of the anchors and pivot change, docking the panel to the left edge (0) or right
    /// edge (1) while its vertical placement stays.
    /// </summary>
    public void ToggleLayout()  {
        layoutLeft = !layoutLeft;

        if (layoutLeft) {
            Vector2 anchorMin = ButtonLayout.anchorMin;
            anchorMin.x = 0;
            ButtonLayout.anchorMin = anchorMin;

            Vector2 anchorMax = ButtonLayout.anchorMax;
            anchorMax.x = 0;
            ButtonLayout.anchorMax = anchorMax;

            Vector2 pivot = ButtonLayout.pivot;
            pivot.x = 0;
            ButtonLayout.pivot = pivot;
        } else {
            Vector2 anchorMin = ButtonLayout.anchorMin;
            anchorMin.x = 1;
            ButtonLayout.anchorMin = anchorMin;

            Vector2 anchorMax = ButtonLayout.anchorMax;
            anchorMax.x = 1;
            ButtonLayout.anchorMax = anchorMax;

            Vector2 pivot = ButtonLayout.pivot;
            pivot.x = 1;
            ButtonLayout.pivot = pivot;
        }
    }

    public void SetColorCorrection(int value) {
        EffectsSystem.Instance.SetColorCorrection(value);
    }

    /// <summary>
    /// Each weapon slot is null-checked, so this works with only one weapon equipped.
    /// </summary>
    public void SetDistortion(bool value) {
        if (Player.Instance.Weapon0 != null)
            Player.Instance.Weapon0.SetDistortionNeeded(value);

        if (Player.Instance.Weapon1 != null)
            Player.Instance.Weapon1.SetDistortionNeeded(value);
    }
}

/*
 * Spawns pooled cartridge cases for a weapon, picking prefab and sound by the weapon's indexes,
 * and exposes itself through a static instance set in Awake.
 */
using UnityEngine;
using PathologicalGames;
using DG.Tweening;
using UnityEngine.Events;

public class ShootingEffectsSystem : MonoBehaviour
{
    private static ShootingEffectsSystem instance;

    public Transform[] Muzzles;
    public Transform[] Cartridges;
    public RandomSound[] CartridgeSounds;

    public static ShootingEffectsSystem Instance
    {
        get { return instance; }
    }

    private void Awake()
    {
        instance = this;
    }

    public Vector3 SpawnCartridge(Weapon weapon)
    {
        Transform cartridge = PoolManager.Pools["ShootingEffects"].Spawn(Cartridges[weapon.CartridgeType], weapon.CartridgeOrigin.position, Quaternion.identity);
        Shell shell = cartridge.GetComponent<Shell>();
        shell.ShellSound = CartridgeSounds[weapon.CartridgeSound];
        // Tilts ejection 15–25% from the origin's forward toward world up; this vector aims the
        // case, scales its force with ±15% jitter, and is returned.
        Vector3 forward = Vector3.Lerp(weapon.CartridgeOrigin.forward, Vector3.up, UnityEngine.Random.Range(0.15f, 0.25f));
        cartridge.rotation = UnityEngine.Quaternion.LookRotation(-weapon.CartridgeOrigin.right, forward);
        // Spin is applied about the case's own right axis, scaled by 50 with the same ±15% jitter.
        shell.Spawn(forward * weapon.CartridgeSpawnForce * UnityEngine.Random.Range(0.85f, 1.15f), cartridge.right * weapon.CartridgeSpawnTorque * UnityEngine.Random.Range(0.85f, 1.15f) * 50f);
        return forward;
    }

    public void SpawnMuzzleFlash(int weaponId)
    {
    }
}

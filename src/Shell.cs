/*
 * Moves a pooled shell along a falling, spinning path for half a second once Spawn starts it, then
 * plays its sound and returns it to the "ShootingEffects" pool.
 */
using UnityEngine;

public class Shell : MonoBehaviour
{
    [HideInInspector]
    public RandomSound ShellSound;
    private float flightTime = 0.5f;
    private float timer;
    private Vector3 velocity;
    private Vector3 torque;

    void Awake()
    {
    }

    public void Spawn(Vector3 velocity, Vector3 torque)
    {
        this.velocity = velocity;
        this.torque = torque;
        // Each reuse from the pool needs a Spawn call, because Update does nothing while timer is
        // zero or less.
        timer = flightTime;
    }

    // Update is called once per frame
    void Update()
    {
        if (timer > 0)
        {
            transform.Translate(velocity * Time.deltaTime, Space.World);
            transform.Rotate(torque * Time.deltaTime, Space.World);

            // The downward speed grows by 4.9 each second, so the path bends into an arc.
            velocity += -Vector3.up * 4.9f * Time.deltaTime;

            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                ShellSound.PlaySound(-1);
                PathologicalGames.PoolManager.Pools["ShootingEffects"].Despawn(transform);
            }
        }
    }
}

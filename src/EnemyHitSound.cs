using UnityEngine;

/// <summary>
/// Plays a random hit clip each time the enemy is hit, never the same one twice in a row.
/// </summary>
public class EnemyHitSound : MonoBehaviour
{
    public AudioSource Source;
    public AudioClip[] Sounds;

    private int lastRandomId = 0;

    void Awake()
    {
        if (Source == null)
        {
            Source = GetComponent<AudioSource>();
        }
    }

    public void RegisterHit()
    {
        // With no source or no clips the hit stays silent.
        if (Source == null || Sounds == null || Sounds.Length == 0)
        {
            return;
        }

        // Offset in [1, length-1] skips the previous clip, as in RandomSound.
        int id = (lastRandomId + Random.Range(1, Sounds.Length)) % Sounds.Length;
        lastRandomId = id;

        Source.PlayOneShot(Sounds[id], Random.Range(0.75f, 1f));
    }
}

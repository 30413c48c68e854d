/*
 * Plays bullet impact clips for ground, body and armor hits through one shared AudioSource, which
 * is moved to the hit point first. Each kind keeps its own last clip index, so a new clip is
 * picked relative to the previous one of that kind. The first instance to wake becomes the static
 * Instance and clears it only when that same instance is destroyed.
 */
using UnityEngine;

public class BulletImpactSoundSystem : MonoBehaviour
{
    public EnemyManager EnemyManager;

    public AudioSource Source;
    public AudioClip[] GroundImpactSounds;
    public AudioClip[] BodyImpactSounds;
    public AudioClip[] ArmorImpactSounds;

    private int lastGroundImpactId = 0;
    private int lastBodyImpactId = 0;
    private int lastArmorImpactId = 0;

    private static BulletImpactSoundSystem instance;
    public static BulletImpactSoundSystem Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void PlayGroundImpactSound(Vector3 pos)
    {
        Source.transform.position = pos;
        // The integer Random.Range excludes its max, so the offset is 1..Length-2 and the wrapped
        // id never repeats the last clip; e.g. with 5 clips and last id 3, the offset 1..3 gives
        // 4, 0 or 1.
        int id = lastGroundImpactId + Random.Range(1, GroundImpactSounds.Length - 1);
        id %= GroundImpactSounds.Length;
        Source.PlayOneShot(GroundImpactSounds[id]);
        lastGroundImpactId = id;
    }

    public void PlayBodyImpactSound(Vector3 pos)
    {
        Source.transform.position = pos;
        int id = lastBodyImpactId + Random.Range(1, BodyImpactSounds.Length - 1);
        id %= BodyImpactSounds.Length;
        Source.PlayOneShot(BodyImpactSounds[id]);
        lastBodyImpactId = id;
    }

    public void PlayArmorImpactSound(Vector3 pos)
    {
        Source.transform.position = pos;
        int id = lastArmorImpactId + Random.Range(1, ArmorImpactSounds.Length - 1);
        id %= ArmorImpactSounds.Length;
        Source.PlayOneShot(ArmorImpactSounds[id]);
        lastArmorImpactId = id;
    }
}

/*
 * Plays one clip from a list at a random volume of 0.75 to 1. It picks a clip and, when several
 * sources are assigned, a source different from the previous ones. Without Sources it falls back
 * to Source, which defaults to this object's AudioSource. All clips are preloaded on Awake.
 */
using UnityEngine;

public class RandomSound : MonoBehaviour
{
    public AudioSource Source;
    public AudioSource[] Sources;
    public AudioClip[] sounds;

    private int lastRandomId = 0;
    private int lastRandomSourceId = 0;

    void Awake()
    {
        if (Source == null)
        {
            Source = GetComponent<AudioSource>();
        }
        
        for (int i = 0, length = this.sounds.Length; i < length; i++)
        {
            AudioClip sound = sounds[i];
            sound.LoadAudioData();
        }
    }

    public void PlaySound(int id = -1)
    {
        if (id < 0 || id > sounds.Length - 1)
        {
            // A missing or out-of-range id picks a random clip. The offset 1..Length-1 never
            // repeats the last one; e.g. with 3 clips and last 2, the result is 0 or 1.
            id = (lastRandomId + Random.Range(1, sounds.Length)) % sounds.Length;
            lastRandomId = id;
        }

        float volume = Random.Range(0.75f, 1f);
        int count = Sources.Length;
        if (count > 0)
        {
            // The same offset trick rotates the source, so consecutive sounds avoid reusing the
            // previous source when more than one exists.
            lastRandomSourceId = (lastRandomSourceId + Random.Range(1, count)) % count;
            Sources[lastRandomSourceId].PlayOneShot(sounds[id], volume);
        }
        else
        {
            Source.PlayOneShot(sounds[id], volume);
        }
    }
}

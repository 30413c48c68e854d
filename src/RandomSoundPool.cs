/*
 * Plays one of several clips, each through its own pool of Count AudioSources, so repeats of one
 * clip can overlap up to Count times. Initialize fills the pools on Start with copies of
 * SampleAudioSource parented here. Play picks a clip different from the last when none is given,
 * then uses that clip's sources in turn. With a bad setup, Count becomes 0 and Play does nothing.
 */
using UnityEngine;

public class RandomSoundPool : MonoBehaviour
{
    public AudioSource SampleAudioSource;
    public AudioClip[] Sounds;
    protected AudioSource[][] sources;

    protected int lastRandomId = 0;
    protected int lastRandomSourceId = 0;
    protected int[] sourceId;
    protected int soundTypes = 0;
    protected bool initialized = false;

    public int Count = 1;

    protected virtual void Start()
    {
        if (!initialized)
        {
            Initialize();
        }
    }

    private void Initialize()
    {
        // Disabling by Count 0 is what makes Play return early, as sources stays unallocated.
        if (SampleAudioSource == null || Count <= 0 || Sounds.Length <= 0)
        {
            Count = 0;
            return;
        }

        soundTypes = Sounds.Length;
        sourceId = new int[soundTypes];
        sources = new AudioSource[soundTypes][];
        // sources[clip][slot]: each source keeps a fixed clip, and sourceId holds each clip's next
        // slot.
        for (int st = 0; st < soundTypes; st++)
        {
            sources[st] = new AudioSource[Count];

            if (st == 0)
            {
                // The sample source is reused as the first source of clip 0 and is given clip 0,
                // as the copies are.
                sources[st][0] = SampleAudioSource;
                if (Sounds[st] != null)
                {
                    SampleAudioSource.clip = Sounds[st];
                }
            }

            for (int i = 0; i < Count; i++)
            {
                if (st == 0 && i == 0)
                {
                    continue;
                }

                AudioSource source = Instantiate(SampleAudioSource);
                source.transform.SetParent(transform);
                sources[st][i] = source;

                if (Sounds[st] != null)
                {
                    source.clip = Sounds[st];
                }
            }
        }

        initialized = true;
    }

    public virtual void Play(int id = -1)
    {
        if (id < 0 || id > Sounds.Length - 1)
        {
            id = (lastRandomId + Random.Range(1, Sounds.Length)) % Sounds.Length;
            lastRandomId = id;
        }

        if (Count <= 0)
        {
            return;
        }

        // Round robin per clip; with Count 3, one clip's plays use slots 0, 1, 2, 0, and so on.
        // The random id is chosen before the Count check, so lastRandomId advances even when
        // nothing plays.
        sources[id][sourceId[id]++].Play();

        if (sourceId[id] >= Count)
        {
            sourceId[id] = 0;
        }
    }
}

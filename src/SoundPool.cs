/*
 * Plays one clip through a fixed set of Count AudioSources in turn, so plays can overlap up to
 * Count times. The pool is built from SampleAudioSource, used as slot 0, plus copies parented
 * here, on Start or on the first Init. Init can swap the clip on all of them.
 */
using UnityEngine;

public class SoundPool : MonoBehaviour
{
    public AudioSource SampleAudioSource;
    public AudioClip Sound;

    public int Count = 1;

    private AudioSource[] sources;
    private int sourceId = 0;
    private bool initialized = false;

    void Start()
    {
        if (!initialized)
        {
            Initialize();
        }
    }

    private void Initialize()
    {
        // Without a sample source, Count becomes 0, so Init only stores the clip and Play does
        // nothing.
        if (SampleAudioSource == null)
        {
            Count = 0;
            return;
        }

        sources = new AudioSource[Count];
        // The sample itself is slot 0 and is given Sound, as the copies are.
        sources[0] = SampleAudioSource;
        if (Sound != null)
        {
            SampleAudioSource.clip = Sound;
        }
        for (int i = 1; i < Count; i++)
        {
            AudioSource source = Instantiate(SampleAudioSource);
            source.transform.SetParent(transform);
            sources[i] = source;
            
            if (Sound != null)
            {
                source.clip = Sound;
            }
        }

        initialized = true;
    }

    /// <summary>
    /// Builds the pool first if Start has not run yet, so the clip lands on every source, including
    /// sources created later by Start.
    /// </summary>
    public void Init(AudioClip clip)
    {
        if (!initialized)
        {
            Initialize();
        }

        Sound = clip;
        if (Count <= 0)
        {
            return;
        }

        for (int i = 0; i < Count; i++)
        {
            // As in Initialize, this also sets the clip on the sample source in slot 0.
            sources[i].clip = Sound;
        }
    }

    public void Play()
    {
        if (Count <= 0)
        {
            return;
        }

        // Round robin over the slots; with Count 2, plays alternate between the sample and its
        // copy.
        sources[sourceId++].Play();

        if (sourceId >= Count)
        {
            sourceId = 0;
        }
    }
}

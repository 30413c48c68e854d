/*
 * Extends the sound pool so each play also sets a pitch picked at random from Pitch. A second
 * overload first moves the chosen source to a world position. Both keep the base class's clip
 * choice and per-clip round robin.
 */
using UnityEngine;

public class RandomSoundPoolPitch : RandomSoundPool
{
    public float[] Pitch;

    private int pitchTypes = 0;

    protected override void Start()
    {
        // The base Start builds the pools before Pitch is read.
        base.Start();
        pitchTypes = Pitch.Length;
    }

    public override void Play(int id = -1)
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

        // Pitch is set on the current slot before Play advances the index, so both touch the same
        // source; the index 0..pitchTypes-1 comes from the exclusive max.
        sources[id][sourceId[id]].pitch = Pitch[Random.Range(0, pitchTypes)];
        sources[id][sourceId[id]++].Play();

        if (sourceId[id] >= Count)
        {
            sourceId[id] = 0;
        }
    }

    /// <summary>
    /// Same as Play, but also places the source at pos, so sound from a fixed-position source comes
    /// from there.
    /// </summary>
    public void Play(Vector3 pos, int id = -1)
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

        sources[id][sourceId[id]].pitch = Pitch[Random.Range(0, pitchTypes)];
        sources[id][sourceId[id]].transform.position = pos;
        sources[id][sourceId[id]++].Play();

        if (sourceId[id] >= Count)
        {
            sourceId[id] = 0;
        }
    }
}

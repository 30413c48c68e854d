// Stand-in for UnityEngine.AudioSource: plays nothing; every Play/PlayOneShot is recorded in AudioSource.Played
// (cleared at Engine.Reset) for tests to read.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        internal struct Record
        {
            public AudioSource Source;
            public AudioClip Clip;
            public float VolumeScale;
            public bool OneShot;

            public override string ToString()
            {
                return (Clip != null ? Clip.name : "null") + (OneShot ? " (one shot)" : "");
            }
        }

        internal static readonly List<Record> Played = new List<Record>();

        static AudioSource()
        {
            StandIn.Engine.Resetting += () => Played.Clear();
        }

        internal bool playing;

        public AudioClip clip { get; set; }

        public float pitch { get; set; } = 1f;

        public void Play()
        {
            playing = true;
            Played.Add(new Record { Source = this, Clip = clip, VolumeScale = 1f });
        }

        public void PlayOneShot(AudioClip clip)
        {
            PlayOneShot(clip, 1f);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            // Unity plays nothing (and logs an error) for a null clip.
            if (clip == null) return;
            Played.Add(new Record { Source = this, Clip = clip, VolumeScale = volumeScale, OneShot = true });
        }

        public void Stop()
        {
            playing = false;
        }
    }
}

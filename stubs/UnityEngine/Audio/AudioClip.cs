// Stand-in for UnityEngine.AudioClip: a name and a length; no samples.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // A blank placeholder clip lasts one second (so a chain of tracks timed by clip length moves on once a second).
        private AudioClip()
        {
            length = 1f;
        }

        // Not called by the scripts: lets a test or the host make a clip of a given name and length.
        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; internal set; }

        public bool LoadAudioData()
        {
            return true;
        }
    }
}

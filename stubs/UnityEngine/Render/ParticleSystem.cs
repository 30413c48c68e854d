// Stand-in for UnityEngine.ParticleSystem: keeps its settings and counts what it is asked to emit; no particles exist.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        internal float gravityModifierMultiplier = 1f;
        internal bool playing;
        internal int emitted;

        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public float gravityModifier { get; set; }

        public MainModule main { get { return new MainModule(this); } }

        public void Emit(int count)
        {
            emitted += count;
        }

        public void Play()
        {
            // Only a flag is set, while Unity's Play also starts child systems by default.
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float gravityModifierMultiplier
            {
                get { return system.gravityModifierMultiplier; }
                set { system.gravityModifierMultiplier = value; }
            }
        }
    }
}

// Stand-in for UnityEngine.Audio.AudioMixer and AudioMixerSnapshot: the mixer keeps its exposed float parameters; a
// snapshot records its transitions.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        // A blank placeholder mixer with no parameter set.
        protected AudioMixer() { }

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        // Not called by the scripts: DOTween's DOSetFloat reads the current value. False for a parameter never set.
        public bool GetFloat(string name, out float value)
        {
            return parameters.TryGetValue(name, out value);
        }
    }

    public class AudioMixerSnapshot : Object
    {
        // The snapshot last transitioned to (cleared at Engine.Reset), and this snapshot's transitions.
        internal static AudioMixerSnapshot Current;
        internal readonly List<float> Transitions = new List<float>();

        static AudioMixerSnapshot()
        {
            StandIn.Engine.Resetting += () => Current = null;
        }

        // A blank placeholder snapshot.
        protected AudioMixerSnapshot() { }

        public void TransitionTo(float timeToReach)
        {
            Transitions.Add(timeToReach);
            Current = this;
        }
    }
}

// Stand-in for UnityEngine.Animation and AnimationState (legacy animation): states by clip name; Play runs the first
// clip of Clips for its length from data (no length: done at once), advanced on StandIn.Engine.Ticked. Nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        // A clip from data; the first is the one Play() plays. Prefab JSON example:
        // "Clips": [ { "Name": "Show", "Length": 1.5 } ]
        [System.Serializable]
        public class ClipData
        {
            public string Name;
            public float Length;
        }

        public ClipData[] Clips;

        private Dictionary<string, AnimationState> states;

        private static readonly List<Animation> running = new List<Animation>();

        static Animation()
        {
            StandIn.Engine.Ticked += Tick;
            StandIn.Engine.Resetting += () => running.Clear();
        }

        public AnimationState this[string name]
        {
            // A name with no state creates a new state of length 0 here, while Unity's indexer
            // returns null for a name it does not know.
            get { return State(name); }
        }

        // True while any state is enabled, as in Unity.
        public bool isPlaying
        {
            get
            {
                if (states == null) return false;
                foreach (AnimationState s in states.Values)
                    if (s.enabled) return true;
                return false;
            }
        }

        public bool Play()
        {
            string name = Clips != null && Clips.Length > 0 && Clips[0] != null ? Clips[0].Name ?? "" : "";
            AnimationState state = State(name);
            state.normalizedTime = 0f;
            state.enabled = state.length > 0f;
            // Always true here, even when there is no clip to play, and the first entry of Clips
            // is used. Unity plays the default clip and returns false when there is none.
            return true;
        }

        public void Stop()
        {
            if (states == null) return;
            foreach (AnimationState s in states.Values)
            {
                s.enabled = false;
                s.normalizedTime = 0f;
            }
        }

        /// <summary>
        /// Empty in this stub, so nothing is applied. Unity's Sample applies the current state of
        /// all animations at once.
        /// </summary>
        public void Sample() { }

        private AnimationState State(string name)
        {
            if (states == null)
                states = new Dictionary<string, AnimationState>();
            AnimationState state;
            if (!states.TryGetValue(name, out state))
            {
                float length = 0f;
                if (Clips != null)
                    foreach (ClipData c in Clips)
                        if (c != null && c.Name == name) length = c.Length;
                state = new AnimationState(this, name, length);
                states[name] = state;
            }
            return state;
        }

        internal void Enabled(AnimationState state)
        {
            if (!running.Contains(this))
                running.Add(this);
        }

        // Enabled states with a length advance by speed; at their end they stop (wrap mode Once).
        private static void Tick()
        {
            if (running.Count == 0) return;
            float dt = Time.deltaTime;
            foreach (Animation a in running.ToArray())
            {
                if (a == null || !a.isPlaying)
                {
                    running.Remove(a);
                    continue;
                }
                if (!a.enabled || !a.gameObject.activeInHierarchy)
                    continue;
                foreach (AnimationState s in a.states.Values)
                {
                    if (!s.enabled || s.length <= 0f) continue;
                    s.normalizedTime += dt * s.speed / s.length;
                    if (s.normalizedTime >= 1f)
                    {
                        s.enabled = false;
                        s.normalizedTime = 0f;
                    }
                }
            }
        }
    }

    public sealed class AnimationState
    {
        private readonly Animation owner;
        private bool on;
        internal readonly string name;
        internal readonly float length;

        internal AnimationState(Animation owner, string name, float length)
        {
            this.owner = owner;
            this.name = name;
            this.length = length;
        }

        public bool enabled
        {
            get { return on; }
            set
            {
                on = value;
                if (value) owner.Enabled(this);
            }
        }

        public float normalizedTime { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
    }
}

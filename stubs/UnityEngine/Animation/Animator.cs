// Stand-in for UnityEngine.Animator and RuntimeAnimatorController: records parameters and triggers, and raises through
// SendMessage the animation events that prefab data lists in Events, once their time has run (on StandIn.Engine.Ticked).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        // An animation event from data: when the trigger or parameter On is set, Function is sent to this GameObject
        // after Time seconds (scaled time, while the animator is enabled and its object active). Prefab JSON example:
        // "Events": [ { "On": "Die", "Function": "Dissapear", "Time": 0.5 } ]
        [System.Serializable]
        public class EventData
        {
            public string On;
            public string Function;
            public float Time;
        }

        public EventData[] Events;

        private RuntimeAnimatorController controller;
        private Dictionary<string, float> parameters;
        private List<string> triggers;

        private sealed class Pending
        {
            public Animator Animator;
            public string On;
            public string Function;
            public float Left;
        }

        private static readonly List<Pending> pending = new List<Pending>();

        static Animator()
        {
            StandIn.Engine.Ticked += Tick;
            StandIn.Engine.Resetting += () => pending.Clear();
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set { controller = value; }
        }

        // What was set, for tests: parameter values by name (ints and floats), and every trigger in order.
        internal Dictionary<string, float> Parameters
        {
            get { return parameters ?? (parameters = new Dictionary<string, float>()); }
        }

        internal List<string> Triggers
        {
            get { return triggers ?? (triggers = new List<string>()); }
        }

        public void SetTrigger(string name)
        {
            Triggers.Add(name);
            Raise(name);
        }

        public void SetInteger(string name, int value)
        {
            Parameters[name] = value;
            Raise(name);
        }

        public void SetFloat(string name, float value)
        {
            Parameters[name] = value;
            Raise(name);
        }

        // Starts the events listed for name; setting it again restarts them, as a state entered again does.
        private void Raise(string name)
        {
            if (Events == null) return;
            pending.RemoveAll(p => p.Animator == (object)this && p.On == name);
            foreach (EventData e in Events)
            {
                if (e != null && e.On == name && !string.IsNullOrEmpty(e.Function))
                    pending.Add(new Pending { Animator = this, On = name, Function = e.Function, Left = e.Time });
            }
        }

        private static void Tick()
        {
            if (pending.Count == 0) return;
            float dt = UnityEngine.Time.deltaTime;
            foreach (Pending p in pending.ToArray())
            {
                if (p.Animator == null)
                {
                    pending.Remove(p);
                    continue;
                }
                if (!p.Animator.enabled || !p.Animator.gameObject.activeInHierarchy)
                    continue;
                p.Left -= dt;
                if (p.Left > 0f)
                    continue;
                pending.Remove(p);
                p.Animator.gameObject.SendMessage(p.Function);
            }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        // A blank placeholder controller.
        protected RuntimeAnimatorController() { }
    }
}

// Stand-in runtime: the frame loop that plays Unity's part; only the host and the tests call it.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace StandIn
{
    /// <summary>
    /// The stand-in engine's world and frame loop.
    /// <para>Reset(dataPath) starts a fresh world: every object of the old one counts as destroyed (== null),
    /// no scene is loaded (scene registrations stay), time is 0, no key is down, Random is seeded with 0,
    /// PlayerPrefs are read from dataPath/PlayerPrefs.json, Application.persistentDataPath is dataPath,
    /// the Resources cache and Log are cleared; then <see cref="Resetting"/> fires.</para>
    /// <para>Step(dt) runs one frame: time advances (deltaTime = dt * timeScale; unscaled time always;
    /// frameCount + 1); keys pressed with PressKey are down for this frame (GetKeyDown/GetKey) and up in
    /// the next (GetKeyUp); Start for components enabled since the last frame; Update (one enabled during
    /// Update gets its first Update in the next frame, as in Unity); coroutines;
    /// <see cref="Ticked"/>; LateUpdate; WaitForEndOfFrame coroutines; scene loads and unloads asked
    /// for; then the objects Destroy was called on are destroyed (OnDisable, OnDestroy).</para>
    /// <para>Contract for the other stand-ins (names are fixed):
    /// <b>Ticked</b> fires once in every Step, after Update and the coroutines and before LateUpdate, with
    /// Time already advanced: read Time.deltaTime / Time.unscaledDeltaTime in the handler (tweens, Animator
    /// events, ad and store answers "on a later frame" advance there).
    /// <b>Resetting</b> fires at the end of Reset: every stand-in with static state clears it there
    /// (subscribe from a static constructor or on first use; subscriptions survive Reset).
    /// <b>Log</b> keeps every Debug.Log / print line of the current world (cleared at Reset); each line
    /// is also written to standard output. An exception thrown by game code called from the engine
    /// (messages, coroutines, handlers) is logged as "Exception: ..." and kept in
    /// <see cref="Exceptions"/>, and the frame goes on, as in Unity.</para>
    /// </summary>
    public static class Engine
    {
        internal static event Action Ticked;
        internal static event Action Resetting;

        public static readonly List<string> Log = new List<string>();
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static bool QuitRequested { get; private set; }

        internal static bool InFrame { get; private set; }
        static bool s_QuitAtEndOfFrame;

        public static void Reset(string dataPath)
        {
            if (InFrame) throw new InvalidOperationException("Engine.Reset called during a frame");
            dataPath = Path.GetFullPath(dataPath);
            Directory.CreateDirectory(dataPath);
            World.Reset();
            Coroutines.Reset();
            Scenes.Reset();
            Assets.Reset();
            Time.Reset();
            Input.Reset();
            UnityEngine.Random.Reset();
            Screen.Reset();
            Application.s_DataPath = dataPath;
            Application.s_TargetFrameRate = -1;
            PlayerPrefs.Load();
            Log.Clear();
            Exceptions.Clear();
            QuitRequested = false;
            s_QuitAtEndOfFrame = false;
            Raise(Resetting);
        }

        public static void Step(float dt = 1f / 60f)
        {
            if (InFrame) throw new InvalidOperationException("Engine.Step called during a frame");
            InFrame = true;
            try
            {
                Time.Advance(dt);
                Input.BeginFrame();
                World.RunStart();
                World.RunUpdate("Update");
                Coroutines.Run(false);
                Raise(Ticked);
                World.RunUpdate("LateUpdate");
                Coroutines.Run(true);
                Scenes.ProcessPending();
                World.ProcessDestroys();
            }
            finally
            {
                InFrame = false;
            }
            if (s_QuitAtEndOfFrame) Quit();
        }

        // Frames of 1/60 s until `seconds` have passed (stops early once the game asked to quit).
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds * 60f - 1e-3);
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        // The key is down during the next frame.
        public static void PressKey(KeyCode k)
        {
            Input.Press(k);
        }

        // The app goes to the background (true) or comes back (false): OnApplicationFocus and
        // OnApplicationPause on every active MonoBehaviour, in the order Android sends them.
        public static void Pause(bool paused)
        {
            if (paused)
            {
                World.Broadcast("OnApplicationFocus", false);
                World.Broadcast("OnApplicationPause", true);
            }
            else
            {
                World.Broadcast("OnApplicationPause", false);
                World.Broadcast("OnApplicationFocus", true);
            }
        }

        // Application.Quit: at the end of the frame (at once outside a frame), OnApplicationQuit on every
        // active MonoBehaviour and PlayerPrefs are saved; QuitRequested tells the host to stop.
        internal static void RequestQuit()
        {
            if (QuitRequested) return;
            QuitRequested = true;
            if (InFrame) s_QuitAtEndOfFrame = true;
            else Quit();
        }

        static void Quit()
        {
            s_QuitAtEndOfFrame = false;
            World.Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        internal static void WriteLog(string line)
        {
            Log.Add(line);
            Console.WriteLine(line);
        }

        internal static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Log.Add("Exception: " + e.GetType().Name + ": " + e.Message);
            Console.WriteLine("Exception: " + e);
        }

        static void Raise(Action handlers)
        {
            if (handlers == null) return;
            foreach (Action h in handlers.GetInvocationList())
            {
                try { h(); }
                catch (Exception e) { ReportException(e); }
            }
        }
    }
}

// Stand-in for the Unity player: the frame loop (lifecycle messages, coroutines, delayed destroy)
// and the engine's static services (Time, Screen, Input, GUI, clipboard, OpenURL, Debug.Log).
// Player is the host's handle on it; the other names are Unity's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        /// <summary>Each frame advances game time by this, scaled by Time.timeScale.</summary>
        public const float FrameSeconds = 0.02f;
        public static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> doomed = new List<(Object, float)>();
        static bool loaded;

        /// <summary>Empties the world and sets time, screen, input and clipboard back to their start.</summary>
        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            doomed.Clear();
            loaded = false;
            Time.time = 0;
            Time.frameCount = 0;
            Time.timeScale = 1;
            Screen.SetResolution(1920, 1080, false);
            Input.keysHeld.Clear();
            GUI.labels.Clear();
            GUIUtility.systemCopyBuffer = "";
        }

        /// <summary>
        /// Runs one frame: Awake and OnEnable for what became active, Start, FixedUpdate (unless time
        /// stands still), Update, the coroutines, OnGUI, then the destroys that are due.
        /// </summary>
        public static void RunFrame()
        {
            loaded = true;
            Time.frameCount++;
            Time.deltaTime = FrameSeconds * Time.timeScale;
            Time.time += Time.deltaTime;
            sync();
            foreach (Behaviour behaviour in live().Where(b => !b.started))
            {
                behaviour.started = true;
                send(behaviour, "Start");
            }
            if (Time.timeScale > 0)
            {
                sendAll("FixedUpdate");
            }
            sendAll("Update");
            foreach (Coroutine coroutine in coroutines.ToList().Where(c => c.ready))
            {
                coroutine.step();
            }
            coroutines.RemoveAll(c => c.done);
            GUI.labels.Clear();
            sendAll("OnGUI");
            foreach (var due in doomed.Where(d => d.time <= Time.time).ToList())
            {
                doomed.Remove(due);
                due.obj.remove();
            }
        }

        /// <summary>A snapshot of every behaviour, so messages may add or remove objects.</summary>
        static List<Behaviour> behaviours() => objects.SelectMany(o => o.components.OfType<Behaviour>()).ToList();

        static IEnumerable<Behaviour> live() => behaviours().Where(b => b.isActiveAndEnabled);

        static void sendAll(string message)
        {
            foreach (Behaviour behaviour in live())
            {
                send(behaviour, message);
            }
        }

        /// <summary>Awake on first activation, OnEnable on each; only once the scene has loaded.</summary>
        internal static void sync()
        {
            if (!loaded)
            {
                return;
            }
            foreach (Behaviour behaviour in behaviours())
            {
                bool on = behaviour.isActiveAndEnabled;
                if (on && !behaviour.running)
                {
                    behaviour.running = true;
                    if (!behaviour.awoken)
                    {
                        behaviour.awoken = true;
                        send(behaviour, "Awake");
                    }
                    send(behaviour, "OnEnable");
                }
                behaviour.running = on;
            }
        }

        /// <summary>Calls the message's method if the behaviour has one; an exception is logged, as Unity does.</summary>
        internal static void send(Behaviour behaviour, string message)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }

        internal static Coroutine startCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { routine = routine };
            coroutine.step();
            coroutines.Add(coroutine);
            return coroutine;
        }

        internal static void destroyLater(Object obj, float time) => doomed.Add((obj, time));
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>Runs to its next yield: null waits a frame, WaitForSeconds game time, a Coroutine its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal bool done;
        object waitingFor;
        int frame;
        float resumeTime;

        internal void step()
        {
            frame = Time.frameCount;
            done = !routine.MoveNext();
            waitingFor = done ? null : routine.Current;
            resumeTime = Time.time + (waitingFor is WaitForSeconds wait ? wait.seconds : 0);
        }

        internal bool ready => !done && (waitingFor is Coroutine inner ? inner.done : waitingFor is WaitForSeconds ? Time.time >= resumeTime : frame < Time.frameCount);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale = 1;
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum KeyCode
    {
        A, Q, S, W, UpArrow, DownArrow, RightArrow, LeftArrow, RightShift, LeftShift,
    }

    public static class Input
    {
        /// <summary>The keys the host holds down.</summary>
        public static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public bool stretchWidth, wordWrap;
        public GUIStyleState normal = new GUIStyleState();
    }

    public static class GUI
    {
        /// <summary>The labels drawn in this frame's OnGUI.</summary>
        public static readonly List<(Rect position, string text, GUIStyle style)> labels = new List<(Rect, string, GUIStyle)>();

        public static void Label(Rect position, string text, GUIStyle style) => labels.Add((position, text, style));
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }

    public static class Application
    {
        public static void OpenURL(string url) => Console.WriteLine("open URL: " + url);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }
}

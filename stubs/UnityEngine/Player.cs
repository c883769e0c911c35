// Stand-in for the Unity player loop: UnityEngine.Player (stand-in only) runs frames that send the
// script messages and step coroutines; also Time, Application, Debug, Input, PlayerPrefs, Screen
// and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Player
    {
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> s_Destroys = new List<Object>();
        private static readonly List<Coroutine> s_Routines = new List<Coroutine>();
        private static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        /// <summary>When the current frame started: what the engine's async progress is sampled at.</summary>
        internal static float s_LastFrame = -1;
        internal static int s_FrameCount;
        internal static bool s_Quit;

        internal static float Now { get { return (float)s_Clock.Elapsed.TotalSeconds; } }

        /// <summary>Runs frames paced at 30 a second until Application.Quit; returns how many ran.</summary>
        public static int Run(int frames)
        {
            int n = 0;
            while (n < frames && !s_Quit)
            {
                float start = Now;
                Frame();
                ++n;
                int rest = (int)((1f / 30f - (Now - start)) * 1000);
                if (rest > 0) { Thread.Sleep(rest); }
            }
            s_Quit = false;
            return n;
        }

        /// <summary>Stand-in only: the objects at the top of the hierarchy, kept ones included.</summary>
        public static GameObject[] RootObjects
        {
            get { return GameObject.s_Scene.FindAll(g => null == g.transform.parent).ToArray(); }
        }

        public static void Frame()
        {
            float now = Now;
            // The delta here is raw elapsed real time, with no clamp and no time scale, while
            // Unity scales it by Time.timeScale and caps it at Time.maximumDeltaTime.
            Time.deltaTime = s_LastFrame < 0 ? 1f / 30f : now - s_LastFrame;
            s_LastFrame = now;
            ++s_FrameCount;
            GL.FrameLines.Clear();
            GUILayout.FrameLabels.Clear();
            SceneManagement.SceneManager.Step();

            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (Active(mb) && !mb.m_Started) { mb.m_Started = true; Send(mb, "Start"); }
            }
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (Active(mb) && mb.m_Started) { Send(mb, "Update"); }
            }
            StepRoutines(false);
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (Active(mb) && null != mb.GetComponent<Camera>()) { Send(mb, "OnPostRender"); }
            }
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                // OnGUI is sent once a frame in this stub, while Unity calls it several times a
                // frame, at least once for layout and once for repaint.
                if (Active(mb)) { Send(mb, "OnGUI"); }
            }
            StepRoutines(true);
            while (s_Destroys.Count > 0)
            {
                Object[] list = s_Destroys.ToArray();
                s_Destroys.Clear();
                foreach (Object o in list) { Object.DestroyImmediate(o); }
            }
        }

        private static bool Active(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        }

        internal static void Awake(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (null == mb || mb.m_Awoken) { return; }
            mb.m_Awoken = true;
            s_Behaviours.Add(mb);
            Send(mb, "Awake");
        }

        /// <summary>Calls the message declared on the most derived class, public or not.</summary>
        internal static void Send(MonoBehaviour mb, string message)
        {
            string key = mb.GetType().FullName + ":" + message;
            MethodInfo m;
            if (!s_Methods.TryGetValue(key, out m))
            {
                for (Type t = mb.GetType(); null == m && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_Methods[key] = m;
            }
            if (null == m) { return; }
            try { m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner);
            co.m_Stack.Push(routine);
            s_Routines.Add(co);
            Advance(co);
            return co;
        }

        private static void StepRoutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Routines.ToArray())
            {
                if (!co.m_Done && !Object.Alive(co.m_Owner)) { co.m_Done = true; }
                if (co.m_Done) { continue; }
                object w = co.m_Wait;
                bool ready = w is WaitForEndOfFrame ? endOfFrame
                    : !endOfFrame && co.m_WaitFrame < s_FrameCount && (!(w is YieldInstruction) || ((YieldInstruction)w).IsDone);
                if (ready) { Advance(co); }
            }
            s_Routines.RemoveAll(c => c.m_Done);
        }

        private static void Advance(Coroutine co)
        {
            while (co.m_Stack.Count > 0)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (!more) { co.m_Stack.Pop(); continue; }
                if (top.Current is IEnumerator) { co.m_Stack.Push((IEnumerator)top.Current); continue; }
                co.m_Wait = top.Current;
                co.m_WaitFrame = s_FrameCount;
                return;
            }
            co.m_Done = true;
        }
    }

    public class YieldInstruction
    {
        internal virtual bool IsDone { get { return true; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal bool m_Done;
        internal Coroutine(MonoBehaviour owner) { m_Owner = owner; }
        internal override bool IsDone { get { return m_Done; } }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        private readonly float m_End;
        public WaitForSeconds(float seconds) { m_End = Player.Now + seconds; }
        /// <summary>
        /// This uses real elapsed time from the stopwatch, while Unity's WaitForSeconds counts
        /// scaled game time and so stretches or pauses with Time.timeScale.
        /// </summary>
        internal override bool IsDone { get { return Player.Now >= m_End; } }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public AsyncOperation() { allowSceneActivation = true; }
        public virtual bool isDone { get { return true; } }
        public virtual float progress { get { return isDone ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; }
        internal override bool IsDone { get { return isDone; } }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public enum RuntimePlatform { WindowsEditor, WindowsPlayer, OSXPlayer, LinuxPlayer, Android, IPhonePlayer }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        private static string s_StreamingAssetsPath;

        /// <summary>
        /// This can be set in this stub, unlike Unity, where dataPath and streamingAssetsPath are
        /// read-only and given by the player.
        /// </summary>
        public static string dataPath { get; set; }
        public static string streamingAssetsPath
        {
            get { return s_StreamingAssetsPath ?? dataPath + "/StreamingAssets"; }
            set { s_StreamingAssetsPath = value; }
        }
        public static string persistentDataPath { get; set; }
        public static RuntimePlatform platform { get; set; }
        public static string version { get; set; }

        static Application()
        {
            dataPath = Path.GetFullPath("Assets");
            persistentDataPath = Path.Combine(Path.GetTempPath(), "ProgramPersistent");
            // The platform is fixed here whatever the machine, unlike Unity, which reports the
            // platform actually running.
            platform = RuntimePlatform.LinuxPlayer;
            version = "1.0";
        }

        /// <summary>
        /// This only ends the current Player.Run loop, which then clears the flag, while Unity's
        /// Quit shuts the player down.
        /// </summary>
        public static void Quit() { Player.s_Quit = true; }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Report(string text, string stack, LogType type)
        {
            LogCallback cb = logMessageReceived;
            if (null != cb) { cb(text, stack, type); }
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Write(message, null, LogType.Log); }
        public static void LogWarning(object message) { Write(message, null, LogType.Warning); }
        public static void LogError(object message) { Write(message, null, LogType.Error); }
        public static void LogException(Exception e) { Write(e.GetType().Name + ": " + e.Message, e.StackTrace, LogType.Exception); }

        private static void Write(object message, string stack, LogType type)
        {
            string text = null == message ? "Null" : message.ToString();
            if (type == LogType.Log) { Console.Out.WriteLine(text); }
            else { Console.Error.WriteLine(type + ": " + text + (null == stack ? string.Empty : "\n" + stack)); }
            Application.Report(text, stack ?? string.Empty, type);
        }
    }

    public enum KeyCode { None, Escape, Return, Space }

    public static class Input
    {
        /// <summary>Stand-in only: the keys the host holds down.</summary>
        public static readonly HashSet<KeyCode> HeldKeys = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) { return HeldKeys.Contains(key); }
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();

        /// <summary>
        /// Values live only in memory and are lost when the process ends, unlike Unity, which
        /// writes PlayerPrefs to disk.
        /// </summary>
        public static void SetInt(string key, int value) { lock (s_Values) { s_Values[key] = value; } }
        public static void SetString(string key, string value) { lock (s_Values) { s_Values[key] = value; } }
        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }

        private static T Get<T>(string key, T defaultValue)
        {
            lock (s_Values)
            {
                object v;
                return s_Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, writable fields here, while Unity's Screen.width and height are
        /// read-only and follow the real window.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
    }
}

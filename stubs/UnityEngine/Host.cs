// Plain stand-in for the Unity engine API: the host side (EngineHost, not Unity API), Time, Application, Debug, Screen, QualitySettings, SystemInfo.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    /// <summary>
    /// Not Unity API: what the player (and tests) use to drive the scene in place of the engine loop.
    /// </summary>
    public static class EngineHost
    {
        private static readonly List<GameObject> sObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> sPendingDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> sMethods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

        /// <summary>
        /// Forgets every object, behaviour, input state and drawn record (for tests).
        /// </summary>
        public static void reset()
        {
            sObjects.Clear();
            sBehaviours.Clear();
            sPendingDestroys.Clear();
            Terrain.clearRegistry();
            Camera.clearRegistry();
            Input.reset();
            GUI.reset();
            Event.current = null;
            Application.isQuitRequested = false;
            Time.reset();
            Resources.clearCache();
        }

        /// <summary>
        /// Calls the parameterless method of that name on every live, enabled behaviour of an active
        /// object; Start runs once first. Exceptions are logged, as Unity does, and do not propagate.
        /// </summary>
        public static void sendMessage(string name)
        {
            processPendingDestroys();
            sBehaviours.RemoveAll(b => b.mDestroyed);
            foreach (MonoBehaviour behaviour in sBehaviours.ToArray())
            {
                if (!isRunnable(behaviour))
                {
                    continue;
                }
                if (!behaviour.mStarted && name != "Start")
                {
                    behaviour.mStarted = true;
                    invoke(behaviour, "Start");
                    if (!isRunnable(behaviour))
                    {
                        continue;
                    }
                }
                invoke(behaviour, name);
            }
        }

        private static bool isRunnable(MonoBehaviour behaviour)
        {
            return !behaviour.mDestroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        internal static void invoke(MonoBehaviour behaviour, string name)
        {
            MethodInfo method = findMethod(behaviour.GetType(), name);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        private static MethodInfo findMethod(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            if (!sMethods.TryGetValue(key, out MethodInfo method))
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = type; t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(name, flags, null, Type.EmptyTypes, null);
                }
                sMethods[key] = method;
            }
            return method;
        }

        internal static void registerBehaviour(MonoBehaviour behaviour)
        {
            sBehaviours.Add(behaviour);
            behaviour.mAwoken = true;
            invoke(behaviour, "Awake");
        }

        internal static void registerObject(GameObject gameObject) { sObjects.Add(gameObject); }

        internal static void unregisterObject(GameObject gameObject) { sObjects.Remove(gameObject); }

        internal static GameObject[] sceneObjects() { return sObjects.ToArray(); }

        internal static void scheduleDestroy(Object obj, float time)
        {
            sPendingDestroys.Add(new KeyValuePair<Object, float>(obj, time));
        }

        private static void processPendingDestroys()
        {
            for (int i = sPendingDestroys.Count - 1; i >= 0; --i)
            {
                if (sPendingDestroys[i].Value <= Time.time)
                {
                    Object obj = sPendingDestroys[i].Key;
                    sPendingDestroys.RemoveAt(i);
                    Object.Destroy(obj);
                }
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; set; } = 1f / 60f;
        /// <summary>
        /// Defaults to 1/64 here, while Unity's default fixed timestep is 0.02. These clocks are
        /// settable and never advance on their own, whereas Unity's deltaTime, time and frameCount
        /// are read-only and driven by the engine.
        /// </summary>
        public static float fixedDeltaTime { get; set; } = 1f / 64f;
        public static float time { get; set; }
        public static float fixedTime { get; set; }
        public static float unscaledDeltaTime { get; set; } = 1f / 60f;
        public static float unscaledTime { get; set; }
        public static float realtimeSinceStartup { get; set; }
        public static int frameCount { get; set; }
        public static float timeScale { get; set; } = 1f;

        internal static void reset()
        {
            deltaTime = 1f / 60f;
            fixedDeltaTime = 1f / 64f;
            time = 0f;
            fixedTime = 0f;
            unscaledDeltaTime = 1f / 60f;
            unscaledTime = 0f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Always false here; Unity returns true when running inside the Editor.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool genuine { get { return true; } }
        public static bool genuineCheckAvailable { get { return false; } }
        public static string productName { get; set; } = "Game";
        public static string version { get; set; } = "1.0";

        /// <summary>
        /// Settable and placed under the current directory, unlike Unity, whose persistentDataPath
        /// is read-only and set per platform.
        /// </summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "UserData");

        /// <summary>
        /// Not Unity API: the last URL given to OpenURL (nothing is opened).
        /// </summary>
        public static string lastOpenedUrl { get; set; }

        /// <summary>
        /// Not Unity API: set by Quit, read by the player; cleared by EngineHost.reset.
        /// </summary>
        public static bool isQuitRequested { get; set; }

        public static void OpenURL(string url) { lastOpenedUrl = url; }

        public static void Quit() { isQuitRequested = true; }

        internal static void raiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { write("log", message, null, LogType.Log); }

        public static void LogWarning(object message) { write("warning", message, null, LogType.Warning); }

        public static void LogError(object message)
        {
            write("error", message, new System.Diagnostics.StackTrace(1, true).ToString(), LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            write("exception", condition, exception.StackTrace ?? string.Empty, LogType.Exception);
        }

        private static void write(string prefix, object message, string stackTrace, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine("[" + prefix + "] " + text);
            Application.raiseLog(text, stackTrace ?? string.Empty, type);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 and settable, unlike Unity, where Screen.width and height are
        /// read-only and follow the actual display.
        /// </summary>
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class QualitySettings
    {
        /// <summary>
        /// A fixed list of four, unlike Unity, which returns the quality levels configured in the
        /// project.
        /// </summary>
        public static string[] names { get { return new string[] { "Low", "Medium", "High", "Ultra" }; } }
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        /// <summary>
        /// Gives the process architecture name, unlike Unity, which describes the processor model.
        /// </summary>
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        /// <summary>
        /// Fixed at zero here, as are the graphics memory and shader level below, where Unity
        /// reports the device's real values.
        /// </summary>
        public static int systemMemorySize { get { return 0; } }
        public static string graphicsDeviceName { get { return "Stand-in graphics device"; } }
        public static int graphicsMemorySize { get { return 0; } }
        public static int graphicsShaderLevel { get { return 0; } }
    }
}

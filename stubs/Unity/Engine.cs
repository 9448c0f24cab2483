// Stand-in for the Unity engine's runtime services (Time, Application, Debug, Input, Screen, yield
// instructions) and script attributes: plain C# written from the calls that the project's scripts make.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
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
        public static event LogCallback logMessageReceivedThreaded;

        /// <summary>
        /// Taken from the environment variable UNITY_PERSISTENT_DATA_PATH, so each run and each test
        /// can have a folder of its own.
        /// </summary>
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ??
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RGait");

        /// <summary>
        /// The project's Assets folder; UNITY_DATA_PATH, else Assets under the persistent data path.
        /// </summary>
        public static string dataPath =>
            Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? Path.Combine(persistentDataPath, "Assets");

        /// <summary>
        /// Fixed at "1.0" in this stub; Unity returns the version set in the Player Settings.
        /// </summary>
        public static string version => "1.0";
        /// <summary>
        /// Settable here, starting at true; in Unity, isPlaying and isFocused are read-only and
        /// report the editor's or player's state.
        /// </summary>
        public static bool isPlaying { get; set; } = true;
        public static bool isFocused { get; set; } = true;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only sets Host.QuitRequested, which the example's frame loop checks; Unity's Quit shuts
        /// the player down and is ignored in the editor.
        /// </summary>
        public static void Quit() => Host.QuitRequested = true;

        internal static void ClearLogCallbacks()
        {
            logMessageReceived = null;
            logMessageReceivedThreaded = null;
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
            logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
        }
    }

    /// <summary>
    /// Every call prints to the console and raises both of Application's log callbacks, from any
    /// thread.
    /// </summary>
    public static class Debug
    {
        private static readonly object consoleLock = new object();

        private static void Write(LogType type, string message, string stackTrace)
        {
            lock (consoleLock)
            {
                Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
            }
            Application.Log(message, stackTrace, type);
        }

        private static string Trace() => new System.Diagnostics.StackTrace(2, false).ToString();

        public static void Log(object message) => Write(LogType.Log, message?.ToString(), "");
        /// <summary>
        /// The context is dropped; Unity uses it to point at the object in the editor's Console.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString(), Trace());
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message?.ToString(), Trace());
        public static void LogError(object message) => Write(LogType.Error, message?.ToString(), Trace());
        public static void LogError(object message, Object context) => Write(LogType.Error, message?.ToString(), Trace());
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, string.Format(format, args), Trace());
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        public static void LogException(Exception exception, Object context) => LogException(exception);
    }

    /// <summary>
    /// Plain values that the host or a test sets; buttons pressed count as down for one frame.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static bool anyKey { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static readonly HashSet<int> mouseButtonsDown = new HashSet<int>();

        public static bool GetMouseButtonDown(int button) => mouseButtonsDown.Contains(button);
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
    }

    /// <summary>
    /// Holds only phase; Unity's Touch also carries position, finger id and more.
    /// </summary>
    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal int waitFrame;
        internal bool done;
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent)
        {
            m_Type0 = requiredComponent;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class PropertyAttribute : Attribute { }

    /// <summary>
    /// Header, Tooltip, TextArea and Range drop their arguments here; Unity's versions keep them in
    /// public fields such as header, tooltip, min and max.
    /// </summary>
    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public sealed class SpaceAttribute : PropertyAttribute { }

    public sealed class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public sealed class TextAreaAttribute : PropertyAttribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max) { }
    }
}

// Stand-in for the Unity engine: screen, input, application, saved preferences, resources,
// the native (Java) bridge and the device's vibration.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    // Pointer state; the host sets it before running frames.
    public static class Input
    {
        static readonly bool[] buttons = new bool[3];

        public static Vector3 mousePosition { get; set; }
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetMouseButton(int button) => button >= 0 && button < buttons.Length && buttons[button];

        // Host only.
        public static void SetMouseButton(int button, bool down)
        {
            if (button < 0 || button >= buttons.Length) throw new ArgumentOutOfRangeException(nameof(button));
            buttons[button] = down;
        }

        // Host only: back to no pointer, no button held.
        public static void Clear()
        {
            mousePosition = Vector3.zero;
            Array.Clear(buttons, 0, buttons.Length);
            multiTouchEnabled = true;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        ChineseSimplified = 40,
    }

    public static class Application
    {
        static string dataPath;

        public static RuntimePlatform platform => RuntimePlatform.Android;

        static string DefaultDataPath => Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");

        // The folder for saved data; the host may set it (null goes back to the default).
        // Created when read.
        public static string persistentDataPath
        {
            get { string p = CurrentDataPath; Directory.CreateDirectory(p); return p; }
            set { dataPath = string.IsNullOrEmpty(value) ? null : Path.GetFullPath(value); }
        }

        internal static string CurrentDataPath => dataPath ?? DefaultDataPath;

        // From LANG: "zh..." is Simplified Chinese, anything else English.
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                return lang.StartsWith("zh", StringComparison.OrdinalIgnoreCase)
                    ? SystemLanguage.ChineseSimplified : SystemLanguage.English;
            }
        }

        public static int targetFrameRate { get; set; } = -1;
        public static string identifier { get; set; } = "com.example.game";
        public static string companyName { get; set; } = "Example";

        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);

        // Saves the preferences; the process keeps running (the host decides when to stop).
        public static void Quit() => PlayerPrefs.Save();
    }

    // Key/value preferences kept in memory and written to PlayerPrefs.txt in
    // Application.persistentDataPath by Save. Loaded lazily from the current folder; when the
    // folder changes, the next access reloads from the new one (unsaved changes are dropped).
    // File format, one entry a line: <type>\t<key>\t<value>, type i/f/s, tab, newline and
    // backslash escaped as \t \n \\.
    public static class PlayerPrefs
    {
        const string FileName = "PlayerPrefs.txt";
        static readonly Dictionary<string, int> values = new Dictionary<string, int>();
        static string loadedFrom;

        // The values of the current data folder, read from its file when the folder changes.
        static Dictionary<string, int> Values
        {
            get
            {
                string dir = Application.CurrentDataPath;
                if (loadedFrom != dir) Load(dir);
                return values;
            }
        }

        // One "key<TAB>value" a line.
        static void Load(string dir)
        {
            values.Clear();
            loadedFrom = dir;
            string file = Path.Combine(dir, FileName);
            if (!File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 2 && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)) values[parts[0]] = value;
            }
        }

        public static void SetInt(string key, int value) => Values[key] = value;

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out int value) ? value : defaultValue;

        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            var lines = Values.OrderBy(p => p.Key, StringComparer.Ordinal).Select(p => p.Key + "\t" + p.Value.ToString(CultureInfo.InvariantCulture));
            Directory.CreateDirectory(loadedFrom);
            File.WriteAllLines(Path.Combine(loadedFrom, FileName), lines);
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text ?? ""; }
        public string text { get; }
    }

    // Assets shipped beside the program: Resources/<name>.txt as a TextAsset.
    public static class Resources
    {
        public static T Load<T>(string name) where T : Object
        {
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset)) || string.IsNullOrEmpty(name)) return null;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", name + ".txt");
            if (!File.Exists(file)) return null;
            var asset = new TextAsset(File.ReadAllText(file, Encoding.UTF8));
            asset.name = Path.GetFileName(name);
            return (T)(Object)asset;
        }
    }

    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
        public AndroidJavaException(string message, Exception inner) : base(message, inner) { }
    }

    // The native bridge: the "Java class" is the C# type whose full name is the class name
    // (e.g. com.unity3d.player.z) in any loaded assembly; CallStatic calls its public static
    // method of that name. A missing class or method throws AndroidJavaException; an exception
    // thrown by the method comes out as AndroidJavaException with it as the inner exception.
    // No Java reference is held, so Dispose has nothing to release.
    public class AndroidJavaObject : IDisposable
    {
        readonly Type type;

        public AndroidJavaObject(string className)
        {
            type = FindType(className)
                ?? throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
        }

        static Type FindType(string className)
        {
            if (string.IsNullOrEmpty(className)) return null;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = assembly.GetType(className, false);
                if (t != null) return t;
            }
            return null;
        }

        public void CallStatic(string methodName, params object[] args) => Invoke(methodName, args);

        public T CallStatic<T>(string methodName)
        {
            object result = Invoke(methodName, null);
            if (result == null) return default(T);
            if (result is T t) return t;
            return (T)Convert.ChangeType(result, typeof(T), CultureInfo.InvariantCulture);
        }

        public void Dispose() { }

        object Invoke(string methodName, object[] args)
        {
            args = args ?? new object[0];
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .Where(m => m.Name == methodName && m.GetParameters().Length == args.Length)
                .OrderBy(m => Fits(m, args) ? 0 : 1)
                .FirstOrDefault();
            if (method == null)
                throw new AndroidJavaException("java.lang.NoSuchMethodError: no static method " + methodName
                    + " with " + args.Length + " argument(s) in " + type.FullName);
            ParameterInfo[] parameters = method.GetParameters();
            var actual = new object[args.Length];
            for (int i = 0; i < args.Length; i++) actual[i] = ConvertArg(args[i], parameters[i].ParameterType, methodName);
            try
            {
                return method.Invoke(null, actual);
            }
            catch (TargetInvocationException e)
            {
                throw new AndroidJavaException(e.InnerException.GetType().Name + ": " + e.InnerException.Message, e.InnerException);
            }
        }

        static bool Fits(MethodInfo m, object[] args)
        {
            ParameterInfo[] ps = m.GetParameters();
            for (int i = 0; i < args.Length; i++)
            {
                Type p = ps[i].ParameterType;
                if (args[i] == null ? p.IsValueType && Nullable.GetUnderlyingType(p) == null : !p.IsInstanceOfType(args[i]))
                    return false;
            }
            return true;
        }

        static object ConvertArg(object arg, Type target, string methodName)
        {
            if (arg == null || target.IsInstanceOfType(arg)) return arg;
            try { return Convert.ChangeType(arg, Nullable.GetUnderlyingType(target) ?? target, CultureInfo.InvariantCulture); }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
            {
                throw new AndroidJavaException("java.lang.NoSuchMethodError: " + methodName + " does not take " + arg.GetType().Name, e);
            }
        }
    }

    public static class Handheld
    {
        // How many times the device has vibrated; the host may read or reset it.
        public static int vibrations;

        public static void Vibrate() => vibrations++;
    }
}

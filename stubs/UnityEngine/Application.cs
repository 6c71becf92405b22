// Stand-in for the Unity engine (UnityEngine): Application, Debug, Time, Input, PlayerPrefs, SystemInfo, Screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {

public enum RuntimePlatform {
    OSXEditor = 0,
    OSXPlayer = 1,
    WindowsPlayer = 2,
    WindowsEditor = 7,
    IPhonePlayer = 8,
    Android = 11,
    LinuxPlayer = 13
}

public enum LogType {
    Error = 0,
    Assert = 1,
    Warning = 2,
    Log = 3,
    Exception = 4
}

public sealed class Application {
    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    internal static readonly List<LogCallback> logCallbacks = new List<LogCallback>();

    public static int targetFrameRate { get; set; } = -1;
    public static RuntimePlatform platform { get { return EngineHost.Platform; } }

    public static string persistentDataPath {
        get {
            Directory.CreateDirectory(EngineHost.PersistentDataPath);
            return EngineHost.PersistentDataPath;
        }
    }

    /// <summary>
    /// Only raises a flag the host can read; a Unity player closes on this call.
    /// </summary>
    public static void Quit() {
        EngineHost.QuitCalled = true;
    }

    /// <summary>
    /// Only records the name: no scene is loaded and no object is destroyed, unlike Unity, which
    /// replaces the current scene.
    /// </summary>
    public static void LoadLevel(string name) {
        EngineHost.LoadedLevels.Add(name);
    }

    /// <summary>
    /// Only records the URL; nothing is opened.
    /// </summary>
    public static void OpenURL(string url) {
        EngineHost.OpenedUrls.Add(url);
    }

    /// <summary>
    /// Unity keeps one handler, which each call replaces; this stub keeps every handler added, and
    /// only null removes them, all at once.
    /// </summary>
    public static void RegisterLogCallback(LogCallback handler) {
        if (handler == null) logCallbacks.Clear();
        else logCallbacks.Add(handler);
    }
}

public sealed class Debug {
    [ThreadStatic] static bool inCallback;

    public static void Log(object message) {
        Write(message, LogType.Log);
    }

    public static void LogError(object message) {
        Write(message, LogType.Error);
    }

    public static void LogException(Exception exception) {
        Emit(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty, LogType.Exception);
    }

    static void Write(object message, LogType type) {
        Emit(message == null ? "Null" : message.ToString(), new System.Diagnostics.StackTrace(2, false).ToString(), type);
    }

    // To the console, then to every registered callback (not again from inside a callback).
    static void Emit(string message, string stackTrace, LogType type) {
        Console.WriteLine(type == LogType.Log ? message : type + ": " + message + (type == LogType.Exception ? "\n" + stackTrace : ""));
        if (inCallback) return;
        inCallback = true;
        try {
            foreach (Application.LogCallback callback in Application.logCallbacks.ToArray()) callback(message, stackTrace, type);
        }
        catch (Exception e) {
            Console.WriteLine("Exception in a log callback: " + e);
        }
        finally {
            inCallback = false;
        }
    }
}

public sealed class Time {
    internal static double now, realNow;

    public static float time { get { return (float)now; } }
    public static float deltaTime { get; private set; }
    public static float timeScale { get; set; } = 1f;
    public static int frameCount { get; private set; }

    internal static void Advance(float unscaledDelta) {
        frameCount++;
        realNow += unscaledDelta;
        deltaTime = unscaledDelta * timeScale;
        now += deltaTime;
    }

    internal static void Reset() {
        now = realNow = 0;
        deltaTime = 0f;
        timeScale = 1f;
        frameCount = 0;
    }
}

public enum KeyCode {
    None = 0,
    Backspace = 8,
    Return = 13,
    Escape = 27,
    Space = 32
}

/// <summary>
/// Only GetKeyDown exists here, fed by EngineHost.PressKey: a key counts as down for exactly the
/// next frame, and no key is ever held.
/// </summary>
public sealed class Input {
    internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

    public static bool GetKeyDown(KeyCode key) {
        return down.Contains(key);
    }

    internal static void NextFrame() {
        down = pressed;
        pressed = new HashSet<KeyCode>();
    }

    internal static void Reset() {
        pressed.Clear();
        down.Clear();
    }
}

// In memory; Save() writes all to PlayerPrefs.json under persistentDataPath, read back on first use.
// As Unity's player does when it closes, what is held is also written when the process ends.
public sealed class PlayerPrefs {
    internal class Store {
        public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
        public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
    }

    internal static Store store;
    static string loadedFrom;

    static PlayerPrefs() {
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => { if (store != null) Save(); };
    }

    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

    static Store S {
        get {
            if (store == null || loadedFrom != FilePath) {
                loadedFrom = FilePath;
                store = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(loadedFrom)) : new Store();
            }
            return store;
        }
    }

    public static bool HasKey(string key) {
        return S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);
    }

    public static void DeleteKey(string key) {
        S.ints.Remove(key);
        S.floats.Remove(key);
        S.strings.Remove(key);
    }

    public static void SetInt(string key, int value) {
        DeleteKey(key);
        S.ints[key] = value;
    }

    public static void SetFloat(string key, float value) {
        DeleteKey(key);
        S.floats[key] = value;
    }

    public static void SetString(string key, string value) {
        DeleteKey(key);
        S.strings[key] = value;
    }

    public static int GetInt(string key, int defaultValue = 0) {
        return S.ints.TryGetValue(key, out int value) ? value : defaultValue;
    }

    public static float GetFloat(string key, float defaultValue = 0f) {
        return S.floats.TryGetValue(key, out float value) ? value : defaultValue;
    }

    public static string GetString(string key, string defaultValue = "") {
        return S.strings.TryGetValue(key, out string value) ? value : defaultValue;
    }

    public static void Save() {
        File.WriteAllText(FilePath, JsonSerializer.Serialize(S));
    }
}

/// <summary>
/// Values come from EngineHost settings; the device model and id default to fixed strings rather
/// than the device's own.
/// </summary>
public sealed class SystemInfo {
    public static string operatingSystem { get { return EngineHost.OperatingSystem; } }
    public static string deviceModel { get { return EngineHost.DeviceModel; } }
    public static string deviceUniqueIdentifier { get { return EngineHost.DeviceUniqueIdentifier; } }
}

public sealed class Screen {
    public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
}

public sealed class SleepTimeout {
    public const int NeverSleep = -1;
    public const int SystemSetting = -2;
}

}

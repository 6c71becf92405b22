// Stand-in for the Unity engine (UnityEngine): the player loop, driven by the host (a program or a test).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace UnityEngine {

public static class EngineHost {
    internal static int building;
    internal static readonly List<GameObject> objects = new List<GameObject>();
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly List<Object> destroyQueue = new List<Object>();
    internal static readonly Dictionary<string, Dictionary<string, Object>> bundles = new Dictionary<string, Dictionary<string, Object>>();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

    public static readonly List<string> OpenedUrls = new List<string>();
    public static readonly List<string> LoadedLevels = new List<string>();
    public static bool QuitCalled;

    public static string ResourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");
    public static string PersistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "UnityStandIn");
    public static RuntimePlatform Platform { get; set; } = RuntimePlatform.OSXEditor;
    public static string OperatingSystem { get; set; } = RuntimeInformation.OSDescription;
    public static string DeviceModel { get; set; } = "Stand-in device";
    public static string DeviceUniqueIdentifier { get; set; } = "stand-in-device-id";

    // One frame: Start, Update, coroutines, LateUpdate, end-of-frame resumes, destroys.
    public static void Frame(float deltaTime = 1f / 30f) {
        Time.Advance(deltaTime);
        Input.NextFrame();
        // Unity runs Start once, before a behaviour's first Update. Here pending Starts run in up
        // to ten passes, so behaviours made during another Start still begin this frame. Any still
        // pending after the tenth pass skip this frame's Update and start on the next frame.
        for (int pass = 0; pass < 10; pass++) {
            List<MonoBehaviour> pending = behaviours.FindAll(b => b.onEnabled && !b.started);
            if (pending.Count == 0) break;
            foreach (MonoBehaviour b in pending) {
                if (!b.onEnabled || b.started) continue;
                b.started = true;
                Send(b, "Start");
            }
        }
        SendToStarted("Update");
        foreach (Coroutine c in coroutines.ToArray()) {
            if (!c.done && !c.atEndOfFrame && c.frame < Time.frameCount && Ready(c)) Step(c);
        }
        SendToStarted("LateUpdate");
        foreach (Coroutine c in coroutines.ToArray()) {
            if (!c.done && c.atEndOfFrame) Step(c);
        }
        coroutines.RemoveAll(c => c.done);
        while (destroyQueue.Count > 0) {
            Object obj = destroyQueue[0];
            destroyQueue.RemoveAt(0);
            DestroyNow(obj);
        }
    }

    public static void Run(int frames, float deltaTime = 1f / 30f) {
        for (int i = 0; i < frames; i++) Frame(deltaTime);
    }

    // Frames until done() or the wall-clock timeout; only a pending WWW makes it sleep between frames.
    public static bool RunUntil(Func<bool> done, float timeoutSeconds = 10f, float deltaTime = 1f / 30f) {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done()) {
            if (clock.Elapsed.TotalSeconds > timeoutSeconds) return done();
            if (WWW.pending > 0) Thread.Sleep(2);
            Frame(deltaTime);
        }
        return true;
    }

    public static void Reset() {
        Application.logCallbacks.Clear();
        foreach (GameObject go in objects.ToArray()) {
            if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
        }
        objects.Clear();
        behaviours.Clear();
        coroutines.Clear();
        destroyQueue.Clear();
        Resources.registered.Clear();
        bundles.Clear();
        building = 0;
        PlayerPrefs.store = null;
        Caching.versions = null;
        Time.Reset();
        Input.Reset();
        OpenedUrls.Clear();
        LoadedLevels.Clear();
        QuitCalled = false;
        Platform = RuntimePlatform.OSXEditor;
        OperatingSystem = RuntimeInformation.OSDescription;
        DeviceModel = "Stand-in device";
        DeviceUniqueIdentifier = "stand-in-device-id";
        AudioListener.volume = 1f;
    }

    // An asset root named after the path's last segment; objects made during build are assets too.
    public static GameObject Prefab(string resourcePath, Action<GameObject> build = null) {
        building++;
        try {
            GameObject root = new GameObject(resourcePath.Substring(resourcePath.LastIndexOf('/') + 1));
            if (build != null) build(root);
            Resources.registered[resourcePath] = root;
            return root;
        }
        finally {
            building--;
        }
    }

    public static void RegisterResource(string path, Object asset) {
        Resources.registered[path] = asset;
    }

    public static void RegisterAssetBundle(string fileName, Dictionary<string, Object> assets) {
        bundles[fileName] = assets;
    }

    public static void ApplicationPause(bool paused) {
        foreach (MonoBehaviour b in behaviours.ToArray()) {
            if (b.awoken && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnApplicationPause", paused);
        }
    }

    public static void PressKey(KeyCode key) {
        Input.pressed.Add(key);
    }

    public static void SendAnimationEvent(GameObject target, string methodName) {
        foreach (Component c in target.components.ToArray()) {
            if (c is MonoBehaviour b) Send(b, methodName);
        }
    }

    public static void SetBoundsSize(Renderer renderer, Vector3 size) {
        renderer.size = size;
    }

    internal static void Send(MonoBehaviour target, string message, object argument = null) {
        (Type, string) key = (target.GetType(), message);
        if (!methods.TryGetValue(key, out MethodInfo method)) {
            Type[] parameters = argument == null ? Type.EmptyTypes : new[] { argument.GetType() };
            for (Type t = key.Item1; method == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
            }
            methods[key] = method;
        }
        if (method == null) return;
        try {
            method.Invoke(target, argument == null ? null : new[] { argument });
        }
        catch (TargetInvocationException e) {
            Debug.LogException(e.InnerException);
        }
    }

    static void SendToStarted(string message) {
        foreach (MonoBehaviour b in behaviours.ToArray()) {
            if (b.onEnabled && b.started) Send(b, message);
        }
    }

    internal static void Step(Coroutine c) {
        c.frame = Time.frameCount;
        c.atEndOfFrame = false;
        c.waitingFor = null;
        bool more;
        try {
            more = c.routine.MoveNext();
        }
        catch (Exception e) {
            Debug.LogException(e);
            more = false;
        }
        if (!more || c.done) {
            c.done = true;
            return;
        }
        c.waitingFor = c.routine.Current;
        if (c.waitingFor is WaitForEndOfFrame) c.atEndOfFrame = true;
        if (c.waitingFor is WaitForSeconds wait) c.until = Time.now + wait.seconds;
    }

    static bool Ready(Coroutine c) {
        switch (c.waitingFor) {
            case WaitForSeconds _: return Time.now >= c.until;
            case WWW www: return www.isDone;
            case Coroutine other: return other.done;
            default: return true;
        }
    }

    internal static void StopCoroutines(MonoBehaviour owner, IEnumerator routine) {
        foreach (Coroutine c in coroutines) {
            if (c.owner == owner && (routine == null || c.routine == routine)) c.done = true;
        }
    }

    internal static void DestroyNow(Object obj) {
        if (obj is GameObject go) {
            if (go.destroyed) return;
            Kill(go);
            Transform parent = go.transform.parentValue;
            if (parent != null) parent.children.Remove(go.transform);
            go.transform.parentValue = null;
        }
        else if (obj is Component c && !(c is Transform)) {
            Kill(c);
            c.go.components.Remove(c);
        }
        else if (obj != null) {
            obj.destroyed = true;
        }
    }

    static void Kill(GameObject go) {
        foreach (Component c in go.components.ToArray()) Kill(c);
        foreach (Transform child in go.transform.children.ToArray()) Kill(child.gameObject);
        go.destroyed = true;
        objects.Remove(go);
    }

    static void Kill(Component c) {
        if (c.destroyed) return;
        if (c is MonoBehaviour b) {
            if (b.onEnabled) {
                b.onEnabled = false;
                Send(b, "OnDisable");
            }
            if (b.awoken) Send(b, "OnDestroy");
            StopCoroutines(b, null);
            behaviours.Remove(b);
        }
        c.destroyed = true;
    }

    // Instantiate: clones a hierarchy with its components and fields; references into it point at the clones.
    internal static Object Clone(Object original, Vector3? position, Quaternion? rotation) {
        GameObject source = original as GameObject ?? (original as Component)?.gameObject;
        if (source == null) {
            Object copy = (Object)original.MemberwiseCloneObject();
            copy.destroyed = false;
            copy.name = original.name + "(Clone)";
            return copy;
        }
        Dictionary<Object, Object> map = new Dictionary<Object, Object>();
        GameObject root = CopyTree(source, null, map);
        root.name = source.name + "(Clone)";
        root.transform.localPosition = position ?? source.transform.position;
        if (rotation.HasValue) root.transform.localRotation = rotation.Value;
        foreach (KeyValuePair<Object, Object> pair in map) {
            if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
        }
        root.Refresh();
        return map[original];
    }

    static GameObject CopyTree(GameObject source, GameObject parent, Dictionary<Object, Object> map) {
        GameObject copy = new GameObject(source.name);
        copy.active = source.activeSelf;
        map[source] = copy;
        map[source.transform] = copy.transform;
        copy.transform.localPosition = source.transform.localPosition;
        copy.transform.localScale = source.transform.localScale;
        copy.transform.localRotation = source.transform.localRotation;
        if (parent != null) {
            copy.transform.parentValue = parent.transform;
            parent.transform.children.Add(copy.transform);
        }
        foreach (Component c in source.components) {
            if (c is Transform) continue;
            Component clone = (Component)Activator.CreateInstance(c.GetType(), true);
            copy.Attach(clone);
            map[c] = clone;
        }
        foreach (Transform child in source.transform.children) CopyTree(child.gameObject, copy, map);
        return copy;
    }

    static void CopyFields(Component from, Component to, Dictionary<Object, Object> map) {
        for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                // Unlike Unity's Instantiate, which copies only serialized fields, this stub
                // copies every instance field, private ones included. The only exceptions are
                // [NonSerialized] fields and delegates. The enabled flag is copied after the loop.
                if (f.IsDefined(typeof(NonSerializedAttribute)) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(to, Remap(f.GetValue(from), f.GetValue(to), map));
            }
        }
        if (from is Behaviour b) ((Behaviour)to).enabledValue = b.enabledValue;
    }

    // Objects of the source hierarchy map to their clones; arrays and List<T> are copied; other
    // class instances keep the clone's own (constructed) value when it has one.
    static object Remap(object value, object own, Dictionary<Object, Object> map) {
        switch (value) {
            case null: return null;
            case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
            case string _: return value;
            case Array a when a.Rank == 1:
                Array array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) array.SetValue(Remap(a.GetValue(i), null, map), i);
                return array;
            case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, null, map));
                return copy;
        }
        // So, unlike Unity's Instantiate, which copies a serializable class field by value,
        // nothing held inside such an instance is carried over. When the clone's own value is
        // null, the clone shares the original's instance.
        return value.GetType().IsValueType || own == null ? value : own;
    }
}

}

// Stand-in for the Unity engine (UnityEngine): Resources, text assets, asset bundles and their cache.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine {

// Registered assets (prefabs) by path, else a TextAsset read from EngineHost.ResourcesFolder; missing gives null.
public sealed class Resources {
    internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
    static readonly string[] extensions = { ".json", ".txt", ".xml", ".bytes", "" };

    public static Object Load(string path) {
        return Load(path, typeof(Object));
    }

    public static T Load<T>(string path) where T : Object {
        return (T)Load(path, typeof(T));
    }

    /// <summary>
    /// Loads at once, so the request already holds its asset on return; Unity loads it in the
    /// background.
    /// </summary>
    public static ResourceRequest LoadAsync<T>(string path) where T : Object {
        return new ResourceRequest(Load<T>(path));
    }

    /// <summary>
    /// Does nothing here, while Unity unloads the assets that nothing references any more.
    /// </summary>
    public static void UnloadUnusedAssets() { }

    static Object Load(string path, Type type) {
        if (registered.TryGetValue(path, out Object asset) && asset && type.IsInstanceOfType(asset)) return asset;
        if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
        foreach (string extension in extensions) {
            string file = Path.Combine(EngineHost.ResourcesFolder, path + extension);
            if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }
        return null;
    }
}

public sealed class ResourceRequest {
    internal ResourceRequest(Object asset) {
        this.asset = asset;
    }

    public Object asset { get; }
}

public class TextAsset : Object {
    internal TextAsset(byte[] bytes) {
        this.bytes = bytes;
    }

    public byte[] bytes { get; }
    public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
}

// Holds the assets the host registered for the bundle's file name.
public sealed class AssetBundle : Object {
    readonly Dictionary<string, Object> assets;

    internal AssetBundle(Dictionary<string, Object> assets) {
        this.assets = assets;
    }

    public Object Load(string name, Type type) {
        return assets.TryGetValue(name, out Object asset) && type.IsInstanceOfType(asset) ? asset : null;
    }

    public AssetBundleRequest LoadAsync(string name, Type type) {
        return new AssetBundleRequest(Load(name, type));
    }

    /// <summary>
    /// The argument is ignored here; with true, Unity also destroys the objects already loaded from
    /// the bundle.
    /// </summary>
    public void Unload(bool unloadAllLoadedObjects) {
        assets.Clear();
        destroyed = true;
    }
}

public sealed class AssetBundleRequest {
    internal AssetBundleRequest(Object asset) {
        this.asset = asset;
    }

    public Object asset { get; }
}

// Bundle file name -> cached version, kept in memory and in Caching.json under persistentDataPath.
public sealed class Caching {
    internal static Dictionary<string, int> versions;
    static string loadedFrom;
    static readonly object gate = new object();

    static string FilePath { get { return Path.Combine(Application.persistentDataPath, "Caching.json"); } }

    static Dictionary<string, int> Versions {
        get {
            if (versions == null || loadedFrom != FilePath) {
                loadedFrom = FilePath;
                versions = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, int>();
            }
            return versions;
        }
    }

    public static bool IsVersionCached(string url, int version) {
        lock (gate) {
            return Versions.TryGetValue(WWW.FileName(url), out int cached) && cached == version;
        }
    }

    internal static void Record(string url, int version) {
        lock (gate) {
            Versions[WWW.FileName(url)] = version;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Versions));
        }
    }
}

}

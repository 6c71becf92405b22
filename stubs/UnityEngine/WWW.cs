// Stand-in for the Unity engine (UnityEngine): WWW over HttpClient, WWWForm, textures.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {

// Runs asynchronously; the proxy comes from the http_proxy environment variable at each request.
public sealed class WWW : IDisposable {
    internal static int pending;

    volatile bool done;
    volatile float progressValue;
    byte[] data = new byte[0];
    string errorText;
    Texture2D textureValue;
    AssetBundle bundle;

    public WWW(string url) : this(url, null) { }

    public WWW(string url, WWWForm form) {
        this.url = url;
        Interlocked.Increment(ref pending);
        Task.Run(() => Fetch(form, -1));
    }

    WWW(string url, int version, bool cached) {
        this.url = url;
        if (cached) {
            done = true;
            progressValue = 1f;
        }
        else {
            Interlocked.Increment(ref pending);
            Task.Run(() => Fetch(null, version));
        }
    }

    public string url { get; }
    public bool isDone { get { return done; } }
    public float progress { get { return progressValue; } }
    public string error { get { return errorText; } }
    public byte[] bytes { get { return data; } }
    public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
    public Texture2D texture { get { return textureValue ?? (textureValue = Texture2D.FromBytes(data)); } }

    /// <summary>
    /// A URL with no registered bundle gives an empty bundle here, while Unity gives null for data
    /// that is no asset bundle.
    /// </summary>
    public AssetBundle assetBundle {
        get {
            if (bundle == null) {
                EngineHost.bundles.TryGetValue(FileName(url), out Dictionary<string, Object> assets);
                bundle = new AssetBundle(assets == null ? new Dictionary<string, Object>() : new Dictionary<string, Object>(assets)) { name = FileName(url) };
            }
            return bundle;
        }
    }

    public static WWW LoadFromCacheOrDownload(string url, int version) {
        return new WWW(url, version, Caching.IsVersionCached(url, version));
    }

    /// <summary>
    /// The crc is ignored here, while Unity checks the downloaded bundle against it and fails on a
    /// mismatch.
    /// </summary>
    public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) {
        return LoadFromCacheOrDownload(url, version);
    }

    /// <summary>
    /// Does nothing here, while Unity's Dispose aborts a download that has not finished.
    /// </summary>
    public void Dispose() { }

    internal static string FileName(string url) {
        string path = url.Split('?')[0];
        return path.Substring(path.LastIndexOf('/') + 1);
    }

    async Task Fetch(WWWForm form, int version) {
        try {
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) {
                throw new InvalidOperationException("Unsupported URL: " + url);
            }
            string proxy = Environment.GetEnvironmentVariable("http_proxy");
            HttpClientHandler handler = new HttpClientHandler { UseProxy = !string.IsNullOrEmpty(proxy) };
            if (handler.UseProxy) handler.Proxy = new WebProxy(proxy);
            using (HttpClient client = new HttpClient(handler)) {
                HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
                if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
                using (HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead)) {
                    long? length = response.Content.Headers.ContentLength;
                    MemoryStream received = new MemoryStream();
                    using (Stream stream = await response.Content.ReadAsStreamAsync()) {
                        byte[] buffer = new byte[16384];
                        int count;
                        while ((count = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0) {
                            received.Write(buffer, 0, count);
                            if (length > 0) progressValue = Math.Min(0.99f, received.Length / (float)length);
                        }
                    }
                    data = received.ToArray();
                    if (!response.IsSuccessStatusCode) errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                    else if (version >= 0) Caching.Record(url, version);
                }
            }
        }
        catch (Exception e) {
            errorText = e.Message;
        }
        progressValue = 1f;
        done = true;
        Interlocked.Decrement(ref pending);
    }
}

public sealed class WWWForm {
    internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

    public void AddField(string fieldName, string value) {
        fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    public void AddField(string fieldName, int i) {
        AddField(fieldName, i.ToString());
    }
}

public enum TextureFormat {
    Alpha8 = 1,
    RGB24 = 3,
    RGBA32 = 4,
    ARGB32 = 5
}

public class Texture : Object {
    public int width { get; internal set; }
    public int height { get; internal set; }
}

public sealed class RenderTexture : Texture {
    /// <summary>
    /// Depth is ignored here.
    /// </summary>
    public RenderTexture(int width, int height, int depth) {
        this.width = width;
        this.height = height;
    }
}

// Keeps the PNG bytes it was given; size from the PNG header; anything else is the 8x8 placeholder.
public sealed class Texture2D : Texture {
    static readonly byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
    byte[] png;

    public Texture2D(int width, int height) {
        this.width = width;
        this.height = height;
    }

    /// <summary>
    /// Format and mipmap are ignored here; the texture only records its size.
    /// </summary>
    public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

    internal static Texture2D FromBytes(byte[] data) {
        Texture2D texture = new Texture2D(8, 8);
        texture.LoadImage(data);
        return texture;
    }

    /// <summary>
    /// Unity decodes JPEG as well as PNG; here JPEG data returns false and leaves the 8x8 size, and
    /// no pixels are ever decoded.
    /// </summary>
    public bool LoadImage(byte[] data) {
        bool isPng = data != null && data.Length >= 24 && data.Take(8).SequenceEqual(signature);
        png = isPng ? data : null;
        width = isPng ? BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16)) : 8;
        height = isPng ? BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20)) : 8;
        return isPng;
    }

    public byte[] EncodeToPNG() {
        return png ?? MakePng(width, height);
    }

    // A transparent RGBA image of the given size.
    static byte[] MakePng(int width, int height) {
        MemoryStream pixels = new MemoryStream();
        using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true)) zlib.Write(new byte[height * (width * 4 + 1)]);
        byte[] header = new byte[13];
        BinaryPrimitives.WriteInt32BigEndian(header, width);
        BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
        header[8] = 8;
        header[9] = 6;
        MemoryStream file = new MemoryStream();
        file.Write(signature);
        Chunk(file, "IHDR", header);
        Chunk(file, "IDAT", pixels.ToArray());
        Chunk(file, "IEND", new byte[0]);
        return file.ToArray();
    }

    static void Chunk(Stream file, string type, byte[] content) {
        byte[] body = Encoding.ASCII.GetBytes(type).Concat(content).ToArray();
        byte[] number = new byte[4];
        BinaryPrimitives.WriteInt32BigEndian(number, content.Length);
        file.Write(number);
        file.Write(body);
        uint crc = 0xFFFFFFFF;
        foreach (byte b in body) {
            crc ^= b;
            for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
        }
        BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
        file.Write(number);
    }
}

}

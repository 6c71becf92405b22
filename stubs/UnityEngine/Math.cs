// Stand-in for the Unity engine (UnityEngine): vectors, colours, rects, bounds, Mathf, Random.
using System;

namespace UnityEngine {

public struct Vector3 {
    public float x, y, z;

    public Vector3(float x, float y, float z) {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public Vector3(float x, float y) : this(x, y, 0f) { }

    public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
    public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

    public static Vector3 Scale(Vector3 a, Vector3 b) {
        return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    }

    public static float Distance(Vector3 a, Vector3 b) {
        return (a - b).magnitude;
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator *(float d, Vector3 a) { return a * d; }
    public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
    public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
    public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

    public override bool Equals(object other) { return other is Vector3 v && x == v.x && y == v.y && z == v.z; }
    public override int GetHashCode() { return HashCode.Combine(x, y, z); }
    public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
}

public struct Vector2 {
    public float x, y;

    public Vector2(float x, float y) {
        this.x = x;
        this.y = y;
    }

    public static float Distance(Vector2 a, Vector2 b) {
        return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
    }

    public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
    public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
}

// Holds the Euler angles it was made from; no rotation maths.
public struct Quaternion {
    Vector3 euler;

    public static Quaternion identity { get { return new Quaternion(); } }

    public static Quaternion Euler(float x, float y, float z) {
        return new Quaternion { euler = new Vector3(x, y, z) };
    }

    public static Quaternion Euler(Vector3 euler) {
        return new Quaternion { euler = euler };
    }

    /// <summary>
    /// Unlike Unity, which reads eulerAngles back normalised to 0–360 degrees, this stub returns
    /// exactly the values given, so Euler(0, 0, -90).eulerAngles stays (0, 0, -90) rather than
    /// becoming (0, 0, 270).
    /// </summary>
    public Vector3 eulerAngles {
        get { return euler; }
        set { euler = value; }
    }
}

public struct Color {
    public float r, g, b, a;

    public Color(float r, float g, float b, float a) {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public Color(float r, float g, float b) : this(r, g, b, 1f) { }

    public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
    public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
    public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); } }

    public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
}

public struct Rect {
    public Rect(float x, float y, float width, float height) {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }

    public float x { get; set; }
    public float y { get; set; }
    public float width { get; set; }
    public float height { get; set; }
}

public struct Bounds {
    public Bounds(Vector3 center, Vector3 size) {
        this.center = center;
        this.size = size;
    }

    public Vector3 center { get; }
    public Vector3 size { get; }
    public Vector3 extents { get { return size * 0.5f; } }
    public Vector3 min { get { return center - extents; } }
    public Vector3 max { get { return center + extents; } }

    public bool Contains(Vector3 point) {
        Vector3 lo = min, hi = max;
        return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
    }
}

public struct Mathf {
    public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
    public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
    public static int RoundToInt(float f) { return (int)Math.Round(f); }
    public static float Max(float a, float b) { return a > b ? a : b; }
    public static float Min(float a, float b) { return a < b ? a : b; }
    public static float Abs(float f) { return Math.Abs(f); }
    public static float MoveTowards(float current, float target, float maxDelta) { return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta; }
}

public sealed class Random {
    static readonly System.Random random = new System.Random();

    public static int Range(int min, int max) {
        return max <= min ? min : random.Next(min, max);
    }

    /// <summary>
    /// Unity's float Range can return max itself, but NextDouble is always below 1 here, so the
    /// result lies in [min, max) and max is never returned.
    /// </summary>
    public static float Range(float min, float max) {
        return min + (float)random.NextDouble() * (max - min);
    }
}

}

// Stand-in for the Unity engine (UnityEngine): renderers, materials, camera, particles, animator, audio.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

// Bounds are centred on the object, of the size the host gives (EngineHost.SetBoundsSize) times its scale.
public class Renderer : Component {
    internal Vector3 size = Vector3.one;
    [NonSerialized] Material materialValue;

    public Bounds bounds { get { return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale)); } }
    public Material material { get { return materialValue ?? (materialValue = new Material()); } }
}

public sealed class SpriteRenderer : Renderer {
    public Color color { get; set; } = Color.white;
}

public class Material : Object {
    readonly Dictionary<string, float> floats = new Dictionary<string, float>();
    readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

    public Color color { get; set; } = Color.white;

    public void SetFloat(string propertyName, float value) {
        floats[propertyName] = value;
    }

    public float GetFloat(string propertyName) {
        return floats.TryGetValue(propertyName, out float value) ? value : 0f;
    }

    public void SetTexture(string propertyName, Texture texture) {
        textures[propertyName] = texture;
    }

    public Texture GetTexture(string propertyName) {
        return textures.TryGetValue(propertyName, out Texture texture) ? texture : null;
    }
}

public sealed class Camera : Behaviour {
    public float nearClipPlane { get; set; } = 0.3f;

    public static Camera main {
        get {
            // Unity's Camera.main returns the first enabled camera tagged "MainCamera". This stub
            // checks no tag and returns the first enabled Camera on any active game object, in the
            // order of EngineHost.objects.
            return EngineHost.objects.Where(go => !go.destroyed && go.activeInHierarchy)
                .Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        }
    }
}

public sealed class Gizmos {
    public static Color color { get; set; }

    public static void DrawWireCube(Vector3 center, Vector3 size) { }
}

public sealed class ParticleSystem : Component {
    public bool enableEmission { get; set; } = true;
    public bool isPlaying { get; private set; }
    public int particleCount { get; private set; }

    public void Play() {
        isPlaying = true;
    }

    public void Stop() {
        isPlaying = false;
    }

    public void Emit(int count) {
        // In this stub the count only ever grows: particles never expire, and Stop does not reset
        // the count, unlike Unity's particleCount, which drops as particles die.
        particleCount += count;
    }
}

// Records the triggers set; the current state is what the host sets with SetStateForHost.
public sealed class Animator : Behaviour {
    [NonSerialized] public List<string> triggers = new List<string>();
    AnimatorStateInfo state;

    public void SetTrigger(string name) {
        triggers.Add(name);
    }

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
        return state;
    }

    public void SetStateForHost(string stateName, float normalizedTime) {
        state = new AnimatorStateInfo(stateName, normalizedTime);
    }
}

public struct AnimatorStateInfo {
    readonly string stateName;

    internal AnimatorStateInfo(string stateName, float normalizedTime) {
        this.stateName = stateName;
        this.normalizedTime = normalizedTime;
    }

    public float normalizedTime { get; }

    public bool IsName(string name) {
        return stateName != null && (name == stateName || name.EndsWith("." + stateName));
    }
}

public sealed class AudioClip : Object {
    public float length { get; set; }
}

// Plays for the clip's length in real (unscaled) frame time, or until stopped when looping.
public sealed class AudioSource : Behaviour {
    double endsAt = -1;

    public AudioClip clip { get; set; }
    public float volume { get; set; } = 1f;
    public bool loop { get; set; }
    public bool isPlaying { get { return endsAt >= 0 && (loop || Time.realNow < endsAt); } }

    public void Play() {
        endsAt = clip == null ? -1 : Time.realNow + clip.length;
    }

    public void Stop() {
        endsAt = -1;
    }

    /// <summary>
    /// The body is empty, so the clip is never played, unlike Unity, which plays it.
    /// </summary>
    public void PlayOneShot(AudioClip clip) { }
}

public sealed class AudioListener {
    public static float volume { get; set; } = 1f;
}

}

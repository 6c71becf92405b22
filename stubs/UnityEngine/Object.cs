// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, transforms, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

public class Object {
    internal bool destroyed;

    public virtual string name { get; set; }

    public static Object Instantiate(Object original) {
        return EngineHost.Clone(original, null, null);
    }

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
        return EngineHost.Clone(original, position, rotation);
    }

    public static void Destroy(Object obj) {
        // Unity delays every destruction until after the current frame's update. In this stub only
        // game objects and components go onto the queue; any other object, such as a Material, is
        // marked destroyed at once and compares equal to null straight away.
        if (obj is GameObject || obj is Component) EngineHost.destroyQueue.Add(obj);
        else if (obj != null) obj.destroyed = true;
    }

    public static void DestroyImmediate(Object obj) {
        EngineHost.DestroyNow(obj);
    }

    public static Object FindObjectOfType(Type type) {
        foreach (GameObject go in EngineHost.objects.ToArray()) {
            if (go.destroyed || !go.activeInHierarchy) continue;
            Component c = go.GetComponent(type);
            if (c != null) return c;
        }
        return null;
    }

    static bool Alive(Object o) {
        return (object)o != null && !o.destroyed;
    }

    public static bool operator ==(Object a, Object b) {
        if (!Alive(a) || !Alive(b)) return !Alive(a) && !Alive(b);
        return ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) {
        return !(a == b);
    }

    public static implicit operator bool(Object exists) {
        return Alive(exists);
    }

    public override bool Equals(object other) {
        return ReferenceEquals(this, other);
    }

    public override int GetHashCode() {
        return base.GetHashCode();
    }

    internal object MemberwiseCloneObject() {
        return MemberwiseClone();
    }

    public override string ToString() {
        return name + " (" + GetType().FullName + ")";
    }
}

public sealed class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();
    internal readonly bool asset;
    internal bool active = true;

    public GameObject() : this("New Game Object") { }

    public GameObject(string name) {
        this.name = name;
        asset = EngineHost.building > 0;
        transform = new Transform();
        Attach(transform);
        if (!asset) EngineHost.objects.Add(this);
    }

    public GameObject gameObject { get { return this; } }
    public Transform transform { get; }
    public Renderer renderer { get { return GetComponent<Renderer>(); } }
    public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
    public bool activeSelf { get { return active; } }

    public bool activeInHierarchy {
        get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
    }

    public void SetActive(bool value) {
        if (active == value) return;
        active = value;
        Refresh();
    }

    public static GameObject Find(string name) {
        // Unity's Find treats a name containing '/' as a path through the hierarchy. This stub
        // only matches the whole name exactly, so a path such as "Parent/Child" finds nothing.
        return EngineHost.objects.FirstOrDefault(go => !go.destroyed && go.name == name && go.activeInHierarchy);
    }

    public T GetComponent<T>() where T : Component {
        return (T)GetComponent(typeof(T));
    }

    public Component GetComponent(Type type) {
        return components.FirstOrDefault(c => type.IsInstanceOfType(c));
    }

    public T GetComponentInChildren<T>() where T : Component {
        return Walk(false).Select(go => go.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    public T[] GetComponentsInChildren<T>() where T : Component {
        return GetComponentsInChildren<T>(false);
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component {
        return Walk(includeInactive).SelectMany(go => go.components.OfType<T>()).ToArray();
    }

    public T AddComponent<T>() where T : Component {
        return (T)AddComponent(typeof(T));
    }

    public Component AddComponent(Type componentType) {
        foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true)) {
            if (GetComponent(required.type) == null) AddComponent(required.type);
        }
        Component component = (Component)Activator.CreateInstance(componentType, true);
        Attach(component);
        if (component is MonoBehaviour behaviour) behaviour.Refresh();
        return component;
    }

    internal void Attach(Component component) {
        component.go = this;
        components.Add(component);
        if (!asset && component is MonoBehaviour behaviour) EngineHost.behaviours.Add(behaviour);
    }

    IEnumerable<GameObject> Walk(bool includeInactive) {
        if (!includeInactive && !activeInHierarchy) yield break;
        yield return this;
        foreach (Transform child in transform.children.ToArray()) {
            foreach (GameObject go in child.gameObject.Walk(includeInactive)) yield return go;
        }
    }

    // Delivers Awake/OnEnable/OnDisable after a change of activity; an inactive object's coroutines end.
    internal void Refresh() {
        if (asset || destroyed) return;
        foreach (Component c in components.ToArray()) {
            if (!(c is MonoBehaviour behaviour)) continue;
            behaviour.Refresh();
            if (!activeInHierarchy) EngineHost.StopCoroutines(behaviour, null);
        }
        foreach (Transform child in transform.children.ToArray()) child.gameObject.Refresh();
    }
}

public class Component : Object {
    internal GameObject go;

    public GameObject gameObject { get { return go; } }
    public Transform transform { get { return go.transform; } }
    public Renderer renderer { get { return go.renderer; } }

    public override string name {
        get { return go.name; }
        set { go.name = value; }
    }

    public T GetComponent<T>() where T : Component {
        return go.GetComponent<T>();
    }

    public Component GetComponent(Type type) {
        return go.GetComponent(type);
    }

    public T GetComponentInChildren<T>() where T : Component {
        return go.GetComponentInChildren<T>();
    }

    public T[] GetComponentsInChildren<T>() where T : Component {
        return go.GetComponentsInChildren<T>(false);
    }

    public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component {
        return go.GetComponentsInChildren<T>(includeInactive);
    }
}

public class Behaviour : Component {
    internal bool enabledValue = true;

    public bool enabled {
        get { return enabledValue; }
        set {
            if (enabledValue == value) return;
            enabledValue = value;
            if (this is MonoBehaviour behaviour) behaviour.Refresh();
        }
    }
}

public class MonoBehaviour : Behaviour {
    internal bool awoken, started, onEnabled;

    public Coroutine StartCoroutine(IEnumerator routine) {
        if (!gameObject.activeInHierarchy) {
            Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
            return null;
        }
        Coroutine coroutine = new Coroutine { routine = routine, owner = this };
        EngineHost.coroutines.Add(coroutine);
        EngineHost.Step(coroutine);
        return coroutine;
    }

    public void StopCoroutine(IEnumerator routine) {
        EngineHost.StopCoroutines(this, routine);
    }

    internal void Refresh() {
        if (go == null || go.asset || destroyed) return;
        if (go.activeInHierarchy && !awoken) {
            awoken = true;
            EngineHost.Send(this, "Awake");
        }
        bool on = enabledValue && go.activeInHierarchy && !destroyed && !go.destroyed;
        if (on == onEnabled) return;
        onEnabled = on;
        EngineHost.Send(this, on ? "OnEnable" : "OnDisable");
    }
}

public class Transform : Component {
    internal Transform parentValue;
    internal readonly List<Transform> children = new List<Transform>();

    public Vector3 localPosition { get; set; }
    public Vector3 localScale { get; set; } = Vector3.one;
    public Quaternion localRotation { get; set; } = Quaternion.identity;

    public Transform parent {
        get { return parentValue; }
        set {
            Vector3 worldPosition = position, worldScale = lossyScale;
            if (parentValue != null) parentValue.children.Remove(this);
            parentValue = value;
            if (value != null) value.children.Add(this);
            localScale = value == null ? worldScale : Divide(worldScale, value.lossyScale);
            position = worldPosition;
            gameObject.Refresh();
        }
    }

    public Vector3 position {
        // Unlike Unity, the parent's rotation never turns the local offset; only the parent's
        // lossyScale scales it. For example, a parent at (1, 0, 0) with scale (2, 2, 2) and a
        // child at local (1, 0, 0) puts the child at (3, 0, 0) whatever the parent's rotation is.
        get { return parentValue == null ? localPosition : parentValue.position + Vector3.Scale(parentValue.lossyScale, localPosition); }
        set { localPosition = parentValue == null ? value : Divide(value - parentValue.position, parentValue.lossyScale); }
    }

    public Vector3 lossyScale {
        get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); }
    }

    // Rotation is only stored (no composition with the parent's).
    public Quaternion rotation {
        get { return localRotation; }
        set { localRotation = value; }
    }

    public Vector3 eulerAngles {
        get { return localRotation.eulerAngles; }
        set { localRotation = Quaternion.Euler(value); }
    }

    public Vector3 localEulerAngles {
        get { return localRotation.eulerAngles; }
        set { localRotation = Quaternion.Euler(value); }
    }

    public int childCount { get { return children.Count; } }

    public Transform GetChild(int index) {
        return children[index];
    }

    static Vector3 Divide(Vector3 a, Vector3 b) {
        return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }
}

public sealed class Coroutine {
    internal IEnumerator routine;
    internal MonoBehaviour owner;
    internal object waitingFor;
    internal bool done, atEndOfFrame;
    internal int frame;
    internal double until;
}

public sealed class WaitForSeconds {
    internal readonly float seconds;

    public WaitForSeconds(float seconds) {
        this.seconds = seconds;
    }
}

public sealed class WaitForEndOfFrame {
    public WaitForEndOfFrame() { }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute {
    internal readonly Type type;

    public RequireComponent(Type requiredComponent) {
        type = requiredComponent;
    }
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute { }

}

// A plain stand-in for the Unity engine, which can't run here: only the members that src/, the
// example and the tests call, and Engine, which runs a scene's frames and sends the scripts their
// messages. It renders nothing; its only physics is the overlap of 2D box triggers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        internal bool destroyed;

        public static implicit operator bool(Object exists) => exists != null && !exists.destroyed;

        public static void Destroy(Object obj) {
            // The flag is set at once, so the object tests false straight away. Unity instead
            // delays actual destruction until after the current Update loop.
            obj.destroyed = true;
            if (obj is GameObject gameObject) gameObject.components.ForEach(c => c.destroyed = true);
        }
    }

    public class GameObject : Object {
        internal readonly List<Component> components = new();
        public Transform transform { get; } = new();

        public GameObject() => Engine.current.objects.Add(this);

        public T AddComponent<T>() where T : Component, new() {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool started;
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D { }

    public class Transform {
        public Vector3 position, localScale = new(1, 1, 1);
    }

    public record struct Vector3(float x, float y, float z) {
        public Vector3(float x, float y) : this(x, y, 0) { }

        public static float Distance(Vector3 a, Vector3 b) =>
            MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
    }

    public record struct Color(float r, float g, float b, float a) {
        public static Color red => new(1, 0, 0, 1);
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
    }

    public static class Mathf {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Gizmos {
        public static Color color;

        // Stands in for the renderer: one line a box.
        public static void DrawWireCube(Vector3 center, Vector3 size) => Console.WriteLine($"{color} {center} {size}");
    }

    public class AnimationCurve {
        float timeStart, valueStart, timeEnd, valueEnd;

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new() { timeStart = timeStart, valueStart = valueStart, timeEnd = timeEnd, valueEnd = valueEnd };

        public float Evaluate(float time) => Mathf.Lerp(valueStart, valueEnd, (time - timeStart) / (timeEnd - timeStart));
    }

    // The scene and its frame loop. Objects made on a thread join the Engine made last on it.
    public class Engine {
        [ThreadStatic] internal static Engine current;
        internal readonly List<GameObject> objects = new();
        HashSet<(Component, Component)> touching = new();

        public Engine() => current = this;

        public void Frame(float deltaTime) {
            Time.deltaTime = deltaTime;
            var starting = Live<MonoBehaviour>().Where(b => !b.started).ToList();
            // Awake is sent only here, in the first Frame after the component is added. Unity
            // calls Awake inside AddComponent itself.
            starting.ForEach(b => Send(b, "Awake"));
            starting.ForEach(b => { b.started = true; Send(b, "Start"); });
            // Update goes to every live MonoBehaviour whether or not it is enabled. Unity skips
            // disabled behaviours.
            Live<MonoBehaviour>().ForEach(b => Send(b, "Update"));

            var boxes = Live<BoxCollider2D>();
            var now = new HashSet<(Component, Component)>();
            for (int i = 0; i < boxes.Count; i++) {
                for (int j = i + 1; j < boxes.Count; j++) {
                    var (a, b) = (boxes[i], boxes[j]);
                    if (a.enabled && b.enabled && !a.destroyed && !b.destroyed && Overlap(a.transform, b.transform)
                        && now.Add((a, b)) && !touching.Contains((a, b))) {
                        Trigger(a, b);
                        Trigger(b, a);
                    }
                }
            }
            touching = now;
            objects.RemoveAll(o => o.destroyed);
        }

        // As the editor does when it draws the scene.
        public void DrawGizmos() => Live<MonoBehaviour>().ForEach(b => Send(b, "OnDrawGizmos"));

        List<T> Live<T>() where T : Component =>
            objects.SelectMany(o => o.components).OfType<T>().Where(c => !c.destroyed).ToList();

        static bool Overlap(Transform a, Transform b) =>
            Math.Abs(a.position.x - b.position.x) * 2 < Math.Abs(a.localScale.x) + Math.Abs(b.localScale.x) &&
            Math.Abs(a.position.y - b.position.y) * 2 < Math.Abs(a.localScale.y) + Math.Abs(b.localScale.y);

        static void Trigger(Component to, Collider2D other) =>
            to.gameObject.components.OfType<MonoBehaviour>().ToList().ForEach(b => Send(b, "OnTriggerEnter2D", other));

        // Messages are found by name, private methods included; a destroyed component gets none.
        static void Send(Component to, string message, params object[] args) {
            if (!to.destroyed)
                to.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(to, args);
        }
    }
}

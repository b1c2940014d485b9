// Stand-in for the Unity engine: what DamageIndicator and its host call, and a frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class SerializeField : Attribute
    {
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

        public static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    // A rotation kept as the direction that it turns +z to; nothing is drawn here.
    public struct Quaternion
    {
        public Vector3 forward;

        public static Quaternion identity => new Quaternion { forward = new Vector3(0f, 0f, 1f) };

        /// <summary>
        /// The direction is kept at its given length, so forward equals the vector passed in;
        /// Unity's LookRotation builds a rotation whose forward is of unit length.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward) => new Quaternion { forward = forward };
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1f;
        }

        public static Color red => new Color(1f, 0f, 0f);
        public static Color blue => new Color(0f, 0f, 1f);
        public static Color white => new Color(1f, 1f, 1f);

        /// <summary>
        /// Here t is not clamped and alpha is not blended, staying 1; Unity's Color.Lerp clamps t
        /// to 0..1 and blends alpha too.
        /// </summary>
        public static Color Lerp(Color a, Color b, float t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t);

        public override string ToString() => FormattableString.Invariant($"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})");
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => a < b ? a : b;
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        // A point of the cube around the sphere, tried again until it falls inside.
        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 p = new Vector3(Next(), Next(), Next());
                return p.x * p.x + p.y * p.y + p.z * p.z <= 1f ? p : insideUnitSphere;
            }
        }

        private static float Next() => (float)random.NextDouble() * 2f - 1f;
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }

        // The frame loop, not Unity's.
        public static void RunFrame(float step)
        {
            deltaTime = step;
            time += step;
            MonoBehaviour[] behaviours = GameObject.scene.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();
            // Only Update is called each frame; Unity also calls Start once before a behaviour's
            // first Update, which never happens here.
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b))
                behaviour.Call("Update");
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b))
                behaviour.ResumeCoroutines();
            GameObject.scene.RemoveAll(o => !o);
        }
    }

    public sealed class AnimationCurve
    {
        // Time and value of each key, in turn.
        internal float[] keys;

        public int length => keys.Length / 2;

        public float Evaluate(float time)
        {
            int i = 2;
            while (i < keys.Length - 2 && keys[i] < time)
                i += 2;
            // Keys are joined by straight lines and held at the first or last value outside them;
            // Unity's curves follow each key's tangents between keys.
            float t = Math.Max(0f, Math.Min(1f, (time - keys[i - 2]) / (keys[i] - keys[i - 2])));
            return keys[i - 1] + (keys[i + 1] - keys[i - 1]) * t;
        }
    }

    public class Object
    {
        internal bool destroyed;

        public static implicit operator bool(Object o) => o != null && !o.destroyed;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject clone = new GameObject();
            foreach (Component component in original.components)
            {
                Component copy = component is Transform ? clone.transform : clone.Add(component.GetType());
                foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Reference values such as a curve are shared with the original here, where
                    // Unity gives the clone its own copy of serialized data.
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                        field.SetValue(copy, field.GetValue(component));
                }
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            foreach (MonoBehaviour behaviour in clone.components.OfType<MonoBehaviour>().ToArray())
                behaviour.Call("Awake");
            return clone;
        }

        public static void Destroy(Object obj)
        {
            // Takes effect at once here; Unity destroys the object only at the end of the current
            // frame's update loop.
            obj.destroyed = true;
            if (obj is GameObject gameObject)
                gameObject.components.ForEach(c => c.destroyed = true);
        }

        public static T[] FindObjectsOfType<T>() where T : Object => GameObject.scene.Where(o => o).SelectMany(o => o.components.OfType<T>()).ToArray();

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public GameObject()
        {
            transform = (Transform)Add(typeof(Transform));
            scene.Add(this);
        }

        public Transform transform { get; }

        internal Component Add(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Add(typeof(T));
            (component as MonoBehaviour)?.Call("Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public sealed class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        // Nothing is parented here.
        public Vector3 localPosition { get => position; set => position = value; }
    }

    public class MonoBehaviour : Component
    {
        private readonly List<IEnumerator> routines = new List<IEnumerator>();

        internal void Call(string method) => GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);

        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext())
                routines.Add(routine);
        }

        internal void ResumeCoroutines()
        {
            foreach (IEnumerator routine in routines.ToArray())
            {
                if (!(routine.Current is WaitUntil wait && !wait.predicate()) && !routine.MoveNext())
                    routines.Remove(routine);
            }
        }
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    // Reads the placeholder: the prefab's name, then a line a component: its type, a field, values.
    public sealed class AssetBundle
    {
        private string name;
        private GameObject prefab;

        public static AssetBundle LoadFromStream(Stream stream)
        {
            string[] lines = new StreamReader(stream).ReadToEnd().Trim().Split('\n');
            AssetBundle bundle = new AssetBundle { name = lines[0], prefab = new GameObject() };
            GameObject.scene.Remove(bundle.prefab);
            foreach (string[] words in lines.Skip(1).Select(l => l.Split(' ')))
            {
                Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(words[0])).First(t => t != null);
                FieldInfo field = type.GetField(words[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                float[] values = words.Skip(2).Select(w => float.Parse(w, CultureInfo.InvariantCulture)).ToArray();
                field.SetValue(bundle.prefab.Add(type), field.FieldType == typeof(AnimationCurve) ? new AnimationCurve { keys = values } : (object)values[0]);
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object => name == this.name ? prefab as T : null;

        // The bundle holds nothing but its prefab.
        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}

// Stand-in for the Unity engine (UnityEngine): only the members that the plug-in and the example host call.
// There is no renderer, scene or player loop; the host steps frames with MonoBehaviour.RunFrame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags
    {
        HideAndDontSave = 61
    }

    public class Object
    {
        private bool destroyed;

        public virtual string name { get; set; }

        public HideFlags hideFlags { get; set; }

        /// <summary>False once destroyed, as Unity's overloaded null check is.</summary>
        internal virtual bool IsAlive => !destroyed;

        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && obj.IsAlive;
        }

        public static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null))
            {
                // The object counts as destroyed at once here, and for a GameObject its components
                // die with it through IsAlive, but its child objects stay alive; Unity waits until
                // the end of the frame to destroy it and destroys the children along with it.
                obj.destroyed = true;
            }
        }

        // There are no scenes to unload, so nothing is destroyed on load.
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
        }

        public Transform transform => (Transform)components[0];

        /// <summary>Creates the component and calls its Awake, whatever its access, as Unity does.</summary>
        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            // Only Awake is sent to the new behaviour in this stub; Unity also calls OnEnable, and
            // later Start before the first Update, neither of which ever runs here.
            if (component is MonoBehaviour behaviour)
            {
                MonoBehaviour.live.Add(behaviour);
                behaviour.Send("Awake");
            }

            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T match && component)
                {
                    return match;
                }
            }

            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        internal override bool IsAlive => base.IsAlive && gameObject.IsAlive;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        /// <summary>This object's and every descendant's components of type T; the stand-in has no inactive objects to leave out.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(transform, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform node, List<T> found)
        {
            T component = node.GetComponent<T>();
            if (component != null)
            {
                found.Add(component);
            }

            foreach (Transform child in node)
            {
                Collect(child, found);
            }
        }
    }

    public class Transform : Component, IEnumerable
    {
        private readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        /// <summary>The direct child with this name, else null.</summary>
        public Transform Find(string n)
        {
            // Only a direct child's exact name matches here; Unity's Find also follows a path such
            // as "Frame/Flavor, Unknown" down through the levels.
            return children.Find(child => child.name == n);
        }

        public IEnumerator GetEnumerator() => children.GetEnumerator();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();

        /// <summary>One frame of the player loop: advances Time and calls Update on each live behaviour.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            live.RemoveAll(behaviour => !behaviour);
            // Only Update is sent each frame in this stub, whereas Unity's player loop also runs
            // FixedUpdate and LateUpdate.
            foreach (MonoBehaviour behaviour in live.ToArray())
            {
                if (behaviour)
                {
                    behaviour.Send("Update");
                }
            }

            // Input is per frame: a scroll lasts only the frame it was made in.
            Input.mouseScrollDelta = Vector2.zero;
        }

        internal void Send(string message)
        {
            for (Type type = GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(this, null);
                    return;
                }
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
    }

    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        /// <summary>
        /// This is settable here so the host can feed in scrolls, while Unity's is read-only and
        /// comes from the mouse.
        /// </summary>
        public static Vector2 mouseScrollDelta { get; set; }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);

        public static Vector2 operator *(Vector2 v, float d) => new Vector2(v.x * d, v.y * d);

        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public enum TextureFormat
    {
        RGBA32 = 4
    }

    public sealed class Texture2D : Object
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; internal set; }

        public int height { get; internal set; }
    }

    public sealed class Sprite : Object
    {
        public Rect rect { get; private set; }

        /// <summary>Only the size is kept: nothing draws the sprite.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { rect = rect };
        }
    }

    public static class ImageConversion
    {
        private static readonly byte[] PngSignature = { 137, 80, 78, 71, 13, 10, 26, 10 };

        /// <summary>Sizes the texture from the PNG's IHDR chunk; no pixels are decoded, as nothing draws them.</summary>
        public static bool LoadImage(Texture2D tex, byte[] data)
        {
            // Only PNG data is accepted here; JPEG data, which Unity also loads, gives false.
            if (data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(PngSignature))
            {
                return false;
            }

            tex.width = ReadBigEndian(data, 16);
            tex.height = ReadBigEndian(data, 20);
            return true;
        }

        private static int ReadBigEndian(byte[] data, int offset)
        {
            return data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
        }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)Math.PI / 180f;
        public const float Rad2Deg = 180f / (float)Math.PI;

        public static float Abs(float f) => Math.Abs(f);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static float Round(float f) => (float)Math.Round(f);
        public static float Tan(float f) => (float)Math.Tan(f);
        public static float Atan(float f) => (float)Math.Atan(f);
        public static float Exp(float power) => (float)Math.Exp(power);
        public static float Log(float f) => (float)Math.Log(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);

        /// <summary>Hermite interpolation from 'from' to 'to', t clamped to 0..1.</summary>
        public static float SmoothStep(float from, float to, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            t = t * t * (3f - 2f * t);
            return from + (to - from) * t;
        }
    }
}

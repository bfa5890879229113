// Stands in for the Unity engine, which cannot run here: only the members that src/ and example/
// call, with no physics and no drawing. Scene holds the objects and plays one frame at a time.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion { }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public struct JointMotor2D { public float motorSpeed, maxMotorTorque; }

    public class ContextMenuAttribute : System.Attribute
    {
        public readonly string menuItem;
        public ContextMenuAttribute(string itemName) { menuItem = itemName; }
    }

    public class Object
    {
        /// <summary>
        /// Copies the object with its tag, active state, scale and components. A copied component's
        /// fields that pointed at the original's own components or object point at the copy's.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = new GameObject { tag = original.tag };
            copy.SetActive(original.activeSelf);
            copy.components.Clear();
            foreach (var component in original.components)
            {
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour) behaviour.started = false;
                copy.components.Add(clone);
            }
            foreach (var clone in copy.components)
            {
                foreach (var field in clone.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    object value = field.GetValue(clone);
                    if (value == original) field.SetValue(clone, copy);
                    else if (value is Component own && own.gameObject == original)
                        field.SetValue(clone, copy.components[original.components.IndexOf(own)]);
                }
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject) Scene.objects.Remove(gameObject);
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        internal readonly List<Component> components = new List<Component>();

        /// <summary>A new object joins the scene with a Transform of its own.</summary>
        public GameObject()
        {
            AddComponent<Transform>();
            Scene.objects.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public void SetActive(bool value) { activeSelf = value; }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>A Transform, such as a RectTransform, replaces the object's transform.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            if (component is Transform && components.Count > 0) components[0] = component;
            else components.Add(component);
            return component;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Scene.objects.Where(o => o.activeSelf && o.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Quaternion rotation;
    }

    public class RectTransform : Transform { }

    public class MonoBehaviour : Component
    {
        internal bool started;
    }

    public class Camera : Component
    {
        public float orthographicSize = 5;
        public static Camera[] allCameras =>
            Scene.objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<Camera>()).ToArray();
    }

    public class HingeJoint2D : Component { public JointMotor2D motor; }

    public class SpriteRenderer : Component { public Color color = new Color(1, 1, 1); }

    public class ParticleSystem : Component
    {
        public Color startColor = new Color(1, 1, 1);
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
    }

    public static class Screen
    {
        public static int width, height;
    }

    public static class Time
    {
        public static float deltaTime => 1 / 60f;
    }

    /// <summary>The host sets the mouse, a pressed button and the scroll; a press and a scroll last one frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        public static int buttonDown = -1;
        public static float scrollWheel;

        public static bool GetMouseButtonDown(int button) => button == buttonDown;

        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scrollWheel : 0;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        public static void Log(object message) { System.Console.WriteLine(message); }
    }

    /// <summary>The scene's objects and the player loop.</summary>
    public static class Scene
    {
        public static readonly List<GameObject> objects = new List<GameObject>();

        /// <summary>Empties the scene and the input, as loading a new scene does.</summary>
        public static void Clear()
        {
            objects.Clear();
            Input.mousePosition = new Vector3();
            Input.buttonDown = -1;
            Input.scrollWheel = 0;
        }

        /// <summary>
        /// Plays one frame: Update on each started behaviour of an active object still in the scene.
        /// Start comes once before a behaviour's first Update, so objects made during the frame start
        /// at its end and update from the next frame on.
        /// </summary>
        public static void Frame()
        {
            StartWaiting();
            foreach (var behaviour in Behaviours().ToList())
            {
                if (objects.Contains(behaviour.gameObject) && behaviour.gameObject.activeSelf)
                    Call(behaviour, "Update");
            }
            StartWaiting();
            Input.buttonDown = -1;
            Input.scrollWheel = 0;
        }

        /// <summary>Calls Start on each behaviour that has not started, including those that a Start creates.</summary>
        static void StartWaiting()
        {
            List<MonoBehaviour> waiting;
            while ((waiting = Behaviours().Where(b => !b.started).ToList()).Count > 0)
            {
                foreach (var behaviour in waiting)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours() =>
            objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>());

        static void Call(MonoBehaviour behaviour, string name)
        {
            behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(behaviour, null);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component { public string text = ""; }

    public class Image : Component { public Color color = new Color(1, 1, 1); }
}

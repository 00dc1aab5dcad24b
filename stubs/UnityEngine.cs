// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI), not the engine: only the members that the scripts call,
// and a frame loop (Engine.Step) that the host steps in place of the engine's player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using StbImageSharp;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Quaternion
    {
    }

    public enum DeviceOrientation { Unknown }
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum TextureFormat { ARGB32 }

    /// <summary>
    /// These are settable fields here, while Unity's Screen.width and height are read-only, so the
    /// host can fix the screen size.
    /// </summary>
    public static class Screen
    {
        public static int width, height;
    }

    public static class Application
    {
        public static string persistentDataPath;
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine(message); }
    }

    public class Object
    {
        // Clones a GameObject with its components; the clone's scripts start anew.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = (GameObject)original, copy = new GameObject();
            copy.components.Clear();
            foreach (Component component in source.components)
            {
                Component clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour)
                    behaviour.stage = 0;
                copy.components.Add(clone);
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.activeSelf = source.activeSelf;
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; internal set; } = true;

        public GameObject()
        {
            components.Add(new Transform { gameObject = this });
            Engine.objects.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }

        // A RectTransform takes the place of the Transform, as on a UI object.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            if (component is Transform)
                components[0] = component;
            else
                components.Add(component);
            return component;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        /// <summary>
        /// Deactivating calls no OnDisable here, as Unity would.
        /// </summary>
        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            activeSelf = value;
            if (value)
                foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList())
                    behaviour.Enable();
        }

        /// <summary>
        /// A method that no component has is skipped silently here, while Unity by default logs an
        /// error for a message with no receiver.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component component in components.ToList())
                Engine.Call(component, methodName, value);
        }
    }

    public class MonoBehaviour : Component
    {
        internal int stage; // 0 new, 1 awake, 2 started

        internal void Enable()
        {
            if (stage == 0)
            {
                stage = 1;
                Engine.Call(this, "Awake");
            }
            Engine.Call(this, "OnEnable");
        }

        // Runs to the first yield now; Engine.Step resumes it each frame.
        public void StartCoroutine(IEnumerator routine)
        {
            Stack<IEnumerator> stack = new Stack<IEnumerator>();
            stack.Push(routine);
            if (Engine.Resume(stack))
                Engine.routines.Add(stack);
        }
    }

    // The host's side: it steps the frames in place of the engine.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Stack<IEnumerator>> routines = new List<Stack<IEnumerator>>();
        public static float time { get; private set; }
        public static bool Running { get { return routines.Count > 0; } }

        public static void Step(float deltaTime)
        {
            time += deltaTime;
            List<Stack<IEnumerator>> waiting = routines.ToList();
            foreach (GameObject obj in objects.ToList().Where(o => o.activeSelf))
                foreach (MonoBehaviour behaviour in obj.components.OfType<MonoBehaviour>().ToList())
                {
                    if (behaviour.stage == 0)
                        behaviour.Enable();
                    if (behaviour.stage == 1)
                    {
                        behaviour.stage = 2;
                        Call(behaviour, "Start");
                    }
                    Call(behaviour, "Update");
                }
            foreach (Stack<IEnumerator> stack in waiting)
                if (!Resume(stack))
                    routines.Remove(stack);
        }

        // A nested IEnumerator (a WWW or WaitForSeconds too) runs to its end before the outer one goes on;
        // anything else yielded waits one frame.
        internal static bool Resume(Stack<IEnumerator> stack)
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                    stack.Pop();
                else if (top.Current is IEnumerator inner)
                    stack.Push(inner);
                else
                    return true;
            }
            return false;
        }

        internal static void Call(object target, string name, params object[] args)
        {
            MethodInfo method = target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
                method.Invoke(target, args);
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitForSeconds : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSeconds(float seconds) { until = Engine.time + seconds; }
        public override bool keepWaiting { get { return Engine.time < until; } }
    }

    /// <summary>
    /// Yielded, this waits one whole frame here, as Resume does for any non-enumerator, while Unity
    /// resumes it at the end of the same frame.
    /// </summary>
    public class WaitForEndOfFrame
    {
    }

    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) { fields[fieldName] = value; }
    }

    // A GET, or a form POST, through HttpClient, which honours http_proxy.
    public class WWW : CustomYieldInstruction
    {
        readonly Task<byte[]> download;

        public WWW(string url, WWWForm form = null)
        {
            download = Task.Run(async () =>
            {
                using (HttpClient client = new HttpClient())
                {
                    HttpResponseMessage response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsByteArrayAsync();
                }
            });
        }

        public bool isDone { get { return download.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return download.IsFaulted ? download.Exception.GetBaseException().Message : null; } }
        public byte[] bytes { get { return download.IsCompletedSuccessfully ? download.Result : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }

    public class Texture2D : Object
    {
        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
        }

        /// <summary>
        /// This never returns false and keeps only the size, while Unity's LoadImage returns false
        /// for data it cannot decode.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            width = image.Width;
            height = image.Height;
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
    }
}

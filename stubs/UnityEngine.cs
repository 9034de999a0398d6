// Stand-in for the Unity engine, which can't be had here: only the members that src/ and example/
// call, written from those callers. It keeps one scene of GameObjects, runs frames on demand
// (PlayerLoop.Frame) and loads scenes from builders that the start puts in the build settings.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static GameObject Instantiate(GameObject original)
        {
            return Instantiate(original, null);
        }
        /// <summary>
        /// Copies the whole hierarchy with its components' field values; references into the copied
        /// hierarchy point at the copy.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            // Unlike Unity, which copies only serialized fields, this copies every instance field,
            // private ones included, of each type below Component.
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = Copy(original, parent, copies);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in copies)
            {
                if (!(pair.Key is Component) || pair.Key is Transform)
                    continue;
                for (System.Type type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(pair.Key);
                        Object copied;
                        if (value is Object && copies.TryGetValue((Object)value, out copied))
                            value = copied;
                        field.SetValue(pair.Value, value);
                    }
                }
            }
            return copy;
        }
        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(original.name);
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.SetActive(original.activeSelf);
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (Component component in original.components)
            {
                if (!(component is Transform))
                    copies[component] = copy.AddComponent(component.GetType());
            }
            for (int i = 0; i < original.transform.childCount; i++)
                Copy(original.transform.GetChild(i).gameObject, copy.transform, copies);
            return copy;
        }
        /// <summary>
        /// This takes effect at once and works only on a GameObject, which just drops out of the
        /// hierarchy. Unity waits for the end of the frame, also destroys components, and makes a
        /// destroyed object compare equal to null, which this stub does not.
        /// </summary>
        public static void Destroy(Object obj)
        {
            ((GameObject)obj).transform.Leave();
        }
        public static void Destroy(Object obj, float t)
        {
            PlayerLoop.destroys[obj] = Time.time + t;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            SceneManager.roots.Add(this);
        }
        /// <summary>
        /// This only sets the flag; Unity also sends OnEnable and OnDisable, which this stub never
        /// calls.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
        }
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }
        public Component AddComponent(System.Type componentType)
        {
            Component component = (Component)System.Activator.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            return component;
        }
        public T GetComponent<T>()
        {
            foreach (Component component in components)
            {
                if (component is T)
                    return (T)(object)component;
            }
            return default(T);
        }
        public static GameObject Find(string name)
        {
            return ActiveObjects().Find(o => o.name == name);
        }
        /// <summary>
        /// Every GameObject of the scene that is active with all its parents, parents first.
        /// </summary>
        internal static List<GameObject> ActiveObjects()
        {
            List<GameObject> active = new List<GameObject>();
            foreach (GameObject root in SceneManager.roots)
                root.AddActive(active);
            return active;
        }
        void AddActive(List<GameObject> active)
        {
            if (!activeSelf)
                return;
            active.Add(this);
            for (int i = 0; i < transform.childCount; i++)
                transform.GetChild(i).gameObject.AddActive(active);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform : Component
    {
        Transform parentTransform;
        List<Transform> children = new List<Transform>();
        internal Vector3 localPosition;

        /// <summary>
        /// A child keeps its offset to its parent.
        /// </summary>
        public Transform parent
        {
            get { return parentTransform; }
            // Unity keeps the world position when parent is set; this stub keeps the local offset
            // instead, so the child moves with its new parent.
            set
            {
                Leave();
                parentTransform = value;
                if (value == null)
                    SceneManager.roots.Add(gameObject);
                else
                    value.children.Add(this);
            }
        }
        public Vector3 position
        {
            // World positions are plain sums of local offsets; the parents' rotation and scale,
            // which Unity applies, are not modelled.
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index)
        {
            return children[index];
        }
        internal void Leave()
        {
            if (parentTransform == null)
                SceneManager.roots.Remove(gameObject);
            else
                parentTransform.children.Remove(this);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            return new T();
        }
    }

    public sealed class CreateAssetMenuAttribute : System.Attribute
    {
        public string fileName;
        public string menuName;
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
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public override string ToString()
        {
            return "(" + x.ToString("F2") + ", " + y.ToString("F2") + ", " + z.ToString("F2") + ")";
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float timeScale = 1.0f;
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            return generator.Next(minInclusive, maxExclusive);
        }
    }

    /// <summary>
    /// There is no sound device: playing writes one line naming the source's GameObject.
    /// </summary>
    public class AudioSource : Component
    {
        public void Play()
        {
            System.Console.WriteLine("(sound) " + gameObject.name);
        }
    }

    public static class Application
    {
        public static event System.Action quitting;

        /// <summary>
        /// Unity ends the player here; this stub only raises quitting, and the start's read loop
        /// stops on that event.
        /// </summary>
        public static void Quit()
        {
            if (quitting != null)
                quitting();
        }
    }

    /// <summary>
    /// The engine's frame: what the start calls once a frame, in place of the engine's own loop.
    /// </summary>
    public static class PlayerLoop
    {
        internal static Dictionary<Object, float> destroys = new Dictionary<Object, float>();
        static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();

        /// <summary>
        /// Moves time on by deltaTime x timeScale, plays the tweens made before this frame, starts the
        /// behaviours that are new and active, updates the active ones and destroys what falls due.
        /// </summary>
        public static void Frame(float deltaTime)
        {
            float scaled = deltaTime * Time.timeScale;
            Time.time += scaled;
            DG.Tweening.Tween.PlayAll(scaled);
            List<MonoBehaviour> behaviours = Behaviours();
            while (behaviours.Exists(b => !started.Contains(b)))
            {
                foreach (MonoBehaviour behaviour in behaviours)
                {
                    if (started.Add(behaviour))
                        Call(behaviour, "Start");
                }
                behaviours = Behaviours();
            }
            foreach (MonoBehaviour behaviour in behaviours)
                Call(behaviour, "Update");
            foreach (KeyValuePair<Object, float> pair in new List<KeyValuePair<Object, float>>(destroys))
            {
                if (pair.Value <= Time.time)
                {
                    destroys.Remove(pair.Key);
                    Object.Destroy(pair.Key);
                }
            }
        }
        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            foreach (GameObject active in GameObject.ActiveObjects())
            {
                foreach (Component component in active.components)
                {
                    if (component is MonoBehaviour)
                        behaviours.Add((MonoBehaviour)component);
                }
            }
            return behaviours;
        }
        /// <summary>
        /// As the engine does, an exception in a message is written out and the frame goes on.
        /// </summary>
        static void Call(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, System.Type.EmptyTypes);
            try
            {
                if (method != null)
                    method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                System.Console.Error.WriteLine(e.InnerException);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;

        public GameObject[] GetRootGameObjects()
        {
            return SceneManager.roots.ToArray();
        }
    }

    public static class SceneManager
    {
        /// <summary>
        /// The build settings: the builder of each scene, by build index.
        /// </summary>
        public static List<System.Action> buildSettings = new List<System.Action>();
        internal static List<GameObject> roots = new List<GameObject>();
        static int activeIndex = -1;

        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = activeIndex };
        }
        /// <summary>
        /// The load happens at once, so the old objects are gone when the call returns; Unity
        /// completes the load in the next frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= buildSettings.Count)
            {
                System.Console.Error.WriteLine("Cannot load scene: build index " + sceneBuildIndex + " is not in the build settings");
                return;
            }
            roots.Clear();
            activeIndex = sceneBuildIndex;
            buildSettings[sceneBuildIndex]();
        }
    }
}

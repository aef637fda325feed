// Stands in for Unity, which is not rebuilt here: the objects, components and behaviours the game's
// scripts call, and RunFrame, which plays one frame on a simulated clock.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Copies the original's components; a field that points at one of the original's own
        /// components points at the copy's. Awake runs on the copies.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = new GameObject();
            copy.components = original.components.ConvertAll(c => c.CopyTo(copy));
            foreach (Component c in copy.components)
            {
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    int k = original.components.IndexOf(f.GetValue(c) as Component);
                    if (k >= 0) f.SetValue(c, copy.components[k]);
                }
            }
            foreach (Component c in copy.components) (c as MonoBehaviour)?.Awaken();
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();

        public GameObject()
        {
            components.Add(new Transform { gameObject = this });
        }

        public Transform transform { get { return (Transform)components[0]; } }

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            (component as MonoBehaviour)?.Awaken();
            return component;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.Find(c => c is T) as T;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal Component CopyTo(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1f, 1f, 1f);
        public Transform parent;

        public void SetParent(Transform newParent)
        {
            parent = newParent;
        }
    }

    public class MonoBehaviour : Component
    {
        static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static List<Routine> routines = new List<Routine>();
        bool started;

        internal void Awaken()
        {
            started = false;
            behaviours.Add(this);
            Call("Awake");
        }

        void Call(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
        }

        /// <summary>
        /// Runs the routine at once up to its first yield, then resumes it in later frames.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            Routine running = new Routine { steps = routine };
            if (running.Next()) routines.Add(running);
        }

        /// <summary>
        /// Plays one frame: Start on behaviours that have not had it, then every routine whose wait
        /// is over. Returns how many routines are still running.
        /// </summary>
        public static int RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour behaviour in behaviours.ToArray())
            {
                if (behaviour.started) continue;
                behaviour.started = true;
                behaviour.Call("Start");
            }
            foreach (Routine routine in routines.ToArray())
            {
                routine.wait -= deltaTime;
                if (routine.wait <= 0f && !routine.Next()) routines.Remove(routine);
            }
            return routines.Count;
        }

        class Routine
        {
            public IEnumerator steps;
            public float wait;

            /// <summary>
            /// Runs to the next yield and sets the wait it asks for; false once the routine ends.
            /// </summary>
            public bool Next()
            {
                if (!steps.MoveNext()) return false;
                WaitForSeconds delay = steps.Current as WaitForSeconds;
                wait = delay == null ? 0f : delay.seconds;
                return true;
            }
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }
}

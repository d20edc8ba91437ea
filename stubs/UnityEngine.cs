// Stand-in for the Unity engine: objects, game objects with components, and the messages Unity sends
// by name (Awake, OnEnable, FixedUpdate) to live objects only. A prefab asset gets no messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null);
        }

        /// <summary>Spawns a live copy of a prefab: each component is copied, then gets Awake and OnEnable.</summary>
        public static GameObject Instantiate(GameObject original)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            foreach (Component c in original.components)
            {
                Component clone = (Component)c.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (Component c in copy.components.ToList()) copy.Start(c);
            return copy;
        }
    }

    public class GameObject : Object
    {
        /// <summary>The live objects of the scene, which fixed steps run on.</summary>
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool live;

        /// <summary>A new GameObject is live in the scene, as in Unity.</summary>
        public GameObject(string name = "GameObject") : this(name, true)
        {
        }

        private GameObject(string name, bool live)
        {
            this.name = name;
            this.live = live;
            if (live) scene.Add(this);
        }

        /// <summary>A prefab asset, as the catalog holds it: not in the scene.</summary>
        internal static GameObject Asset(string name)
        {
            return new GameObject(name, false);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            Start(c);
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>() where T : Component
        {
            return components.OfType<T>().ToArray();
        }

        internal void Start(Component c)
        {
            if (!live) return;
            c.Send("Awake");
            if (c is Behaviour b && b.enabled) c.Send("OnEnable");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public T GetComponent<T>() where T : Component
        {
            return gameObject.GetComponent<T>();
        }

        internal void Send(string message)
        {
            MethodInfo m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null) m.Invoke(this, null);
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                bool turnedOn = value && !isEnabled;
                isEnabled = value;
                if (turnedOn && gameObject.live) Send("OnEnable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
        }
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;

        /// <summary>Runs one fixed step: FixedUpdate on every enabled behaviour of every live object.</summary>
        public static void RunFixedStep()
        {
            foreach (GameObject o in GameObject.scene.ToList())
            {
                foreach (Behaviour b in o.components.OfType<Behaviour>().ToList())
                {
                    if (b.enabled) b.Send("FixedUpdate");
                }
            }
        }
    }
}

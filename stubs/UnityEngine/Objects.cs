// The stand-in for the Unity engine: game objects, components, meshes, resources and the log, with
// only the members that VoxDLL, its example and its tests call. It is not Unity; it renders nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>
        /// Copies the original with its children and their components, under the parent and at the
        /// given world position.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            var copy = original.Copy();
            copy.transform.SetParent(parent);
            copy.transform.position = position;
            return copy;
        }
    }

    public class GameObject : Object
    {
        private readonly List<Component> m_components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }
        public string tag { get; set; }
        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return Attach(new T());
        }

        public T GetComponent<T>()
        {
            return m_components.OfType<T>().FirstOrDefault();
        }

        internal GameObject Copy()
        {
            var copy = new GameObject(name) { tag = tag, activeSelf = activeSelf };
            copy.transform.position = transform.position;
            foreach (var component in m_components.Where(c => !(c is Transform)))
            {
                copy.Attach(component.Clone());
            }
            foreach (var child in transform.Children)
            {
                child.gameObject.Copy().transform.SetParent(copy.transform);
            }
            return copy;
        }

        private T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            m_components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        internal virtual Component Clone()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class MonoBehaviour : Component
    {
    }

    public class Collider : Component
    {
    }

    /// <summary>
    /// Keeps the position relative to the parent, so a child moves with its parent.
    /// </summary>
    public class Transform : Component
    {
        private Transform m_parent;
        private Vector3 m_localPosition;

        internal List<Transform> Children { get; } = new List<Transform>();

        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.position + m_localPosition;
            set => m_localPosition = m_parent == null ? value : value - m_parent.position;
        }

        /// <summary>
        /// Keeps the world position.
        /// </summary>
        public void SetParent(Transform parent)
        {
            var worldPosition = position;
            m_parent?.Children.Remove(this);
            m_parent = parent;
            m_parent?.Children.Add(this);
            position = worldPosition;
        }

        public Transform Find(string name)
        {
            return Children.Find(child => child.gameObject.name == name);
        }
    }

    /// <summary>
    /// The getters and setters copy the arrays, as Unity's do.
    /// </summary>
    public class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Vector2[] m_uv = new Vector2[0];
        private Color[] m_colors = new Color[0];

        public Vector3[] vertices { get => Copy(m_vertices); set => m_vertices = Copy(value); }
        public Vector2[] uv { get => Copy(m_uv); set => m_uv = Copy(value); }
        public Color[] colors { get => Copy(m_colors); set => m_colors = Copy(value); }

        private static T[] Copy<T>(T[] array) => (T[])array.Clone();
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }

        /// <summary>
        /// Each copy gets its own mesh, as Unity's mesh getter gives it, so writing one cube's face
        /// colours never changes another cube's.
        /// </summary>
        internal override Component Clone()
        {
            var clone = (MeshFilter)base.Clone();
            clone.mesh = mesh == null ? null : new Mesh { vertices = mesh.vertices, uv = mesh.uv, colors = mesh.colors };
            return clone;
        }
    }

    /// <summary>
    /// Copies share the material, as Unity's sharedMaterial is shared.
    /// </summary>
    public class MeshRenderer : Component
    {
        public Material sharedMaterial { get; set; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();

        public void SetFloat(string name, float value)
        {
            m_floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return m_floats.TryGetValue(name, out var value) ? value : 0;
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> m_assets = new Dictionary<string, Object>();

        /// <summary>
        /// Not Unity's: stands for the game's Resources folder, into which the game puts its assets.
        /// </summary>
        public static void Add(string path, Object asset)
        {
            m_assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return m_assets.TryGetValue(path, out var asset) ? asset as T : null;
        }
    }

    public static class Debug
    {
        public static void LogWarning(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }
}

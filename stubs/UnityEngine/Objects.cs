// A stand-in for Unity (UnityEngine): objects, components and the hierarchy, only as far as the game's
// scripts and the host need them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>Copies the whole hierarchy, field by field; references inside it point at the copies.</summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CopyTree(original, null, position - original.transform.position, copies);
            foreach (var pair in copies)
            {
                if (pair.Key is Component component && !(component is Transform))
                {
                    CopyFields(component, (Component)pair.Value, copies);
                }
            }
            return root;
        }

        /// <summary>The object and its children go at the end of the frame.</summary>
        public static void Destroy(GameObject obj)
        {
            Engine.destroyed.Add(obj);
        }

        private static GameObject CopyTree(GameObject original, Transform parent, Vector3 offset, Dictionary<object, object> copies)
        {
            var copy = new GameObject { tag = original.tag, active = original.active };
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            copy.transform.position = original.transform.position + offset;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.eulerAngles = original.transform.eulerAngles;
            copy.transform.SetParent(parent);
            foreach (Component component in original.components.Skip(1))
            {
                copies[component] = copy.Attach((Component)Activator.CreateInstance(component.GetType()));
            }
            foreach (Transform child in original.transform.children.ToList())
            {
                CopyTree(child.gameObject, copy.transform, offset, copies);
            }
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<object, object> copies)
        {
            for (Type type = from.GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    // Unity does not serialize a script's private fields, so in the copy they start fresh.
                    if (!field.IsPublic && type.Assembly != typeof(Object).Assembly) continue;
                    object value = field.GetValue(from);
                    field.SetValue(to, value != null && copies.TryGetValue(value, out object copy) ? copy : value);
                }
            }
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        public readonly Transform transform;
        public bool active = true;
        public string tag = "Untagged";
        /// <summary>For the host: a prefab is kept out of the running scene; only its copies run.</summary>
        public bool isPrefab;

        public GameObject()
        {
            transform = (Transform)Attach(new Transform());
            scene.Add(this);
        }

        /// <summary>Itself and all its parents active, and no prefab among them.</summary>
        internal bool InScene => active && !isPrefab && (transform.parent == null || transform.parent.gameObject.InScene);

        /// <summary>For the host. Public fields get what Unity's serializer gives them.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (field.GetValue(component) != null) continue;
                if (field.FieldType == typeof(string)) field.SetValue(component, "");
                else if (field.FieldType.IsArray) field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                else if (typeof(IList).IsAssignableFrom(field.FieldType)) field.SetValue(component, Activator.CreateInstance(field.FieldType));
            }
            return (T)Attach(component);
        }

        internal Component Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public static GameObject FindWithTag(string tag)
        {
            // A tag no object uses gives null here, unlike Unity, which throws for a tag that is
            // not defined.
            return scene.FirstOrDefault(obj => obj.tag == tag && obj.InScene);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array here, unlike Unity, which throws.
            return scene.Where(obj => obj.tag == tag && obj.InScene).ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;
        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public string tag => owner.tag;

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        /// <summary>This object's components of that type, then its children's, all the way down.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            // Components on inactive objects are included, whereas Unity's call without arguments
            // leaves them out.
            return owner.components.OfType<T>()
                .Concat(transform.children.SelectMany(child => child.GetComponentsInChildren<T>())).ToArray();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform parent;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        private Vector3 worldPosition;
        private Vector3 angles;
        /// <summary>
        /// A plain value here: a parent's scale neither scales nor moves its children, unlike
        /// Unity.
        /// </summary>
        public Vector3 localScale = new Vector3(1, 1, 1);

        /// <summary>The world position; the children move with it.</summary>
        public Vector3 position
        {
            get => worldPosition;
            set
            {
                Vector3 step = value - worldPosition;
                worldPosition = value;
                foreach (Transform child in children) child.position += step;
            }
        }

        /// <summary>Reads back in [0, 360), as in Unity.</summary>
        public Vector3 eulerAngles
        {
            get => angles;
            set => angles = new Vector3(Wrap(value.x), Wrap(value.y), Wrap(value.z));
        }

        private static float Wrap(float degrees)
        {
            degrees %= 360;
            return degrees < 0 ? degrees + 360 : degrees;
        }

        /// <summary>Keeps the world position.</summary>
        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }
}

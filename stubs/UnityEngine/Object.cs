// Stand-in for the Unity engine's scene objects: Object, GameObject, Component, Behaviour,
// MonoBehaviour. Not Unity's code: a small model of the scene that the player loop in Player.cs runs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        /// <summary>
        /// Casts to GameObject, so passing a component throws here, while Unity clones the
        /// component's GameObject and returns the copied component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject copy = ((GameObject)(Object)original).copy(null);
            copy.name = original.name + "(Clone)";
            Player.sync();
            return (T)(Object)copy;
        }

        public static void Destroy(Object obj, float t = 0f) => Player.destroyLater(obj, Time.time + t);

        public static void DestroyImmediate(Object obj) => obj.remove();

        internal virtual void remove() => destroyed = true;
    }

    public sealed class GameObject : Object
    {
        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            add(transform);
            Player.objects.Add(this);
            foreach (Type type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public static GameObject Find(string name) => Player.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        /// <summary>
        /// Adds only a Renderer; Unity's primitives also get a MeshFilter and a collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            GameObject primitive = new GameObject(type.ToString());
            primitive.AddComponent<Renderer>();
            return primitive;
        }

        /// <summary>
        /// Deactivating sends no OnDisable here, unlike Unity, which calls it on each enabled
        /// behaviour that goes inactive.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Player.sync();
        }

        public Component AddComponent(Type type)
        {
            Component component = add((Component)Activator.CreateInstance(type));
            Player.sync();
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        /// <summary>Searches this object, then its active children depth first.</summary>
        public T GetComponentInChildren<T>()
        {
            // Matches on this object even when it is inactive; Unity returns nothing from an
            // inactive object.
            T found = GetComponent<T>();
            foreach (Transform child in transform.children.Where(c => c.gameObject.activeSelf))
            {
                found = found != null ? found : child.gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        Component add(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>A copy with copies of the components and children, at the same world pose.</summary>
        internal GameObject copy(Transform parent)
        {
            GameObject clone = new GameObject(name) { activeSelf = activeSelf };
            clone.transform.attach(parent);
            clone.transform.localPosition = parent == null ? transform.position : transform.localPosition;
            clone.transform.localRotation = parent == null ? transform.rotation : transform.localRotation;
            clone.transform.localScale = transform.localScale;
            foreach (Component component in components.Skip(1))
            {
                clone.add(component.copy());
            }
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.copy(clone.transform);
            }
            return clone;
        }

        internal override void remove()
        {
            base.remove();
            foreach (Behaviour behaviour in components.OfType<Behaviour>().Where(b => b.awoken))
            {
                Player.send(behaviour, "OnDestroy");
            }
            Player.objects.Remove(this);
            transform.parent?.children.Remove(transform);
            foreach (Transform child in transform.children.ToList())
            {
                child.gameObject.remove();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();

        internal virtual Component copy() => (Component)MemberwiseClone();

        /// <summary>
        /// A behaviour destroyed alone gets no OnDestroy here, unlike Unity, which sends it to one
        /// that had been active.
        /// </summary>
        internal override void remove()
        {
            base.remove();
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool enabledValue = true;
        internal bool awoken, started, running;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                enabledValue = value;
                Player.sync();
            }
        }

        public bool isActiveAndEnabled => enabledValue && !destroyed && gameObject.activeInHierarchy;

        internal override Component copy()
        {
            Behaviour copy = (Behaviour)base.copy();
            copy.awoken = copy.started = copy.running = false;
            return copy;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Player.startCoroutine(routine);
    }
}

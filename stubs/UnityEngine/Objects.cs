// Plain stand-in for the Unity engine API: Object, GameObject, Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Keeps scene objects, their components and behaviours in memory for a host, and destroyed
    /// objects compare equal to null. Instantiate copies a whole hierarchy before it registers the
    /// new behaviours. Destroy marks the object, its children and its components at once.
    /// </summary>
    public class Object
    {
        private string mName = string.Empty;

        internal bool mDestroyed;

        public virtual string name { get { return mName; } set { mName = value; } }

        private static bool isNull(Object o) { return (object)o == null || o.mDestroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = isNull(a);
            bool bNull = isNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !isNull(o); }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other) || (other == null && mDestroyed);
        }

        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj)
        {
            if ((object)obj != null)
            {
                // The object is marked destroyed and removed at once in this stub, unlike Unity,
                // which delays destruction until after the current Update loop.
                obj.destroyNow();
            }
        }

        /// <summary>
        /// With a delay the object stays alive until Time.time has passed it (the host checks each message).
        /// </summary>
        public static void Destroy(Object obj, float delay)
        {
            if (delay <= 0f)
            {
                Destroy(obj);
            }
            else if ((object)obj != null)
            {
                EngineHost.scheduleDestroy(obj, Time.time + delay);
            }
        }

        internal virtual void destroyNow() { mDestroyed = true; }

        /// <summary>
        /// Fixes up a memberwise copy so it shares no mutable state with its original.
        /// </summary>
        internal virtual void onCloned() { }

        internal Object memberwiseCopy()
        {
            Object copy = (Object)MemberwiseClone();
            copy.mDestroyed = false;
            copy.onCloned();
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)cloneObject(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)cloneObject(original, parent, false);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = (T)cloneObject(original, parent, true);
            Transform transform = copy is GameObject gameObject ? gameObject.transform : (copy as Component)?.transform;
            if (transform != null)
            {
                transform.position = position;
                transform.rotation = rotation;
            }
            return copy;
        }

        private static Object cloneObject(Object original, Transform parent, bool worldPositionStays)
        {
            if (isNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
            {
                Object copy = original.memberwiseCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            List<MonoBehaviour> created = new List<MonoBehaviour>();
            GameObject root = sourceObject.cloneHierarchy(created);
            root.name = sourceObject.name + "(Clone)";
            if (parent != null)
            {
                root.transform.SetParent(parent, worldPositionStays);
            }
            // Awake runs once the whole copy exists, as Unity does for an instantiated prefab.
            foreach (MonoBehaviour behaviour in created)
            {
                EngineHost.registerBehaviour(behaviour);
            }
            if (original is Component component)
            {
                return root.getComponentAt(sourceObject.indexOfComponent(component));
            }
            return root;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject gameObject in EngineHost.sceneObjects())
            {
                if (gameObject is T found && gameObject.activeInHierarchy)
                {
                    return found;
                }
                if (gameObject.activeInHierarchy)
                {
                    T component = gameObject.GetComponent<T>();
                    if (component != null)
                    {
                        return component;
                    }
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> mComponents = new List<Component>();
        private Transform mTransform;
        private bool mActiveSelf = true;

        /// <summary>
        /// False for prefabs loaded by Resources: not in the scene, their behaviours get no Awake.
        /// </summary>
        internal bool mInScene;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            mInScene = inScene;
            mTransform = new Transform();
            attach(mTransform);
            if (inScene)
            {
                EngineHost.registerObject(this);
            }
        }

        public Transform transform { get { return mTransform; } }

        public GameObject gameObject { get { return this; } }

        public int layer { get; set; }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = mTransform.parent;
                return mActiveSelf && !mDestroyed && ((object)parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        /// <summary>
        /// Only the flag changes here, unlike Unity, which also calls OnEnable or OnDisable on the
        /// object's behaviours.
        /// </summary>
        public void SetActive(bool value) { mActiveSelf = value; }

        public static GameObject Find(string name)
        {
            foreach (GameObject gameObject in EngineHost.sceneObjects())
            {
                // Only exact names match in this stub, unlike Unity, which also accepts a path
                // such as a parent's name, a slash and a child's name.
                if (gameObject.name == name && gameObject.activeInHierarchy)
                {
                    return gameObject;
                }
            }
            return null;
        }

        private void attach(Component component)
        {
            component.mGameObject = this;
            mComponents.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType == typeof(Transform))
            {
                throw new ArgumentException("Cannot add a component of type " + componentType.FullName);
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            attach(component);
            if (mInScene)
            {
                component.onAddedToScene();
                if (component is MonoBehaviour behaviour)
                {
                    EngineHost.registerBehaviour(behaviour);
                }
            }
            return component;
        }

        internal void removeComponent(Component component) { mComponents.Remove(component); }

        internal int indexOfComponent(Component component) { return mComponents.IndexOf(component); }

        internal Component getComponentAt(int index) { return index >= 0 && index < mComponents.Count ? mComponents[index] : null; }

        internal List<Component> componentList() { return mComponents; }

        public T GetComponent<T>()
        {
            foreach (Component component in mComponents)
            {
                if (component is T found && !component.mDestroyed)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in mComponents)
            {
                if (type.IsInstanceOfType(component) && !component.mDestroyed)
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            collect(result, false, true);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            collect(result, true, includeInactive);
            return result.Count > 0 ? result[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            collect(result, true, includeInactive);
            return result.ToArray();
        }

        /// <summary>
        /// Depth first, self before children; inactive objects are skipped unless asked for.
        /// </summary>
        private void collect<T>(List<T> result, bool recursive, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component component in mComponents)
            {
                if (component is T found && !component.mDestroyed)
                {
                    result.Add(found);
                }
            }
            if (recursive)
            {
                foreach (Transform child in mTransform.childList())
                {
                    child.gameObject.collect(result, true, includeInactive);
                }
            }
        }

        internal GameObject cloneHierarchy(List<MonoBehaviour> createdBehaviours)
        {
            GameObject copy = new GameObject(name, true);
            copy.layer = layer;
            copy.mActiveSelf = mActiveSelf;
            copy.mTransform.copyPose(mTransform);
            foreach (Component component in mComponents)
            {
                if (component is Transform || component.mDestroyed)
                {
                    continue;
                }
                // A memberwise copy keeps every field and leaves references into the source
                // hierarchy pointing at the originals, unlike Unity, which copies only serialized
                // fields and remaps references inside the copied hierarchy to the new objects.
                Component clone = (Component)component.memberwiseCopy();
                copy.attach(clone);
                clone.onAddedToScene();
                if (clone is MonoBehaviour behaviour)
                {
                    behaviour.mStarted = false;
                    behaviour.mAwoken = false;
                    createdBehaviours.Add(behaviour);
                }
            }
            foreach (Transform child in mTransform.childList())
            {
                GameObject childCopy = child.gameObject.cloneHierarchy(createdBehaviours);
                childCopy.mTransform.setParentRaw(copy.mTransform);
            }
            return copy;
        }

        internal override void destroyNow()
        {
            if (mDestroyed)
            {
                return;
            }
            base.destroyNow();
            foreach (Transform child in mTransform.childList().ToArray())
            {
                child.gameObject.destroyNow();
            }
            foreach (Component component in mComponents.ToArray())
            {
                component.markDestroyed();
            }
            mTransform.setParentRaw(null);
            EngineHost.unregisterObject(this);
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject { get { return mGameObject; } }

        public Transform transform { get { return mGameObject?.transform; } }

        public override string name
        {
            get { return (object)mGameObject != null ? mGameObject.name : base.name; }
            set { if ((object)mGameObject != null) { mGameObject.name = value; } else { base.name = value; } }
        }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }

        /// <summary>
        /// Called when the component joins a scene object (AddComponent, or a copy by Instantiate).
        /// </summary>
        internal virtual void onAddedToScene() { }

        internal virtual void markDestroyed() { mDestroyed = true; }

        internal override void destroyNow()
        {
            // Destroying a Transform is ignored silently here, while Unity logs an error for it.
            if (mDestroyed || this is Transform)
            {
                return;
            }
            markDestroyed();
            mGameObject?.removeComponent(this);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting it only stores the value, unlike Unity, which calls OnEnable or OnDisable when
        /// it changes.
        /// </summary>
        public bool enabled { get; set; } = true;

        public bool isActiveAndEnabled { get { return enabled && !mDestroyed && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken;
        internal bool mStarted;

        internal override void markDestroyed()
        {
            bool wasAlive = !mDestroyed;
            base.markDestroyed();
            if (wasAlive && mAwoken)
            {
                EngineHost.invoke(this, "OnDestroy");
            }
        }
    }

    public class ScriptableObject : Object
    {
    }
}

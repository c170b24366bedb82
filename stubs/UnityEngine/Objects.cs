// Stand-in for the Unity engine (UnityEngine), not rebuilt: objects, components, transforms and
// script timers, just as far as the game's scripts and the player in player/ use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // A destroyed object counts as null, as in the engine.
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool la = a, lb = b;
            return la && lb ? ReferenceEquals(a, b) : la == lb;
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Copy(original, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Copy(original, position, rotation);
        }

        public static void Destroy(Object obj)
        {
            if (obj) Engine.destroyQueue.Add(obj);
        }

        static T Copy<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
        {
            var root = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            foreach (var go in root.Tree())
            {
                // MemberwiseClone copies every field, serialized or not, and lists or arrays whose
                // elements are not Objects stay shared with the original. Unity's Instantiate
                // copies only serialized fields, and each copy gets its own storage.
                map[go] = (Object)go.MemberwiseClone();
                foreach (var c in go.components) map[c] = (Object)c.MemberwiseClone();
            }
            foreach (var copy in map.Values) Remap(copy, map);
            var top = (GameObject)map[root];
            top.name = root.name + "(Clone)";
            top.transform.parent = null;
            top.transform.position = position ?? root.transform.position;
            top.transform.rotation = rotation ?? root.transform.rotation;
            foreach (var go in top.Tree()) Engine.Add(go);
            if (!Engine.loading) Engine.Activate(top);
            return (T)map[original];
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // Fields that point inside the copied tree are pointed at the copies.
        static void Remap(Object copy, Dictionary<Object, Object> map)
        {
            if (!fieldCache.TryGetValue(copy.GetType(), out var fields))
            {
                var list = new List<FieldInfo>();
                for (var t = copy.GetType(); t != typeof(object); t = t.BaseType)
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
                fieldCache[copy.GetType()] = fields = list.ToArray();
            }
            foreach (var f in fields)
            {
                var value = f.GetValue(copy);
                if (value is Object o)
                {
                    f.SetValue(copy, map.TryGetValue(o, out var m) ? m : o);
                }
                else if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                {
                    var b = (Array)a.Clone();
                    for (int i = 0; i < b.Length; i++)
                        if (b.GetValue(i) is Object e && map.TryGetValue(e, out var m)) b.SetValue(m, i);
                    f.SetValue(copy, b);
                }
                else if (value is IList l && f.FieldType.IsGenericType && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
                {
                    var b = (IList)Activator.CreateInstance(f.FieldType);
                    foreach (var e in l) b.Add(e is Object eo && map.TryGetValue(eo, out var m) ? m : e);
                    f.SetValue(copy, b);
                }
            }
            copy.destroyed = false;
            if (copy is GameObject g) g.asset = false;
            if (copy is MonoBehaviour mb) mb.awoken = mb.started = mb.live = false;
        }
    }

    public class MissingReferenceException : Exception
    {
        public MissingReferenceException(string message) : base(message) { }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool asset;
        internal Transform t;
        public string tag = "Untagged";

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            t = new Transform { gameObject = this };
            components.Add(t);
            Engine.Add(this);
        }

        public Transform transform
        {
            get
            {
                if (destroyed) throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
                return t;
            }
        }

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !destroyed && (t.parent == null || t.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (asset || Engine.loading) return;
            if (!was && activeInHierarchy) Engine.Activate(this);
            if (was && !activeInHierarchy) Engine.Deactivate(this);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T { gameObject = this };
            components.Add(c);
            if (!asset && !Engine.loading && activeInHierarchy) Engine.Activate(this);
            return c;
        }

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (var child in t.children)
                foreach (var go in child.gameObject.Tree())
                    yield return go;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectField;

        public GameObject gameObject
        {
            get => gameObjectField;
            // In this stub the name is copied only once, so a later rename of the GameObject does
            // not reach the component. For example, Copy adds "(Clone)" after the components are
            // cloned, and their names keep the old text. In Unity, a component's name always reads
            // and writes its GameObject's name.
            internal set { gameObjectField = value; name = value.name; }
        }

        public Transform transform => gameObjectField.transform;

        public string tag
        {
            get => gameObjectField.tag;
            set => gameObjectField.tag = value;
        }

        public bool CompareTag(string tag) => gameObjectField.tag == tag;

        public T GetComponent<T>() => gameObjectField.GetComponent<T>();

        public T[] GetComponentsInChildren<T>()
        {
            return gameObjectField.Tree().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public class Behaviour : Component
    {
        bool enabledField = true;

        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy)
                {
                    mb.live = value;
                    Engine.Send(mb, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;

        public void Invoke(string methodName, float time) => Engine.AddTimer(this, methodName, time, -1);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddTimer(this, methodName, time, repeatRate);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.timers.RemoveAll(t => t.owner == this && t.method == methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // This stub does not check whether the GameObject is active. Unity logs an error and
            // does not start a coroutine on an inactive GameObject.
            var c = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(c);
            Engine.Step(c);
            return c;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal double due;
        internal int frame;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Transform : Component
    {
        internal Transform parentField;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        Quaternion localRotationField = Quaternion.identity;

        public Quaternion localRotation
        {
            get => localRotationField;
            set => localRotationField = value;
        }

        public Transform parent
        {
            get => parentField;
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                parentField?.children.Remove(this);
                parentField = value;
                value?.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public Vector3 position
        {
            get => parentField == null ? localPosition : parentField.position + parentField.rotation * localPosition;
            set => localPosition = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * (value - parentField.position);
        }

        public Quaternion rotation
        {
            get => parentField == null ? localRotationField : parentField.rotation * localRotationField;
            set => localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value;
        }

        public Vector3 localEulerAngles
        {
            get => localRotationField.eulerAngles;
            set => localRotationField = Quaternion.Euler(value.x, value.y, value.z);
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 right => rotation * Vector3.right;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 worldPosition)
        {
            if ((worldPosition - position).magnitude > 0f) rotation = Quaternion.LookRotation(worldPosition - position);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        /// <summary>
        /// This stub drops the item name. Unity keeps it as the label of the method's entry in the
        /// Inspector's context menu.
        /// </summary>
        public ContextMenu(string itemName) { }
    }
}

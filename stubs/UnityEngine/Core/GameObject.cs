// Stand-in for Unity's GameObject (engine host, not rebuilt): components, active flags, tags, layers, Find, messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tf;
        internal bool activeSelfFlag = true;
        internal bool isTemplate;
        internal SceneData sceneData;
        string tagName = "Untagged";
        public int layer;
        public bool isStatic;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Engine.BuildingTemplate) { }
        public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }
        internal GameObject(string name, bool template)
        {
            this.name = name;
            isTemplate = template;
            tf = new Transform();
            AttachRaw(tf);
            if (!template) { sceneData = SceneManager.ActiveData; Engine.Register(this); }
        }

        public Transform transform => tf;
        public GameObject gameObject => this;
        public string tag { get => tagName; set => tagName = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        public bool CompareTag(string tag) => tagName == tag;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeSelfFlag && !destroyed && (tf.parentTf == null || tf.parentTf.go.activeInHierarchy);
        public Scene scene => new Scene(sceneData);
        internal bool IsLive => !isTemplate && !destroyed;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            var before = Lifecycle.Snapshot(this);
            activeSelfFlag = value;
            Lifecycle.ApplyActivation(before);
        }

        internal void AttachRaw(Component c) { c.go = this; components.Add(c); }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return tf;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null && req != type && !req.IsAbstract) AddComponent(req);
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(tf)) return tf;
                var nt = (Transform)Activator.CreateInstance(type, true);
                tf.ReplaceWith(nt);
                return nt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            AttachRaw(c);
            Lifecycle.OnAdded(c);
            return c;
        }

        public Component GetComponent(Type type) { foreach (var c in components) if (type.IsInstanceOfType(c)) return c; return null; }
        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
        public Component GetComponent(string type) { foreach (var c in components) if (c.GetType().Name == type) return c; return null; }
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(type.IsInstanceOfType).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(components.OfType<T>()); }

        internal IEnumerable<GameObject> SelfAndDescendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (var ch in tf.children.ToArray())
                foreach (var g in ch.go.SelfAndDescendants(includeInactive)) yield return g;
        }
        IEnumerable<GameObject> SelfAndAncestors() { for (var t = tf; t != null; t = t.parentTf) yield return t.go; }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => SelfAndDescendants(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => SelfAndDescendants(includeInactive).SelectMany(g => g.components.Where(type.IsInstanceOfType)).ToArray();
        public T GetComponentInParent<T>() => SelfAndAncestors().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).FirstOrDefault();
        public Component GetComponentInParent(Type type) => SelfAndAncestors().Where(g => g.activeInHierarchy).SelectMany(g => g.components.Where(type.IsInstanceOfType)).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => SelfAndAncestors().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        bool Deliver(string methodName, object value)
        {
            bool found = false;
            foreach (var c in components.ToArray())
            {
                if (!(c is MonoBehaviour) || !IsAlive(c)) continue;
                var m = Lifecycle.FindMethod(c.GetType(), methodName, value == null ? -1 : 1);
                if (m == null) continue;
                found = true;
                Lifecycle.Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            }
            return found;
        }
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool found = false;
            foreach (var g in SelfAndDescendants(false).ToArray()) found |= g.Deliver(methodName, parameter);
            if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool found = false;
            foreach (var g in SelfAndAncestors().ToArray()) if (g.activeInHierarchy) found |= g.Deliver(methodName, value);
            if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
        }

        internal void MoveToScene(SceneData s) { foreach (var g in SelfAndDescendants(true)) g.sceneData = s; }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            if (rooted) parts = parts.Skip(1).ToArray();
            foreach (var g in Engine.LiveObjects())
            {
                if (g.name != parts[0] || !g.activeInHierarchy || (rooted && g.tf.parentTf != null)) continue;
                if (parts.Length == 1) return g;
                var t = g.tf.Find(string.Join("/", parts.Skip(1)));
                if (t != null && t.go.activeInHierarchy) return t.go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) => Engine.LiveObjects().FirstOrDefault(g => g.tagName == tag && g.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.LiveObjects().Where(g => g.tagName == tag && g.activeInHierarchy).ToArray();
    }
}

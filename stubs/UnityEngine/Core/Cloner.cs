// Stand-in for Unity's Instantiate (engine host, not rebuilt): deep copy of a hierarchy with serialized fields copied and references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engineAsm = typeof(Object).Assembly;
        static readonly Type[] stops = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static bool IsEngine(Type t) => t.Assembly == engineAsm;

        // Fields Unity would serialize: for the game's types public or [SerializeField] of a serializable type; for engine types all state.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out var r)) return r;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && !stops.Contains(t); t = t.BaseType)
                    foreach (var f in t.GetFields(Flags))
                    {
                        if (IsEngine(t)) { list.Add(f); continue; }
                        if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (IsSerializable(f.FieldType)) list.Add(f);
                    }
                return fieldCache[type] = list.ToArray();
            }
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            return IsSerializableClass(t);
        }

        // A plain class Unity would serialize inline (and create when the field is null): the game's [Serializable] classes
        // and the engine's data classes (Gradient, AnimationCurve, UnityEvent...).
        internal static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
            && (IsEngine(t) ? (t.IsSerializable || t.Namespace == "UnityEngine.Events" || t.Name == "Gradient" || t.Name == "AnimationCurve" || t.Name == "RectOffset")
                    && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                : t.IsSerializable && !t.IsGenericType && t.Assembly != typeof(object).Assembly);

        static object CloneValue(object v, Dictionary<object, Object> map, bool engine, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsValueType || v is string) return v;
            if (v is Delegate) return null;
            if (depth > 8) return v;
            if (t.Namespace == "UnityEngine.Events") return Activator.CreateInstance(t, true);
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map, engine, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CloneValue(e, map, engine, depth + 1));
                return nl;
            }
            if (IsSerializableClass(t))
            {
                var n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (var f in bt.GetFields(Flags))
                    {
                        bool eng = IsEngine(bt);
                        if (!eng && (f.IsNotSerialized || f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || !IsSerializable(f.FieldType))) continue;
                        f.SetValue(n, CloneValue(f.GetValue(v), map, eng, depth + 1));
                    }
                return n;
            }
            if (engine && v is IEnumerable && t.IsGenericType)
            {
                var ctor = t.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsAssignableFrom(t));
                if (ctor != null) return ctor.Invoke(new[] { v });
            }
            return v;
        }

        internal static void CopyFields(object src, object dst, Dictionary<object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CloneValue(f.GetValue(src), map, IsEngine(f.DeclaringType), 0));
        }

        static GameObject CloneTree(GameObject s, Dictionary<object, Object> map)
        {
            var g = new GameObject(s.name, true) { tag = s.tag, layer = s.layer, isStatic = s.isStatic };
            g.activeSelfFlag = s.activeSelfFlag;
            map[s] = g;
            if (s.transform.GetType() != typeof(Transform)) g.tf.ReplaceWith((Transform)Activator.CreateInstance(s.transform.GetType(), true));
            g.tf.CopyLocal(s.tf);
            map[s.tf] = g.tf;
            foreach (var c in s.components)
            {
                if (c is Transform) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                g.AttachRaw(nc);
                map[c] = nc;
            }
            foreach (var ch in s.tf.children)
            {
                var nch = CloneTree(ch.go, map);
                nch.tf.parentTf = g.tf;
                g.tf.children.Add(nch.tf);
            }
            return g;
        }

        // Makes a built (template) hierarchy live in a scene and runs Awake/OnEnable once the whole hierarchy is wired.
        internal static void Promote(GameObject root, SceneData scene)
        {
            foreach (var g in root.SelfAndDescendants(true)) { g.isTemplate = false; g.sceneData = scene; Engine.Register(g); }
            Lifecycle.Activate(root);
        }

        internal static GameObject Copy(GameObject original)
        {
            var map = new Dictionary<object, Object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(original, map);
            foreach (var kv in map.ToArray())
                if (kv.Key is Component c) CopyFields(c, kv.Value, map);
            return root;
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var a = original.CloneAsset();
                a.name = original.name + "(Clone)";
                return a;
            }
            var root = Copy(srcGo);
            root.name = srcGo.name + "(Clone)";
            if (srcGo.tf.parentTf != null && parent == null && position == null)
            {
                root.tf.localPosition = srcGo.tf.position; root.tf.localRotation = srcGo.tf.rotation; root.tf.localScale = srcGo.tf.lossyScale;
            }
            if (parent != null) root.tf.SetParent(parent, worldSpace && position == null);
            if (position != null) { root.tf.position = position.Value; root.tf.rotation = rotation.Value; }
            if (parent == null || !parent.go.isTemplate)
                Promote(root, parent != null ? parent.go.sceneData : SceneManagement.SceneManager.ActiveData);
            return original is Component oc ? root.components[srcGo.components.IndexOf(oc)] : root;
        }
    }
}

// Stand-in for Unity's Resources (engine host, not rebuilt): text files as TextAssets, asset-list prefabs, blank art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Assembly engineAsm = typeof(Object).Assembly;

        static string Norm(string path) => (path ?? "").Replace('\\', '/').Trim().Trim('/');

        static string TextFile(string path)
        {
            var dir = Path.Combine(Engine.ResourcesPath, Path.GetDirectoryName(path) ?? "");
            var baseName = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            return Directory.EnumerateFiles(dir).Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), baseName, StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f).FirstOrDefault();
        }

        // Engine art: any Object type of the engine assembly that is not a GameObject, component, TextAsset or ScriptableObject.
        internal static bool IsBlankAssetType(Type t) =>
            typeof(Object).IsAssignableFrom(t) && t.Assembly == engineAsm && t != typeof(Object) && !typeof(GameObject).IsAssignableFrom(t)
            && !typeof(Component).IsAssignableFrom(t) && !typeof(TextAsset).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t);

        // A blank asset of the requested type: made with its parameterless constructor (a Texture2D is expected to be a uniform mid-grey).
        internal static Object Blank(Type t, string name)
        {
            if (t.IsAbstract)
                t = engineAsm.GetTypes().Where(x => t.IsAssignableFrom(x) && !x.IsAbstract).OrderBy(x => x.Name.StartsWith(t.Name) ? 0 : 1).ThenBy(x => x.Name).FirstOrDefault();
            if (t == null) return null;
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            var o = ctor != null ? (Object)ctor.Invoke(null) : (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            o.name = name;
            return o;
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Norm(path);
            var type = systemTypeInstance ?? typeof(Object);
            string key = type.FullName + "|" + path;
            if (cache.TryGetValue(key, out var hit) && Object.IsAlive(hit)) return hit;
            Object result = null;
            if (type.IsAssignableFrom(typeof(TextAsset)) && TextFile(path) is string file) result = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            else if (type == typeof(RuntimeAnimatorController) && TextFile(path) is string ctl) result = RuntimeAnimatorController.Parse(File.ReadAllText(ctl), Path.GetFileName(path));
            else if ((type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type)) && AssetList.Prefab(path) is GameObject p)
                result = type.IsAssignableFrom(typeof(GameObject)) ? p : p.GetComponent(type);
            else if (AssetList.FindAsset(path) is AssetList.Entry e && e.types.Count > 0 && (engineAsm.GetType(e.types[0]) ?? engineAsm.GetType("UnityEngine." + e.types[0])) is Type at && type.IsAssignableFrom(at))
                result = AssetList.Fill(Blank(at, Path.GetFileName(path)), e);
            else if (IsBlankAssetType(type)) result = Blank(type, Path.GetFileName(path));
            if (result != null && !(result is Component)) cache[key] = result;
            return result;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = Norm(path);
            var names = new List<string>();
            var dir = Path.Combine(Engine.ResourcesPath, path);
            if (Directory.Exists(dir))
                names.AddRange(Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f)
                    .Select(f => Path.ChangeExtension(Path.GetRelativePath(Engine.ResourcesPath, f), null).Replace('\\', '/')));
            string prefix = path.Length == 0 ? "" : path + "/";
            names.AddRange(AssetList.All("prefab").Concat(AssetList.All("asset")).Select(e => e.name).Where(n => !n.EndsWith("*")).Where(n => n.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)));
            var result = new List<Object>();
            foreach (var n in names.Distinct())
            {
                var o = LoadExisting(n, systemTypeInstance);
                if (o != null) result.Add(o);
            }
            return result.ToArray();
        }
        static Object LoadExisting(string path, Type type) => IsBlankAssetType(type) && AssetList.Find("asset", path) == null ? null : Load(path, type);

        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
        internal static void Reset() { cache.Clear(); AssetList.Reset(); }
    }
}

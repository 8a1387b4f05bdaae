// Stand-in for Unity's scene and prefab assets (engine host, not rebuilt): builds scenes and prefabs from Resources/Assets.txt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    // Format, one entry a line ('#' starts a comment line):
    //   scene <Name>: <Type> [<Type> ...] [<field>=<Prefab>[,<Prefab>...] ...]
    //   prefab <Name>: <Type> [<Type> ...] [<field>=<Prefab>[,<Prefab>...] ...]
    //   asset <Name>: <EngineAssetType> [<field>=<JSON> ...]   (a blank art asset Resources.Load finds under that name, even
    //                                             when loaded without a type; a Name ending in * matches every path it
    //                                             starts; field=JSON sets a plain field of it, e.g. an AnimationClip's events)
    // Types are component class names (simple or full), added in order to a root GameObject named after the last
    // segment of <Name>. field=Prefab sets that serialized field of the first root component having it to the named
    // prefab (its GameObject, or its component of the field's type; comma-separated for arrays and lists); for an art
    // field (AudioClip, Texture2D...) a blank asset of that name. field=+Prefab puts an instance of the prefab in as a child
    // of the root (an object of the scene or prefab itself, as Unity scenes hold more objects than one root) and sets the field
    // to it; a lone +Prefab token adds such a child without a field, and +Prefab@{"x":10,"y":0,"z":20} puts that child at
    // the local position given. A field of a plain type (number, bool, string, struct, serializable class, or arrays of them)
    // takes a JSON value without spaces, e.g. positions=[{"radius":40}].
    // <Type>.<field>=... sets the field of the first component of that type on the root or the children made so far (depth
    // first), and a value naming the entry itself is its own root: RodTutorial.scene=FishingScene in the FishingScene line
    // gives its tutorial's component the scene. layer=<Name> and tag=<Tag> set the root object's own layer and tag when no
    // root component has a field of that name.
    internal static class AssetList
    {
        internal sealed class Entry { public string kind, name; public List<string> types = new List<string>(); public List<(string field, string value)> fields = new List<(string, string)>(); }
        static List<Entry> entries;
        static string loadedFrom;
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        static List<Entry> Entries
        {
            get
            {
                var file = Path.Combine(Engine.ResourcesPath, "Assets.txt");
                if (entries != null && loadedFrom == file) return entries;
                loadedFrom = file;
                entries = new List<Entry>();
                if (!File.Exists(file)) return entries;
                foreach (var raw in File.ReadAllLines(file))
                {
                    var line = raw.Trim();
                    if (line.Length == 0 || line.StartsWith("#")) continue;
                    int colon = line.IndexOf(':'), sp = line.IndexOf(' ');
                    if (colon < 0 || sp < 0 || sp > colon) { Debug.LogWarning("Assets.txt: bad line: " + line); continue; }
                    var e = new Entry { kind = line.Substring(0, sp), name = line.Substring(sp + 1, colon - sp - 1).Trim() };
                    foreach (var tok in line.Substring(colon + 1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        int eq = tok.IndexOf('=');
                        if (eq > 0) e.fields.Add((tok.Substring(0, eq), tok.Substring(eq + 1))); else e.types.Add(tok);
                    }
                    entries.Add(e);
                }
                return entries;
            }
        }

        static IEnumerable<Entry> Scenes => Entries.Where(e => e.kind == "scene");
        internal static int SceneCount => Scenes.Count();
        internal static string SceneName(int index) => Scenes.ElementAtOrDefault(index)?.name;
        internal static int SceneIndex(string name)
        {
            int i = 0;
            foreach (var e in Scenes) { if (e.name == name || e.name.EndsWith("/" + name)) return i; i++; }
            return -1;
        }
        internal static Entry Find(string kind, string name) => Entries.FirstOrDefault(e => e.kind == kind && string.Equals(e.name, name, StringComparison.OrdinalIgnoreCase));
        internal static Entry FindAsset(string path) => Find("asset", path) ?? Entries.Where(e => e.kind == "asset" && e.name.EndsWith("*")
            && path.StartsWith(e.name.TrimEnd('*'), StringComparison.OrdinalIgnoreCase)).OrderByDescending(e => e.name.Length).FirstOrDefault();
        internal static IEnumerable<Entry> All(string kind) => Entries.Where(e => e.kind == kind);

        internal static Type ResolveType(string name, Type baseType = null)
        {
            baseType ??= typeof(Component);
            string key = baseType == typeof(Component) ? name : baseType.Name + ":" + name;
            lock (types)
            {
                if (types.TryGetValue(key, out var t)) return t;
                try { Assembly.Load("Assembly-CSharp"); } catch { }
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] ts;
                    try { ts = asm.GetTypes(); } catch (ReflectionTypeLoadException ex) { ts = ex.Types.Where(x => x != null).ToArray(); }
                    t = ts.FirstOrDefault(x => (x.FullName == name || x.Name == name) && baseType.IsAssignableFrom(x));
                    if (t != null) break;
                }
                if (t == null) Debug.LogError("Assets.txt: unknown " + baseType.Name + " type " + name);
                return types[key] = t;
            }
        }

        // The prefab template named in the asset list (built once; templates get no lifecycle and are not found by Find).
        internal static GameObject Prefab(string name)
        {
            if (prefabs.TryGetValue(name, out var g)) return g;
            var e = Find("prefab", name);
            if (e == null) return null;
            return prefabs[name] = BuildTemplate(e);
        }

        internal static GameObject Build(string sceneName, SceneData scene)
        {
            var e = Scenes.FirstOrDefault(x => x.name == sceneName) ?? Scenes.FirstOrDefault(x => x.name.EndsWith("/" + sceneName));
            if (e == null) return null;
            var root = BuildTemplate(e);
            uint sceneId = 0;
            foreach (var ni in root.GetComponentsInChildren<Networking.NetworkIdentity>(true)) ni.sceneId = ++sceneId;
            Cloner.Promote(root, scene);
            return root;
        }

        static GameObject BuildTemplate(Entry e)
        {
            bool was = Engine.BuildingTemplate;
            Engine.BuildingTemplate = true;
            try
            {
                var root = new GameObject(e.name.Substring(e.name.LastIndexOf('/') + 1), true);
                foreach (var tn in e.types)
                {
                    if (tn.StartsWith("+"))
                    {
                        int at = tn.IndexOf('@');
                        var child = (GameObject)PrefabAs(at < 0 ? tn : tn.Substring(0, at), typeof(GameObject), root, e.name);
                        if (at > 0 && child != null) child.tf.localPosition = System.Text.Json.JsonSerializer.Deserialize<Vector3>(tn.Substring(at + 1), Json);
                        continue;
                    }
                    var t = ResolveType(tn);
                    if (t != null) root.AddComponent(t);
                }
                foreach (var (field, value) in e.fields) SetField(root, field, value, e.name);
                FillPlaceholders(root);
                return root;
            }
            finally { Engine.BuildingTemplate = was; }
        }

        static FieldInfo FieldOf(Type t, string name)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }

        static object PrefabAs(string name, Type t, GameObject root, string self)
        {
            bool child = name.StartsWith("+");
            if (child) name = name.Substring(1);
            var p = name == self ? root : Prefab(name);
            if (child && p != null) { p = Cloner.Copy(p); p.tf.SetParent(root.tf, false); }
            if (p == null && Resources.IsBlankAssetType(t)) return Resources.Load(name, t);
            if (p == null) { Debug.LogError("Assets.txt: unknown prefab " + name); return null; }
            return t == typeof(GameObject) || t == typeof(Object) ? p : (object)p.GetComponent(t);
        }

        static void SetField(GameObject root, string field, string value, string self)
        {
            int dot = field.IndexOf('.');
            string type = dot > 0 ? field.Substring(0, dot) : null;
            field = field.Substring(dot + 1);
            foreach (var c in type == null ? root.components : root.SelfAndDescendants(true).SelectMany(g => g.components).Where(c => c.GetType().Name == type).ToList())
            {
                var f = FieldOf(c.GetType(), field);
                if (f == null) continue;
                var ft = f.FieldType;
                var et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : ft;
                if (!typeof(Object).IsAssignableFrom(et))
                {
                    try { f.SetValue(c, System.Text.Json.JsonSerializer.Deserialize(value, ft, Json)); }
                    catch (Exception ex) { Debug.LogError("Assets.txt: bad value for " + field + " on " + root.name + ": " + ex.Message); }
                    return;
                }
                var names = value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (ft.IsArray)
                {
                    var a = Array.CreateInstance(ft.GetElementType(), names.Length);
                    for (int i = 0; i < names.Length; i++) a.SetValue(PrefabAs(names[i], ft.GetElementType(), root, self), i);
                    f.SetValue(c, a);
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                {
                    var l = (IList)Activator.CreateInstance(ft);
                    foreach (var n in names) l.Add(PrefabAs(n, ft.GetGenericArguments()[0], root, self));
                    f.SetValue(c, l);
                }
                else f.SetValue(c, PrefabAs(value, ft, root, self));
                return;
            }
            if (field == "layer") root.layer = LayerMask.NameToLayer(value);
            else if (field == "tag") root.tag = value;
            else Debug.LogError("Assets.txt: no field " + field + " on " + root.name);
        }
        // A blank asset of an asset line, with the plain fields the line gives it.
        internal static Object Fill(Object asset, Entry e)
        {
            foreach (var (field, value) in e.fields)
            {
                var f = FieldOf(asset.GetType(), field);
                if (f != null) f.SetValue(asset, System.Text.Json.JsonSerializer.Deserialize(value, f.FieldType, Json));
                else Debug.LogError("Assets.txt: no field " + field + " on " + e.name);
            }
            return asset;
        }
        static readonly System.Text.Json.JsonSerializerOptions Json = new System.Text.Json.JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true };

        static bool IsPlaceholderComponent(Type t) =>
            typeof(Component).IsAssignableFrom(t) && Cloner.IsEngine(t) && !t.IsAbstract && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour)
            && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        // Still-empty serialized fields of the game's root components: GameObject and engine component fields get a blank
        // child object named after the field, null arrays and lists become empty, engine art assets get blank assets,
        // null strings become "" and null serializable classes a new instance (as Unity's deserialization leaves them).
        static void FillPlaceholders(GameObject root)
        {
            foreach (var c in root.components.ToArray())
            {
                if (Cloner.IsEngine(c.GetType())) continue;
                foreach (var f in Cloner.SerializedFields(c.GetType()))
                {
                    var ft = f.FieldType;
                    var v = f.GetValue(c);
                    if (v is Object o ? Object.IsAlive(o) : v != null) continue;
                    if (ft == typeof(GameObject)) f.SetValue(c, Placeholder(root, f.Name, null));
                    else if (IsPlaceholderComponent(ft))
                    {
                        var ph = Placeholder(root, f.Name, ft);
                        f.SetValue(c, ph.GetComponent(ft));
                    }
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                    else if (Resources.IsBlankAssetType(ft)) f.SetValue(c, Resources.Blank(ft, f.Name));
                    else if (ft == typeof(string)) f.SetValue(c, "");
                    else if (Cloner.IsSerializableClass(ft)) f.SetValue(c, Activator.CreateInstance(ft, true));
                }
            }
        }

        static GameObject Placeholder(GameObject root, string name, Type component)
        {
            var g = new GameObject(name, true);
            g.tf.SetParent(root.tf, false);
            bool ui = root.tf is RectTransform || (component != null && (component.Namespace == "UnityEngine.UI" || component.Namespace == "UnityEngine.EventSystems"));
            if (ui) g.AddComponent<RectTransform>();
            if (component != null) g.AddComponent(component);
            return g;
        }

        internal static void Reset() { prefabs.Clear(); entries = null; }
    }
}

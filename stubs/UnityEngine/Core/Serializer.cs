// Stands in for the Unity engine's serializer and asset loading: serializer defaults and placeholders for what the
// missing scenes and assets would hold, Instantiate's copy of a hierarchy, and Resources data read from JSON files.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    static class Serializer
    {
        // A prefab being filled: its placeholders become children of the root so copies get their own.
        class Template
        {
            public GameObject root;
            public readonly Dictionary<Type, Component> perType = new Dictionary<Type, Component>();
        }

        const BindingFlags k_Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_Serialized = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        static readonly Dictionary<Type, Object> s_Blanks = new Dictionary<Type, Object>();
        static readonly Dictionary<Type, Component> s_ScenePlaceholders = new Dictionary<Type, Component>();
        static int s_Depth;

        internal static void Clear() { s_Assets.Clear(); s_Blanks.Clear(); s_ScenePlaceholders.Clear(); }

        static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }
        static bool IsCoreBase(Type t) { return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(object) || t == typeof(ValueType); }
        static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
        static bool IsUserSerializable(Type t)
        {
            return !IsEngine(t) && !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !t.IsAbstract && !IsList(t) && !(t.Namespace ?? "").StartsWith("System")
                && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, k_Fields);
                if (f != null) return f;
            }
            throw new MissingFieldException(type.FullName, name);
        }

        // Unity's rule: public or [SerializeField], not static/readonly/[NonSerialized], of a type the serializer keeps.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] result;
            if (s_Serialized.TryGetValue(type, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsEngine(t) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(k_Fields))
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Keeps(f.FieldType))
                        list.Add(f);
            return s_Serialized[type] = list.ToArray();
        }

        static bool Keeps(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && KeepsElement(t.GetElementType());
            if (IsList(t)) return KeepsElement(t.GetGenericArguments()[0]);
            return KeepsElement(t);
        }
        static bool KeepsElement(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
                || (IsEngine(t) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t)) || IsUserSerializable(t);
        }

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        #region Defaults and placeholders

        internal static void FillDefaults(object obj) { Fill(obj, null, 0); }
        internal static void FillScene(Component c) { Fill(c, s_ScenePlaceholders, 0); }

        static void Fill(object obj, object ctx, int depth)
        {
            if (obj == null || depth > 8) return;
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                Type ft = f.FieldType;
                object v = f.GetValue(obj);
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    // Unity leaves an unassigned object reference null; when a scene or prefab
                    // context is given, this stub fills it with a placeholder object instead,
                    // while FillDefaults, which passes no context, leaves it null as Unity would.
                    if (v == null && ctx != null) f.SetValue(obj, Placeholder(ft, ctx, f.Name));
                    continue;
                }
                if (v == null)
                {
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (IsList(ft)) v = Activator.CreateInstance(ft);
                    else if ((IsUserSerializable(ft) && depth < 8) || ft == typeof(AnimationCurve) || ft == typeof(Gradient)) v = New(ft);
                    else continue;
                    f.SetValue(obj, v);
                }
                if (IsUserSerializable(ft)) { Fill(v, ctx, depth + 1); if (ft.IsValueType) f.SetValue(obj, v); }
                else if (v is IList list && (ft.IsArray ? IsUserSerializable(ft.GetElementType()) : IsList(ft) && IsUserSerializable(ft.GetGenericArguments()[0])))
                    for (int i = 0; i < list.Count; i++) { object e = list[i] ?? New(ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0]); Fill(e, ctx, depth + 1); list[i] = e; }
            }
        }

        // A field named "...Prefab..." holds an asset: it gets a blank prefab, not an object of the scene.
        // An abstract UI graphic type gets an Image.
        static Object Placeholder(Type t, object ctx, string field)
        {
            if (s_Depth > 6) return null;
            if (t.IsAbstract && typeof(Component).IsAssignableFrom(t))
            {
                if (!t.IsAssignableFrom(typeof(UI.Image))) return null;
                t = typeof(UI.Image);
            }
            if (field.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 && (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) && !typeof(Transform).IsAssignableFrom(t))
                ctx = null;
            s_Depth++;
            try
            {
                Template tpl = ctx as Template;
                Dictionary<Type, Component> scene = ctx as Dictionary<Type, Component>;
                if (t == typeof(GameObject) || typeof(Transform).IsAssignableFrom(t))
                {
                    GameObject go;
                    if (tpl != null) { go = MakeTemplate(PlaceholderName(t), null); go.transform.SetParent(tpl.root.transform, false); }
                    else if (scene != null) go = new GameObject(PlaceholderName(t));
                    else go = (GameObject)BlankTemplate(typeof(GameObject));
                    return t == typeof(GameObject) ? (Object)go : go.transform;
                }
                if (typeof(Component).IsAssignableFrom(t))
                {
                    if (tpl != null)
                    {
                        Component c;
                        if (tpl.perType.TryGetValue(t, out c)) return c;
                        c = tpl.root.GetComponentsInChildren<Component>(true).FirstOrDefault(t.IsInstanceOfType);
                        if (c != null) return tpl.perType[t] = c;
                        GameObject go = MakeTemplate(PlaceholderName(t), null);
                        go.transform.SetParent(tpl.root.transform, false);
                        Engine.s_MakingTemplate++;
                        try { c = go.AddComponent(t); } finally { Engine.s_MakingTemplate--; }
                        tpl.perType[t] = c;
                        Fill(c, tpl, 0);
                        return c;
                    }
                    if (scene != null)
                    {
                        Component c;
                        // The engine's own components (texts, images, buttons...) hold a view's state: one per field.
                        if (IsEngine(t) && t != typeof(Camera))
                            return new GameObject(PlaceholderName(t)).AddComponent(t);
                        if (scene.TryGetValue(t, out c) && c) return c;
                        c = Engine.FindAll(t, true).FirstOrDefault() as Component;
                        if (c == null) c = new GameObject(PlaceholderName(t)).AddComponent(t);
                        return scene[t] = c;
                    }
                    return BlankTemplate(t);
                }
                if (typeof(ScriptableObject).IsAssignableFrom(t)) return BlankTemplate(t);
                return NewBlank(t, PlaceholderName(t));
            }
            finally { s_Depth--; }
        }

        static string PlaceholderName(Type t) { return "(placeholder) " + t.Name; }

        // One blank prefab per component type, one blank instance per ScriptableObject type (shared, as assets are).
        static Object BlankTemplate(Type t)
        {
            Object o;
            if (!s_Blanks.TryGetValue(t, out o)) s_Blanks[t] = o = NewBlank(t, PlaceholderName(t));
            return o;
        }

        // A prefab template for a GameObject or component type, else a new asset with the serializer's defaults.
        static Object NewBlank(Type t, string name)
        {
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                GameObject go = MakeTemplate(name, t == typeof(GameObject) ? null : t);
                return t == typeof(GameObject) ? (Object)go : go.GetComponent(t);
            }
            if (t.IsAbstract) return null;
            Object o = (Object)New(t);
            o.name = name;
            // The string context is neither a template nor a scene map, so Placeholder gives this
            // asset's object references blank objects, shared per type for GameObjects, components
            // and ScriptableObjects, where Unity would leave them null.
            Fill(o, "asset", 0);
            return o;
        }

        // A prefab template: not in any scene, no callbacks; Instantiate copies it.
        static GameObject MakeTemplate(string name, Type component)
        {
            Engine.s_MakingTemplate++;
            try
            {
                GameObject go = new GameObject(name);
                if (component != null)
                {
                    go.AddComponent(component);
                    Template tpl = new Template { root = go };
                    foreach (Component c in go.m_Components.ToArray()) Fill(c, tpl, 0);
                }
                return go;
            }
            finally { Engine.s_MakingTemplate--; }
        }

        #endregion

        #region Instantiate

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                // An object outside any hierarchy, such as a ScriptableObject, is copied by
                // MemberwiseClone and then every one of its fields, so no constructor runs and
                // unserialized fields carry over; Unity copies such an object through its
                // serializer, so those fields keep their constructor values.
                Object clone = (Object)s_Clone.Invoke(original, null);
                clone.m_InstanceID = Object.NewId();
                clone.m_Destroyed = false;
                CopyFields(original, clone, map, clone.GetType(), true);
                clone.name = original.name + "(Clone)";
                return clone;
            }
            GameObject copy;
            Engine.BeginSuspend();
            try
            {
                copy = CloneTree(src, map, null);
                foreach (KeyValuePair<Object, Object> kv in map.ToArray())
                    if (kv.Key is Component) CopyFields(kv.Key, kv.Value, map, kv.Key.GetType(), false);
                copy.name = src.name + "(Clone)";
                Transform t = copy.transform;
                t.m_LocalPosition = src.transform.position;
                t.m_LocalRotation = src.transform.rotation;
                t.m_LocalScale = src.transform.lossyScale;
                if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            }
            finally { Engine.EndSuspend(false); }
            return map[original];
        }

        static readonly MethodInfo s_Clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, Transform parent)
        {
            GameObject go = new GameObject(src.name);
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            Transform t = go.transform, st = src.transform;
            map[st] = t;
            t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
            if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component n = (Component)New(c.GetType());
                n.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)n).m_Enabled = b.m_Enabled;
                go.m_Components.Add(n);
                map[c] = n;
                Engine.ComponentAdded(n);
            }
            foreach (Transform ch in st.m_Children) if (!ch.m_Destroyed) CloneTree(ch.gameObject, map, t);
            return go;
        }

        // Engine types: every field; scripts: the serialized fields (the rest keeps the constructor's values, as in Unity).
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, Type type, bool all)
        {
            for (Type t = type; t != null && !IsCoreBase(t); t = t.BaseType)
            {
                IEnumerable<FieldInfo> fields = IsEngine(t) ? t.GetFields(k_Fields) : all ? t.GetFields(k_Fields) : SerializedFields(t).Where(f => f.DeclaringType == t);
                foreach (FieldInfo f in fields)
                    if (!f.IsInitOnly || IsEngine(t)) f.SetValue(to, Copy(f.GetValue(from), map, 0));
            }
        }

        static object Copy(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) { Object r; return map.TryGetValue(o, out r) ? r : o; }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t == typeof(decimal)) return v;
            if (v is Delegate d)
            {
                Delegate result = null;
                foreach (Delegate part in d.GetInvocationList())
                {
                    Object r;
                    Delegate p = part.Target is Object to && map.TryGetValue(to, out r) ? Delegate.CreateDelegate(part.GetType(), r, part.Method) : part;
                    result = Delegate.Combine(result, p);
                }
                return result;
            }
            if (depth > 10) return v;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (IsList(t))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) n.Add(Copy(e, map, depth + 1));
                return n;
            }
            if (IsEngine(t) || IsUserSerializable(t))
            {
                if (t.IsValueType && IsEngine(t)) return v;
                object n = t.IsValueType ? v : New(t);
                for (Type b = t; b != null && b != typeof(object) && b != typeof(ValueType); b = b.BaseType)
                    foreach (FieldInfo f in IsEngine(b) ? b.GetFields(k_Fields) : SerializedFields(b).Where(x => x.DeclaringType == b))
                        f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
                return n;
            }
            if (v is IEnumerable && t.IsGenericType)
                try { return Activator.CreateInstance(t, v); } catch (Exception) { }
            return v;
        }

        #endregion

        #region Resources

        /// <summary>
        /// Resources are read as JSON files from a Resources folder beside the program, where Unity
        /// loads assets that were packed into the build from Resources folders.
        /// </summary>
        static string ResourcesDir { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        internal static IEnumerable<string> ListAssets(string path)
        {
            string dir = Path.Combine(ResourcesDir, path);
            if (!Directory.Exists(dir)) return new string[0];
            return Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Path.GetRelativePath(ResourcesDir, f).Replace('\\', '/')).Select(f => f.Substring(0, f.Length - 5));
        }

        internal static Object LoadAsset(string path, Type type)
        {
            string key = path + "|" + type.FullName;
            Object result;
            if (s_Assets.TryGetValue(key, out result) && result) return result;
            string file = Path.Combine(ResourcesDir, path + ".json");
            bool prefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (!File.Exists(file)) result = NewBlank(type, Path.GetFileName(path));
            else if (prefab)
            {
                GameObject root = LoadPrefab(JObject.Parse(File.ReadAllText(file)));
                result = type == typeof(GameObject) ? (Object)root : root.GetComponent(type);
            }
            else
            {
                result = (Object)New(type);
                Populate(result, JObject.Parse(File.ReadAllText(file)), null);
                Fill(result, "asset", 0);
            }
            if (result != null) result.name = Path.GetFileName(path);
            s_Assets[key] = result;
            return result;
        }

        static GameObject LoadPrefab(JObject json)
        {
            Engine.s_MakingTemplate++;
            try
            {
                List<KeyValuePair<Component, JObject>> fields = new List<KeyValuePair<Component, JObject>>();
                GameObject root = BuildNode(json, null, fields);
                Template tpl = new Template { root = root };
                foreach (KeyValuePair<Component, JObject> kv in fields) Populate(kv.Key, kv.Value, tpl);
                foreach (KeyValuePair<Component, JObject> kv in fields) Fill(kv.Key, tpl, 0);
                return root;
            }
            finally { Engine.s_MakingTemplate--; }
        }

        static GameObject BuildNode(JObject json, Transform parent, List<KeyValuePair<Component, JObject>> fields)
        {
            GameObject go = new GameObject((string)json["name"] ?? "GameObject");
            go.m_ActiveSelf = (bool?)json["active"] ?? true;
            if (parent != null) go.transform.SetParent(parent, false);
            if (json["position"] is JArray p) go.transform.m_LocalPosition = new Vector3((float)p[0], (float)p[1], (float)p[2]);
            if (json["components"] is JArray comps)
                foreach (JObject c in comps)
                {
                    Type t = FindType((string)c["type"]);
                    if (t == null) { Debug.LogError("Prefab component type not found: " + c["type"]); continue; }
                    Component comp = go.GetComponent(t) ?? go.AddComponent(t);
                    if (c["fields"] is JObject f) fields.Add(new KeyValuePair<Component, JObject>(comp, f));
                }
            if (json["children"] is JArray children)
                foreach (JObject ch in children) BuildNode(ch, go.transform, fields);
            return go;
        }

        static Type FindType(string name)
        {
            if (name == null) return null;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = a.GetType(name);
                if (t != null) return t;
            }
            return null;
        }

        static void Populate(object target, JObject json, Template tpl)
        {
            foreach (JProperty p in json.Properties())
            {
                FieldInfo f;
                try { f = FindField(target.GetType(), p.Name); }
                catch (MissingFieldException) { Debug.LogWarning("No field " + p.Name + " in " + target.GetType().FullName); continue; }
                f.SetValue(target, Convert(p.Value, f.FieldType, tpl));
            }
        }

        static object Convert(JToken tok, Type t, Template tpl)
        {
            if (tok == null || tok.Type == JTokenType.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (tok.Type == JTokenType.String) return LoadAsset((string)tok, t);
                JObject o = (JObject)tok;
                if (o["resource"] != null) return LoadAsset((string)o["resource"], t);
                if (o["path"] != null)
                {
                    if (tpl == null) return null;
                    string path = (string)o["path"];
                    Transform tr = path == "" ? tpl.root.transform : tpl.root.transform.Find(path);
                    if (tr == null) return null;
                    Type want = FindType((string)o["type"]) ?? t;
                    return want == typeof(GameObject) ? (object)tr.gameObject : tr.gameObject.GetComponent(want);
                }
                Object inline = typeof(ScriptableObject).IsAssignableFrom(t) || !typeof(Component).IsAssignableFrom(t) ? (Object)New(t) : null;
                if (inline != null) { Populate(inline, o, tpl); Fill(inline, "asset", 0); }
                return inline;
            }
            if (t.IsArray)
            {
                JArray arr = (JArray)tok;
                Array a = Array.CreateInstance(t.GetElementType(), arr.Count);
                for (int i = 0; i < arr.Count; i++) a.SetValue(Convert(arr[i], t.GetElementType(), tpl), i);
                return a;
            }
            if (IsList(t))
            {
                IList l = (IList)Activator.CreateInstance(t);
                foreach (JToken e in (JArray)tok) l.Add(Convert(e, t.GetGenericArguments()[0], tpl));
                return l;
            }
            if (IsUserSerializable(t) && tok is JObject jo)
            {
                object v = New(t);
                Populate(v, jo, tpl);
                return v;
            }
            return tok.ToObject(t);
        }

        #endregion
    }

    public static class JsonUtility
    {
        // Unity's rules: the serialized fields only; an object reference is written as its instance id.
        class Resolver : DefaultContractResolver
        {
            protected override List<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                IEnumerable<FieldInfo> fields = IsEngineValue(type) ? type.GetFields(BindingFlags.Instance | BindingFlags.Public) : Serializer.SerializedFields(type);
                List<JsonProperty> list = new List<JsonProperty>();
                foreach (FieldInfo f in fields)
                {
                    JsonProperty p = base.CreateProperty(f, memberSerialization);
                    p.Readable = p.Writable = true;
                    list.Add(p);
                }
                return list;
            }
            protected override JsonContract CreateContract(Type objectType)
            {
                JsonContract c = base.CreateContract(objectType);
                if (typeof(Object).IsAssignableFrom(objectType)) c.Converter = new ObjectConverter();
                return c;
            }
            static bool IsEngineValue(Type t) { return t.IsValueType && t.Assembly == typeof(Object).Assembly; }
        }

        class ObjectConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject(); writer.WritePropertyName("instanceID"); writer.WriteValue(((Object)value).GetInstanceID()); writer.WriteEndObject();
            }
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) { JToken.Load(reader); return null; }
        }

        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings { ContractResolver = new Resolver(), ObjectCreationHandling = ObjectCreationHandling.Replace };

        /// <summary>
        /// Unity's JsonUtility also has a one-argument ToJson and a FromJsonOverwrite method; this
        /// stub offers only ToJson with prettyPrint and FromJson.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);
        }
        /// <summary>
        /// Unity throws an ArgumentException when T derives from MonoBehaviour or ScriptableObject;
        /// this stub makes no such check before handing the type to Json.NET.
        /// </summary>
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, s_Settings); }
    }
}

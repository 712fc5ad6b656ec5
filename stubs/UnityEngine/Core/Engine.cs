// The engine's player loop (what Unity runs between the scripts): object lifetime, Awake/OnEnable/Start/Update/
// LateUpdate/OnDisable/OnDestroy, coroutines, Invoke timers, end-of-frame destroys, scenes. Also the control
// surface the host and the tests drive (Reset, RegisterScene, Step, RunFrames, SetField, log).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        class SceneEntry { public int index; public string name; public Action builder; }
        class Invocation { public MonoBehaviour target; public string method; public float due, rate; }
        class PendingDestroy { public Object obj; public float due; }

        /// <summary>
        /// Every frame advances the game clock by this fixed step, whereas Unity measures the real
        /// duration of each frame.
        /// </summary>
        public static float deltaTime = 1f / 30f;
        public static readonly List<string> log = new List<string>();

        static readonly List<SceneEntry> s_Scenes = new List<SceneEntry>();
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static List<GameObject> s_Deferred = new List<GameObject>();
        static SceneEntry s_PendingScene;
        static double s_TimeD;
        static bool s_InFrame, s_Loading, s_QuitSent;
        internal static int s_Suspend, s_MakingTemplate;
        internal static string s_SceneName;

        #region Control

        public static void Reset(string persistentDataPath, int seed = 0)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Awoken) CallMagic(mb, "OnDestroy");
            foreach (GameObject go in s_Objects)
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_Destroys.Clear();
            s_Deferred = new List<GameObject>();
            s_Suspend = 0; s_MakingTemplate = 0; s_PendingScene = null; s_SceneName = null;
            s_InFrame = false; s_Loading = false; s_QuitSent = false;
            Serializer.Clear();
            s_TimeD = 0; Time.s_Time = 0f; Time.s_UnscaledTime = 0f; Time.s_FrameCount = 0; Time.s_TimeScale = 1f;
            Application.s_PersistentDataPath = null;
            if (!string.IsNullOrEmpty(persistentDataPath))
            {
                Directory.CreateDirectory(persistentDataPath);
                Application.s_PersistentDataPath = persistentDataPath;
            }
            PlayerPrefs.Load();
            Random.InitState(seed);
            Application.quitRequested = false;
            Application.openedURLs.Clear();
            log.Clear();
        }

        public static void RegisterScene(int buildIndex, string name, Action builder)
        {
            s_Scenes.RemoveAll(s => s.index == buildIndex || s.name == name);
            s_Scenes.Add(new SceneEntry { index = buildIndex, name = name, builder = builder });
        }

        public static void SetField(object target, string fieldName, object value) { Serializer.FindField(target.GetType(), fieldName).SetValue(target, value); }
        public static T GetField<T>(object target, string fieldName) { return (T)Serializer.FindField(target.GetType(), fieldName).GetValue(target); }

        public static void RunFrames(int n) { for (int i = 0; i < n && !Application.quitRequested; i++) Step(); }
        public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / deltaTime - 1e-4)); }

        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (!mb.m_Destroyed && mb.m_Awoken && mb.gameObject.activeInHierarchy) CallMagic(mb, "OnApplicationPause", paused);
        }

        /// <summary>Releases a key (the Android back button is Escape): Input.GetKeyUp answers true for it during one frame.</summary>
        public static void ReleaseKey(KeyCode key)
        {
            Input.s_KeyUp = key;
            try { Step(); } finally { Input.s_KeyUp = null; }
        }

        public static void Step()
        {
            Time.s_FrameCount++;
            s_InFrame = true;
            try
            {
                for (int i = 0; i < 10 && RunStarts(); i++) { }
                // FixedUpdate runs exactly once per Step, just before Update. In Unity it runs on
                // its own fixed timestep, so a frame can call it zero, one or several times.
                foreach (string phase in new[] { "FixedUpdate", "Update" })
                    foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                        if (Runs(mb)) CallMagic(mb, phase);
                RunCoroutines(false);
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                    if (Runs(mb)) CallMagic(mb, "LateUpdate");
                RunInvokes();
                RunCoroutines(true);
                // Delayed and object-destroying calls are applied only after the end-of-frame
                // coroutines resume. Unity completes destruction before rendering, so in Unity a
                // routine waiting for WaitForEndOfFrame already sees those objects gone.
                RunDestroys();
            }
            finally { s_InFrame = false; }
            if (s_PendingScene != null) { SceneEntry s = s_PendingScene; s_PendingScene = null; LoadScene(s); }
            if (Application.quitRequested && !s_QuitSent)
            {
                s_QuitSent = true;
                PlayerPrefs.Save();
            }
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
            s_Objects.RemoveAll(go => go.m_Destroyed);
            s_TimeD += deltaTime * Time.s_TimeScale;
            Time.s_Time = (float)s_TimeD;
            // Unscaled time also grows by the fixed deltaTime each Step, not by wall-clock time as
            // in Unity.
            Time.s_UnscaledTime = (float)(Time.s_UnscaledTime + (double)deltaTime);
        }

        #endregion

        #region Magic methods

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            MethodInfo m;
            if (s_Methods.TryGetValue(key, out m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition && (m == null || mi.GetParameters().Length == 0)) m = mi;
            s_Methods[key] = m;
            return m;
        }

        internal static void CallMagic(MonoBehaviour target, string name, object arg = null)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 1 && arg == null && ps[0].ParameterType.IsValueType) return;
            try
            {
                if (m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, ps.Length == 0 ? null : new[] { arg }, null) is IEnumerator routine) StartCoroutine(target, routine, null);
            }
            catch (Exception e) { Debug.LogException(e); }
        }

        #endregion

        #region Lifetime

        internal static void Register(GameObject go)
        {
            if (s_MakingTemplate > 0) return;
            go.m_Live = true;
            s_Objects.Add(go);
            if (s_Suspend > 0) s_Deferred.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.gameObject;
            if (!go.m_Live) return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) s_Behaviours.Add(mb);
            if (s_Suspend > 0) return;
            Serializer.FillDefaults(c);
            if (mb != null && go.activeInHierarchy) { Awaken(mb); Enable(mb); }
        }

        internal static void BeginSuspend() { s_Suspend++; }

        internal static void EndSuspend(bool placeholders)
        {
            if (s_Suspend > 1) { s_Suspend--; return; }
            List<GameObject> done = new List<GameObject>();
            try
            {
                while (s_Deferred.Count > 0)
                {
                    List<GameObject> batch = s_Deferred;
                    s_Deferred = new List<GameObject>();
                    done.AddRange(batch);
                    if (placeholders)
                        foreach (GameObject go in batch)
                            foreach (Component c in go.m_Components.ToArray()) Serializer.FillScene(c);
                }
            }
            finally { s_Suspend = 0; }
            Activate(done);
        }

        static void Activate(List<GameObject> objects)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
                if (!go.m_Destroyed && go.activeInHierarchy)
                    foreach (Component c in go.m_Components) if (c is MonoBehaviour mb) list.Add(mb);
            foreach (MonoBehaviour mb in list) if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy) Awaken(mb);
            foreach (MonoBehaviour mb in list) if (!mb.m_Destroyed) Enable(mb);
        }

        static void Awaken(MonoBehaviour mb)
        {
            if (mb.m_Awoken) return;
            mb.m_Awoken = true;
            CallMagic(mb, "Awake");
        }

        static void Enable(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || mb.m_Enabled2 || !mb.m_Awoken || !mb.isActiveAndEnabled) return;
            mb.m_Enabled2 = true;
            CallMagic(mb, "OnEnable");
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.m_Enabled2) return;
            mb.m_Enabled2 = false;
            CallMagic(mb, "OnDisable");
        }

        static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform t in go.transform.m_Children.ToArray()) if (t.gameObject.m_ActiveSelf) Subtree(t.gameObject, into);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (!go.m_Live || go.m_Destroyed || s_Suspend > 0) return;
            List<GameObject> objs = new List<GameObject>();
            Subtree(go, objs);
            if (active) { Activate(objs); return; }
            foreach (GameObject o in objs)
                foreach (Component c in o.m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed)
                    {
                        StopCoroutines(mb, co => true);
                        Disable(mb);
                    }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !b.gameObject.m_Live || mb.m_Destroyed || s_Suspend > 0) return;
            if (b.enabled) { if (b.gameObject.activeInHierarchy) { Awaken(mb); Enable(mb); } }
            else Disable(mb);
        }

        internal static void ParentChanged(Transform t, Transform old, bool wasActive)
        {
            GameObject go = t.gameObject;
            if (!go.m_Live || go.m_Destroyed || s_Suspend > 0) return;
            bool now = go.activeInHierarchy;
            if (now != wasActive) HierarchyActiveChanged(go, now);
            foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true))
                if (mb.m_Awoken) CallMagic(mb, "OnTransformParentChanged");
            foreach (Transform p in new[] { old, t.parent })
                if (p != null) foreach (Component c in p.gameObject.m_Components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_Awoken) CallMagic(mb, "OnTransformChildrenChanged");
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.m_KeepOnLoad = true;
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_Components.ToArray()) if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            s_Destroys.Add(new PendingDestroy { obj = obj, due = (float)(s_TimeD + Math.Max(0f, t)) });
        }

        static void RunDestroys()
        {
            for (int guard = 0; guard < 10; guard++)
            {
                List<PendingDestroy> due = s_Destroys.FindAll(d => d.due <= Time.s_Time + 1e-4f);
                if (due.Count == 0) return;
                s_Destroys.RemoveAll(d => due.Contains(d));
                foreach (PendingDestroy d in due) DestroyNow(d.obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                Transform p = go.transform.m_Parent;
                DestroyTree(go);
                if (p != null) p.m_Children.RemoveAll(t => ReferenceEquals(t, go.transform));
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
            else if (obj is Component c)
            {
                EndComponent(c);
                c.gameObject.m_Components.RemoveAll(x => ReferenceEquals(x, c));
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            if (go.m_Destroyed) return;
            foreach (Component c in go.m_Components.ToArray()) EndComponent(c);
            go.m_Destroyed = true;
            foreach (Transform t in go.transform.m_Children.ToArray()) DestroyTree(t.gameObject);
        }

        static void EndComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb && c.gameObject.m_Live)
            {
                StopCoroutines(mb, co => true);
                CancelInvoke(mb);
                Disable(mb);
                if (mb.m_Awoken) CallMagic(mb, "OnDestroy");
            }
            c.m_Destroyed = true;
        }

        #endregion

        #region Coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!mb.gameObject.m_Live || !mb.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = mb, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(co); return; }
                if (co.m_Done) return;
                if (!more)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                co.m_Frame = Time.s_FrameCount;
                if (y is WaitForSeconds w) co.m_Until = Time.s_Time + w.m_Seconds;
                return;
            }
        }

        static void Finish(Coroutine co) { co.m_Done = true; s_Coroutines.Remove(co); }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                bool ready;
                if (co.m_Wait is WaitForEndOfFrame) ready = endOfFrame;
                else if (endOfFrame) ready = false;
                else if (co.m_Wait is Coroutine other) ready = other.m_Done;
                else if (co.m_Wait is WaitForSeconds) ready = Time.s_Time + 1e-4f >= co.m_Until;
                else ready = Time.s_FrameCount > co.m_Frame;
                if (ready) Advance(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
                if (co.m_Owner == (object)mb && match(co)) Finish(co);
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float rate)
        {
            if (FindMethod(mb.GetType(), method) == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + method + " couldn't be called."); return; }
            s_Invokes.Add(new Invocation { target = mb, method = method, due = Time.s_Time + time, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour mb) { s_Invokes.RemoveAll(i => i.target == (object)mb); }

        static void RunInvokes()
        {
            foreach (Invocation i in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(i)) continue;
                if (i.target.m_Destroyed) { s_Invokes.Remove(i); continue; }
                if (i.due > Time.s_Time + 1e-4f) continue;
                if (i.rate < 0f) s_Invokes.Remove(i);
                else i.due += Math.Max(i.rate, 1e-3f);
                CallMagic(i.target, i.method);
            }
        }

        #endregion

        #region Scenes

        internal static void RequestScene(string name, int index)
        {
            SceneEntry s = s_Scenes.Find(e => name != null ? e.name == name : e.index == index);
            if (s == null) { Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings"); return; }
            // When called outside Step, the scene is built at once, before the call returns. Unity
            // always completes SceneManager.LoadScene in the next frame.
            if (s_InFrame || s_Loading) s_PendingScene = s;
            else LoadScene(s);
        }

        static void LoadScene(SceneEntry s)
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (!go.m_Destroyed && go.transform.m_Parent == null && !go.m_KeepOnLoad) DestroyNow(go);
            s_Objects.RemoveAll(go => go.m_Destroyed);
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
            s_SceneName = s.name;
            s_Loading = true;
            try
            {
                BeginSuspend();
                try { s.builder(); }
                catch (Exception e) { Debug.LogException(e); }
                finally { EndSuspend(true); }
            }
            finally { s_Loading = false; }
        }

        #endregion

        static bool RunStarts()
        {
            bool any = false;
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || mb.m_Started || !mb.m_Awoken || !mb.isActiveAndEnabled) continue;
                mb.m_Started = true;
                any = true;
                CallMagic(mb, "Start");
            }
            return any;
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.m_Started && mb.m_Enabled && mb.gameObject.activeInHierarchy;
        }
    }
}

// Part of the Unity engine stand-in: the player loop (frames, lifecycle, Destroy, Invoke, scene loads) the host program drives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        public static float FrameTime { get; set; } = 1f / 30f;

        public static string PersistentDataPath { get; set; } =
            string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH"))
                ? Path.Combine(Path.GetTempPath(), "game-player")
                : Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");

        public static string StreamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        private static readonly List<GameObject> s_Roots = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Enabled = new List<MonoBehaviour>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static readonly List<(string scene, LoadSceneMode mode, AsyncOperation op)> s_PendingLoads = new List<(string, LoadSceneMode, AsyncOperation)>();
        private static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        private static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        internal static string s_ActiveScene = "";
        internal static bool s_InEndOfFrame;

        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public MethodInfo Method;
            public double Due;
            public float Rate;
            public bool Cancelled;
        }

        // ---- the public host API

        public static IEnumerable<GameObject> RootObjects
        {
            get
            {
                var list = new List<GameObject>();
                foreach (GameObject go in s_Roots)
                    if (!go.m_Destroyed && !go.m_AssetFlag) list.Add(go);
                return list;
            }
        }

        public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++) Step();
        }

        private static readonly List<System.Threading.Tasks.Task> s_IO = new List<System.Threading.Tasks.Task>();

        // Network work in flight (a web request): while some is, a frame takes up to its real time
        // waiting for it, as a frame on the device would, so simulated time does not outrun the network.
        public static void TrackIO(System.Threading.Tasks.Task task) { lock (s_IO) s_IO.Add(task); }

        private static void AwaitIO()
        {
            System.Threading.Tasks.Task[] pending;
            lock (s_IO) { s_IO.RemoveAll(t => t.IsCompleted); pending = s_IO.ToArray(); }
            if (pending.Length > 0) System.Threading.Tasks.Task.WaitAll(pending, TimeSpan.FromSeconds(FrameTime));
        }

        // One frame, in Unity's order.
        public static void Step()
        {
            AwaitIO();
            Time.Advance(FrameTime);
            AndroidDevice.DeliverMessages();
            foreach (MonoBehaviour mb in s_Enabled.ToArray())
                if (mb.m_EnableState && mb.Msg.FixedUpdate != null && EnsureStarted(mb)) Call(mb, mb.Msg.FixedUpdate, null);
            StepTriggers();
            foreach (MonoBehaviour mb in s_Enabled.ToArray())
                EnsureStarted(mb);
            foreach (MonoBehaviour mb in s_Enabled.ToArray())
                if (mb.m_EnableState && mb.Msg.Update != null && EnsureStarted(mb)) Call(mb, mb.Msg.Update, null);
            Coroutine.RunPhase(false);
            RunInvokes();
            foreach (MonoBehaviour mb in s_Enabled.ToArray())
                if (mb.m_EnableState && mb.Msg.LateUpdate != null && EnsureStarted(mb)) Call(mb, mb.Msg.LateUpdate, null);
            s_InEndOfFrame = true;
            try { Coroutine.RunPhase(true); }
            finally { s_InEndOfFrame = false; }
            ProcessDestroys();
            ProcessSceneLoads();
            ProcessDestroys();
            Input.EndFrame();
        }

        public static void Reset()
        {
            s_Contacts.Clear();
            foreach (GameObject go in new List<GameObject>(s_Roots)) DestroyNow(go);
            s_Roots.Clear();
            s_Enabled.Clear();
            s_PendingDestroy.Clear();
            s_PendingLoads.Clear();
            s_Invokes.Clear();
            Coroutine.Clear();
            Time.Reset();
            AndroidDevice.Reset();
            s_ActiveScene = "";
        }

        // OnApplicationPause(paused) / OnApplicationQuit to every enabled script, as the device would send them.
        public static void SendApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in s_Enabled.ToArray())
                if (mb.m_EnableState && mb.Msg.OnApplicationPause != null) Call(mb, mb.Msg.OnApplicationPause, new object[] { paused });
        }

        public static void SendApplicationQuit()
        {
            foreach (MonoBehaviour mb in s_Enabled.ToArray())
                if (mb.m_EnableState && mb.Msg.OnApplicationQuit != null) Call(mb, mb.Msg.OnApplicationQuit, null);
        }

        // ---- calls into game code: an exception is logged, like Unity, and the loop goes on

        internal static object Call(MonoBehaviour mb, MethodInfo mi, object[] args)
        {
            try { return mi.Invoke(mb, args); }
            catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
            catch (Exception e) { LogException(e); }
            return null;
        }

        internal static void LogException(Exception e)
        {
            // Unity's form: "Type: message" and the game's frames (the reflection frames of the call are left out).
            var lines = new List<string> { e.GetType().FullName + ": " + e.Message };
            foreach (string frame in (e.StackTrace ?? "").Split('\n'))
            {
                if (frame.Contains("System.Reflection.") || frame.Contains("InvokeStub_")) break;
                if (frame.Trim().Length > 0) lines.Add(frame.TrimEnd('\r'));
            }
            Console.Out.WriteLine(string.Join(Environment.NewLine, lines));
        }

        private static bool EnsureStarted(MonoBehaviour mb)
        {
            if (!mb.m_EnableState) return false;
            if (mb.m_Started) return true;
            mb.m_Started = true;
            if (mb.Msg.Start != null && Call(mb, mb.Msg.Start, null) is System.Collections.IEnumerator routine && mb.m_GameObject.IsActiveLive)
                Coroutine.Start(mb, routine, null);
            return mb.m_EnableState;
        }

        // ---- roots

        internal static void AddRoot(GameObject go)
        {
            if (!go.m_AssetFlag && !go.m_Destroyed && !s_Roots.Contains(go)) s_Roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go) { s_Roots.Remove(go); }

        internal static void MoveRootLast(GameObject go)
        {
            if (s_Roots.Remove(go)) s_Roots.Add(go);
        }

        internal static IEnumerable<GameObject> LiveActiveGameObjects()
        {
            var list = new List<GameObject>();
            void Walk(GameObject go)
            {
                if (go.m_Destroyed || !go.m_ActiveSelf) return;
                list.Add(go);
                foreach (Transform child in go.m_Transform.m_Children) Walk(child.m_GameObject);
            }
            foreach (GameObject root in RootObjects) Walk(root);
            return list;
        }

        internal static IEnumerable<Object> LiveActiveObjects(Type type)
        {
            foreach (GameObject go in LiveActiveGameObjects())
            {
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        // ---- activation: Awake/OnEnable when an object becomes active in the scene, OnDisable when it stops

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool now = go.IsActiveLive;
            if (now == wasActive) return;
            if (now) Activate(go); else Deactivate(go);
        }

        private static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.IsActiveLive) return;
                ActivateComponent(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (go.IsActiveLive && child.m_GameObject.m_ActiveSelf && ReferenceEquals(child.m_Parent, go.m_Transform)) Activate(child.m_GameObject);
        }

        internal static void ActivateComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                if (mb.Msg.Awake != null) Call(mb, mb.Msg.Awake, null);
            }
            if (c is Behaviour b && b.m_Enabled && !b.m_EnableState && !b.m_Destroyed && b.m_GameObject.IsActiveLive) Enable(b);
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is Behaviour b && b.m_EnableState) Disable(b);
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
                if (child.m_GameObject.m_ActiveSelf) Deactivate(child.m_GameObject);
        }

        private static void Enable(Behaviour b)
        {
            b.m_EnableState = true;
            if (b is MonoBehaviour mb)
            {
                s_Enabled.Add(mb);
                if (mb.Msg.OnEnable != null) Call(mb, mb.Msg.OnEnable, null);
            }
        }

        private static void Disable(Behaviour b)
        {
            b.m_EnableState = false;
            if (b is MonoBehaviour mb)
            {
                s_Enabled.Remove(mb);
                if (mb.Msg.OnDisable != null) Call(mb, mb.Msg.OnDisable, null);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if ((object)b.m_GameObject == null || !b.m_GameObject.IsActiveLive || b.m_Destroyed) return;
            if (b.m_Enabled && !b.m_EnableState) ActivateComponent(b);
            else if (!b.m_Enabled && b.m_EnableState) Disable(b);
        }

        // An Instantiate copy, built as an asset, joins the scene (or the parent) and wakes up.
        internal static void GoLive(GameObject root, Transform parent, bool worldPositionStays)
        {
            void Clear(GameObject go)
            {
                go.m_AssetFlag = false;
                foreach (Transform child in go.m_Transform.m_Children) Clear(child.m_GameObject);
            }
            Clear(root);
            root.m_Transform.AttachTo(parent, worldPositionStays);
            if (root.IsActiveLive) Activate(root);
        }

        // ---- Destroy

        internal static void QueueDestroy(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed || obj.m_DestroyQueued) return;
            obj.m_DestroyQueued = true;
            s_PendingDestroy.Add(obj);
        }

        internal static void ProcessDestroys()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object[] batch = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.m_Destroyed) return;
            obj.m_DestroyQueued = false;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Component c) DestroyComponent(c);
            else obj.m_Destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            if (go.IsActiveLive) Deactivate(go);
            var all = new List<GameObject>();
            void Collect(GameObject g)
            {
                all.Add(g);
                foreach (Transform child in g.m_Transform.m_Children.ToArray()) Collect(child.m_GameObject);
            }
            Collect(go);
            foreach (GameObject g in all)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed && mb.Msg.OnDestroy != null) Call(mb, mb.Msg.OnDestroy, null);
            if (go.m_Destroyed) return;
            Transform t = go.m_Transform;
            if ((object)t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else s_Roots.Remove(go);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    if (c is MonoBehaviour mb) Forget(mb);
                }
                g.m_Destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is Behaviour b && b.m_EnableState) Disable(b);
            if (c is MonoBehaviour mb)
            {
                if (mb.m_Awoken && !mb.m_Destroyed && mb.Msg.OnDestroy != null) Call(mb, mb.Msg.OnDestroy, null);
                Forget(mb);
            }
            c.m_Destroyed = true;
            c.m_GameObject?.m_Components.Remove(c);
        }

        private static void Forget(MonoBehaviour mb)
        {
            mb.m_EnableState = false;
            s_Enabled.Remove(mb);
            mb.StopAllCoroutines();
            CancelInvokes(mb, null);
        }

        // ---- Invoke

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            MethodInfo mi = MonoBehaviour.Messages.Find(owner.GetType(), methodName);
            if (mi == null) { Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called."); return; }
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = mi, Due = Time.s_Time + time, Rate = repeatRate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string methodName)
        {
            foreach (InvokeEntry e in s_Invokes)
                if (ReferenceEquals(e.Owner, owner) && (methodName == null || e.Method.Name == methodName)) e.Cancelled = true;
        }

        private static void RunInvokes()
        {
            var due = s_Invokes.FindAll(e => !e.Cancelled && e.Due <= Time.s_Time + 1e-6);
            due.Sort((a, b) => a.Due.CompareTo(b.Due));
            foreach (InvokeEntry e in due)
            {
                if (e.Cancelled) continue;
                if (e.Owner.m_Destroyed) { e.Cancelled = true; continue; }
                if (e.Rate > 0f) e.Due += e.Rate; else e.Cancelled = true;
                Call(e.Owner, e.Method, null);
            }
            s_Invokes.RemoveAll(e => e.Cancelled);
        }

        // ---- scenes

        internal static AsyncOperation RequestSceneLoad(string sceneName, LoadSceneMode mode)
        {
            string key = null;
            if (sceneName != null && s_Scenes.ContainsKey(sceneName)) key = sceneName;
            else if (sceneName != null)
                foreach (string k in s_Scenes.Keys)
                    if (k.Substring(k.LastIndexOf('/') + 1) == sceneName) { key = k; break; }
            if (key == null)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation { m_IsDone = false };
            s_PendingLoads.Add((key, mode, op));
            return op;
        }

        private static void ProcessSceneLoads()
        {
            var loads = s_PendingLoads.ToArray();
            s_PendingLoads.Clear();
            foreach (var (scene, mode, op) in loads)
            {
                if (mode == LoadSceneMode.Single)
                {
                    foreach (GameObject root in new List<GameObject>(s_Roots))
                        if (!root.m_DontDestroyOnLoad) DestroyNow(root);
                    s_ActiveScene = scene;
                    Time.s_LevelLoad = Time.s_Time;
                }
                else if (s_ActiveScene.Length == 0) s_ActiveScene = scene;
                try { s_Scenes[scene](); }
                catch (Exception e) { LogException(e); }
                op.m_IsDone = true;
            }
        }
    }
}

// Stand-in for the Unity engine (not Unity's code): the player loop — world lists, messages, frames, coroutines, Invoke, destroys, scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();     // scene objects, creation order
        internal static readonly List<GameObject> assets = new List<GameObject>();      // prefab objects
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        static List<GameObject> heldObjects = new List<GameObject>();
        static List<MonoBehaviour> heldBehaviours = new List<MonoBehaviour>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static int hold, prefabDepth;
        internal static string pendingScene;
        internal static Scene activeScene;

        internal static double time, unscaledTime;
        internal static float deltaTime = 1f / 60f, unscaledDeltaTime = 1f / 60f, timeScale = 1f;
        internal static int frame;
        const double Eps = 1e-6;

        sealed class Invocation
        {
            internal MonoBehaviour target;
            internal string method;
            internal double at;
            internal float repeat;
            internal int frame;
            internal bool dead;
        }

        internal static void Clear()
        {
            foreach (GameObject g in objects) MarkDestroyed(g);
            foreach (GameObject g in assets) MarkDestroyed(g);
            objects.Clear(); assets.Clear(); behaviours.Clear(); routines.Clear(); invokes.Clear(); destroys.Clear();
            heldObjects.Clear(); heldBehaviours.Clear(); scenes.Clear();
            hold = prefabDepth = 0;
            pendingScene = null;
            activeScene = default;
            time = unscaledTime = 0;
            deltaTime = unscaledDeltaTime = 1f / 60f;
            timeScale = 1f;
            frame = 0;
        }

        static void MarkDestroyed(GameObject g)
        {
            g.m_Destroyed = true;
            foreach (Component c in g.m_Components) c.m_Destroyed = true;
        }

        // ---- creation and activation ----

        internal static void Register(GameObject g)
        {
            if (prefabDepth > 0)
            {
                g.m_IsAsset = true;
                assets.Add(g);
                return;
            }
            objects.Add(g);
            if (hold > 0)
            {
                g.m_Held = true;
                heldObjects.Add(g);
            }
        }

        internal static void Attach(GameObject g, Component c)
        {
            c.m_GameObject = g;
            g.m_Components.Add(c);
            if (c is Transform t) g.m_Transform = t;
            if (g.m_IsAsset || !(c is MonoBehaviour mb)) return;
            behaviours.Add(mb);
            if (g.m_Held) heldBehaviours.Add(mb);
            else if (g.activeInHierarchy) Awaken(mb);
        }

        internal static RectTransform MakeRect(GameObject g)
        {
            if (g.m_Transform is RectTransform have) return have;
            Transform old = g.m_Transform;
            var r = new RectTransform { m_Pos = old.m_Pos, m_Rot = old.m_Rot, m_Scale = old.m_Scale, m_Parent = old.m_Parent, m_GameObject = g };
            r.m_Children.AddRange(old.m_Children);
            foreach (Transform child in r.m_Children) child.m_Parent = r;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = r;
            g.m_Components[g.m_Components.IndexOf(old)] = r;
            g.m_Transform = r;
            old.m_Destroyed = true;
            return r;
        }

        static void Awaken(MonoBehaviour mb)
        {
            mb.m_Awoken = true;
            Send(mb, "Awake");
            if (!mb.m_Destroyed && mb.m_Enabled && !mb.m_EnableSent && mb.m_GameObject.activeInHierarchy)
            {
                mb.m_EnableSent = true;
                Send(mb, "OnEnable");
            }
        }

        // After a scene builder or an Instantiate: Awake/OnEnable for the new behaviours, in creation order.
        internal static void Release()
        {
            while (hold == 0 && (heldObjects.Count > 0 || heldBehaviours.Count > 0))
            {
                List<GameObject> gos = heldObjects;
                List<MonoBehaviour> mbs = heldBehaviours;
                heldObjects = new List<GameObject>();
                heldBehaviours = new List<MonoBehaviour>();
                foreach (GameObject g in gos) g.m_Held = false;
                foreach (MonoBehaviour mb in mbs)
                    if (!mb.m_Awoken && !mb.m_Destroyed && !mb.m_GameObject.m_Held && mb.m_GameObject.activeInHierarchy) Awaken(mb);
            }
        }

        internal static void HierarchyActiveChanged(GameObject g, bool now)
        {
            if (g.m_IsAsset || g.m_Held) return;
            var mbs = new List<MonoBehaviour>();
            CollectChanged(g, mbs);
            foreach (MonoBehaviour mb in mbs)
            {
                GameObject o = mb.m_GameObject;
                if (mb.m_Destroyed || o.m_Held || o.activeInHierarchy != now) continue;
                if (now)
                {
                    if (!mb.m_Awoken) Awaken(mb);
                    else if (mb.m_Enabled && !mb.m_EnableSent)
                    {
                        mb.m_EnableSent = true;
                        Send(mb, "OnEnable");
                    }
                }
                else
                {
                    if (mb.m_EnableSent)
                    {
                        mb.m_EnableSent = false;
                        Send(mb, "OnDisable");
                    }
                    StopAll(mb);
                }
            }
        }

        // The object itself and the descendants whose own flag is on (the others stay inactive either way).
        static void CollectChanged(GameObject g, List<MonoBehaviour> into)
        {
            foreach (Component c in g.m_Components)
                if (c is MonoBehaviour mb) into.Add(mb);
            foreach (Transform child in g.m_Transform.m_Children)
                if (child.m_GameObject.m_ActiveSelf) CollectChanged(child.m_GameObject, into);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            GameObject g = mb.m_GameObject;
            if (g == null || g.m_IsAsset || g.m_Held || !mb.m_Awoken || mb.m_Destroyed) return;
            bool on = mb.m_Enabled && g.activeInHierarchy;
            if (on && !mb.m_EnableSent)
            {
                mb.m_EnableSent = true;
                Send(mb, "OnEnable");
            }
            else if (!on && mb.m_EnableSent)
            {
                mb.m_EnableSent = false;
                Send(mb, "OnDisable");
            }
        }

        // ---- messages ----

        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // The runtime type first, then each base class; private methods count; the first found wins.
        internal static MethodInfo FindMethod(Type type, string name, Type stop)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            const BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (Type t = type; t != null && t != stop; t = t.BaseType)
                if ((m = t.GetMethod(name, flags, null, Type.EmptyTypes, null)) != null) break;
            methods[(type, name)] = m;
            return m;
        }

        internal static object Send(Object target, string name, Type stop = null)
        {
            MethodInfo m = FindMethod(target.GetType(), name, stop ?? typeof(MonoBehaviour));
            return m == null ? null : Call(target, m);
        }

        // A script's exception is logged and the frame goes on, as in Unity.
        static object Call(Object target, MethodInfo m)
        {
            try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e)
            {
                Debug.LogException(e, target);
                return null;
            }
        }

        // ---- the frame ----

        internal static void Frame()
        {
            frame++;
            unscaledDeltaTime = EngineHost.FrameDelta;
            deltaTime = unscaledDeltaTime * timeScale;
            Input.NextFrame();

            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.m_Started && mb.m_Awoken && Running(mb) && !Dying(mb))
                {
                    mb.m_Started = true;
                    if (Send(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
                }

            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.m_Started && Running(mb))
                {
                    // Only Update is called each frame. Unity also sends FixedUpdate and
                    // LateUpdate, which no behaviour receives in this stub.
                    MethodInfo update = FindMethod(mb.GetType(), "Update", typeof(MonoBehaviour));
                    if (update != null) Call(mb, update);
                }

            foreach (Coroutine c in routines.ToArray())
                if (!c.m_Done && frame >= c.m_ReadyFrame &&
                    (c.m_Wait == Coroutine.Wait.Frame || c.m_Wait == Coroutine.Wait.Seconds && time + Eps >= c.m_ResumeAt))
                    Run(c);

            RunInvokes();
            EngineHost.RaiseTweenStep(deltaTime);
            // Physics moves once per frame by the scaled frame delta, after Update, coroutines and
            // Invokes. Unity steps physics on a fixed timestep, zero or more times per frame,
            // before Update.
            try { Rigidbody.StepAll(deltaTime); }
            catch (Exception e) { Debug.LogException(e); }

            foreach (Coroutine c in routines.ToArray())
                if (!c.m_Done && c.m_Wait == Coroutine.Wait.EndOfFrame) Run(c);
            DestroyDue();
            if (pendingScene != null) LoadScene(pendingScene);
            Compact();
            time += deltaTime;
            unscaledTime += unscaledDeltaTime;
        }

        static bool Running(MonoBehaviour mb) =>
            !mb.m_Destroyed && mb.m_Enabled && !mb.m_GameObject.m_Held && mb.m_GameObject.activeInHierarchy;

        // Destroy(obj) asked for this object or one above it.
        static bool Dying(MonoBehaviour mb)
        {
            if (mb.m_DestroyQueued) return true;
            for (Transform t = mb.m_GameObject.m_Transform; t != null; t = t.m_Parent)
                if (t.m_GameObject.m_DestroyQueued) return true;
            return false;
        }

        static void Compact()
        {
            objects.RemoveAll(g => g.m_Destroyed);
            behaviours.RemoveAll(b => b.m_Destroyed);
            routines.RemoveAll(c => c.m_Done);
            invokes.RemoveAll(i => i.dead || i.target.m_Destroyed);
        }

        // ---- scenes ----

        // Destroys what is not kept, runs the builder, wakes the new objects, then raises sceneLoaded.
        internal static void LoadScene(string name)
        {
            pendingScene = null;
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject g in objects.ToArray())
                if (!g.m_Destroyed && g.m_Transform.m_Parent == null && !g.m_DontDestroy) DestroyTree(g);
            activeScene = new Scene(name);
            RenderSettings.ResetToDefaults();
            hold++;
            try { build(); }
            finally
            {
                hold--;
                Release();
            }
            SceneManager.RaiseLoaded(activeScene, LoadSceneMode.Single);
            DestroyDue();
            Compact();
        }

        // ---- destroy ----

        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj is null || obj.m_Destroyed) return;
            GameObject g = obj as GameObject ?? (obj as Component)?.m_GameObject;
            if (g != null && g.m_IsAsset)
            {
                Debug.LogError("Destroying assets is not permitted to avoid data loss.");
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError($"Can't destroy Transform component of '{g?.m_Name}'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            if (t <= 0f) obj.m_DestroyQueued = true;
            destroys.Add(new KeyValuePair<Object, double>(obj, time + Math.Max(t, 0f)));
        }

        static void DestroyDue()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<KeyValuePair<Object, double>> due = destroys.FindAll(d => time + Eps >= d.Value);
                if (due.Count == 0) return;
                destroys.RemoveAll(d => time + Eps >= d.Value);
                foreach (KeyValuePair<Object, double> d in due) DestroyNow(d.Key);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject g) DestroyTree(g);
            else if (o is Component c && c.m_GameObject != null)
            {
                if (c is MonoBehaviour mb) Farewell(new List<MonoBehaviour> { mb });
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else o.m_Destroyed = true;
        }

        static void DestroyTree(GameObject g)
        {
            if (g.m_Destroyed) return;
            var gos = new List<GameObject>();
            Subtree(g, gos);
            var mbs = new List<MonoBehaviour>();
            foreach (GameObject o in gos)
                foreach (Component c in o.m_Components)
                    if (c is MonoBehaviour mb) mbs.Add(mb);
            Farewell(mbs);
            g.m_Transform.m_Parent?.m_Children.Remove(g.m_Transform);
            foreach (GameObject o in gos) MarkDestroyed(o);
        }

        static void Subtree(GameObject g, List<GameObject> into)
        {
            into.Add(g);
            foreach (Transform child in g.m_Transform.m_Children) Subtree(child.m_GameObject, into);
        }

        // OnDisable for the enabled ones, then OnDestroy for the ones that woke; coroutines end.
        static void Farewell(List<MonoBehaviour> mbs)
        {
            foreach (MonoBehaviour mb in mbs)
                if (mb.m_EnableSent)
                {
                    mb.m_EnableSent = false;
                    Send(mb, "OnDisable");
                }
            foreach (MonoBehaviour mb in mbs)
            {
                StopAll(mb);
                if (mb.m_Awoken) Send(mb, "OnDestroy");
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner, m_Routine = routine };
            routines.Add(c);
            Run(c);
            return c;
        }

        // Steps the routine until it waits; a finished (or already finished) child lets the parent go on at once.
        static void Run(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Stop || c.m_Owner.m_Destroyed)
                {
                    Finish(c);
                    return;
                }
                bool more = false;
                object current = null;
                c.m_Running = true;
                try
                {
                    more = c.m_Routine.MoveNext();
                    if (more) current = c.m_Routine.Current;
                }
                catch (Exception e) { Debug.LogException(e, c.m_Owner); }
                c.m_Running = false;
                if (!more || c.m_Stop)
                {
                    Finish(c);
                    return;
                }
                c.m_ReadyFrame = frame + 1;
                Coroutine child = current as Coroutine;
                if (child == null && current is IEnumerator nested) child = StartRoutine(c.m_Owner, nested);
                switch (current)
                {
                    case WaitForSeconds w:
                        c.m_Wait = Coroutine.Wait.Seconds;
                        c.m_ResumeAt = time + w.m_Seconds;
                        return;
                    case WaitForEndOfFrame _:
                        c.m_Wait = Coroutine.Wait.EndOfFrame;
                        return;
                    default:
                        if (child == null)
                        {
                            c.m_Wait = Coroutine.Wait.Frame;
                            return;
                        }
                        if (child.m_Done) continue;
                        c.m_Wait = Coroutine.Wait.Child;
                        (child.m_Waiters ??= new List<Coroutine>()).Add(c);
                        return;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            if (c.m_Done) return;
            c.m_Done = true;
            if (c.m_Waiters == null) return;
            foreach (Coroutine w in c.m_Waiters.ToArray())
                if (!w.m_Done && w.m_Wait == Coroutine.Wait.Child) Run(w);
        }

        // Stopping the routine that is running ends it at its next yield.
        internal static void StopRoutine(Coroutine c)
        {
            c.m_Stop = true;
            if (!c.m_Running) Finish(c);
        }

        internal static void StopAll(MonoBehaviour mb)
        {
            List<Coroutine> mine = routines.FindAll(c => !c.m_Done && ReferenceEquals(c.m_Owner, mb));
            foreach (Coroutine c in mine) c.m_Stop = true;
            foreach (Coroutine c in mine)
                if (!c.m_Running) Finish(c);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat) =>
            invokes.Add(new Invocation { target = target, method = method, at = time + Math.Max(0f, delay), repeat = repeat, frame = frame });

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.dead || i.target.m_Destroyed || frame <= i.frame || time + Eps < i.at) continue;
                if (i.repeat > 0f) i.at += i.repeat;
                else i.dead = true;
                MethodInfo m = FindMethod(i.target.GetType(), i.method, typeof(MonoBehaviour));
                if (m == null) Debug.LogError($"Trying to Invoke method: {i.target.GetType().Name}.{i.method} couldn't be called.");
                else Call(i.target, m);
            }
        }
    }
}

// Stand-in for the Unity engine (UnityEngine): the host's frame loop, played by the example and the tests.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal static int assetScope;
        internal static bool inLoop;
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<(Object obj, double time)> delayed = new List<(Object, double)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();

        sealed class InvokeEntry { public MonoBehaviour owner; public string method; public double time; public float repeat; public bool cancelled; }
        sealed class Scope : IDisposable { bool done; public void Dispose() { if (!done) { done = true; assetScope--; } } }

        // Exceptions thrown by scripts' messages, invokes and coroutines (logged and collected, as Unity goes on after them).
        public static readonly List<Exception> Errors = new List<Exception>();
        public static event Action Cleared;
        internal static event Action FrameStarting;

        // GameObjects created inside this scope are assets (prefabs): outside the scene, never active, no messages.
        public static IDisposable Assets() { assetScope++; return new Scope(); }

        public static void Frame(float dt = 0.02f)
        {
            Time.Advance(dt);
            inLoop = true;
            try
            {
                try { FrameStarting?.Invoke(); } catch (Exception e) { Report(e); }
                foreach (var d in delayed.Where(d => d.time <= Time.timeExact + 1e-6).ToList()) { delayed.Remove(d); pendingDestroy.Add(d.obj); }
                Flush();
                var live = LiveBehaviours();
                StartAll(live);
                foreach (var b in live) if (b.live && !b.destroyed) b.Call("Update");
                Flush();
                RunInvokes();
                RunCoroutines();
                Flush();
                foreach (var b in live) if (b.live && !b.destroyed) b.Call("LateUpdate");
            }
            finally { inLoop = false; Flush(); }
            Input.EndFrame();
        }

        public static void FixedStep()
        {
            Time.BeginFixed();
            inLoop = true;
            try
            {
                var live = LiveBehaviours();
                StartAll(live);
                foreach (var b in live) if (b.live && !b.destroyed) b.Call("FixedUpdate");
                Flush();
                Rigidbody.StepAll(Time.fixedDeltaTime);
            }
            finally { inLoop = false; Time.EndFixed(); Flush(); }
        }

        // Plays frames of dt for that long, with fixed steps before each frame as their time comes due.
        public static void Play(float seconds, float dt = 0.02f)
        {
            int n = Math.Max(1, (int)Math.Round(seconds / dt));
            for (int i = 0; i < n; i++)
            {
                double target = Time.nextFrameTime(dt);
                while (Time.fixedTimeExact + Time.fixedDeltaTime <= target + 1e-6 && Time.timeScale > 0f) FixedStep();
                Frame(dt);
            }
        }

        public static void Clear()
        {
            inLoop = false;
            pendingDestroy.Clear();
            delayed.Clear();
            foreach (var g in GameObject.SceneObjects()) if (g.transform.parent == null) Object.DestroyNow(g);
            coroutines.Clear();
            invokes.Clear();
            Time.Reset();
            Random.Reset();
            Input.Reset();
            Screen.Reset();
            PlayerPrefs.DeleteAll();
            Resources.Reset();
            SceneManager.Reset();
            Application.Reset();
            Errors.Clear();
            Cleared?.Invoke();
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        static List<Behaviour> LiveBehaviours()
        {
            var list = new List<Behaviour>();
            foreach (var g in GameObject.SceneObjects())
                if (g.activeInHierarchy)
                    foreach (var c in g.components) if (c is Behaviour b && b.live) list.Add(b);
            return list;
        }

        static void StartAll(List<Behaviour> live)
        {
            foreach (var b in live)
                if (b.live && !b.destroyed && !b.started) { b.started = true; b.Call("Start"); }
            Flush();
        }

        static void Flush()
        {
            while (pendingDestroy.Count > 0)
            {
                var o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                Object.DestroyNow(o);
            }
        }

        internal static void DestroyLater(Object obj, double time) { delayed.Add((obj, time)); }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.timeExact + delay, repeat = repeat });
        }
        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (var e in invokes) if (e.owner == owner && (method == null || e.method == method)) e.cancelled = true;
            invokes.RemoveAll(e => e.cancelled);
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method) { return invokes.Any(e => e.owner == owner && (method == null || e.method == method)); }

        static void RunInvokes()
        {
            foreach (var e in invokes.ToList())
            {
                if (e.cancelled || e.time > Time.timeExact + 1e-6) continue;
                if (e.repeat > 0f) e.time += e.repeat; else { e.cancelled = true; invokes.Remove(e); }
                if (!e.owner.destroyed) e.owner.Call(e.method);
            }
            invokes.RemoveAll(e => e.cancelled || ReferenceEquals(e.owner, null) || e.owner.destroyed);
        }

        static void RunCoroutines()
        {
            // passes until nothing moves, so a coroutine waiting on one that just finished goes on in the same frame
            for (int pass = 0; pass < 100; pass++)
            {
                bool moved = false;
                foreach (var c in coroutines.ToList())
                    if (!c.done && !c.owner.destroyed && c.Ready()) { c.Step(); moved = true; }
                if (!moved) break;
            }
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in coroutines) if (c.owner == (object)owner && (match == null || match(c))) c.done = true;
            coroutines.RemoveAll(c => c.done);
        }
        internal static void StopCoroutinesOf(GameObject g)
        {
            foreach (var c in coroutines) if (c.owner.go == (object)g) c.done = true;
            coroutines.RemoveAll(c => c.done);
        }

        internal static void Forget(Behaviour b)
        {
            foreach (var c in coroutines) if (c.owner == (object)b) c.done = true;
            coroutines.RemoveAll(c => c.done);
            foreach (var e in invokes) if (e.owner == (object)b) e.cancelled = true;
            invokes.RemoveAll(e => e.cancelled);
        }
    }
}

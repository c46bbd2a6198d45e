// Stand-in for the Unity engine (UnityEngine): plain replacement so the game's scripts run without Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal string methodName;
        internal bool done;
        object wait;
        int resumeFrame;
        double resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal void Step()
        {
            if (done) return;
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception e) { EngineHost.Report(e); more = false; }
            if (!more || owner.destroyed) { done = true; return; }
            wait = routine.Current;
            resumeFrame = Time.frameCount + 1;
            if (wait is WaitForSeconds w) resumeTime = Time.timeExact + w.seconds;
            else if (wait is IEnumerator e && !(wait is CustomYieldInstruction)) wait = owner.StartCoroutine(e);
        }

        static readonly Dictionary<Type, PropertyInfo> waitProps = new Dictionary<Type, PropertyInfo>();

        internal bool Ready()
        {
            switch (wait)
            {
                case null: return Time.frameCount >= resumeFrame;
                case WaitForSeconds _: return Time.frameCount >= resumeFrame && Time.timeExact >= resumeTime - 1e-6;
                case Coroutine c: return c.done;
            }
            // Any other yielded object with a bool keepWaiting or isDone property is polled each
            // frame until it is done, whereas Unity waits a single frame for an object it does not
            // know.
            var type = wait.GetType();
            if (!waitProps.TryGetValue(type, out var p))
                waitProps[type] = p = type.GetProperty("keepWaiting") ?? type.GetProperty("isDone");
            if (p == null || p.PropertyType != typeof(bool)) return Time.frameCount >= resumeFrame;
            bool v = (bool)p.GetValue(wait);
            return p.Name == "keepWaiting" ? !v : v;
        }
    }
}

// Stand-in for the Unity engine (UnityEngine): plain replacement so the game's scripts run without Unity.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    // Time runs from Time.time while the state plays; a clip plays once and then stops.
    public class AnimationState
    {
        internal Animation owner;
        internal bool playing;
        float baseTime, startedAt;
        public string name;
        public AnimationClip clip;
        public float speed = 1f;

        public float length { get { return clip != null ? clip.length : 0f; } }

        public float time
        {
            get { return playing ? baseTime + (Time.time - startedAt) * speed : baseTime; }
            set { baseTime = value; startedAt = Time.time; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        internal bool running { get { return playing && (speed >= 0f ? time < length : time > 0f); } }

        internal AnimationState CopyFor(Animation a)
        {
            return new AnimationState { owner = a, name = name, clip = clip, speed = speed };
        }
    }

    public class Animation : Behaviour
    {
        List<AnimationState> states = new List<AnimationState>();
        public AnimationClip clip;

        List<AnimationState> States()
        {
            if (states.Count > 0 && states[0].owner != this) states = states.ConvertAll(s => s.CopyFor(this));
            return states;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            List<AnimationState> s = new List<AnimationState>(States());
            s.RemoveAll(x => x.name == newName);
            s.Add(new AnimationState { owner = this, name = newName, clip = clip });
            states = s;
        }

        public AnimationState this[string name] { get { return States().Find(s => s.name == name); } }

        public bool isPlaying { get { return isActiveAndEnabled && States().Exists(s => s.running); } }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && isActiveAndEnabled && s.running;
        }

        public bool Play()
        {
            if (clip == null) return false;
            if (this[clip.name] == null) AddClip(clip, clip.name);
            return Play(clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null || !isActiveAndEnabled) return false;
            foreach (AnimationState s in States()) s.playing = false;
            state.time = state.speed >= 0f ? 0f : state.length;
            state.playing = true;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in States()) { s.playing = false; s.time = 0f; }
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
        public float length;
        internal string name;
    }

    // States and their lengths come from the host (AddState); the first added state plays from the start.
    public class Animator : Behaviour
    {
        Dictionary<string, float> lengths = new Dictionary<string, float>();
        string current;
        float startNormalized, startTime;
        public float speed = 1f;

        public void AddState(string name, float length)
        {
            lengths = new Dictionary<string, float>(lengths) { [name] = length };
            if (current == null) { current = name; startNormalized = 0f; startTime = Time.time; }
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (!lengths.ContainsKey(stateName))
            {
                Debug.LogWarning("Animator.Play: state could not be found: " + stateName);
                return;
            }
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (current == stateName) return;
                normalizedTime = 0f;
            }
            current = stateName;
            startNormalized = normalizedTime;
            startTime = Time.time;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (current == null) return default(AnimatorStateInfo);
            float len = lengths[current];
            float n = startNormalized + (len > 0f ? (Time.time - startTime) * speed / len : 0f);
            return new AnimatorStateInfo { normalizedTime = n, length = len, name = current };
        }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    // Hermite curve through the keys, clamped outside them.
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            // Equal start and end times give an infinite or NaN slope here, and Evaluate then
            // gives NaN between the keys; Unity instead returns a curve with the single key
            // (timeStart, valueStart).
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0f;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 0; i + 1 < keys.Length; i++)
            {
                Keyframe a = keys[i], b = keys[i + 1];
                if (t > b.time) continue;
                float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
                    + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }
}

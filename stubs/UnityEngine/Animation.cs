// Stand-in for the Unity engine: legacy Animation with clips that have a length and events fired by SendMessage as game time passes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    [Serializable]
    public sealed class AnimationEvent
    {
        public string functionName = "";
        public float time;
        public string stringParameter = "";
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
        public AnimationEvent() { }
    }

    public sealed class AnimationClip : Object
    {
        [SerializeField] List<AnimationEvent> m_Events = new List<AnimationEvent>();
        /// <summary>
        /// Settable here, while Unity's AnimationClip.length is read-only.
        /// </summary>
        [field: SerializeField] public float length { get; set; } = 1f;
        [field: SerializeField] public WrapMode wrapMode { get; set; }
        [field: SerializeField] public float frameRate { get; set; } = 60f;
        /// <summary>
        /// Always true here, and setting it does nothing, unlike Unity.
        /// </summary>
        public bool legacy { get { return true; } set { } }
        /// <summary>
        /// True here only for a length of zero or less; in Unity it means the clip has no curves
        /// and no events.
        /// </summary>
        public bool empty { get { return length <= 0f; } }
        public AnimationEvent[] events { get { return m_Events.ToArray(); } set { m_Events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); } }
        public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
        public AnimationClip() { }
        public AnimationClip(string name, float length, params AnimationEvent[] events) { this.name = name; this.length = length; m_Events.AddRange(events); }
        public static AnimationEvent Event(string functionName, float time) { return new AnimationEvent { functionName = functionName, time = time }; }
    }

    public sealed class AnimationState
    {
        internal Animation owner;
        internal bool wasAtEnd;
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public WrapMode wrapMode { get; set; }
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float length { get { return clip == null ? 0f : clip.length; } }
        public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
        public float normalizedSpeed { get { return length > 0f ? speed / length : 0f; } set { speed = value * length; } }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        [SerializeField] AnimationClip m_Clip;
        [SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
        [SerializeField] List<string> m_ClipNames = new List<string>();
        [field: SerializeField] public bool playAutomatically { get; set; } = true;
        [field: SerializeField] public WrapMode wrapMode { get; set; }
        [field: SerializeField] public bool animatePhysics { get; set; }
        List<AnimationState> states;

        public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; if (value != null && GetState(value.name) == null) AddClip(value, value.name); } }

        List<AnimationState> States
        {
            get
            {
                if (states == null)
                {
                    states = new List<AnimationState>();
                    for (int i = 0; i < m_Clips.Count; i++)
                        if (m_Clips[i] != null) states.Add(NewState(m_Clips[i], i < m_ClipNames.Count && m_ClipNames[i] != null ? m_ClipNames[i] : m_Clips[i].name));
                    if (m_Clip != null && states.All(s => s.clip != m_Clip)) states.Insert(0, NewState(m_Clip, m_Clip.name));
                }
                return states;
            }
        }
        AnimationState NewState(AnimationClip c, string n) { return new AnimationState { owner = this, clip = c, name = n, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode }; }
        AnimationState GetState(string n) { return States.FirstOrDefault(s => s.name == n); }

        public AnimationState this[string name] { get { return GetState(name); } }
        public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }
        public int GetClipCount() { return States.Count; }
        public AnimationClip GetClip(string name) { return GetState(name)?.clip; }
        public bool isPlaying { get { return States.Any(s => s.enabled); } }
        public bool IsPlaying(string name) { var s = GetState(name); return s != null && s.enabled; }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            RemoveClip(newName);
            m_Clips.Add(clip);
            m_ClipNames.Add(newName);
            States.Add(NewState(clip, newName));
            if (m_Clip == null) m_Clip = clip;
        }
        public void RemoveClip(string clipName)
        {
            int i = m_ClipNames.IndexOf(clipName);
            if (i >= 0) { m_ClipNames.RemoveAt(i); m_Clips.RemoveAt(i); }
            States.RemoveAll(s => s.name == clipName);
        }
        public void RemoveClip(AnimationClip clip) { foreach (var s in States.Where(s => s.clip == clip).ToList()) RemoveClip(s.name); }

        public bool Play() { return m_Clip != null && Play(m_Clip.name); }
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            var s = GetState(animation);
            if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
            // The mode is ignored and every other state stops, whereas Unity's StopSameLayer stops
            // only states on the same layer.
            foreach (var o in States) if (o != s) { o.enabled = false; o.time = 0f; }
            if (!s.enabled || s.time >= s.length) s.time = 0f;
            s.enabled = true;
            s.weight = 1f;
            s.wasAtEnd = false;
            return true;
        }
        /// <summary>
        /// CrossFade plays the state at once and ignores fadeLength; Unity fades it in over that
        /// time.
        /// </summary>
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }
        public void Blend(string animation) { Blend(animation, 1f, 0.3f); }
        public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }
        /// <summary>
        /// The weight is set at once here and fadeLength is ignored; Unity blends towards it over
        /// time.
        /// </summary>
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            var s = GetState(animation);
            if (s == null) return;
            if (!s.enabled) { s.time = 0f; s.wasAtEnd = false; }
            s.enabled = true;
            s.weight = targetWeight;
        }
        /// <summary>
        /// Plays right away here; Unity starts a queued copy only after the current animation ends.
        /// </summary>
        public AnimationState PlayQueued(string animation) { Play(animation); return GetState(animation); }
        public AnimationState PlayQueued(string animation, QueueMode queue) { Play(animation); return GetState(animation); }
        public void Stop() { foreach (var s in States) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { var s = GetState(name); if (s != null) { s.enabled = false; s.time = 0f; } }
        public void Rewind() { foreach (var s in States) s.time = 0f; }
        public void Rewind(string name) { var s = GetState(name); if (s != null) s.time = 0f; }
        /// <summary>
        /// Does nothing here; Unity applies the current state of the animation to the object.
        /// </summary>
        public void Sample() { }

        internal override void EngineEnable() { if (playAutomatically && m_Clip != null && !isPlaying) Play(); }

        internal void Advance(float dt)
        {
            foreach (var s in States.ToArray())
            {
                if (!s.enabled || s.clip == null || destroyed) continue;
                float len = s.length, from = s.time, to = from + dt * s.speed;
                var mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
                if (len <= 0f) { FireEvents(s, from, 0f, true); s.enabled = false; continue; }
                if (mode == WrapMode.Loop)
                {
                    while (to >= len && s.enabled)
                    {
                        FireEvents(s, from, len, from <= 0f);
                        from = 0f; to -= len;
                        s.time = 0f;
                    }
                    if (!s.enabled) continue;
                    FireEvents(s, from, to, from <= 0f && to > 0f);
                    s.time = to;
                }
                else if (to >= len)
                {
                    if (!s.wasAtEnd) FireEvents(s, from, len, from <= 0f);
                    if (mode == WrapMode.ClampForever) { s.time = len; s.wasAtEnd = true; }
                    else { s.enabled = false; s.time = 0f; }
                }
                else
                {
                    FireEvents(s, from, to, from <= 0f && to > 0f);
                    s.time = to;
                }
            }
        }

        void FireEvents(AnimationState s, float from, float to, bool includeStart)
        {
            foreach (var e in s.clip.events.OrderBy(e => e.time))
            {
                if (!(e.time > from || (includeStart && e.time >= from)) || e.time > to) continue;
                if (destroyed || !gameObject.activeInHierarchy) return;
                if (string.IsNullOrEmpty(e.functionName)) continue;
                // The argument is the first parameter that is set; Unity picks it by the receiving
                // method's parameter type.
                object arg = e.objectReferenceParameter != null ? e.objectReferenceParameter
                    : !string.IsNullOrEmpty(e.stringParameter) ? e.stringParameter
                    : e.floatParameter != 0f ? e.floatParameter
                    : e.intParameter != 0 ? (object)e.intParameter : null;
                // No error is logged here when nothing receives the event, whereas Unity reports
                // an AnimationEvent with no receiver.
                gameObject.SendMessage(e.functionName, arg, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
        /// <summary>
        /// These methods do nothing here, unlike Unity's Animator, which drives its controller with
        /// them.
        /// </summary>
        public void Play(string stateName) { }
        public void SetTrigger(string name) { }
        public void SetBool(string name, bool value) { }
        public void SetFloat(string name, float value) { }
        public void SetInteger(string name, int value) { }
    }
}

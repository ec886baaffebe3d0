// Engine stand-in (UnityEngine): plain components (Camera, Animator, AudioSource, ParticleSystem) and AnimationCurve.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour { }

    public sealed class Animator : Behaviour
    {
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        /// <summary>
        /// Any name is stored, and no animator controller reads it. Unity warns when the parameter
        /// does not exist and drives state transitions from the value.
        /// </summary>
        public void SetBool(string name, bool value) => bools[name] = value;
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0 };
    }

    // Plays nothing; isPlaying follows Play/Stop and the clip's length (unscaled time) unless looping.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1f;
        public bool loop;
        bool playing;
        double startedAt;
        public bool isPlaying
        {
            get
            {
                if (playing && !loop && clip != null && clip.length > 0 && pitch != 0 && Time.unscaledD - startedAt >= clip.length / Math.Abs(pitch)) playing = false;
                return playing;
            }
        }
        public void Play() { if (clip == null) return; playing = true; startedAt = Time.unscaledD; }
        public void Stop() { playing = false; }
    }

    [Serializable]
    public struct MinMaxCurve
    {
        /// <summary>
        /// Only the constant mode exists here; Unity's MinMaxCurve also has curve and
        /// random-between modes.
        /// </summary>
        public float constant;
        public MinMaxCurve(float constant) { this.constant = constant; }
        public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
    }

    public sealed class ParticleSystem : Component
    {
        // Module state lives in the system; the module struct writes through to it, as in Unity.
        internal bool emissionEnabled = true;
        internal MinMaxCurve rate = new MinMaxCurve(10f);
        public EmissionModule emission => new EmissionModule(this);
        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get => ps.emissionEnabled; set => ps.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.rate; set => ps.rate = value; }
        }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    // Hermite between keys with their tangents (Unity's non-weighted keys); clamped outside.
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time)); }
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            if (t >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
            int i = 0;
            while (t > keys[i + 1].time) i++;
            Keyframe a = keys[i], b = keys[i + 1];
            float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
        {
            float m = t1 != t0 ? (v1 - v0) / (t1 - t0) : 0;
            return new AnimationCurve(new Keyframe(t0, v0, 0, m), new Keyframe(t1, v1, m, 0));
        }
    }
}

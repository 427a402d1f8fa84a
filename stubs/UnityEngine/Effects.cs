// Plain stand-in for the Unity engine API: particle systems and animations, which keep the values set on them and draw nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private float mSimulationSpeed = 1f;
        private MinMaxCurve mRateOverTime = 10f;
        private int mBurstCount;
        private bool mEmissionEnabled = true;
        private bool mPlaying = true;

        public MainModule main { get { return new MainModule(this); } }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        /// <summary>
        /// Nothing is simulated, so there are never live particles.
        /// </summary>
        public int particleCount { get { return 0; } }

        public bool isPlaying { get { return mPlaying; } }

        public bool isStopped { get { return !mPlaying; } }

        public void Play() { mPlaying = true; }

        public void Stop() { mPlaying = false; }

        /// <summary>
        /// Does nothing, whereas Unity removes all live particles; here none ever exist.
        /// </summary>
        public void Clear() { }

        /// <summary>
        /// Writes through to the owning system, as Unity's module structs do.
        /// </summary>
        public struct MainModule
        {
            private readonly ParticleSystem mOwner;

            internal MainModule(ParticleSystem owner) { mOwner = owner; }

            public float simulationSpeed
            {
                get { return mOwner.mSimulationSpeed; }
                set { mOwner.mSimulationSpeed = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem mOwner;

            internal EmissionModule(ParticleSystem owner) { mOwner = owner; }

            public bool enabled
            {
                get { return mOwner.mEmissionEnabled; }
                set { mOwner.mEmissionEnabled = value; }
            }

            public MinMaxCurve rateOverTime
            {
                get { return mOwner.mRateOverTime; }
                set { mOwner.mRateOverTime = value; }
            }

            public int burstCount
            {
                get { return mOwner.mBurstCount; }
                set { mOwner.mBurstCount = value; }
            }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { this.constant = constant; }

            public float constant { get; set; }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public class AnimationState
    {
        public string name { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float length { get; set; }
    }

    /// <summary>
    /// The clips are missing, so a state is made on first use of its name.
    /// </summary>
    public class Animation : Behaviour, IEnumerable
    {
        private List<AnimationState> mStates = new List<AnimationState>();

        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state = mStates.Find(s => s.name == name);
                if (state == null)
                {
                    state = new AnimationState { name = name, wrapMode = wrapMode };
                    mStates.Add(state);
                }
                return state;
            }
        }

        public bool isPlaying { get { return mStates.Exists(s => s.enabled); } }

        public bool IsPlaying(string name) { return mStates.Exists(s => s.name == name && s.enabled); }

        public bool Play(string name)
        {
            foreach (AnimationState state in mStates)
            {
                state.enabled = false;
                state.weight = 0f;
            }
            AnimationState played = this[name];
            played.enabled = true;
            played.weight = 1f;
            // Unity does not rewind a clip that is already playing when Play is called again; this
            // stub always restarts it at time zero.
            played.time = 0f;
            // Always true, even for a name with no clip, where Unity returns false.
            return true;
        }

        public void CrossFade(string name) { Play(name); }

        /// <summary>
        /// fadeLength is ignored and the switch is instant, whereas Unity blends the weights over
        /// that time.
        /// </summary>
        public void CrossFade(string name, float fadeLength) { Play(name); }

        public void Stop()
        {
            foreach (AnimationState state in mStates)
            {
                state.enabled = false;
                state.time = 0f;
            }
        }

        public IEnumerator GetEnumerator() { return mStates.ToArray().GetEnumerator(); }

        internal override void onCloned()
        {
            List<AnimationState> states = new List<AnimationState>();
            foreach (AnimationState state in mStates)
            {
                states.Add(new AnimationState
                {
                    name = state.name, speed = state.speed, time = state.time, wrapMode = state.wrapMode,
                    enabled = state.enabled, weight = state.weight, length = state.length
                });
            }
            mStates = states;
        }
    }
}

/*
 * Controls the lifetime and speed of one spawned effect through every ParticleSystem under its
 * object. stop starts a countdown; update then moves from Stopping, where it waits out the
 * countdown and shuts off emission, to WaitingToDestroy, where it destroys the object once no
 * particles remain and returns true so the owner drops it. In any other state update does nothing.
 */
using UnityEngine;

namespace MeldeMex
{
    public class ParticleWrapper
    {
        /// <summary>
        /// Countdown value used before stop is called; stop always replaces it.
        /// </summary>
        private const float InvalidTime = float.MaxValue;

        private ParticleState mState;

        private GameObject mObject;

        private float mTimeLeft = InvalidTime;

        private ParticleSystem[] mParticleSystems;

        /// <summary>
        /// Each system's constant emission rate at construction, the reference that
        /// setEmissionRatio scales.
        /// </summary>
        private float[] mOriginalRates;

        private ParticleTimeScale mParticleTimeScale = ParticleTimeScale.Full;

        private string mOriginator;

        public ParticleWrapper(GameObject gameObject, ParticleTimeScale particleTimeScale, string originator)
        {
            mParticleTimeScale = particleTimeScale;
            mObject = gameObject;
            mParticleSystems = gameObject.GetComponentsInChildren<ParticleSystem>();
            mOriginalRates = new float[mParticleSystems.Length];
            mOriginator = originator;
            for (int i = 0; i < mParticleSystems.Length; ++i) {
                mOriginalRates[i] = mParticleSystems[i].emission.rateOverTime.constant;
            }
        }

        public bool update(float timeStep)
        {
            switch (mState) {
                case ParticleState.Stopping:
                    mTimeLeft -= timeStep;
                    // Example: stop(2) with 0.5-second steps turns emission off on the fourth
                    // update, and stop() with its default of 0 does so on the next update.
                    if (mTimeLeft <= 0f) {
                        for (int i = 0; i < mParticleSystems.Length; ++i) {
                            // Emission modules are structs that write through to their system, so
                            // changing this local copy affects the system.
                            var emission = mParticleSystems[i].emission;
                            emission.rateOverTime = 0f;
                            emission.burstCount = 0;
                        }
                        mState = ParticleState.WaitingToDestroy;
                    }
                    break;

                case ParticleState.WaitingToDestroy:
                    // Particles already emitted live out their lifetimes before the object is
                    // destroyed.
                    if (!anyParticlesLeft()) {
                        Object.Destroy(mObject);
                        return true;
                    }
                    break;
            }
            return false;
        }

        private bool anyParticlesLeft()
        {
            int count = mParticleSystems.Length;
            for (int i = 0; i < count; ++i) {
                if (mParticleSystems[i].particleCount > 0) {
                    return true;
                }
            }
            return false;
        }

        public void stop(float time = 0f)
        {
            mTimeLeft = time;
            mState = ParticleState.Stopping;
        }

        public void setTimeScale(float timeScale)
        {
            int count = mParticleSystems.Length;
            for (int i = 0; i < count; ++i) {
                var main = mParticleSystems[i].main;
                main.simulationSpeed = timeScale;
            }
        }

        public void setEmissionRatio(float ratio)
        {
            int count = mParticleSystems.Length;
            for (int i = 0; i < count; ++i) {
                var emission = mParticleSystems[i].emission;
                // Example: an original rate of 20 with ratio 0.5 gives 10 per second.
                emission.rateOverTime = ratio * mOriginalRates[i];
            }
        }

        public ParticleTimeScale getParticleTimeScale()
        {
            return mParticleTimeScale;
        }

        public void setPosition(Vector3 position)
        {
            mObject.transform.position = position;
        }

        public string getOriginator()
        {
            return mOriginator;
        }
    }
}

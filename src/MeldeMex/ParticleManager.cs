/*
 * Creates and tracks particle effects: each instance is spawned under one lazily created Particles
 * object and wrapped in a ParticleWrapper, which update ticks every frame until the wrapper
 * reports it has finished. A global time scale is applied at creation and reapplied to all live
 * wrappers when it changes: Full effects take it directly, Partial effects a damped value, and
 * other modes keep the prefab's own speed. destroy removes the parent object, taking every spawned
 * effect with it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MeldeMex
{
    public class ParticleManager : TransientSingleton<ParticleManager>
    {
        private GameObject mParent;

        private float mTimeScale = 1f;

        private List<ParticleWrapper> mWrappers = new List<ParticleWrapper>();
        private List<ParticleWrapper> mPendingRemoval = new List<ParticleWrapper>();

        public ParticleManager()
        {
        }

        public ParticleWrapper create(GameObject prefab, Vector3 position, Vector3 direction, ParticleTimeScale particleTimeScale = ParticleTimeScale.Full, string originator = null)
        {
            // LookRotation turns the direction into a rotation, so the prefab's forward axis
            // points along it.
            return create(prefab, position, Quaternion.LookRotation(direction), particleTimeScale, originator);
        }

        public ParticleWrapper create(GameObject prefab, Vector3 position, Quaternion rotation, ParticleTimeScale particleTimeScale = ParticleTimeScale.Full, string originator = null)
        {
            // Also recreates the parent after it has been destroyed, since a destroyed Unity
            // object compares equal to null.
            if (mParent == null) {
                mParent = new GameObject();
                mParent.name = "Particles";
            }
            var gameObject = Object.Instantiate(prefab, position, rotation, mParent.transform);
            var particle = new ParticleWrapper(gameObject, particleTimeScale, originator);
            if (particleTimeScale == ParticleTimeScale.Full) {
                particle.setTimeScale(mTimeScale);
            } else if (particleTimeScale == ParticleTimeScale.Partial) {
                particle.setTimeScale(getPartialTimeScale(mTimeScale));
            }
            mWrappers.Add(particle);
            return particle;
        }

        public ParticleWrapper create(GameObject prefab, Vector3 position, ParticleTimeScale particleTimeScale = ParticleTimeScale.Full, string originator = null)
        {
            return create(prefab, position, Quaternion.identity, particleTimeScale, originator);
        }

        public void update(float timeStep)
        {
            int count = mWrappers.Count;
            for (int i = 0; i < count; ++i) {
                // Finished wrappers are collected first and removed afterwards, so the list is not
                // changed while it is walked by index.
                bool remove = mWrappers[i].update(timeStep);
                if (remove) {
                    mPendingRemoval.Add(mWrappers[i]);
                }
            }
            count = mPendingRemoval.Count;
            for (int i = 0; i < count; ++i) {
                mWrappers.Remove(mPendingRemoval[i]);
            }
            mPendingRemoval.Clear();
        }

        public void onTimeScaleChanged(float timeScale)
        {
            // Stored so that effects created later start at the current scale.
            mTimeScale = timeScale;

            int count = mWrappers.Count;
            for (int i = 0; i < count; ++i) {
                var particleTimeScale = mWrappers[i].getParticleTimeScale();
                if (particleTimeScale == ParticleTimeScale.Full) {
                    mWrappers[i].setTimeScale(mTimeScale);
                } else if (particleTimeScale == ParticleTimeScale.Partial) {
                    mWrappers[i].setTimeScale(getPartialTimeScale(mTimeScale));
                }
            }
        }

        public override void destroy()
        {
            base.destroy();

            Object.Destroy(mParent);
        }

        private float getPartialTimeScale(float timeScale)
        {
            // Slow motion applies in full, while speed-up is damped by a square root. Example: 0.5
            // stays 0.5, and 4 becomes 2.
            if (timeScale <= 1f) {
                return timeScale;
            }
            return Mathf.Sqrt(timeScale);
        }
    }
}

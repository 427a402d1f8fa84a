/*
 * Wraps a title-screen GameObject that walks along world +X at a speed rolled once per instance.
 * The same speed drives both movement in advance and animation playback in setPaused.
 */
using UnityEngine;


using MeldeMex;


namespace DawnOfMan {
    /// <summary>
    /// Used in title screen
    /// </summary>
    public class Character {
        public Character(GameObject gameObject, float speedMultiplier) {
            mObject = gameObject;
            // Random factor between 1.0 and 1.5 scaled by the multiplier; e.g. 1.2 with multiplier
            // 2 gives 2.4 units per time unit.
            mSpeed = Singleton<RandomGenerator>.Instance.range(1.0f, 1.5f) * speedMultiplier;
        }

        public GameObject getObject() {
            return mObject;
        }

        public float getSpeed() {
            return mSpeed;
        }

        public void destroy() {
            Object.Destroy(mObject);
        }

        public void advance(float timeStep) {
            mObject.transform.position = mObject.transform.position + Vector3.right * timeStep * mSpeed;
        }

        public void setPaused(bool paused) {
            Animation animation = mObject.GetComponentInChildren<Animation>();
            foreach (AnimationState state in animation) {
                // Unpausing plays every animation state at the movement speed rather than at 1,
                // keeping steps in step with travel.
                state.speed = paused ? 0.0f : mSpeed;
            }

        }

        private float mSpeed;
        private GameObject mObject;
    }
}

using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// One behaviour of a being. Rules are created per being by createAiRules, so a rule may keep
    /// state for its being.
    /// </summary>
    public abstract class AiRule
    {
        private const float RetryTime = 2f;

        private float mRetryTime;
        private Vector3 mTarget;

        /// <summary>
        /// Returns true when the rule acts this update, which stops the rules after it.
        /// </summary>
        public virtual bool update(Being being, float timeStep)
        {
            return false;
        }

        /// <summary>
        /// Walks the being towards target and returns true once it is within distance. A walk
        /// that ended short, or a target that moved away from the walk's end, is asked again after
        /// a pause.
        /// </summary>
        protected bool goTo(Being being, Vector3 target, float distance, float timeStep)
        {
            Vector3 offset = target - being.getPosition();
            offset.y = 0f;
            if (offset.magnitude <= distance)
            {
                being.stopMoving();
                return true;
            }
            mRetryTime -= timeStep;
            if (mRetryTime <= 0f && (!being.isMoving() || (target - mTarget).magnitude > distance))
            {
                mRetryTime = RetryTime;
                mTarget = target;
                being.moveTo(target);
            }
            return false;
        }
    }
}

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
        private const float TakeDistance = 2f;

        private float mRetryTime;
        private Vector3 mTarget;
        private float mRecoveryTime;
        private PhysicalEntity mTargetEntity;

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

        /// <summary>
        /// Starts a recovery of time seconds, which updateRecovery runs.
        /// </summary>
        protected void startRecovery(Being being, float time)
        {
            being.stopMoving();
            mRecoveryTime = time;
            being.setRecovering(true);
        }

        /// <summary>
        /// Runs a started recovery: the stat rises by amount over its time, and the being's needs
        /// don't decay meanwhile. Returns false when none runs.
        /// </summary>
        protected bool updateRecovery(Being being, Stat stat, float amount, float time, float timeStep)
        {
            if (mRecoveryTime <= 0f)
            {
                return false;
            }
            float step = Mathf.Min(timeStep, mRecoveryTime);
            stat.offset(amount * step / time);
            mRecoveryTime -= step;
            being.setRecovering(mRecoveryTime > 0f);
            return true;
        }

        /// <summary>
        /// A need is met by one more portion only while it is under the threshold and the whole
        /// portion fits under full, so a top-up never turns into recovering on and on.
        /// </summary>
        protected static bool needsPortion(float value, float threshold, float portion)
        {
            return value < threshold && value + portion <= 1f;
        }

        /// <summary>
        /// Keeps the entity this rule goes for, marked targeted so that no other being goes for it;
        /// null lets the kept one go.
        /// </summary>
        protected void setTarget(PhysicalEntity target)
        {
            if (mTargetEntity != null)
            {
                mTargetEntity.removeTargeter();
            }
            mTargetEntity = target;
            if (target != null)
            {
                target.addTargeter();
            }
        }

        protected PhysicalEntity getTarget()
        {
            return mTargetEntity;
        }

        /// <summary>
        /// Walks the being to the nearest free resource with any of the flags, on the ground or in a
        /// store, and takes it into its slots (slotType as SlotStorage.addItem takes it). Returns
        /// false when there is none.
        /// </summary>
        protected bool fetch(Being being, EntityFlags flags, SlotType slotType, float timeStep)
        {
            if (mTargetEntity == null)
            {
                setTarget(EntityManager.CurrentInstance.findNearestFreeResource(being.getPosition(), flags));
                if (mTargetEntity == null)
                {
                    return false;
                }
            }
            PhysicalEntity resource = mTargetEntity;
            if (goTake(being, timeStep))
            {
                being.getSlotStorage().addItem(resource, slotType);
            }
            return true;
        }

        /// <summary>
        /// Walks the being to the target, or to the structure storing it, and on arrival takes it
        /// out of that structure and lets it go: returns true then. A target used up or carried
        /// off meanwhile is let go, to be looked for again.
        /// </summary>
        protected bool goTake(Being being, float timeStep)
        {
            PhysicalEntity parent = mTargetEntity.getParent();
            if (mTargetEntity.isDestroyed() || parent is Being)
            {
                setTarget(null);
                return false;
            }
            if (!goTo(being, parent != null ? parent.getPosition() : mTargetEntity.getPosition(), TakeDistance, timeStep))
            {
                return false;
            }
            if (parent != null)
            {
                parent.getSlotStorage().removeItem(mTargetEntity);
            }
            setTarget(null);
            return true;
        }
    }
}

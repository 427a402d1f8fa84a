/*
 * Base for built entities such as structures and transports. It keeps a save state with the built
 * flag, the recycle progress and the condition. Every tick, once built and while no recycling has
 * begun, the condition wears down. Virtual hooks let subclasses react to being built and to each
 * decay step. startRecycling puts stored goods down before destroying the entity.
 */
using UnityEngine;
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// An entity that is built: structures and transports. Its condition decays once built.
    /// </summary>
    public class Buildable : PhysicalEntity
    {
        /// <summary>
        /// Seconds for the condition to run from full to empty: two game years.
        /// </summary>
        private const float ConditionDecayTime = 2 * GameplayConstants.YearTime;

        public class BuildableSaveState
        {
            public bool Built;
            public float RecycleProgress;
            public Stat Condition = new Stat();
            public object DerivedState;
        }

        /// <summary>
        /// The constructor hooks this into the base save state, so it is saved along with it.
        /// Subclasses can hang their own state on its DerivedState.
        /// </summary>
        protected BuildableSaveState mBuildableSaveState = new BuildableSaveState();

        public Buildable()
        {
            mPhysicalEntitySaveState.DerivedState = mBuildableSaveState;
        }

        protected Stat mCondition
        {
            get { return mBuildableSaveState.Condition; }
        }

        public Stat getCondition()
        {
            return mCondition;
        }

        public override void tick(float timeStep)
        {
            base.tick(timeStep);
            // Any nonzero recycle progress stops the decay.
            if (isBuilt() && mBuildableSaveState.RecycleProgress == 0f)
            {
                // Read before the decay so that onConditionDecay can tell whether this step took
                // the buildable out of operation.
                bool wasOperational = isOperational();
                mCondition.decay(timeStep, ConditionDecayTime);
                onConditionDecay(wasOperational);
            }
        }

        protected virtual void onConditionDecay(bool wasOperational)
        {
        }

        public bool isBuilt()
        {
            return mBuildableSaveState.Built;
        }

        public void setBuilt()
        {
            mBuildableSaveState.Built = true;
            onBuilt();
        }

        protected virtual void onBuilt()
        {
        }

        protected virtual void updateAnchors()
        {
        }

        public virtual bool isOperational()
        {
            return !isDestroyed() && isBuilt();
        }

        public virtual bool isMobile()
        {
            return false;
        }

        public virtual Vector2i getCellSize()
        {
            return Constants.Vector2iOne;
        }

        public virtual Vector3 getTargetingPosition()
        {
            return getPosition();
        }

        public virtual float getTargetDistance()
        {
            // Half the largest extent plus one unit: a half size of 3 gives 4.
            return getMaxHalfSize() + 1f;
        }

        public virtual bool shouldHavePriorityContextAction()
        {
            return false;
        }

        /// <summary>
        /// Marks the buildable as taken apart; the goods in its slots are put down where it stands.
        /// </summary>
        public void recycle()
        {
            mBuildableSaveState.RecycleProgress = 1f;
            SlotStorage storage = getSlotStorage();
            PhysicalEntity item = storage != null ? storage.getFirstItem() : null;
            // The loop relies on removeItem taking the item out so that getFirstItem moves on to
            // the next one. With no storage, nothing is moved.
            while (item != null)
            {
                storage.removeItem(item);
                item.setPosition(getPosition());
                item = storage.getFirstItem();
            }
        }

        public virtual void startRecycling()
        {
            // The goods are put down first, and then the entity is destroyed.
            recycle();
            EntityManager.CurrentInstance.destroyPhysicalEntity(this);
        }
    }
}

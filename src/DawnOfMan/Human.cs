/*
 * Keeps a human's saved state: its name, its current task, whether it has reached the settlement
 * and whether it was victorious. That state is hung off Being's save state through DerivedState,
 * and its own DerivedState slot is left for types derived from Human. A new human draws a
 * generated name from its gender. A morphed one keeps its source's name. Other methods manage task
 * membership, query the slot storage and choose outfit colours from worn clothing.
 */
using MeldeMex;

namespace DawnOfMan
{
    public class Human : Being
    {
        public class HumanSaveState
        {
            public string Name;
            public TaskRef Task;
            public bool ArrivedSettlement;
            public bool Victorious;
            public object DerivedState;
        }

        protected HumanSaveState mHumanSaveState = new HumanSaveState();

        public Human()
        {
            // Linking here, in the constructor, makes the human fields part of Being's save state
            // before any state is set.
            mBeingSaveState.DerivedState = mHumanSaveState;
        }

        public override void initState(int entityId, EntityType entityType, EntityParameters parameters)
        {
            base.initState(entityId, entityType, parameters);
            // This runs after the base init, so a fresh name is drawn for each new human;
            // morphFrom copies the name instead of calling this.
            mHumanSaveState.Name = NameGenerator.Instance.generate(getGender());
        }

        public override void morphFrom(Being source)
        {
            base.morphFrom(source);
            // The cast requires the source to be a Human; any other Being throws
            // InvalidCastException.
            mHumanSaveState.Name = ((Human)source).mHumanSaveState.Name;
        }

        public override string getName()
        {
            return mHumanSaveState.Name;
        }

        public HumanType getHumanType()
        {
            return (HumanType)getEntityType();
        }

        public Task getTask()
        {
            return mHumanSaveState.Task.Value;
        }

        /// <summary>
        /// Leaves the old task's performers and joins the new one's.
        /// </summary>
        public void setTask(Task task)
        {
            // Leaving the old task before assigning the new one keeps the human among at most one
            // task's performers. Setting the same task again removes it and then adds it back.
            Task oldTask = getTask();
            if (oldTask != null)
            {
                oldTask.removePerformer(this);
            }
            mHumanSaveState.Task.Value = task;
            if (task != null)
            {
                task.addPerformer(this);
            }
        }

        public void clearTask()
        {
            setTask(null);
        }

        public PhysicalEntity findItem(EntityFlags flags)
        {
            return getSlotStorage().findOfType(flags);
        }

        public bool containsAny(EntityFlags flags)
        {
            return getSlotStorage().countOfType(flags) > 0;
        }

        public bool hasTool(ResourceAttribute attribute, bool freeOnly)
        {
            return getSlotStorage().findTool(attribute, freeOnly) != null;
        }

        public bool hasArrivedSettlement()
        {
            return mHumanSaveState.ArrivedSettlement;
        }

        public void setArrivedSettlement()
        {
            mHumanSaveState.ArrivedSettlement = true;
        }

        /// <summary>
        /// Marks the human as victorious after the last raider near it died; the mark is saved.
        /// </summary>
        public void setVictorious()
        {
            mHumanSaveState.Victorious = true;
        }

        public virtual void onArrivedSettlement()
        {
        }

        public virtual OutfitColors getOutfitColors()
        {
            return null;
        }

        /// <summary>
        /// The colours of the worn clothing's own set, else the human type's set for its era.
        /// </summary>
        protected virtual OutfitColorSet getOutfitColorSet()
        {
            Resource clothing = findItem(EntityFlags.Clothing) as Resource;
            if (clothing == null)
            {
                // A human with no clothing always uses the type's Paleolithic set.
                return getHumanType().getOutfitColorSet(Era.Paleolithic);
            }
            ResourceType clothingType = clothing.getResourceType();
            OutfitColorSet outfitColorSet = clothingType.getOutfitColorSet();
            // If the clothing type has no set of its own, the type's set for that clothing's era
            // is used instead.
            return outfitColorSet != null ? outfitColorSet : getHumanType().getOutfitColorSet(clothingType.getOutfitEra());
        }

        /// <summary>
        /// Shows the prop a human holds while pulling; props are art, so this is a plain stand-in.
        /// </summary>
        public void setActiveProp()
        {
        }
    }
}

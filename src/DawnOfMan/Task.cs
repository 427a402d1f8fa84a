using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// Which tasks an AI rule looks at: every task, or only those given to the performer directly.
    /// </summary>
    public enum TaskType
    {
        All,
        DirectOnly
    }

    /// <summary>
    /// The entity a task works on; tasks are matched to it by identity.
    /// </summary>
    public class TaskTarget
    {
        private PhysicalEntity mEntity;

        public TaskTarget(PhysicalEntity entity)
        {
            mEntity = entity;
        }

        public PhysicalEntity getEntity()
        {
            return mEntity;
        }
    }

    /// <summary>
    /// A job on one target, made by TaskManager and handed to idle residents. Human.setTask keeps the
    /// performer list: it removes the human from its old task and adds it to the new one.
    /// </summary>
    public abstract class Task : SelfSerializable
    {
        private class SaveState
        {
            public int Id;
            public EntityRef<PhysicalEntity> Target = new EntityRef<PhysicalEntity>();
            public EntityList<Human> Performers = new EntityList<Human>();
        }

        private SaveState mSaveState = new SaveState();
        private bool mDestroyed;

        public void initState(int id, PhysicalEntity target)
        {
            mSaveState.Id = id;
            mSaveState.Target = new EntityRef<PhysicalEntity>(target);
        }

        public int getId()
        {
            return mSaveState.Id;
        }

        public PhysicalEntity getTarget()
        {
            return mSaveState.Target.Value;
        }

        public EntityList<Human> getPerformers()
        {
            return mSaveState.Performers;
        }

        public bool isDestroyed()
        {
            return mDestroyed;
        }

        public abstract int getMaxPerformers();

        /// <summary>
        /// Whether an idle human may take this task.
        /// </summary>
        protected virtual bool canPerform(Human human)
        {
            return true;
        }

        public void addPerformer(Human human)
        {
            if (mSaveState.Performers.indexOf(human) < 0)
            {
                mSaveState.Performers.add(human);
            }
        }

        public void removePerformer(Human human)
        {
            mSaveState.Performers.remove(human);
        }

        /// <summary>
        /// Clears the task of its performers; TaskManager drops it on its next update.
        /// </summary>
        public void destroy()
        {
            EntityList<Human> performers = new EntityList<Human>(mSaveState.Performers);
            for (int i = 0; i < performers.Count; i++)
            {
                if (performers[i] != null && performers[i].getTask() == this)
                {
                    performers[i].clearTask();
                }
            }
            mSaveState.Performers.clear();
            mDestroyed = true;
        }

        /// <summary>
        /// Hands the task to idle living residents without a task, up to the maximum performers.
        /// </summary>
        public void assignPerformers()
        {
            foreach (Entity entity in EntityManager.CurrentInstance.getEntities())
            {
                if (mSaveState.Performers.Count >= getMaxPerformers())
                {
                    return;
                }
                Resident resident = entity as Resident;
                if (resident != null && resident.isAlive() && resident.isActive() && resident.isIdle() && resident.getTask() == null && canPerform(resident))
                {
                    resident.setTask(this);
                }
            }
        }

        /// <summary>
        /// Runs each fixed frame while game time passes.
        /// </summary>
        public abstract void update(float timeStep);

        public void serialize(Serializer serializer, SerializerState serializerState)
        {
            serializer.serialize(mSaveState, serializerState);
        }

        public void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mSaveState, deserializerState);
        }
    }
}

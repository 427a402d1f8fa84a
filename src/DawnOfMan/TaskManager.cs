using System;
using System.Collections.Generic;
using UnityEngine;
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// Owns the tasks by id: makes them, hands them to idle residents each tick, runs them while
    /// game time passes and saves them, so TaskRef resolves saved ids after a load.
    /// </summary>
    public class TaskManager : TransientSingleton<TaskManager>, SelfSerializable
    {
        private class Header
        {
            public int NextId = 1;
            /// <summary>
            /// Class name of each saved task, in the order of Body.Tasks.
            /// </summary>
            public string[] Classes;
        }

        private class Body
        {
            public List<Task> Tasks;
        }

        private Header mState = new Header();
        private List<Task> mTasks = new List<Task>();

        /// <summary>
        /// Nothing to set up: saved tasks resolve their target and performers by id when used.
        /// </summary>
        public void init()
        {
        }

        public T createEntityTask<T>(PhysicalEntity target) where T : Task, new()
        {
            T task = new T();
            task.initState(mState.NextId++, target);
            mTasks.Add(task);
            return task;
        }

        public bool anyTasksTargeting<T>(TaskTarget target) where T : Task
        {
            foreach (Task task in mTasks)
            {
                if (task is T && !task.isDestroyed() && task.getTarget() == target.getEntity())
                {
                    return true;
                }
            }
            return false;
        }

        public void cancelTasks(TaskTarget target)
        {
            foreach (Task task in mTasks)
            {
                if (!task.isDestroyed() && task.getTarget() == target.getEntity())
                {
                    task.destroy();
                }
            }
        }

        public Task findById(int id)
        {
            for (int i = 0; i < mTasks.Count; i++)
            {
                if (mTasks[i].getId() == id && !mTasks[i].isDestroyed())
                {
                    return mTasks[i];
                }
            }
            return null;
        }

        public bool anyTasksActive()
        {
            for (int i = 0; i < mTasks.Count; i++)
            {
                if (!mTasks[i].isDestroyed())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Work areas are a plain stand-in (see WorkArea): there are none to find.
        /// </summary>
        public WorkArea findNearestWorkArea(Vector3 position, string workAreaId)
        {
            return null;
        }

        public bool anyWorkAreasActive()
        {
            return false;
        }

        public void fixedUpdate(float timeStep, float gameDelta, int frameIndex)
        {
            if (gameDelta > 0f)
            {
                foreach (Task task in mTasks)
                {
                    if (!task.isDestroyed())
                    {
                        task.update(gameDelta);
                    }
                }
            }
        }

        /// <summary>
        /// Hands the open tasks to idle residents.
        /// </summary>
        public void tick(float timeStepCoef)
        {
            foreach (Task task in mTasks)
            {
                if (!task.isDestroyed())
                {
                    task.assignPerformers();
                }
            }
        }

        /// <summary>
        /// Drops the tasks ended since the last frame.
        /// </summary>
        public void update()
        {
            for (int i = mTasks.Count - 1; i >= 0; i--)
            {
                if (mTasks[i].isDestroyed())
                {
                    mTasks.RemoveAt(i);
                }
            }
        }

        public void serialize(Serializer serializer, SerializerState serializerState)
        {
            update();
            mState.Classes = new string[mTasks.Count];
            for (int i = 0; i < mTasks.Count; i++)
            {
                mState.Classes[i] = mTasks[i].GetType().Name;
            }
            serializer.serialize(mState, serializerState);
            Body body = new Body();
            body.Tasks = mTasks;
            serializer.serialize(body, serializerState);
        }

        /// <summary>
        /// Creates each saved task by its class name, then fills it.
        /// </summary>
        public void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
            Body body = new Body();
            body.Tasks = new List<Task>();
            foreach (string className in mState.Classes)
            {
                body.Tasks.Add((Task)Activator.CreateInstance(Type.GetType(GameConstants.NamespaceName + "." + className)));
            }
            deserializer.deserialize(body, deserializerState);
            mTasks = body.Tasks;
        }
    }
}

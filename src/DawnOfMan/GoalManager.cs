using MeldeMex;
using System.Collections.Generic;

namespace DawnOfMan
{
    /// <summary>
    /// The goals set by scenario actions, with the goals panel; a goal is completed once its
    /// condition holds and stays so. Goal definitions are read from Main/Goals/goals.
    /// </summary>
    public class GoalManager : TransientSingleton<GoalManager>, SelfSerializable
    {
        private class State
        {
            public List<GoalData> Goals = new List<GoalData>();
            public string HintId;
        }

        private class GoalList
        {
            public List<Goal> Goals = new List<Goal>();
        }

        private State mState = new State();
        private GoalList mDefinitions = new GoalList();
        private GuiGoalsPanel mPanel;
        private bool mPanelDirty;

        public GoalManager()
        {
            Deserializer deserializer = new Deserializer("Main/Goals/goals", null);
            LogicalCondition.addAllToDeserializer(deserializer);
            deserializer.deserialize(mDefinitions);
            deserializer.close();
        }

        /// <summary>
        /// Shows the panel; goals may already have been set by the new game's events.
        /// </summary>
        public void init()
        {
            mPanelDirty = true;
        }

        public override void destroy()
        {
            destroyPanel();
            base.destroy();
        }

        public Goal findGoal(string id)
        {
            for (int i = 0; i < mDefinitions.Goals.Count; i++)
            {
                if (mDefinitions.Goals[i].Id == id)
                {
                    return mDefinitions.Goals[i];
                }
            }
            throw new ScenarioDefinitionError("Unknown goal: " + id);
        }

        /// <summary>
        /// Adds the goal to the current ones; a goal already set is kept as it is.
        /// </summary>
        public void setGoal(GoalRef goalRef)
        {
            if (findData(goalRef.Value) == null)
            {
                mState.Goals.Add(new GoalData { Goal = goalRef });
                mPanelDirty = true;
            }
        }

        public void clearGoals()
        {
            mState.Goals.Clear();
            mPanelDirty = true;
        }

        public void setHintId(string hintId)
        {
            mState.HintId = hintId;
            mPanelDirty = true;
        }

        /// <summary>
        /// Set and not completed yet.
        /// </summary>
        public bool isGoalCurrent(Goal goal)
        {
            GoalData data = findData(goal);
            return data != null && !data.Completed;
        }

        /// <summary>
        /// True when every goal with a status is completed (also when there are none).
        /// </summary>
        public bool areGoalsCompleted()
        {
            for (int i = 0; i < mState.Goals.Count; i++)
            {
                if (!mState.Goals[i].Completed && mState.Goals[i].Goal.Value.hasToShowStatus())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Goals are checked only while the camera is the player's, as MilestoneManager.tick does.
        /// </summary>
        public void update()
        {
            bool interactive = GameCamera.CurrentInstance.getMode().isInteractive();
            foreach (GoalData data in mState.Goals)
            {
                Goal goal = data.Goal.Value;
                if (interactive && !data.Completed && goal.hasToShowStatus() && goal.Condition.evaluate())
                {
                    data.Completed = true;
                    mPanelDirty = true;
                }
            }
            if (mPanelDirty)
            {
                mPanelDirty = false;
                destroyPanel();
                if (mState.Goals.Count > 0 || mState.HintId != null)
                {
                    mPanel = new GuiGoalsPanel(mState.Goals, mState.HintId);
                }
            }
        }

        private GoalData findData(Goal goal)
        {
            for (int i = 0; i < mState.Goals.Count; i++)
            {
                if (mState.Goals[i].Goal.Value == goal)
                {
                    return mState.Goals[i];
                }
            }
            return null;
        }

        private void destroyPanel()
        {
            if (mPanel != null)
            {
                mPanel.destroy();
                mPanel = null;
            }
        }

        public void serialize(Serializer serializer, SerializerState serializerState)
        {
            serializer.serialize(mState, serializerState);
        }

        public void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }
}

using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// A goal from Main/Goals/goals; its text is the string "goal_" + id. Without a condition it is
    /// a text only, shown without a status and never completed.
    /// </summary>
    public class Goal
    {
        public string Id;
        public LogicalCondition Condition;

        public string getId()
        {
            return Id;
        }

        public bool hasToShowStatus()
        {
            return Condition != null;
        }
    }

    /// <summary>
    /// A goal by id, resolved through the current GoalManager.
    /// </summary>
    public class GoalRef : StringSerializable
    {
        private string mId;

        public GoalRef()
        {
        }

        public GoalRef(string id)
        {
            mId = id;
        }

        /// <summary>
        /// Null when no id is set (empty once saved); an unknown id throws.
        /// </summary>
        public Goal Value
        {
            get { return !string.IsNullOrEmpty(mId) ? GoalManager.CurrentInstance.findGoal(mId) : null; }
        }

        public string toString()
        {
            return mId ?? string.Empty;
        }

        public void fromString(string str)
        {
            mId = str;
        }
    }

    /// <summary>
    /// A goal currently set, as saved.
    /// </summary>
    public class GoalData
    {
        public GoalRef Goal;
        public bool Completed;
    }
}

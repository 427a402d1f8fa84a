using System.Collections.Generic;

namespace DawnOfMan
{
    /// <summary>
    /// A scenario milestone: unlocked once its condition holds. Texts: "milestone_" + id and
    /// "milestone_" + id + "_description".
    /// </summary>
    public class Milestone
    {
        public string Id;
        public LogicalCondition Condition;

        public string getId()
        {
            return Id;
        }

        public LogicalCondition getCondition()
        {
            return Condition;
        }

        /// <summary>
        /// The types the milestone camera looks for; null for none.
        /// </summary>
        public List<PhysicalEntityType> getRelevantPhysicalEntities()
        {
            return Condition.getRelevantPhysicalEntities();
        }
    }
}

using System.Collections.Generic;

namespace DawnOfMan
{
    /// <summary>
    /// Runs its actions when all its conditions hold; once, unless Repeat is set.
    /// </summary>
    public class ScenarioEvent
    {
        public List<LogicalCondition> Conditions = new List<LogicalCondition>();
        public List<ScenarioAction> Actions = new List<ScenarioAction>();
        public bool Repeat;

        public bool evaluate(EventReason eventReason)
        {
            return Conditions.TrueForAll(condition => condition.evaluate(eventReason));
        }

        public void run(Scenario scenario)
        {
            for (int i = 0; i < Actions.Count; i++)
            {
                Actions[i].run(scenario);
            }
        }
    }
}

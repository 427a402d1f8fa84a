/*
 * Conditions are checked in order and the first false one ends the check, so an event with no
 * conditions always passes; actions then run in list order. When to evaluate, and what to do with
 * Repeat, is up to the caller.
 */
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
            for (int i = 0; i < Conditions.Count; i++)
            {
                if (!Conditions[i].evaluate(eventReason))
                {
                    return false;
                }
            }
            return true;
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

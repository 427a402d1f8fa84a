using System.Collections.Generic;

namespace DawnOfMan
{
    /// <summary>
    /// A being's rules in priority order: each update the first rule that acts wins.
    /// </summary>
    public class AiRuleList
    {
        private List<AiRule> mRules = new List<AiRule>();

        public void add(AiRule rule)
        {
            mRules.Add(rule);
        }

        public bool update(Being being, float timeStep)
        {
            for (int i = 0; i < mRules.Count; i++)
            {
                if (mRules[i].update(being, timeStep))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

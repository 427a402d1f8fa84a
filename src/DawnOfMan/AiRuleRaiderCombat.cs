namespace DawnOfMan
{
    /// <summary>
    /// A raider fights the nearest resident within reach.
    /// </summary>
    public class AiRuleRaiderCombat : AiRuleCombat
    {
        protected override bool isEnemy(Being other)
        {
            return other is Resident;
        }
    }
}

namespace DawnOfMan
{
    /// <summary>
    /// Once at the settlement, a raider goes for the nearest resident wherever it is.
    /// </summary>
    public class AiRuleRaiderAttackSettlement : AiRuleRaiderCombat
    {
        protected override float getReach()
        {
            return float.MaxValue;
        }
    }
}

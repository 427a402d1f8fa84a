namespace DawnOfMan
{
    /// <summary>
    /// On alert a resident leaves its work and gathers at the settlement, where AiRuleCombat (ahead
    /// of this rule) makes it fight the raiders that come.
    /// </summary>
    public class AiRuleCombatPositions : AiRule
    {
        private const float GatherDistance = 10f;

        public override bool update(Being being, float timeStep)
        {
            if (SettlementManager.CurrentInstance.getAlertLevel() != AlertLevel.Alert)
            {
                return false;
            }
            goTo(being, SettlementManager.CurrentInstance.getSettlementPositon(), GatherDistance, timeStep);
            return true;
        }
    }
}

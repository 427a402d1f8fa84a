namespace DawnOfMan
{
    /// <summary>
    /// A raider walks towards the settlement until it first gets there.
    /// </summary>
    public class AiRuleRaiderApproachSettlement : AiRule
    {
        private const float ArrivalDistance = 20f;

        private bool mArrived;

        public override bool update(Being being, float timeStep)
        {
            if (!mArrived)
            {
                mArrived = goTo(being, SettlementManager.CurrentInstance.getSettlementPositon(), ArrivalDistance, timeStep);
            }
            return !mArrived;
        }
    }
}

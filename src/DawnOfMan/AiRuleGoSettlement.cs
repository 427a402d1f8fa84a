namespace DawnOfMan
{
    /// <summary>
    /// Walks a human to the settlement position and calls onArrivedSettlement once on arrival.
    /// </summary>
    public class AiRuleGoSettlement : AiRule
    {
        private const float ArrivalDistance = 10f;

        public override bool update(Being being, float timeStep)
        {
            Human human = (Human)being;
            if (human.hasArrivedSettlement())
            {
                return false;
            }
            if (goTo(being, SettlementManager.CurrentInstance.getSettlementPositon(), ArrivalDistance, timeStep))
            {
                human.setArrivedSettlement();
                human.onArrivedSettlement();
            }
            return true;
        }
    }
}

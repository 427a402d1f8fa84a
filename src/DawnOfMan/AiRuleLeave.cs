namespace DawnOfMan
{
    /// <summary>
    /// A trader that is done walks back to its leave position and leaves there.
    /// </summary>
    public class AiRuleLeave : AiRule
    {
        private const float ArrivalDistance = 5f;

        public override bool update(Being being, float timeStep)
        {
            Trader trader = (Trader)being;
            if (!trader.isDone())
            {
                return false;
            }
            if (goTo(being, trader.getLeavePosition(), ArrivalDistance, timeStep))
            {
                trader.leave();
            }
            return true;
        }
    }
}

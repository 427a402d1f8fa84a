namespace DawnOfMan
{
    /// <summary>
    /// A being whose hydration is under the threshold walks to the nearest bank and drinks:
    /// recovering for HydrationRecoveryTime, its hydration rising by HydrationRecoveryPerResource.
    /// It drinks only when a whole drink fits under full (AiRule.needsPortion).
    /// </summary>
    public class AiRuleDrink : AiRule
    {
        private const float DrinkDistance = 2f;

        private float mThreshold;

        public AiRuleDrink(float threshold)
        {
            mThreshold = threshold;
        }

        public override bool update(Being being, float timeStep)
        {
            Stat hydration = being.getHydration();
            if (updateRecovery(being, hydration, GameplayConstants.HydrationRecoveryPerResource, GameplayConstants.HydrationRecoveryTime, timeStep))
            {
                return true;
            }
            if (!needsPortion(hydration.getValue(), mThreshold, GameplayConstants.HydrationRecoveryPerResource))
            {
                return false;
            }
            Bank bank = BankManager.CurrentInstance.findNearest(being.getPosition());
            if (bank == null)
            {
                return false;
            }
            if (goTo(being, bank.getPosition().Value, DrinkDistance, timeStep))
            {
                startRecovery(being, GameplayConstants.HydrationRecoveryTime);
            }
            return true;
        }
    }
}

namespace DawnOfMan
{
    /// <summary>
    /// A being whose nutrition is under the threshold (a whole meal fitting under full), with no
    /// food on it and room for some, walks to the nearest free Food resource, on the ground or in
    /// a store, and takes it into its slots; AiRuleEat eats it.
    /// </summary>
    public class AiRuleGoGetResourceToEat : AiRule
    {
        private float mThreshold;

        public AiRuleGoGetResourceToEat(float threshold)
        {
            mThreshold = threshold;
        }

        public override bool update(Being being, float timeStep)
        {
            SlotStorage storage = being.getSlotStorage();
            if (!needsPortion(being.getNutrition().getValue(), mThreshold, GameplayConstants.NutritionRecoveryPerMeal) || storage.countOfType(EntityFlags.Food) > 0 || !storage.anyEmptySlots())
            {
                setTarget(null);
                return false;
            }
            return fetch(being, EntityFlags.Food, SlotType.Count, timeStep);
        }
    }
}

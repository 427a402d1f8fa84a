namespace DawnOfMan
{
    /// <summary>
    /// A being whose nutrition is under the threshold eats a Food resource it carries: recovering
    /// for NutritionRecoveryTime, its nutrition rising by NutritionRecoveryPerMeal; the resource is
    /// used up. It eats only when a whole meal fits under full.
    /// </summary>
    public class AiRuleEat : AiRule
    {
        private float mThreshold;

        public AiRuleEat(float threshold)
        {
            mThreshold = threshold;
        }

        public override bool update(Being being, float timeStep)
        {
            Stat nutrition = being.getNutrition();
            if (updateRecovery(being, nutrition, GameplayConstants.NutritionRecoveryPerMeal, GameplayConstants.NutritionRecoveryTime, timeStep))
            {
                return true;
            }
            if (!needsPortion(nutrition.getValue(), mThreshold, GameplayConstants.NutritionRecoveryPerMeal))
            {
                return false;
            }
            PhysicalEntity food = being.getSlotStorage().findOfType(EntityFlags.Food);
            if (food == null)
            {
                return false;
            }
            EntityManager.CurrentInstance.destroyPhysicalEntity(food);
            startRecovery(being, GameplayConstants.NutritionRecoveryTime);
            return true;
        }
    }
}

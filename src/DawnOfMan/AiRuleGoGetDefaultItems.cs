namespace DawnOfMan
{
    /// <summary>
    /// A grown-up human with no tool takes the nearest free tool, on the ground or in a store,
    /// into its Tool slot (children need none: Resident.calculateWarningSign).
    /// </summary>
    public class AiRuleGoGetDefaultItems : AiRule
    {
        public override bool update(Being being, float timeStep)
        {
            Human human = (Human)being;
            if (human.containsAny(EntityFlags.Tool) || human.getAge() == Age.Young)
            {
                setTarget(null);
                return false;
            }
            return fetch(being, EntityFlags.Tool, SlotType.Tool, timeStep);
        }
    }
}

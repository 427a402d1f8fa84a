namespace DawnOfMan
{
    /// <summary>
    /// Takes a resident due to give birth (SettlementManager.isDueToGiveBirth) into the nearest
    /// built structure of its team with room for a human: off the map she can give birth
    /// (Resident.canGiveBirth), and the settlement lets her out afterwards.
    /// </summary>
    public class AiRuleShelter : AiRule
    {
        private const float EnterDistance = 3f;

        public override bool update(Being being, float timeStep)
        {
            if (!SettlementManager.CurrentInstance.isDueToGiveBirth(being))
            {
                return false;
            }
            Structure shelter = null;
            float shelterDistance = float.MaxValue;
            foreach (Entity entity in EntityManager.CurrentInstance.getEntities())
            {
                Structure structure = entity as Structure;
                if (structure != null && structure.isBuilt() && structure.getTeam() == being.getTeam() && structure.canStoreEntity(being.getPhysicalEntityType()) &&
                    (structure.getPosition() - being.getPosition()).magnitude < shelterDistance)
                {
                    shelter = structure;
                    shelterDistance = (structure.getPosition() - being.getPosition()).magnitude;
                }
            }
            if (shelter == null)
            {
                return false;
            }
            if (goTo(being, shelter.getPosition(), EnterDistance, timeStep))
            {
                shelter.getSlotStorage().addItem(being, SlotType.Human);
            }
            return true;
        }
    }
}

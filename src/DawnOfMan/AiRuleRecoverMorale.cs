using System.Collections.Generic;

namespace DawnOfMan
{
    /// <summary>
    /// A resident whose morale is under half walks to the nearest built structure of its team whose
    /// type restores morale and for which it holds no cooldown, recovers morale there for
    /// MoraleStructureRecoveryTime, then keeps a cooldown for that structure type.
    /// </summary>
    public class AiRuleRecoverMorale : AiRule
    {
        private const float MoraleThreshold = 0.5f;
        private const float VisitDistance = 3f;

        private StructureType mStructureType;

        public override bool update(Being being, float timeStep)
        {
            Resident resident = (Resident)being;
            if (updateRecovery(being, being.getMorale(), 1f, GameplayConstants.MoraleStructureRecoveryTime, timeStep))
            {
                if (!being.isRecovering())
                {
                    resident.addMoraleCooldown(mStructureType);
                }
                return true;
            }
            if (being.getMorale().getValue() >= MoraleThreshold)
            {
                return false;
            }
            Structure nearest = null;
            List<Entity> entities = EntityManager.CurrentInstance.getEntities();
            for (int i = 0; i < entities.Count; i++)
            {
                Structure structure = entities[i] as Structure;
                if (structure != null && structure.isBuilt() && structure.getTeam() == being.getTeam() && structure.getStructureType().getMoraleRestoreCooldown() > 0f &&
                    !resident.hasMoraleCooldown(structure.getStructureType()) && EntityManager.isNearer(being.getPosition(), structure, nearest))
                {
                    nearest = structure;
                }
            }
            if (nearest == null)
            {
                return false;
            }
            if (goTo(being, nearest.getPosition(), VisitDistance, timeStep))
            {
                mStructureType = nearest.getStructureType();
                startRecovery(being, GameplayConstants.MoraleStructureRecoveryTime);
            }
            return true;
        }
    }
}

/*
 * A resident's rule that picks a loose resource once and keeps it as its marked target across
 * updates until goTake reaches it or lets it go. The carrying storage is the pulled transport's
 * when there is one, else the being's own.
 */
using System.Collections.Generic;

namespace DawnOfMan
{
    /// <summary>
    /// A resident with no task or command takes the nearest loose resource on the ground that a built
    /// structure of its team can store into its slots, or onto the transport it pulls, while they
    /// have room for it.
    /// </summary>
    public class AiRuleGoGetResourceToStore : AiRule
    {
        public override bool update(Being being, float timeStep)
        {
            Resident resident = (Resident)being;
            Transport transport = being.getAttachedTo() as Transport;
            SlotStorage storage = transport != null ? transport.getSlotStorage() : being.getSlotStorage();
            // A task or command lets the kept target go, so its targeter mark no longer keeps
            // other beings off it.
            if (resident.getTask() != null || resident.getCommandTarget() != null)
            {
                setTarget(null);
                return false;
            }
            // A new search runs only when no target is held, such as after goTake has let one go.
            if (getTarget() == null)
            {
                setTarget(findResource(being, storage));
                if (getTarget() == null)
                {
                    return false;
                }
            }
            // goTake clears the target on arrival, so the resource is kept here for addItem.
            PhysicalEntity resource = getTarget();
            if (goTake(being, timeStep) && storage.addItem(resource) && transport != null)
            {
                transport.updateProps();
            }
            // Returns true while walking too, which stops the lower-priority rules.
            return true;
        }

        private static Resource findResource(Being being, SlotStorage storage)
        {
            Resource nearest = null;
            List<Entity> entities = EntityManager.CurrentInstance.getEntities();
            for (int i = 0; i < entities.Count; i++)
            {
                Resource resource = entities[i] as Resource;
                // Cheap checks and the nearness test come first, so the store lookup below runs
                // only for a nearer candidate.
                if (resource == null || resource.getParent() != null || !resource.isActive() || resource.isLocked() || resource.getTargeterCount() > 0 ||
                    !EntityManager.isNearer(being.getPosition(), resource, nearest) || !storage.canStoreEntity(resource.getPhysicalEntityType()))
                {
                    continue;
                }
                if (EntityManager.CurrentInstance.findNearestStore(resource.getPosition(), being.getTeam(), resource.getPhysicalEntityType()) != null)
                {
                    nearest = resource;
                }
            }
            return nearest;
        }
    }
}

namespace DawnOfMan
{
    /// <summary>
    /// A resident with no task or command that carries resources, or pulls a loaded transport, takes
    /// them to the nearest built structure of its team that accepts the first of them and stores
    /// there those that fit (SlotStorage.addItem: partly filled slots first). What no structure
    /// accepts is put down where the resident stands.
    /// </summary>
    public class AiRuleGoStoreResource : AiRule
    {
        public override bool update(Being being, float timeStep)
        {
            Resident resident = (Resident)being;
            Transport transport = being.getAttachedTo() as Transport;
            SlotStorage storage = transport != null ? transport.getSlotStorage() : being.getSlotStorage();
            PhysicalEntity item = storage.getFirstItem(SlotType.Resource);
            if (item == null || resident.getTask() != null || resident.getCommandTarget() != null)
            {
                return false;
            }
            Structure structure = EntityManager.CurrentInstance.findNearestStore(being.getPosition(), being.getTeam(), item.getPhysicalEntityType());
            if (structure == null)
            {
                storage.removeItem(item);
                item.setPosition(being.getPosition());
            }
            else if (goTo(being, structure.getTargetingPosition(), structure.getTargetDistance(), timeStep))
            {
                while (item != null && structure.canStoreEntity(item.getPhysicalEntityType()))
                {
                    storage.removeItem(item);
                    structure.getSlotStorage().addItem(item);
                    item = storage.getFirstItem(SlotType.Resource);
                }
            }
            else
            {
                // On the way: the cargo is as it was.
                return true;
            }
            if (transport != null)
            {
                transport.updateProps();
            }
            return true;
        }
    }
}

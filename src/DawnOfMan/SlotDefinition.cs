/*
 * Describes Count identical slots of one SlotType, each holding up to Capacity entities (1 by
 * default). countTotalSlots sums Count to size a slot array.
 */
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
public class SlotDefinition
{
    public int Count;
    public int Capacity = 1;
    public SlotType SlotType;
    public EntityTypeRef<ResourceType> ResourceType;

    public static int countTotalSlots(SlotDefinition[] slotDefinition)
    {
        int count = 0;
        for (int i = 0; i < slotDefinition.Length; i++)
        {
            count += slotDefinition[i].Count;
        }
        return count;
    }
}
}

/*
 * Stores physical entities in typed slots owned by a parent entity. Each Slot holds a list of
 * entities that all share one entity type, up to the capacity of its SlotDefinition, and sets
 * itself as each added entity's container. SlotStorage owns the array of Slots and routes adds,
 * removals, searches and counts across them, and it keeps a list of allowed storage restrictions.
 * Only the entity lists and the allowed list are serialized. After initState or deserialize, init
 * must run (with preInit first for loaded data) to rebuild each Slot's parent, index, durability
 * factor and definition. Removals through removeItem try to merge partly filled slots of the same
 * type so stock stays packed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using MeldeMex;


namespace DawnOfMan
{
/// <summary>
/// One storage slot: an ordered list of same-type entities plus the definition that limits what may
/// be held and how many. All fields except the entity list are set only by init.
/// </summary>
public class Slot : SelfSerializable
{
    private PhysicalEntity mParent;
    private int mIndex;
    private float mDurabilityFactor;

    /// <summary>
    /// Only this object is written by serialize, so the list of held entities is a slot's whole
    /// persistent state. The list stays null until the first add.
    /// </summary>
    private SaveState mSaveState = new SaveState();
    private class SaveState
    {
        public EntityList<PhysicalEntity> Entities;
    }

    /// <summary>
    /// Supplies SlotType, Capacity and the single resource type. It is not serialized, so init must
    /// set it before any capacity or type check runs.
    /// </summary>
    private SlotDefinition mSlotDefinition;

    public Slot()
    {
    }
    
    /// <summary>
    /// Binds the slot to its parent and definition. SlotStorage.init calls this for every slot,
    /// whether new or deserialized, so it runs after a load too. A null parent throws
    /// GameException.
    /// </summary>
    public void init(PhysicalEntity parent, int index, float durabilityFactor, SlotDefinition slotDefinition) 
    {
        if (parent == null)
        {
            throw new GameException("Slot parent is null");
        }
        mParent = parent;
        mIndex = index;
        mSlotDefinition = slotDefinition;
        mDurabilityFactor = durabilityFactor;
    }

    /// <summary>
    /// Accepts an entity only if canStoreEntity allows its physical type, which also rejects a full
    /// slot. When the slot is not empty, the entity type must also equal that of the entity at
    /// index 0. The entity's container is then set to this slot.
    /// </summary>
    public void add(PhysicalEntity entity)
    {
        if (!canStoreEntity(entity.getPhysicalEntityType()))
        {
            throw new Exception("Trying to add " + entity.getName() + " to a slot of type " + mSlotDefinition.SlotType);
        }
        if (entity == null)
        {
            throw new Exception("Trying to add null entity to slot");
        }
        if(mSaveState.Entities != null && mSaveState.Entities.Count > 0 && mSaveState.Entities[0].getEntityType() != entity.getEntityType())
        {
            throw new Exception("Trying to add an entity of type " + mSaveState.Entities[0].getEntityType().getName() + ", to a slot of type: " + entity.getEntityType().getName());
        }
        // The list is created on first use, so an empty slot may have a null list; the readers
        // below treat null as empty.
        if (mSaveState.Entities == null)
        {
            mSaveState.Entities = new EntityList<PhysicalEntity>();
        }
        mSaveState.Entities.add(entity);
        entity.setContainer(this);
    }

    /// <summary>
    /// Returns the index of the first entry equal to the given entity, or -1 when it is absent or
    /// the list is null.
    /// </summary>
    public int find(PhysicalEntity entity)
    {
        if (mSaveState.Entities != null)
        {
            int count = mSaveState.Entities.Count;
            for (int i = 0; i < count; ++i)    
            {
                if (mSaveState.Entities[i] == entity)
                {
                    return i;
                }
            }    
        }
        return -1;
    }

    /// <summary>
    /// Returns the index of the first entity whose entity type equals the given type, or -1.
    /// SlotStorage.removeItem uses this to pick what to take out.
    /// </summary>
    public int find(PhysicalEntityType entityType)
    {
        if (mSaveState.Entities != null)
        {
            int count = mSaveState.Entities.Count;
            for (int i = 0; i < count; ++i)    
            {
                if (mSaveState.Entities[i].getEntityType() == entityType)
                {
                    return i;
                }
            }    
        }
        return -1;
    }

    /// <summary>
    /// Detaches the entity at index i and returns it so callers such as condense and preInit can
    /// move it elsewhere. Its container is cleared before it leaves the list.
    /// </summary>
    public PhysicalEntity remove(int i)
    {
        PhysicalEntity ret = mSaveState.Entities[i];
        ret.setContainer(null);
        mSaveState.Entities.removeAt(i);
        return ret;
    }

    /// <summary>
    /// Throws when the entity is not in this slot, rather than returning a flag as
    /// SlotStorage.removeItem does.
    /// </summary>
    public void remove(PhysicalEntity entity)
    {
        int foundIndex = find(entity);
        if (foundIndex == -1)
        {
            throw new Exception("Could not find entity to remove in slot: " + entity);
        }
        remove(foundIndex);
    }

    public int getAmount()
    {
        if (mSaveState.Entities != null)
        {
            return mSaveState.Entities.Count;
        }
        return 0;
    }

    /// <summary>
    /// A slot's type is the type of its first entity, because add keeps every entry the same type.
    /// Null means the slot is empty.
    /// </summary>
    public PhysicalEntityType getEntityType()
    {
        if (mSaveState.Entities != null && mSaveState.Entities.Count > 0)
        {
            PhysicalEntity entity = mSaveState.Entities[0];
            return entity.getPhysicalEntityType();
        }
        return null;
    }

    /// <summary>
    /// Uses &gt;= so a slot whose amount exceeds its capacity still counts as full.
    /// </summary>
    public bool isFull()
    {
        return getAmount() >= mSlotDefinition.Capacity;
    }
    public SlotType getSlotType()
    {
        return mSlotDefinition.SlotType;
    }

    /// <summary>
    /// Reads the definition's resource type, which canStoreEntity compares against for
    /// SingleResource slots.
    /// </summary>
    public ResourceType getSingleResourceType()
    {
        return mSlotDefinition.ResourceType.Value;
    }

    public int getCapacity()
    {
        return mSlotDefinition.Capacity;
    }

    /// <summary>
    /// Example: capacity 5 with 3 held gives 2. The result is negative if the amount exceeds
    /// capacity.
    /// </summary>
    public int getSpaceLeft()
    {
        return mSlotDefinition.Capacity - getAmount();
    }

    /// <summary>
    /// Returns the first entity cast to Resource, or null when the slot is empty or the first
    /// entity is not a Resource.
    /// </summary>
    public Resource getResource()
    {
        if (mSaveState.Entities != null && mSaveState.Entities.Count > 0)
        {
            return (mSaveState.Entities[0]) as Resource;
        }
        return null;
    }

    /// <summary>
    /// Has no bounds or null-list check, so callers first confirm that i is below getAmount().
    /// </summary>
    public PhysicalEntity getEntity(int i)
    {
        return mSaveState.Entities[i];
    }

    /// <summary>
    /// While the slot is empty, the decision rests on the slot definition alone. Once something is
    /// stored, only that same physical type is accepted, so a Tool slot whose first item is of type
    /// X then takes only X.
    /// </summary>
    public bool canStoreEntity(PhysicalEntityType entityType)
    {
        if (isFull())
        {
            return false;
        }
        if (mSaveState.Entities == null || mSaveState.Entities.Count == 0)
        {
            // Flag cases accept any type carrying one of the listed flags, so AnimalFood takes
            // drinks or herbivore-edible types. SlotType values without a case, such as Count,
            // store nothing.
            switch (mSlotDefinition.SlotType)
            {
                case SlotType.Tool:
                    return entityType.hasAnyFlag(EntityFlags.Tool);
                case SlotType.Food:
                    return entityType.hasAnyFlag(EntityFlags.Food);
                case SlotType.AnimalFood:
                    return entityType.hasAnyFlag(EntityFlags.Drink | EntityFlags.HerbivoreEdible);
                case SlotType.Clothing:
                    return entityType.hasAnyFlag(EntityFlags.Clothing);
                case SlotType.SingleResource:
                    return entityType == mSlotDefinition.ResourceType.Value;
                case SlotType.Human:
                    return entityType is HumanType;
                case SlotType.Animal:
                    return entityType is AnimalType;
                case SlotType.Resource:
                    return entityType is ResourceType;
                case SlotType.Wood:
                    return entityType.getStorageCategory() == StorageCategory.Wood;
                case SlotType.Rock:
                    return entityType.getStorageCategory() == StorageCategory.Rock;
                default:
                    return false;
            }
        }
        // Non-empty and not full: the incoming type must equal the stored type exactly.
        return getEntityType() == entityType;
    }

    public float getDurabilityFactor()
    {
        return mDurabilityFactor;
    }

    public int getIndex()
    {
        return mIndex;
    }

    /// <summary>
    /// Requires the entity list to exist. Entries are dropped directly rather than through remove.
    /// </summary>
    public void clear()
        {
            mSaveState.Entities.clear();
        }

    /// <summary>
    /// Writes only the entity list. Parent, index, durability and definition come back through
    /// init.
    /// </summary>
    public void serialize(Serializer serializer, SerializerState serializerState)
    {
        serializer.serialize(mSaveState, serializerState);
    }

    /// <summary>
    /// Refills only the entity list, so SlotStorage.init must follow before capacity or type checks
    /// are used.
    /// </summary>
    public void deserialize(Deserializer deserializer, DeserializerState deserializerState)
    {
        deserializer.deserialize(mSaveState, deserializerState);
    }

    public PhysicalEntity getParent()
    {
        return mParent;
    }
}

/// <summary>
/// Array of slots belonging to one parent, laid out in SlotDefinition order. An optional allow-list
/// filters which entity types addItem and several queries accept.
/// </summary>
public class SlotStorage : SelfSerializable
{
    /// <summary>
    /// Slots and the allow-list make up the persisted state. AllowedResources stays null until
    /// setAllowedStore adds the first entry.
    /// </summary>
    class SaveState
    {
        public Slot[] Slots;
        public List<StorageRestriction> AllowedResources;
    }
    SaveState mSaveState = new SaveState();

    /// <summary>
    /// Restrictions from the definition. Null means the storage is unrestricted, so isAllowedStore
    /// and isAllowedEntity return true without consulting AllowedResources.
    /// </summary>
    StorageRestriction[] mStorageRestrictions;

    public SlotStorage()
    {
    }

    /// <summary>
    /// Sizes the slot array to the sum of all definition counts and allows every restriction given.
    /// For example, definitions with Count 3 and 2 give 5 null entries. The Slot objects themselves
    /// are created later by init.
    /// </summary>
    public void initState(SlotDefinition[] slotDefinitions, StorageRestriction[] storageRestrictions)
    {
        mStorageRestrictions = storageRestrictions;
        int slotCount = 0;
        for (int i = 0; i < slotDefinitions.Length; i++)
        {
            slotCount += slotDefinitions[i].Count;
        }
        mSaveState.Slots = new Slot[slotCount];

        // mStorageRestrictions is assigned first because setAllowedStore checks isAllowedStore,
        // which treats a null restriction set as allowing everything and would add nothing.
        if (storageRestrictions != null)
        {
            for (int i = 0; i < storageRestrictions.Length; ++i)
            {
                setAllowedStore(storageRestrictions[i], true);
            }
        }
    }

    /// <summary>
    /// Rebuilds the array for new definitions, reusing the parent and durability factor of the
    /// current first slot, so at least one slot must exist. initState refills the array with nulls,
    /// and init then creates a fresh Slot for every index.
    /// </summary>
    public void recreateSlots(SlotDefinition[] slotDefinitions, StorageRestriction[] storageRestrictions)
    {
        Slot[] existingSlots = mSaveState.Slots;
        PhysicalEntity parent = existingSlots[0].getParent();
        initState(slotDefinitions, storageRestrictions);
        init(parent, slotDefinitions, storageRestrictions, existingSlots[0].getDurabilityFactor());
    }

    /// <summary>
    /// Reconciles loaded data with the current definitions. If the saved slot count differs, every
    /// entity is pulled out and the storage is rebuilt using the parent type's durability factor.
    /// Each entity is then put back into the first slot that accepts it. If the counts match,
    /// nothing happens here and init binds the loaded slots.
    /// </summary>
    public void preInit(PhysicalEntity parent, SlotDefinition[] slotDefinitions, StorageRestriction[] storageRestrictions)
    {
        if (mSaveState.Slots.Length != SlotDefinition.countTotalSlots(slotDefinitions))
        {
            // Someone changed the number of slots for this entity, putting this in the savegame. Just remove all the entities in 
            // the slots, and re-init them
            UnityEngine.Debug.LogWarning("Replacing slots in " + parent + " as savegame doesn't match definitions");
            List<PhysicalEntity> physicalEntities = new List<PhysicalEntity>();
            for (int i = 0; i < mSaveState.Slots.Length; ++i)
            {
                Slot slot = mSaveState.Slots[i];
                // Removes index 0 repeatedly until the slot is empty, which also clears each
                // entity's container.
                while (slot.getAmount() > 0)
                {
                    physicalEntities.Add(slot.remove(0));
                }
            }
            initState(slotDefinitions, storageRestrictions);
            // Unlike recreateSlots, the durability factor here comes from the parent's type, not
            // from an existing slot.
            init(parent, slotDefinitions, storageRestrictions, parent.getPhysicalEntityType().getDurabilityFactor());
            for (int i = 0; i < physicalEntities.Count; ++i)
            {
                PhysicalEntity entity = physicalEntities[i];
                bool anySlotAdded = false;
                for (int slotIndex = 0; slotIndex < mSaveState.Slots.Length; ++slotIndex)
                {
                    Slot slot = mSaveState.Slots[slotIndex];
                    // Placement skips the allow-list and the partly-filled-first order of addItem;
                    // the first accepting slot wins.
                    if (slot.canStoreEntity(entity.getPhysicalEntityType()))
                    {
                        slot.add(entity);
                        anySlotAdded = true;
                        break;
                    }
                }
                if (!anySlotAdded)
                {
                    // No slot was added, so current slot storage didn't match, we need to throw these away
                    entity.setManuallyActive(true);
                    // An entity that no slot accepts stays out of storage: it is set manually
                    // active and, if it is a Being, switched to idle with AnimationType.Count and
                    // 0.
                    Being being = entity as Being;
                    if (being != null)
                    {
                        being.setIdle(AnimationType.Count, 0.0f);
                    }
                }
            }
        }
    }
        
    /// <summary>
    /// Binds every slot to its parent and definition. AllowedResources is seeded from the
    /// restrictions only when no list was loaded, so a saved allow-list is kept. The array must
    /// already hold exactly countTotalSlots entries, from initState or deserialize, or this throws.
    /// </summary>
    public void init(PhysicalEntity parent, SlotDefinition[] slotDefinitions, StorageRestriction[] storageRestrictions, float durabilityFactor)
    {
        mStorageRestrictions = storageRestrictions;

        int slotDefCount = slotDefinitions.Length;
        if (storageRestrictions != null && mSaveState.AllowedResources == null)
        {
            for (int i = 0; i < storageRestrictions.Length; ++i)
            {
                setAllowedStore(storageRestrictions[i], true);
            }
        }

        if (mSaveState.Slots.Length != SlotDefinition.countTotalSlots(slotDefinitions))
        {
            throw new Exception("Slots don't match definitions");
        }
        // Slots are numbered consecutively in definition order. For Count 2 then 3, the first
        // definition gets indices 0-1 and the second gets 2-4.
        int curIndex = 0;
        for (int i = 0; i < slotDefCount; i++)
        {
            SlotDefinition slotDefinition = slotDefinitions[i];
            for (int j = 0; j < slotDefinition.Count; ++j)
            {
                // Null entries come from initState. Deserialized entries already exist and keep
                // their entity lists.
                if (mSaveState.Slots[curIndex] == null)
                {
                    mSaveState.Slots[curIndex] = new Slot();
                }
                mSaveState.Slots[curIndex].init(parent, curIndex, durabilityFactor, slotDefinition);
                ++curIndex;
            }
        }
    }

    public int getSlotCount()
    {
        return mSaveState.Slots.Length;
    }

    public Slot getSlot(int i)
    {
        return mSaveState.Slots[i];
    }
        
    /// <summary>
    /// Returns false when the allow-list rejects the entity's type or no slot accepts it. slotType
    /// filters only the empty-slot pass, and SlotType.Count means any slot type.
    /// </summary>
    public bool addItem(PhysicalEntity entity, SlotType slotType = SlotType.Count) 
    {
        if (entity == null)
        {
            throw new Exception("Trying to add null entity to slot");
        }
        if (!isAllowedEntity(entity.getPhysicalEntityType()))
        {
            return false;
        }

        int slotCount = mSaveState.Slots.Length;
        // First try to find a slot with the same type of resource that is not full.
        for (int i = 0; i < slotCount; ++i)
        {
            // This pass ignores slotType, so an entity joins a partly filled stack of its own type
            // wherever one exists. Example: if Wood slot 0 holds 3 of 5 logs and slot 1 is empty,
            // a log goes to slot 0.
            Slot slot = mSaveState.Slots[i];
            if (slot.canStoreEntity(entity.getPhysicalEntityType()) && slot.getAmount() > 0)
            {
                slot.add(entity);
                return true;
            }
        }
        // Then an empty slot
        for (int i = 0; i < slotCount; ++i)
        {
            Slot slot = mSaveState.Slots[i];
            // Every non-empty slot that could accept the entity was already tried above, so this
            // in effect picks the first empty slot of the requested type.
            if (slot.canStoreEntity(entity.getPhysicalEntityType())
                    && (slotType == SlotType.Count || slotType == slot.getSlotType()))
            {
                slot.add(entity);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns how many entities were stored. Rejected ones are not reported individually.
    /// </summary>
    public int addItems(List<PhysicalEntity> entities, SlotType slotType)
    {
        int length = entities.Count;
        int numAdded = 0;
        for (int i = 0; i < length; ++i)
        {
            if (addItem(entities[i], slotType))
            {
                ++numAdded;
            }
        }
        return numAdded;
    }

    /// <summary>
    /// Takes the first matching entity from the first slot holding the type, then tries to merge
    /// that slot with a sibling. Returns null when no entity of the type is stored.
    /// </summary>
    public PhysicalEntity removeItem(PhysicalEntityType entityType)
    {
        int slotCount = mSaveState.Slots.Length;
        for (int i = 0; i < slotCount; ++i)
        {
            Slot slot = mSaveState.Slots[i];
            int indexOfEntity = slot.find(entityType);
            if (indexOfEntity >= 0)
            {
                PhysicalEntity retEntity = slot.remove(indexOfEntity);
                tryCondense(slot);
                return retEntity;
            }
        }
        return null;
    }
        
    /// <summary>
    /// Searches by entity instead of type and reports whether it was found and removed.
    /// </summary>
    public bool removeItem(PhysicalEntity entity)
    {
        int slotCount = mSaveState.Slots.Length;
        for (int i = 0; i < slotCount; ++i)
        {
            Slot slot = mSaveState.Slots[i];
            int indexOfEntity = slot.find(entity);
            if (indexOfEntity >= 0)
            {
                PhysicalEntity retEntity = slot.remove(indexOfEntity);
                if (retEntity != null)
                {
                    tryCondense(slot);
                    return true;
                }
            }
        }
        return false;
    }



    /// <summary>
    /// Removes entities one at a time and stops at the first miss. The list may be shorter than
    /// amount, and it is empty when amount is zero or less.
    /// </summary>
    public List<PhysicalEntity> removeItems(PhysicalEntityType entityType, int amount)
    {
        List<PhysicalEntity> retVal = new List<PhysicalEntity>();
        for (int i = 0; i < amount; ++i)
        {
            PhysicalEntity entity = removeItem(entityType);
            if (entity != null)
            {
                retVal.Add(entity);
            }
            else
            {
                break;
            }
        }
        return retVal;
    }

    /// <summary>
    /// Merges the candidate with the first other slot of the same slot type and entity type whose
    /// capacity can hold both contents. The smaller stack moves into the larger; on a tie the other
    /// slot moves into the candidate. Example: capacity 10, candidate left with 3, sibling with 6;
    /// 9 &lt;= 10 and 3 &lt; 6, so the candidate's 3 move over and it empties. Empty candidates and
    /// capacity-1 slots are skipped.
    /// </summary>
    private void tryCondense(Slot candidateSlot)
    {
        if (candidateSlot.getAmount() > 0 && candidateSlot.getCapacity() > 1)
        {
            // I had some problems with being able to add an item in one slot, then the resource would be returned validly
            // containing the right type of resource, but being nested within this candidate slot.
            // This check should that from happening, even if things are still removed from the candidate slot
            PhysicalEntityType requiredType = candidateSlot.getEntityType();
            int slotCount = mSaveState.Slots.Length;
            for (int i = 0; i < slotCount; ++i)
            {
                Slot slot = mSaveState.Slots[i];
                if (slot != candidateSlot && slot.getAmount() > 0)
                {
                    if (slot.getSlotType() == candidateSlot.getSlotType() && slot.getEntityType() == requiredType)
                    {
                        if (slot.getAmount() + candidateSlot.getAmount() <= slot.getCapacity())
                        {
                            // We can condense. Condense the one with the lowest amount into the one with the highest amount
                            if (candidateSlot.getAmount() < slot.getAmount())
                            {
                                // Candidate slot has fewer
                                condense(candidateSlot, slot);
                            }
                            else
                            {
                                // Candidate slot has more
                                condense(slot, candidateSlot);
                            }
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves entities one by one from the front. add re-checks type and capacity, so callers make
    /// sure the combined amount fits.
    /// </summary>
    private void condense(Slot source, Slot destination)
    {
        while (source.getAmount() > 0)
        {
            PhysicalEntity entity = source.getEntity(0);
            source.remove(0);
            destination.add(entity);
        }
    }

    /// <summary>
    /// Returns the first entity of the first non-empty slot of the given slot type, Resource slots
    /// by default, or null.
    /// </summary>
    public PhysicalEntity getFirstItem(SlotType slotType = SlotType.Resource)
    {
        int slotCount = mSaveState.Slots.Length;
        for (int i = 0; i < slotCount; ++i)
        {
            Slot slot = mSaveState.Slots[i];
            if (slot.getSlotType() == slotType)
            {
                int amount = slot.getAmount();
                if (amount > 0)
                {
                    return slot.getEntity(0);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Sums the amounts of slots whose contents have exactly this physical type. Empty slots report
    /// a null type.
    /// </summary>
    public int countOfType(PhysicalEntityType entityType)
    {
        int count = 0;
        int slotCount = mSaveState.Slots.Length;
        for (int i = 0; i < slotCount; ++i)
        {
            if (mSaveState.Slots[i].getEntityType() == entityType)
            {
                count += (mSaveState.Slots[i].getAmount());
            }
        }
        return count;
    }

    /// <summary>
    /// Adds the whole amount of each non-empty slot whose stored type has any of the flags.
    /// </summary>
    public int countOfType(EntityFlags entityFlags)
    {
        int count = 0;
        int slotCount = mSaveState.Slots.Length;
        for (int i = 0; i < slotCount; ++i)
        {
            Slot slot = mSaveState.Slots[i];
            // Not all entity types are physical, so they can be null
            if (slot.getAmount() > 0 && slot.getEntityType().hasAnyFlag(entityFlags))
            {
                count += (slot.getAmount());
            }
        }
        return count;
    }

    /// <summary>
    /// Total entities held across all slots, whatever their type.
    /// </summary>
    public int countResources()
    {
        int count = 0;
        int slotCount = mSaveState.Slots.Length;
        for (int i = 0; i < slotCount; ++i)
        {
            count += (mSaveState.Slots[i].getAmount());
        }
        return count;
    }

    /**
	 * Count the number of resources of type. And depending on the criteria also checks for if isLocked matches some state
	 */
    public int countOfTypeWithLockedState(ResourceType resourceType, bool locked)
    {
        int count = 0;
        int slotCount = mSaveState.Slots.Length;
        for (int i = 0; i < slotCount; ++i)
        {
            Slot slot = mSaveState.Slots[i];
            if (slot.getEntityType() == resourceType)
            {
                // Only the first entity's lock state is checked, and the whole slot amount counts
                // on a match, so a slot mixing locked and unlocked resources is judged by index 0.
                Resource firstEntity = slot.getEntity(0) as Resource;
                if (firstEntity != null && firstEntity.isLocked() == locked)
                {
                    count += (mSaveState.Slots[i].getAmount());
                }
            }
        }
        return count;
    }

    /**
	 * Depending on the criteria also checks for if isLocked matches some state
	 */
    public EntityAmounts findLockedStateResources(bool lockedState)
    {
        // Stays null when nothing matches, so callers get null rather than an empty collection.
        // Each matching resource adds 1 to its resource type.
        EntityAmounts entityAmounts = null;
        int slotCount = mSaveState.Slots.Length;
        for (int i = 0; i < slotCount; ++i)
        {
            Slot slot = mSaveState.Slots[i];
            int count = slot.getAmount();
            for (int j = 0; j < count; ++j)
            {
                Resource resource = slot.getEntity(j) as Resource;
                if (resource != null && resource.isLocked() == lockedState)
                {
                    if (entityAmounts == null)
                    {
                        entityAmounts = new EntityAmounts();
                    }
                    entityAmounts.add(resource.getResourceType(), 1);
                }
            }
        }
        return entityAmounts;
    }

    /// <summary>
    /// Sums free space in slots that would accept the type now, without consulting the allow-list;
    /// full slots add nothing. Example: two empty Wood slots of capacity 5 plus one holding 2 logs
    /// of capacity 5 give 5 + 5 + 3 = 13 for logs.
    /// </summary>
    public int countSpaceLeft(PhysicalEntityType entityType)
    {
        int count = 0;
        int slotCount = mSaveState.Slots.Length;
        for (int i = 0; i < slotCount; ++i)
        {
            if (mSaveState.Slots[i].canStoreEntity(entityType))
            {
                count += (mSaveState.Slots[i].getSpaceLeft());
            }
        }
        return count;
    }

    /// <summary>
    /// Returns the total capacity of empty slots of the type, not the number of slots. For example,
    /// two empty Food slots of capacity 4 give 8.
    /// </summary>
    public int countEmptySlots(SlotType slotType)
    {
        int count = 0;
        int slotCount = mSaveState.Slots.Length;
        for (int i = 0; i < slotCount; ++i)
        {
            if (mSaveState.Slots[i].getAmount() == 0 && mSaveState.Slots[i].getSlotType() == slotType)
            {
                count += (mSaveState.Slots[i].getCapacity());
            }
        }
        return count;
    }

    /// <summary>
    /// Items divided by capacity over all slots of the type, or 0 when there are none. Example:
    /// capacities 5 and 5 holding 3 items give 0.3.
    /// </summary>
    public float calculateSlotFillRatio(SlotType slotType)
    {
        int itemCount = 0;
        int capacity = 0;
        int slotCount = mSaveState.Slots.Length;
        for (int i = 0; i < slotCount; ++i)
        {
            Slot slot = mSaveState.Slots[i];
            if (slot.getSlotType() == slotType)
            {
                capacity += (slot.getCapacity());
                itemCount += (slot.getAmount());
            }
        }
        if (capacity == 0)
        {
            return 0.0f;
        }
        return ((float)itemCount) / capacity;
    }

    public bool anyEmptySlots(SlotType slotType = SlotType.Resource)
    {
        int slotCount = mSaveState.Slots.Length;
        for (int i = 0; i < slotCount; ++i)
        {
            Slot slot = mSaveState.Slots[i];
            if (slot.getSlotType() == slotType && slot.getAmount() == 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Looks only at the first entity of each slot and returns the resource whose type scores
    /// highest for the attribute. Ties keep the earlier slot, and a score of 0 or less never
    /// qualifies. freeOnly skips resources that already have targeters. Returns null for
    /// ResourceAttribute.Count or a null slot array.
    /// </summary>
    public Resource findTool(ResourceAttribute attribute, bool freeOnly = false)
    {
        int bestVal = 0;
        Resource retVal = null;
        if (mSaveState.Slots != null && attribute != ResourceAttribute.Count)
        {
            int slotCount = mSaveState.Slots.Length;
            for (int i = 0; i < slotCount; ++i)
            {
                if (mSaveState.Slots[i].getAmount() > 0)
                {
                    Resource resource = mSaveState.Slots[i].getEntity(0) as Resource;
                    if (resource != null && (!freeOnly || resource.getTargeterCount() == 0))
                    {
                        int retSpeed = resource.getResourceType().getAttribute(attribute);
                        if (retSpeed > bestVal)
                        {
                            retVal = resource;
                            bestVal = retSpeed;
                        }
                    }
                }
            }
        }
        return retVal;
    }

    /// <summary>
    /// Tests the first entity of each non-empty slot, by its entity type, against any of the flags.
    /// </summary>
    public PhysicalEntity findOfType(EntityFlags flag)
    {
        int count = mSaveState.Slots.Length;
        for (int i = 0; i < count; ++i)    
        {
            Slot slot = mSaveState.Slots[i];
            if (slot != null && slot.getAmount() > 0)
            {
                PhysicalEntity physicalEntity = slot.getEntity(0);
                if (physicalEntity != null && physicalEntity.getEntityType().hasAnyFlag(flag))
                {
                    return physicalEntity;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first entity, as a Resource, from the first non-empty slot of the given slot
    /// type.
    /// </summary>
    public Resource findInSlotType(SlotType slotType)
    {
        int count = mSaveState.Slots.Length;
        for (int i = 0; i < count; ++i)    
        {
            Slot slot = mSaveState.Slots[i];
            if (slot != null && slot.getAmount() > 0 && slot.getSlotType() == slotType)
            {
                Resource resource = slot.getEntity(0) as Resource;
                if (resource != null)
                {
                    return resource;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Matches on the first entity's resource type, across all slot types.
    /// </summary>
    public Resource findOfType(ResourceType resourceType)
    {
        int count = mSaveState.Slots.Length;
        for (int i = 0; i < count; ++i)    
        {
            Slot slot = mSaveState.Slots[i];
            if (slot.getAmount() > 0)
            {
                Resource resource = slot.getEntity(0) as Resource;
                if (resource != null && resource.getResourceType() == resourceType)
                {
                    return resource;
                }
            }
        }
        return null;
    }

    /**
	 * Find an item of certain type, that also matches the isLocked state.
	 */
    public Resource findItemWithLockedState(ResourceType resourceType, bool locked)
    {
        // Unlike countOfTypeWithLockedState, this checks every entity in every slot, not just
        // index 0.
        int count = mSaveState.Slots.Length;
        for (int i = 0; i < count; ++i)    
        {
            Slot slot = mSaveState.Slots[i];
            for (int j = 0, entityCount = slot.getAmount(); j < entityCount; ++j)
            {
                Resource resource = slot.getEntity(j) as Resource;
                if (resource != null && resource.getResourceType() == resourceType && resource.isLocked() == locked)
                {
                    return resource;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Scans every stored entity and returns true as soon as one Resource is locked.
    /// </summary>
    public bool containsAnyLockedEntities()
    {
        int count = mSaveState.Slots.Length;
        for (int i = 0; i < count; ++i)    
        {
            Slot slot = mSaveState.Slots[i];
            for (int j = 0, entityCount = slot.getAmount(); j < entityCount; ++j)
            {
                Resource resource = slot.getEntity(j) as Resource;
                if (resource != null && resource.isLocked())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True when the allow-list admits the type and at least one slot would accept it now, meaning
    /// it is not full and its type matches.
    /// </summary>
    public bool canStoreEntity(PhysicalEntityType entityType)
    {
        if (isAllowedEntity(entityType))
        {
            int count = mSaveState.Slots.Length;
            for (int i = 0; i < count; ++i)    
            {
                if (mSaveState.Slots[i].canStoreEntity(entityType))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True for any slot of the type that is not full, including partly filled ones holding an
    /// unrelated entity type.
    /// </summary>
    public bool anySpaceLeft(SlotType slotType = SlotType.Resource)
    {
        int slotCount = mSaveState.Slots.Length;
        for (int i = 0; i < slotCount; ++i)    
        {
            if (mSaveState.Slots[i].getSlotType() == slotType && !mSaveState.Slots[i].isFull())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Tests the stored type of each non-empty slot against T.
    /// </summary>
    public bool containsAny<T>() where T : PhysicalEntityType
    {
        int count = mSaveState.Slots.Length;
        for (int i = 0; i < count; ++i)    
        {
            if (mSaveState.Slots[i].getEntityType() is T && mSaveState.Slots[i].getAmount() > 0)
            {
                return true;
            }
        }
        return false;
    }

    public bool containsAny(EntityType entityType)
    {
        int count = mSaveState.Slots.Length;
        for (int i = 0; i < count; ++i)    
        {
            if (mSaveState.Slots[i].getAmount() > 0 && mSaveState.Slots[i].getEntityType() == entityType)
            {
                return true;
            }
        }
        return false;
    }

    public bool containsAny(SlotType slotType)
    {
        int count = mSaveState.Slots.Length;
        for (int i = 0; i < count; ++i)    
        {
            if (mSaveState.Slots[i].getAmount() > 0 && mSaveState.Slots[i].getSlotType() == slotType && mSaveState.Slots[i].getAmount() > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// True when some slot holds this type but is neither empty nor full, meaning a stack that more
    /// of the same could join.
    /// </summary>
    public bool containsUnfilledSlots(EntityType entityType)
    {
        int count = mSaveState.Slots.Length;
        for (int i = 0; i < count; ++i)    
        {
            int amount = mSaveState.Slots[i].getAmount();
            if (amount > 0 && amount < mSaveState.Slots[i].getCapacity() && mSaveState.Slots[i].getEntityType() == entityType)
            {
                return true;
            }
        }
        return false;
    }


    public bool hasResourceSpace(PhysicalEntityType entityTypeToStore)
    {
        if (!isAllowedEntity(entityTypeToStore))
        {
            return false;
        }
        int slotCount = mSaveState.Slots.Length;
        for (int i = 0; i < slotCount; ++i)    
        {
            Slot slot = mSaveState.Slots[i];
            if (slot.canStoreEntity(entityTypeToStore))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Persists the slot array and the allow-list. mStorageRestrictions is restored through init.
    /// </summary>
    public void serialize(Serializer serializer, SerializerState serializerState)
    {
        serializer.serialize(mSaveState, serializerState);
    }

    public void deserialize(Deserializer deserializer, DeserializerState deserializerState)
    {
        deserializer.deserialize(mSaveState, deserializerState);
    }
    /// <summary>
    /// Moves every stored entity to its slot's parent position.
    /// </summary>
    public void updatePositionsFromParent()
    {
        int count = mSaveState.Slots.Length;
        for (int i = 0; i < count; ++i)    
        {
            Slot slot = mSaveState.Slots[i];
            Vector3 pos = slot.getParent().getPosition();
            for (int j = 0, entityCount = slot.getAmount(); j < entityCount; ++j)
            {
                slot.getEntity(j).setPosition(pos);
            }
        }
    }

    public bool hasAnySlotsOfType(SlotType slotType)
    {
        int count = mSaveState.Slots.Length;
        for (int i = 0; i < count; ++i)    
        {
            if (mSaveState.Slots[i].getSlotType() == slotType)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Null restrictions allow everything. Otherwise this is true only if AllowedResources holds a
    /// matching entry, so an absent or empty list allows nothing.
    /// </summary>
    public bool isAllowedStore(StorageRestriction storageRestriction)
    {
        if (mStorageRestrictions == null)
        {
            return true;
        }
        if (mSaveState.AllowedResources != null)
        {
            for (int i = 0; i < mSaveState.AllowedResources.Count; ++i)
            {
                if (mSaveState.AllowedResources[i].matches(storageRestriction))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same rule as isAllowedStore, but tested against an entity type through
    /// StorageRestriction.isAllowed.
    /// </summary>
    public bool isAllowedEntity(EntityType entityType)
    {
        if (mStorageRestrictions == null)
        {
            return true;
        }
        if (mSaveState.AllowedResources != null)
        {
            for (int i = 0; i < mSaveState.AllowedResources.Count; ++i)
            {
                if (mSaveState.AllowedResources[i].isAllowed(entityType))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Turning a restriction on appends it only if no matching entry exists, creating the list on
    /// first use, so repeated calls keep one entry. Turning it off removes only the first matching
    /// entry. With no restriction set, isAllowedStore is already true and turning on adds nothing.
    /// </summary>
    public void setAllowedStore(StorageRestriction storageRestriction, bool value)
    {
        if (value)
        {
            if (!isAllowedStore(storageRestriction))
            {
                if (mSaveState.AllowedResources == null)
                {
                    mSaveState.AllowedResources = new List<StorageRestriction>();
                }
                mSaveState.AllowedResources.Add(storageRestriction);
            }
        }
        else
        {
            if (mSaveState.AllowedResources != null)
            {
                for (int i = 0; i < mSaveState.AllowedResources.Count; ++i)
                {
                    if (mSaveState.AllowedResources[i].matches(storageRestriction))
                    {
                        mSaveState.AllowedResources.RemoveAt(i);
                        break;
                    }
                }
            }
        }
    }
}
}

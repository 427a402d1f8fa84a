/*
 * Keeps everything a world entity must save in PhysicalEntitySaveState, which the constructor
 * links into the base save state. The game objects, the holding slot, the attached-to link and the
 * targeter count live only in fields. A new entity gets initState; preInit rebuilds the unsaved
 * back references from slot contents and the attachment list; init builds the Unity objects and
 * applies the saved transform and active flag. Storing the entity in a slot deactivates it, and
 * attachments link entities both ways with only the forward list saved. morphPhysicalEntity lets a
 * replacing entity take over another's id, place and game object.
 */
using UnityEngine;
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// An entity placed in the world: position, direction, model, slots, attachments.
    /// </summary>
    public class PhysicalEntity : Entity
    {
        /// <summary>
        /// The fields here are saved; the class's own fields are not.
        /// </summary>
        public class PhysicalEntitySaveState
        {
            public Vector3 Position;
            public Vector3 Direction = Vector3.forward;
            /// <summary>
            /// False while the entity is held in a slot, off the map.
            /// </summary>
            public bool Active = true;
            public bool HighPriority;
            public EntityList<PhysicalEntity> AttachedEntities;
            public SlotStorage SlotStorage;
            public object DerivedState;
        }

        protected PhysicalEntitySaveState mPhysicalEntitySaveState = new PhysicalEntitySaveState();
        /// <summary>
        /// The model instance, a child of the root game object.
        /// </summary>
        protected GameObject mChildObject;
        /// <summary>
        /// Cache for getNearestActiveNode; setPosition clears it so the node is looked up again for
        /// the new spot.
        /// </summary>
        protected NavigationNode mNearestActiveNode;

        private GameObject mGameObject;
        /// <summary>
        /// The slot holding this entity, null when it is not stored; set by setContainer and
        /// restored in preInit.
        /// </summary>
        private Slot mContainer;
        private PhysicalEntity mAttachedTo;
        /// <summary>
        /// Not saved, so it starts at 0 after loading.
        /// </summary>
        private int mTargeterCount;

        public PhysicalEntity()
        {
            // Links this class's save state into the base entity's save state.
            mSaveState.DerivedState = mPhysicalEntitySaveState;
        }

        public override void initState(int entityId, EntityType entityType, EntityParameters parameters)
        {
            base.initState(entityId, entityType, parameters);
            // Null parameters leave Position at the origin.
            if (parameters != null)
            {
                mPhysicalEntitySaveState.Position = parameters.getPosition();
            }
            PhysicalEntityType physicalEntityType = getPhysicalEntityType();
            SlotDefinition[] slotDefinitions = physicalEntityType.getSlotDefinitions();
            // Slot storage exists only when the subclass allows slots and the type defines at
            // least one; otherwise getSlotStorage returns null and canStoreEntity is false.
            if (canHaveSlots() && slotDefinitions != null && slotDefinitions.Length > 0)
            {
                mPhysicalEntitySaveState.SlotStorage = new SlotStorage();
                mPhysicalEntitySaveState.SlotStorage.initState(slotDefinitions, physicalEntityType.getStorageRestrictions());
            }
        }

        public override void preInit()
        {
            base.preInit();
            SlotStorage slotStorage = mPhysicalEntitySaveState.SlotStorage;
            if (slotStorage != null)
            {
                slotStorage.preInit(this, getPhysicalEntityType().getSlotDefinitions(), getPhysicalEntityType().getStorageRestrictions());
                // The stored entities' back references are not saved.
                for (int i = 0; i < slotStorage.getSlotCount(); i++)
                {
                    for (int j = 0; j < slotStorage.getSlot(i).getAmount(); j++)
                    {
                        slotStorage.getSlot(i).getEntity(j).mContainer = slotStorage.getSlot(i);
                    }
                }
            }
            // Attached entities get their back link here for the same reason, since only the list
            // is saved.
            for (int i = 0; i < getAttachmentCount(); i++)
            {
                mPhysicalEntitySaveState.AttachedEntities[i].mAttachedTo = this;
            }
        }

        /// <summary>
        /// Creates the root game object with the model instance, unless a morph handed them over.
        /// </summary>
        public override void init()
        {
            base.init();
            if (mGameObject == null)
            {
                mGameObject = new GameObject(getEntityType().getId() + " " + getId());
                instantiateModel(getModel());
            }
            // The saved transform and active flag are applied on every init, also to a game object
            // taken over by a morph.
            setTransform(mPhysicalEntitySaveState.Position, mPhysicalEntitySaveState.Direction);
            mGameObject.SetActive(isActive());
            SlotStorage slotStorage = mPhysicalEntitySaveState.SlotStorage;
            if (slotStorage != null)
            {
                PhysicalEntityType physicalEntityType = getPhysicalEntityType();
                slotStorage.init(this, physicalEntityType.getSlotDefinitions(), physicalEntityType.getStorageRestrictions(), physicalEntityType.getDurabilityFactor());
            }
        }

        public override void destroy()
        {
            base.destroy();
            // After morphPhysicalEntity the source's reference is null, so destroying the source
            // leaves the shared game object alone.
            if (mGameObject != null)
            {
                Object.Destroy(mGameObject);
                mGameObject = null;
            }
        }

        /// <summary>
        /// Takes over the id, type, place, slots and game object of an entity this one replaces.
        /// </summary>
        protected void morphPhysicalEntity(PhysicalEntity source)
        {
            // initState rebuilds the save state, so the source's direction, active flag, priority
            // and attachment list are copied after it.
            initState(source.getId(), source.getEntityType(), new EntityParameters(source.getPosition()));
            mPhysicalEntitySaveState.Direction = source.getDirection();
            mPhysicalEntitySaveState.Active = source.isActive();
            mPhysicalEntitySaveState.HighPriority = source.mPhysicalEntitySaveState.HighPriority;
            // The attachment list is shared with the source, not copied.
            mPhysicalEntitySaveState.AttachedEntities = source.mPhysicalEntitySaveState.AttachedEntities;
            mGameObject = source.mGameObject;
            mChildObject = source.mChildObject;
            mContainer = source.mContainer;
            mAttachedTo = source.mAttachedTo;
            // Clearing the source's reference keeps its destroy from deleting the game object this
            // entity now uses.
            source.mGameObject = null;
        }

        /// <summary>
        /// The prefab that init instantiates.
        /// </summary>
        public virtual GameObject getModel()
        {
            return getPhysicalEntityType().getModel();
        }

        protected virtual GameObject instantiateModel(GameObject model)
        {
            // The model is parented under the root game object, so moving and turning the root
            // carries it along.
            mChildObject = Object.Instantiate(model, mGameObject.transform);
            return mChildObject;
        }

        public GameObject getGameObject()
        {
            return mGameObject;
        }

        public PhysicalEntityType getPhysicalEntityType()
        {
            return (PhysicalEntityType)getEntityType();
        }

        public Vector3 getPosition()
        {
            return mPhysicalEntitySaveState.Position;
        }

        public Vector3 getDirection()
        {
            return mPhysicalEntitySaveState.Direction;
        }

        public Vector3 getRight()
        {
            // Crossing up with the direction gives the horizontal right-hand vector; e.g. with up
            // as (0,1,0), direction (0,0,1) gives (1,0,0).
            return Vector3.Cross(Constants.Vector3Up, getDirection()).normalized;
        }

        public void setPosition(Vector3 position)
        {
            mPhysicalEntitySaveState.Position = position;
            // Any move drops the cached navigation node.
            mNearestActiveNode = null;
            if (mGameObject != null)
            {
                mGameObject.transform.position = position;
            }
        }

        public void setDirection(Vector3 direction)
        {
            mPhysicalEntitySaveState.Direction = direction;
            // A zero direction is still stored but leaves the rotation unchanged, since
            // LookRotation needs a non-zero vector.
            if (mGameObject != null && direction != Vector3.zero)
            {
                mGameObject.transform.rotation = Quaternion.LookRotation(direction);
            }
        }

        public void setTransform(Vector3 position, Vector3 direction)
        {
            setPosition(position);
            setDirection(direction);
        }

        public virtual float getHeight()
        {
            return 2f;
        }

        public virtual float getMaxHalfSize()
        {
            return 1f;
        }

        public virtual OrientedVolume calculateBoundingVolume()
        {
            float size = getMaxHalfSize() * 2f;
            // The box is centred at half the height above the origin, so it spans from the ground
            // to getHeight; the defaults give a 2 by 2 by 2 box. It reads the game object's
            // transform, so it needs init to have run.
            return new OrientedVolume(getGameObject().transform, new BoundingBox(Constants.Vector3Up * getHeight() * 0.5f, new Vector3(size, getHeight(), size)));
        }

        public NavigationNode getNearestActiveNode()
        {
            if (mNearestActiveNode == null)
            {
                // Looked up at most once per position, until the next setPosition.
                mNearestActiveNode = EntityManager.CurrentInstance.getNavigationGraph().findNearestActiveNode(getPosition());
            }
            return mNearestActiveNode;
        }

        public bool isActive()
        {
            return mPhysicalEntitySaveState.Active;
        }

        public void setManuallyActive(bool active)
        {
            // The container is cleared first, so getParent then falls back to the entity this one
            // is attached to.
            mContainer = null;
            setActive(active);
        }

        private void setActive(bool active)
        {
            mPhysicalEntitySaveState.Active = active;
            if (mGameObject != null)
            {
                mGameObject.SetActive(active);
            }
        }

        /// <summary>
        /// A slot holding this entity takes it off the map; null puts it back.
        /// </summary>
        public void setContainer(Slot slot)
        {
            mContainer = slot;
            setActive(slot == null);
        }

        /// <summary>
        /// The entity holding this one in a slot, else the one it is attached to.
        /// </summary>
        public PhysicalEntity getParent()
        {
            return mContainer != null ? mContainer.getParent() : mAttachedTo;
        }

        public SlotStorage getSlotStorage()
        {
            return mPhysicalEntitySaveState.SlotStorage;
        }

        public virtual bool canHaveSlots()
        {
            return true;
        }

        public virtual bool canStoreEntity(PhysicalEntityType entityType)
        {
            return getSlotStorage() != null && getSlotStorage().canStoreEntity(entityType);
        }

        public virtual void onContainedResourceDecayed()
        {
        }

        public void attach(PhysicalEntity entity)
        {
            if (mPhysicalEntitySaveState.AttachedEntities == null)
            {
                mPhysicalEntitySaveState.AttachedEntities = new EntityList<PhysicalEntity>();
            }
            mPhysicalEntitySaveState.AttachedEntities.add(entity);
            // Only this side's list is saved; the back link is restored in preInit.
            entity.mAttachedTo = this;
        }

        public void detach(PhysicalEntity entity)
        {
            if (getAttachmentCount() > 0)
            {
                // Only the list changes here; the entity's mAttachedTo is left as it was.
                mPhysicalEntitySaveState.AttachedEntities.remove(entity);
            }
        }

        public void detachAll()
        {
            for (int i = 0; i < getAttachmentCount(); i++)
            {
                mPhysicalEntitySaveState.AttachedEntities[i].mAttachedTo = null;
            }
            // Back links are cleared before the list is dropped, so no entity still names this one
            // through mAttachedTo.
            mPhysicalEntitySaveState.AttachedEntities = null;
        }

        public int getAttachmentCount()
        {
            return mPhysicalEntitySaveState.AttachedEntities != null ? mPhysicalEntitySaveState.AttachedEntities.Count : 0;
        }

        public PhysicalEntity getAttachedEntity()
        {
            // The first entity attached, in order of attach.
            return getAttachmentCount() > 0 ? mPhysicalEntitySaveState.AttachedEntities[0] : null;
        }

        public T getAttached<T>() where T : PhysicalEntity
        {
            for (int i = 0; i < getAttachmentCount(); i++)
            {
                // The first attachment of type T or a subclass, in order of attach.
                T entity = mPhysicalEntitySaveState.AttachedEntities[i] as T;
                if (entity != null)
                {
                    return entity;
                }
            }
            return null;
        }

        public PhysicalEntity getAttachedTo()
        {
            return mAttachedTo;
        }

        public int getTargeterCount()
        {
            return mTargeterCount;
        }

        public void addTargeter()
        {
            mTargeterCount++;
        }

        public void removeTargeter()
        {
            mTargeterCount--;
        }

        // Animation is a plain stand-in (no animated art): playing and stopping do nothing.
        public void playAnimation(AnimationType animationType, WrapMode wrapMode)
        {
        }

        public void stopAnimation()
        {
        }

        /// <summary>
        /// Empty hooks that subclasses may override.
        /// </summary>
        public virtual void onSpawn()
        {
        }

        public virtual void onSelected()
        {
        }
    }
}

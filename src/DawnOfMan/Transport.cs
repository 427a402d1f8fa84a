/*
 * Moves a buildable transport along behind the being that pulls it. Each update it turns toward
 * that being, and once the being is farther away than the pull distance it drags itself to stay
 * exactly that far behind. While the puller moves it plays a looping move animation and draws a
 * rope from its RopeAnchor to each puller. updateAnchors reads the pull distance and the anchor
 * objects from tagged model children; it runs from init when the transport is already built, and
 * from onBuilt otherwise. updateProps shows the stored resources as models under the
 * ResourceAnchor objects, and calculateSpeedFactor slows the transport as its load grows.
 * TransportSaveState travels inside the buildable save state, so load visibility and the producer
 * structure persist.
 */
using System.Collections.Generic;
using UnityEngine;
using MeldeMex;

namespace DawnOfMan
{
    public class Transport : Buildable
    {
        /// <summary>
        /// Persisted through DerivedState. LoadVisible is reapplied whenever the Load object is
        /// found again.
        /// </summary>
        public class TransportSaveState
        {
            public bool LoadVisible;
            public EntityRef<Structure> ProducerStructure = new EntityRef<Structure>();
        }

        /// <summary>
        /// One rope per attached entity, matched index by index with mPullerRopeAnchors.
        /// </summary>
        private LineRenderer[] mRopes;
        private GameObject[] mPullerRopeAnchors;
        private GameObject mLoad;
        private GameObject mRopeAnchor;
        private GameObject[] mResourceAnchors;

        private Vector3 mTargetDirection;

        private TransportSaveState mTransportSaveState = new TransportSaveState();
        /// <summary>
        /// Records whether the Moving loop is running, so playAnimation and stopAnimation are
        /// called only when the state changes.
        /// </summary>
        private bool mPlayingAnimation;
        private bool mHasAnimation;
        /// <summary>
        /// Set only in updateAnchors from an anchor's position.z; it keeps its previous value (0 at
        /// first) when neither anchor tag is found.
        /// </summary>
        private float mPullDistance;

        public Transport()
        {
            // Hooks the transport state into the buildable save state before any serialization
            // happens, so it is saved with it.
            mBuildableSaveState.DerivedState = mTransportSaveState;
        }

        public override void initState(int entityId, EntityType entityType, EntityParameters parameters)
        {
            base.initState(entityId, entityType, parameters);

            // Unlike the base, this dereferences parameters without a null check, so a transport
            // must be created with parameters.
            mTransportSaveState.ProducerStructure = new EntityRef<Structure>(parameters.getProducerStructure());
        }

        /// <summary>
        /// Drops the references to the scene objects so nothing uses them after destruction.
        /// </summary>
        public override void destroy()
        {
            base.destroy();

            mRopes = null;
            mPullerRopeAnchors = null;
            mLoad = null;
            mRopeAnchor = null;
            mResourceAnchors = null;
        }

        public override void init()
        {
            base.init();

            // The anchors exist only on the built model; an unbuilt transport gets them later
            // through onBuilt.
            if (isBuilt())
            {
                updateAnchors();
            }
            mHasAnimation = getModel().GetComponentInChildren<Animation>() != null;
            mLoad = getGameObject().getObjectWithTextTag("Load");
            if (mLoad != null)
            {
                mLoad.SetActive(mTransportSaveState.LoadVisible);
            }
            // Runs after updateAnchors, so a built transport shows its stored resources. While
            // unbuilt, mResourceAnchors is still null and nothing is shown.
            updateProps();
        }

        protected override void onBuilt()
        {
            base.onBuilt();
            updateAnchors();
            // Built status changes what both this transport and its producer structure show, so
            // both GUI views are refreshed.
            GameGuiManager.CurrentInstance.requestRefresh(this);
            GameGuiManager.CurrentInstance.requestRefresh(mTransportSaveState.ProducerStructure.Value);
        }

        /// <summary>
        /// A new model instance has its own Load child, so it is looked up again and the saved
        /// visibility is applied to it.
        /// </summary>
        protected override GameObject instantiateModel(GameObject model)
        {
            GameObject instance = base.instantiateModel(model);
            mHasAnimation = getModel().GetComponentInChildren<Animation>() != null;
            mLoad = instance.getObjectWithTextTag("Load");
            if (mLoad != null)
            {
                mLoad.SetActive(mTransportSaveState.LoadVisible);
            }
            return instance;
        }

        protected override void updateAnchors()
        {
            // HumanAnchor is preferred and AnimalAnchor is the fallback; whichever is found gives
            // the pull distance.
            GameObject humanAnchor = getModel().getObjectWithTextTag("HumanAnchor");
            if (humanAnchor == null)
            {
                humanAnchor = getModel().getObjectWithTextTag("AnimalAnchor");
            }
            if (humanAnchor != null)
            {
                mPullDistance = humanAnchor.transform.position.z;
            }

            // The rope and resource anchors are looked up on mChildObject, not on the model
            // searched above.
            mRopeAnchor = mChildObject.getObjectWithTextTag("RopeAnchor");
            mResourceAnchors = mChildObject.getObjectsWithTextTag("ResourceAnchor");
        }

        public override void update(float timeStep)
        {
            base.update(timeStep);
            
            // Only a Being can pull; with any other attachment, or none, the transport stays in
            // place.
            Being target = getAttachedEntity() as Being;
             
            if (target != null)
            {
                Vector3 targetingOffset = target.getPosition() - getPosition();
                float distance = targetingOffset.magnitude;
                // Below 0.1 units the offset is too short to give a reliable direction, so both
                // turning and dragging are skipped.
                if (distance > 0.1f)
                {
                    Vector3 currentDirection = getDirection();
                    mTargetDirection = targetingOffset.normalized;

                    Vector3 directionToSet;

                    // A positive dot product means the target is within 90 degrees of the current
                    // facing, so the facing turns gradually: for example, with timeStep 0.02 the
                    // direction vector may move by at most 0.01. A target behind makes the facing
                    // snap at once.
                    if (Vector3.Dot(mTargetDirection, currentDirection) > 0.0f)
                    {
                        directionToSet = Vector3.MoveTowards(currentDirection, mTargetDirection, timeStep * 0.5f);
                    }
                    else
                    {
                        directionToSet = mTargetDirection;
                    }

                    // Example: puller 3 units away with pull distance 2 puts the transport 2 units
                    // behind the puller along the target direction, so it advances 1. Within the
                    // pull distance it only turns, so the puller can walk up to it without pushing
                    // it.
                    if (distance > mPullDistance)
                    {
                        Vector3 positionToSet = target.getPosition() - mPullDistance * mTargetDirection;

                        setTransform(positionToSet, directionToSet);
                    }
                    else
                    {
                        setDirection(directionToSet);
                    }
                }
            }
            if (mHasAnimation)
            {
                // Keyed to the puller's movement, not the transport's, so the loop stops as soon
                // as the puller stands still.
                if (target != null && target.isMoving())
                {
                    if (!mPlayingAnimation)
                    {
                        playAnimation(AnimationType.Moving, WrapMode.Loop);
                        mPlayingAnimation = true;
                    }
                }
                else if (mPlayingAnimation)
                {
                    stopAnimation();
                    mPlayingAnimation = false;
                }
            }

            // update positions of slot layout
            if(mPhysicalEntitySaveState.SlotStorage != null)
                mPhysicalEntitySaveState.SlotStorage.updatePositionsFromParent();

            // update nearest active node based on pulling entity
            var entity = getAttachedEntity();
            // The puller's nearest active node is copied so the transport's stays current as it is
            // dragged around.
            if (entity != null) mNearestActiveNode = entity.getNearestActiveNode();

            updateRopes();
        }

        private void updateRopes()
        {
            // Ropes exist only for types flagged PullWithRope and only once built; mRopeAnchor
            // must have been found by then.
            if (hasAnyFlag(EntityFlags.PullWithRope) && isBuilt())
            {
                // If different number of attached units, delete all current ropes
                // and add new ones
                if (mRopes == null || mRopes.Length != getAttachmentCount())
                {
                    if (mRopes != null)
                    {
                        for (int index = 0; index < mRopes.Length; ++index)
                        {
                            GameObject.Destroy(mRopes[index].gameObject);
                        }
                    }
                    mRopes = new LineRenderer[getAttachmentCount()];
                    for (int i = 0; i < mRopes.Length; ++i)
                    {
                        GameObject gameObject = new GameObject();
                        gameObject.name = "rope" + i;
                        gameObject.transform.parent = getGameObject().transform;
                        LineRenderer line = gameObject.AddComponent<LineRenderer>();
                        line.positionCount = 2;
                        line.startWidth = 0.1F;
                        line.endWidth = 0.1F;
                        line.material = GlobalResources.getMaterial(GlobalMaterial.Rope);
                        mRopes[i] = line;
                    }
                    mPullerRopeAnchors = new GameObject[mRopes.Length];
                    for (int index = 0; index < mPullerRopeAnchors.Length; ++index)
                    {
                        GameObject pullerGameObject = mPhysicalEntitySaveState.AttachedEntities[index].getGameObject();
                        GameObject rightHandAnchor = pullerGameObject.getObjectWithTextTag("HandAnchorRight");
                        // Falls back to the puller's root object when it has no right-hand anchor.
                        if(rightHandAnchor != null)
                            mPullerRopeAnchors[index] = rightHandAnchor;
                        else
                            mPullerRopeAnchors[index] = pullerGameObject;
                    }
                }
                // Both rope ends are reset on every update so the rope follows the moving
                // transport and puller.
                for (int i = 0; i < mRopes.Length; ++i)
                {
                    if (mPullerRopeAnchors[i] != null)
                    {
                        LineRenderer line = mRopes[i];
                        line.SetPosition(0, mRopeAnchor.transform.position);
                        line.SetPosition(1, mPullerRopeAnchors[i].transform.position);
                    }
                }
            }
        }        
        
        public bool isAttached()
        {
            return mPhysicalEntitySaveState.AttachedEntities != null && mPhysicalEntitySaveState.AttachedEntities.Count > 0;
        }
        
        /// <summary>
        /// Throws instead of returning a sentinel, also when the attachment list is null.
        /// </summary>
        public int getAttachmentIndex(PhysicalEntity physicalEntity)
        {
            if (mPhysicalEntitySaveState.AttachedEntities != null)
            {
                for (int i = 0; i < mPhysicalEntitySaveState.AttachedEntities.Count; ++i)
                {
                    if (mPhysicalEntitySaveState.AttachedEntities[i] == physicalEntity)
                    {
                        return i;
                    }
                }
            }
            throw new System.Exception("Could not find puller index for entity: " + physicalEntity + ", in transport: " + this);
        }

        /// <summary>
        /// Free means operational and not targeted. An animal-pulled type is free when its animal
        /// has exactly one attachment; any other type is free when nothing is attached.
        /// </summary>
        public bool isFree()
        {
            if (isOperational() && getTargeterCount() == 0)
            {
                if (hasAnyFlag(EntityFlags.PulledByAnimal))
                {
                    Animal animal = (Animal)getAttachedEntity();
                    if (animal != null && animal.getAttachmentCount() == 1)
                    {
                        return true;
                    }
                }
                else if (getAttachmentCount() == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Uses the same animal rule as isFree but ignores targeters; for other types it depends on
        /// whether capacity is left.
        /// </summary>
        public bool canAttachHuman()
        {
            if (!isOperational())
            {
                return false;
            }
            if (hasAnyFlag(EntityFlags.PulledByAnimal))
            {
                Animal animal = (Animal)getAttachedEntity();
                if (animal != null && animal.getAttachmentCount() == 1)
                {
                    return true;
                }
                return false;
            }
            return needsAttachments();
        }
        /// <summary>
        /// An animal-pulled transport that is usable but has nothing attached and nobody heading
        /// for it.
        /// </summary>
        public bool isUnpowered()
        {
            return hasAnyFlag(EntityFlags.PulledByAnimal) && isOperational() && !isAttached() && getTargeterCount() == 0;
        }

        public TransportType getTransportType()
        {
            return (TransportType)mSaveState.EntityType.Value;
        }

        public override bool isOperational()
        {
            // Any recycle progress above 0 makes the transport non-operational, even while it is
            // still built.
            return !isDestroyed() && isBuilt() && mBuildableSaveState.RecycleProgress == 0.0f;
        }
        
        public bool needsAttachments()
        {
            return getAttachmentCount() < getTransportType().getMaxAttachments();
        }

        /// <summary>
        /// Once built, the targeting point is the spot pull distance ahead, where a puller must
        /// stand.
        /// </summary>
        public override Vector3 getTargetingPosition()
        {
            if (isBuilt())
            {
                return getPosition() + getDirection() * mPullDistance;
            }
            return base.getTargetingPosition();
        }

        /// <summary>
        /// Once built, a puller must reach within 1 unit of the targeting point.
        /// </summary>
        public override float getTargetDistance()
        {
            if (isBuilt())
            {
                return 1f;
            }
            return base.getTargetDistance();
        }

        public override bool isMobile()
        {
            return true;
        }

        public float getPullDistance()
        {
            return mPullDistance;
        }

        public void attachHuman(Human human)
        {
            // For animal-pulled types the human attaches to the animal, not to the transport;
            // getAttachedHuman follows the same path to find it.
            if (hasAnyFlag(EntityFlags.PulledByAnimal))
            {
                Animal animal = (Animal)getAttachedEntity();
                if (animal.isDead())
                {
                    throw new System.Exception("Trying to attach to dead animal: " + human);
                }
                animal.attach(human);
            } else
            {
                attach(human);
            }
            human.setActiveProp();
        }
        
        public Human getAttachedHuman()
        {
            if (hasAnyFlag(EntityFlags.PulledByAnimal))
            {
                Animal animal = getAttachedEntity() as Animal;                
                if (animal != null)
                {
                    return animal.getAttached<Human>();
                }
                return null;
            }
            return getAttachedEntity() as Human;
        }

        /// <summary>
        /// Walks the slots in order and skips empty ones, placing one model per anchor. Example:
        /// slot amounts [0,5,0,2] with three anchors puts slot 1 under anchor 0 and slot 3 under
        /// anchor 1, and leaves anchor 2 empty.
        /// </summary>
        public void updateProps()
        {
            if (isDestroyed())
            {
                throw new System.Exception("Trying to update props in destroyed transport: " + mSaveState.Id);
            }
            
            if (mResourceAnchors != null && mResourceAnchors.Length > 0)
            {
                int resIndex = 0;
                int resLenght = mPhysicalEntitySaveState.SlotStorage.getSlotCount();
                for (int i = 0; i < mResourceAnchors.Length; ++i)
                {
                    // The old models are cleared first, so repeated calls replace the props
                    // instead of stacking them.
                    mResourceAnchors[i].destroyChildren();
                    // A slot index equal to the slot count means no filled slot is left, so this
                    // anchor stays empty.
                    resIndex = getNextSlotIndex(resIndex);
                    if (resIndex < resLenght)
                    {
                        GameObject g = GameObject.Instantiate(mPhysicalEntitySaveState.SlotStorage.getSlot(resIndex).getEntityType().getModel());
                        g.transform.SetParent(mResourceAnchors[i].transform, false);
                        resIndex++;
                    }
                }
            }
        }

        public void setLoadVisible(bool visible)
        {
            // Stored in the save state, so init and instantiateModel can apply it again to a Load
            // object found later.
            mTransportSaveState.LoadVisible = visible;
            if (mLoad != null)
            {
                mLoad.SetActive(visible);
            }
        }

        private int getNextSlotIndex(int slotIndex)
        {
            int count = mPhysicalEntitySaveState.SlotStorage.getSlotCount();
            while (slotIndex < count &&  mPhysicalEntitySaveState.SlotStorage.getSlot(slotIndex).getAmount() == 0)
            {
                slotIndex++;
            }

            return slotIndex;
        }

        /// <summary>
        /// A built team One transport offers Recycle, and an unbuilt one offers CancelConstruction.
        /// The priority toggle appears only while unbuilt, because of
        /// shouldHavePriorityContextAction.
        /// </summary>
        public override List<ContextAction> getContextActions()
        {
            List<ContextAction> contextActions = new List<ContextAction>(8);

            if (isBuilt())
            {
                if (getTeam() == Team.One)
                {
                    contextActions.Add(new ContextAction(ContextActionType.Recycle, GameAction.Remove, ContextActionFlags.RequiresPlayerTeam));
                }
            } else
            {
                contextActions.Add(new ContextAction(ContextActionType.CancelConstruction, ContextActionFlags.None));
            }

            if (shouldHavePriorityContextAction())
            {
                if (mPhysicalEntitySaveState.HighPriority)
                {
                    contextActions.Add(new ContextAction(ContextActionType.PriorityDown, ContextActionFlags.RequiresPriority));
                }
                else
                {
                    contextActions.Add(new ContextAction(ContextActionType.PriorityUp, ContextActionFlags.RequiresPriority));
                }
            }

            return contextActions;
        }

        protected override void onConditionDecay(bool wasOperational)
        {
            // Recycles the transport only when no human is pulling it and its condition has
            // reached the minimum.
            if (getAttachedHuman() == null && mCondition.isMin())
            {
                // No decay message is posted when production of this transport type is continuous.
                if (!EntityManager.CurrentInstance.isProductionContinuous(getTransportType()))
                {
                    MessageLog.CurrentInstance.add(StringList.get("message_transport_decay", getName()), GlobalResources.getIcon(Icon.Decay), getIcon(), this, MessageFlags.Condensable);
                }

                startRecycling();
            }
        }

        public override void tick(float timeStep)
        {
            base.tick(timeStep);

            // Neutral transports are removed as soon as nothing is attached.
            if (getAttachmentCount() == 0 && getTeam() == Team.Neutral)
            {
                EntityManager.CurrentInstance.destroyPhysicalEntity(this);
            }
        }
        
        public override bool shouldHavePriorityContextAction()
        {
            return !isBuilt();
        }
        
        public override OrientedVolume calculateBoundingVolume()
        {
            // Animal-pulled types use a fixed box 1.5 units on each side, raised 0.75 units,
            // instead of the model-derived volume.
            if(hasAnyFlag(EntityFlags.PulledByAnimal))
                return new OrientedVolume(getGameObject().transform, new BoundingBox(new Vector3(0f, 0.75f, 0f), new Vector3(1.5f, 1.5f, 1.5f)));
            return base.calculateBoundingVolume();
        }

        public override bool canStoreEntity(PhysicalEntityType entityType)
        {
            // Lets a VeryHeavy transport take VeryHeavy entities that the base check alone might
            // refuse.
            if (hasAnyFlag(EntityFlags.VeryHeavy) && entityType.hasAnyFlag(EntityFlags.VeryHeavy))
                return true;
            return base.canStoreEntity(entityType);
        }

        public Structure getProducerStructure()
        {
            return mTransportSaveState.ProducerStructure.Value;
        }
        
        public override void onContainedResourceDecayed()
        {
            updateProps();
        }

        public override void startRecycling()
        {
            // For animal-pulled types this human is attached to the animal, so it is set idle
            // separately from the direct attachments below.
            Human human = getAttachedHuman();
            if (human != null)
            {
                human.setIdle(AnimationType.Count);
            }

            if (mPhysicalEntitySaveState.AttachedEntities != null)
            {
                for (int i = 0; i < mPhysicalEntitySaveState.AttachedEntities.Count; ++i)
                {
                    Being being = mPhysicalEntitySaveState.AttachedEntities[i] as Being;
                    if (being != null)
                    {
                        being.setIdle(AnimationType.Count);
                    }
                }
            }

            // Beings are set idle before detaching, while the attachment list still names them;
            // after that the transport is recycled and removed.
            detachAll();

            recycle();

            EntityManager.CurrentInstance.destroyPhysicalEntity(this);
        }

        public float calculateSpeedFactor()
        {
            SlotStorage slotStorage = mPhysicalEntitySaveState.SlotStorage;
            int slotCount = slotStorage.getSlotCount();
            int resourceWeightSum = 0;
            // Counts every slot that has an entity type, whatever its amount; heavy types count as
            // 2 and others as 1.
            for (int i = 0; i < slotCount; ++i)
            {
                EntityType entityType = slotStorage.getSlot(i).getEntityType();
                if (entityType != null)
                {
                    resourceWeightSum += entityType.hasAnyFlag(EntityFlags.Heavy) ? 2 : 1;
                }
            }
            // Dividing by twice the slot count puts the load in 0 to 1, with 1 meaning every slot
            // holds a heavy type. Example: 4 slots holding one heavy and one normal type give 3/8
            // = 0.375.
            float load = (float)resourceWeightSum / (slotCount * 2);
            TransportType transportType = getTransportType();
            float speedFactor = Mathf.Lerp(transportType.getEmptySpeedFactor(), transportType.getFullSpeedFactor(), load);

            Animal animal = getAttachedEntity() as Animal;
            if (animal != null)
            {
                // The animal's bonus is added after interpolation, so it applies equally at every
                // load.
                speedFactor += animal.getAnimalType().getPullSpeedFactorBonus();
            }

            return speedFactor;
        }

        public override Vector2i getCellSize()
        {
            return Constants.Vector2iOne;
        }
    }
}

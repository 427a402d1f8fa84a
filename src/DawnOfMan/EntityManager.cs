/*
 * Keeps a list of all entities and an id index in step: spawn and deserialize add to both,
 * morphBeing swaps an entry in place, and destroyPhysicalEntity removes one after unhooking it
 * from slots, selection, message log and other entities. fixedUpdate walks a copy of the list,
 * calling update every frame, slicedUpdate and tick on frames matching each entity's slice ids,
 * and yearTick once a full game year has built up. Entities read from a save are created by class
 * name and initialized only when init() runs. Counts and nearest searches are linear scans of the
 * list.
 */
using System;
using System.Collections.Generic;
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// Owns every entity: spawns, morphs, destroys, updates them with the time slicing of
    /// GameConstants, finds and counts them, and saves them.
    /// </summary>
    public class EntityManager : TransientSingleton<EntityManager>, SelfSerializable
    {
        /// <summary>
        /// Side in pixels of the square warning icon that onGui draws above a being.
        /// </summary>
        private const float WarningSignSize = 24f;

        /// <summary>
        /// Saved before Body so that Classes is known when loading has to create the entity
        /// objects; NextId, YearTime and UnlockedTechs also survive a save through it.
        /// </summary>
        private class Header
        {
            /// <summary>
            /// Starts at 1, so 0 is free to mean no entity, as EntityRef uses it; spawn hands it
            /// out and increments it, and restoring it from a save keeps new ids from colliding
            /// with loaded ones.
            /// </summary>
            public int NextId = 1;
            /// <summary>
            /// Game time since the last year tick; fixedUpdate adds each delta and subtracts
            /// GameplayConstants.YearTime on each tick.
            /// </summary>
            public float YearTime;
            /// <summary>
            /// Tech ids rather than TechType objects, so the list saves as plain strings;
            /// unlockTech keeps it free of duplicates.
            /// </summary>
            public List<string> UnlockedTechs = new List<string>();
            /// <summary>
            /// Class name of each saved entity, in the order of Body.Entities.
            /// </summary>
            public string[] Classes;
        }

        private class Body
        {
            /// <summary>
            /// Points at mEntities itself when saving, and at a list of freshly created empty
            /// entities when loading.
            /// </summary>
            public List<Entity> Entities;
        }

        private Header mState = new Header();
        private NavigationGraph mNavigationGraph;
        private AStar mAStar = new AStar();
        private MessageLog mMessageLog;
        /// <summary>
        /// Every managed entity in spawn order; morphBeing replaces in place, so order is kept. The
        /// nearest searches scan it in this order, so ties go to the earliest entity.
        /// </summary>
        private List<Entity> mEntities = new List<Entity>();
        /// <summary>
        /// Reused snapshot of mEntities for fixedUpdate, so entities spawned or destroyed during an
        /// update don't change the list being walked.
        /// </summary>
        private List<Entity> mUpdateList = new List<Entity>();
        /// <summary>
        /// Kept in step with mEntities by add, morphBeing and destroyPhysicalEntity.
        /// </summary>
        private Dictionary<int, Entity> mEntitiesById = new Dictionary<int, Entity>();
        /// <summary>
        /// Filled by deserialize and emptied by init().
        /// </summary>
        private List<Entity> mLoadedEntities = new List<Entity>();
        /// <summary>
        /// Old beings replaced by morphBeing; fixedUpdate skips them and destroys them after its
        /// passes. A fixedUpdate with no elapsed time returns early, so they wait until time moves
        /// again.
        /// </summary>
        private List<Entity> mMorphedEntities = new List<Entity>();

        public EntityManager(NavigationGraph navigationGraph)
        {
            mNavigationGraph = navigationGraph;
            mMessageLog = new MessageLog();
        }

        /// <summary>
        /// Entities read from a save are initialized here; spawned ones already were.
        /// </summary>
        public void init()
        {
            // Two passes: every loaded entity gets preInit before any gets init, so an init that
            // reaches another loaded entity finds it already preinitialized.
            foreach (Entity entity in mLoadedEntities)
            {
                entity.preInit();
            }
            foreach (Entity entity in mLoadedEntities)
            {
                entity.init();
            }
            mLoadedEntities.Clear();
        }

        public override void destroy()
        {
            // Each entity is destroyed directly, without the detaching and selection clearing of
            // destroyPhysicalEntity, and then both collections are emptied.
            foreach (Entity entity in mEntities)
            {
                entity.destroy();
            }
            mEntities.Clear();
            mEntitiesById.Clear();
            mMessageLog.destroy();
            base.destroy();
        }

        public NavigationGraph getNavigationGraph()
        {
            return mNavigationGraph;
        }

        /// <summary>
        /// The one A* every being searches with: its marks live on the graph's shared nodes.
        /// </summary>
        public AStar getAStar()
        {
            return mAStar;
        }

        public List<Entity> getEntities()
        {
            return mEntities;
        }

        public Entity findEntity(int id)
        {
            Entity entity;
            // Unknown ids, including 0, leave entity at its default of null.
            mEntitiesById.TryGetValue(id, out entity);
            return entity;
        }

        public T spawn<T>(EntityType entityType, EntityParameters parameters) where T : PhysicalEntity, new()
        {
            // The id is taken before registration and never reused, since NextId only grows.
            // Registration comes before init and onSpawn, so both can already find the entity
            // through findEntity or getEntities.
            T entity = new T();
            entity.initState(mState.NextId++, entityType, parameters);
            add(entity);
            entity.init();
            entity.onSpawn();
            return entity;
        }

        public PhysicalEntity spawn(EntityType entityType, EntityParameters parameters)
        {
            // Picks the entity class from the type's kind; a type of no listed kind, such as a
            // bare BuildableType, gets a plain PhysicalEntity.
            if (entityType is HumanType)
            {
                return spawn<Resident>(entityType, parameters);
            }
            if (entityType is AnimalType)
            {
                return spawn<Animal>(entityType, parameters);
            }
            if (entityType is ResourceType)
            {
                return spawn<Resource>(entityType, parameters);
            }
            if (entityType is TransportType)
            {
                return spawn<Transport>(entityType, parameters);
            }
            if (entityType is StructureType)
            {
                return spawn<Structure>(entityType, parameters);
            }
            return spawn<PhysicalEntity>(entityType, parameters);
        }

        /// <summary>
        /// The new being takes the old one's id and place in the lists; the old one is destroyed at
        /// the end of the next fixed update, so the caller may still use it.
        /// </summary>
        public T morphBeing<T>(Being being) where T : Being, new()
        {
            T newBeing = new T();
            newBeing.morphFrom(being);
            // being must be in mEntities: IndexOf would give -1 and the indexer throw. The swap
            // keeps its position, so update order stays the same.
            mEntities[mEntities.IndexOf(being)] = newBeing;
            mEntitiesById[newBeing.getId()] = newBeing;
            mMorphedEntities.Add(being);
            return newBeing;
        }

        public void destroyPhysicalEntity(PhysicalEntity entity)
        {
            PhysicalEntity parent = entity.getParent();
            // An inactive entity whose parent has slot storage is stored in that parent, so it is
            // taken out of the slots first.
            if (!entity.isActive() && parent != null && parent.getSlotStorage() != null)
            {
                parent.getSlotStorage().removeItem(entity);
            }
            entity.setManuallyActive(false);
            if (Selection.CurrentInstance.getSelected() == entity)
            {
                Selection.CurrentInstance.clear(false);
            }
            mMessageLog.clearTarget(entity);
            // Every other physical entity drops any attachment to it, so none keeps pointing at a
            // destroyed entity.
            foreach (Entity other in mEntities)
            {
                (other as PhysicalEntity)?.detach(entity);
            }
            entity.destroy();
            // Removal comes last; when this runs inside fixedUpdate the snapshot still holds the
            // entity, and isDestroyed makes the loop skip it.
            mEntities.Remove(entity);
            mEntitiesById.Remove(entity.getId());
        }

        private void add(Entity entity)
        {
            mEntities.Add(entity);
            mEntitiesById[entity.getId()] = entity;
        }

        public void fixedUpdate(float gameDelta, int frameIndex)
        {
            // No time passed, so nothing updates and the morphed beings stay queued.
            if (gameDelta <= 0f)
            {
                return;
            }
            // Iterating a copy lets updates spawn, morph or destroy entities without invalidating
            // this loop; entities spawned now are first updated next frame.
            mUpdateList.Clear();
            mUpdateList.AddRange(mEntities);
            foreach (Entity entity in mUpdateList)
            {
                // Skips entities destroyed during this pass and old beings replaced by morphBeing;
                // a being morphed during this loop leaves its replacement out of the snapshot, so
                // the new one first updates next frame.
                if (entity.isDestroyed() || mMorphedEntities.Contains(entity))
                {
                    continue;
                }
                if (entity.hasToUpdate())
                {
                    entity.update(gameDelta);
                }
                // A sliced entity runs on one frame per slice period, picked by masking the frame
                // index, and its delta is multiplied by GameConstants.UpdateTimeSlicing so one
                // call covers the frames in between. For example, with a mask of 3 an entity with
                // sliced id 2 would run on frames 2, 6, 10 and so on.
                if (entity.hasToUpdateSliced() && (frameIndex & GameConstants.UpateTimeSlicingMask) == entity.getSlicedUpdateId())
                {
                    entity.slicedUpdate(gameDelta * GameConstants.UpdateTimeSlicing);
                }
                // Every entity ticks in the same masked way, on the frame matching its tick id,
                // with the delta scaled by GameConstants.TickTimeSlicing.
                if ((frameIndex & GameConstants.TickTimeSlicingMask) == entity.getTickId())
                {
                    entity.tick(gameDelta * GameConstants.TickTimeSlicing);
                }
            }
            mState.YearTime += gameDelta;
            if (mState.YearTime >= GameplayConstants.YearTime)
            {
                // Subtracting instead of zeroing keeps the overshoot: at 0.9 of a year plus a
                // 0.2-year delta the clock becomes 0.1 after one yearTick. At most one year ticks
                // per call, however large the delta.
                mState.YearTime -= GameplayConstants.YearTime;
                mUpdateList.Clear();
                mUpdateList.AddRange(mEntities);
                foreach (Entity entity in mUpdateList)
                {
                    if (!entity.isDestroyed())
                    {
                        entity.yearTick();
                    }
                }
            }
            // Destruction waits until both passes are over; morphBeing already took the old beings
            // out of mEntities and mEntitiesById.
            foreach (Entity entity in mMorphedEntities)
            {
                entity.destroy();
            }
            mMorphedEntities.Clear();
        }

        public void onSeasonStart(SeasonDefinition season, SeasonDefinition previousSeason)
        {
            // ToArray snapshots the list, since season handlers may add or remove entities.
            foreach (Entity entity in mEntities.ToArray())
            {
                entity.onSeasonStart(season, previousSeason);
            }
        }

        /// <summary>
        /// Setting the position again drops each entity's cached nearest node.
        /// </summary>
        public void onNavigationGraphUpdated()
        {
            foreach (Entity entity in mEntities)
            {
                PhysicalEntity physicalEntity = entity as PhysicalEntity;
                if (physicalEntity != null)
                {
                    physicalEntity.setPosition(physicalEntity.getPosition());
                }
            }
        }

        public void onGui()
        {
            if (!WarningManager.CurrentInstance.isEnabled())
            {
                return;
            }
            Camera camera = GameCamera.CurrentInstance.getCameraComponent();
            foreach (Entity entity in mEntities)
            {
                Being being = entity as Being;
                if (being == null || !being.isActive())
                {
                    continue;
                }
                WarningSign sign = being.getWarningSign();
                // Both None and Count mean there is nothing to show.
                if (sign != WarningSign.Count && sign != WarningSign.None)
                {
                    // Projects the point at the being's head height; z is the depth in front of
                    // the camera, so z of 0 or less means the head is behind it and nothing is
                    // drawn.
                    Vector3 point = camera.WorldToScreenPoint(being.getPosition() + Vector3.up * being.getHeight());
                    if (point.z > 0f)
                    {
                        // Screen points count y from the bottom and GUI rects from the top, hence
                        // Screen.height - point.y; subtracting the size again puts the icon's
                        // bottom edge on the head. On a 1080-pixel-high screen a point at (400,
                        // 300) gives a rect at x 388, y 756.
                        GUI.DrawTexture(new Rect(point.x - WarningSignSize * 0.5f, Screen.height - point.y - WarningSignSize, WarningSignSize, WarningSignSize), GlobalResources.getWarningSign(sign));
                    }
                }
            }
        }

        /// <summary>
        /// Counts the entities of class T of the team (Team.Count: any) and type (null: any); alive
        /// counts only living beings.
        /// </summary>
        private int count<T>(Team team, EntityType entityType, bool alive) where T : Entity
        {
            int result = 0;
            for (int i = 0; i < mEntities.Count; i++)
            {
                Entity entity = mEntities[i];
                // With alive set, every entity that passes the class test is cast to Being, so T
                // must then be a Being class.
                if (entity is T && (team == Team.Count || entity.getTeam() == team) && (entityType == null || entity.getEntityType() == entityType) && (!alive || ((Being)entity).isAlive()))
                {
                    result++;
                }
            }
            return result;
        }

        public int getResidentCount()
        {
            return count<Resident>(Team.Count, null, false);
        }

        public int getAliveResidentCount()
        {
            return count<Resident>(Team.Count, null, true);
        }

        public int getAliveHumanCount(Team team)
        {
            return count<Human>(team, null, true);
        }

        public int getEntityCount(EntityType entityType)
        {
            return count<Entity>(Team.Count, entityType, false);
        }

        public int getEntityCount(Team team, EntityType entityType)
        {
            return count<Entity>(team, entityType, false);
        }

        public int getAliveEntityCount(EntityType entityType)
        {
            return count<Being>(Team.Count, entityType, true);
        }

        public int getDeadAnimalCount(AnimalType animalType)
        {
            // All animals of the type minus the living ones: with 7 of them and 5 alive it gives
            // 2.
            return count<Animal>(Team.Count, animalType, false) - count<Animal>(Team.Count, animalType, true);
        }

        public int getResidentAnimalCount()
        {
            // Living animals owned by the player, active or not.
            return count<Animal>(Team.Player, null, true);
        }

        public int getShelteringAnimalCount()
        {
            int result = 0;
            for (int i = 0; i < mEntities.Count; i++)
            {
                Animal animal = mEntities[i] as Animal;
                // Only the player's living animals that are not active, a subset of
                // getResidentAnimalCount.
                if (animal != null && animal.getTeam() == Team.Player && animal.isAlive() && !animal.isActive())
                {
                    result++;
                }
            }
            return result;
        }

        public int getAnimalCapacity()
        {
            return getCapacity(SlotType.Animal);
        }

        /// <summary>
        /// What the slots of that type in the player's built structures hold.
        /// </summary>
        private int getCapacity(SlotType slotType)
        {
            int capacity = 0;
            foreach (Entity entity in mEntities)
            {
                Buildable buildable = entity as Buildable;
                if (buildable != null && buildable.isBuilt() && buildable.getTeam() == Team.Player)
                {
                    foreach (SlotDefinition slotDefinition in buildable.getPhysicalEntityType().getSlotDefinitions())
                    {
                        if (slotDefinition.SlotType == slotType)
                        {
                            // Each slot definition gives Count slots of Capacity each: two built
                            // structures with 2 human slots of 3 give 12.
                            capacity += slotDefinition.Count * slotDefinition.Capacity;
                        }
                    }
                }
            }
            return capacity;
        }

        public int getBuiltEntityCount(Team team, BuildableType buildableType)
        {
            int result = 0;
            for (int i = 0; i < mEntities.Count; i++)
            {
                // The cast to Buildable runs only after the type matched buildableType.
                if (mEntities[i].getEntityType() == buildableType && mEntities[i].getTeam() == team && ((Buildable)mEntities[i]).isBuilt())
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Plain stand-in: there is no production in this build, so no recipe runs continuously.
        /// </summary>
        public int getContinuousRecipeCount(Recipe recipe)
        {
            return 0;
        }

        public bool isProductionContinuous(EntityType entityType)
        {
            return false;
        }

        public bool hasResidentCapacity()
        {
            // True while living residents are fewer than the human slots of built player
            // structures: 11 residents against a capacity of 12 give true, 12 give false.
            return getAliveResidentCount() < getCapacity(SlotType.Human);
        }

        public void unlockTech(TechType techType)
        {
            if (!isTechUnlocked(techType))
            {
                // The Contains check keeps each id once, so unlocking twice has no further effect.
                mState.UnlockedTechs.Add(techType.getId());
            }
        }

        public bool isTechUnlocked(TechType techType)
        {
            return mState.UnlockedTechs.Contains(techType.getId());
        }

        public int countLockedTechs()
        {
            // Counts over the loaded tech types, so an unlocked id with no matching type doesn't
            // lower the count.
            List<EntityType> techTypes = EntityTypeManager.CurrentInstance.getTypeEntities<TechType>();
            int locked = 0;
            for (int i = 0; i < techTypes.Count; i++)
            {
                if (!isTechUnlocked((TechType)techTypes[i]))
                {
                    locked++;
                }
            }
            return locked;
        }

        /// <summary>
        /// Types carry no requirements, so they are always met.
        /// </summary>
        public bool areRequirementsMet(EntityType entityType)
        {
            return true;
        }

        /// <summary>
        /// The nearest entity whose type id or name is the given name.
        /// </summary>
        public PhysicalEntity findNearestNamed(Vector3 position, string name)
        {
            PhysicalEntity nearest = null;
            for (int i = 0; i < mEntities.Count; i++)
            {
                PhysicalEntity entity = mEntities[i] as PhysicalEntity;
                // Matches the type id or the entity name exactly; the first entity found wins
                // ties, since isNearer needs a strictly smaller distance.
                if (entity != null && (entity.getEntityType().getId() == name || entity.getName() == name) && isNearer(position, entity, nearest))
                {
                    nearest = entity;
                }
            }
            return nearest;
        }

        public T findNearestActive<T>(Vector3 position, PhysicalEntityType entityType = null) where T : PhysicalEntity
        {
            T nearest = null;
            for (int i = 0; i < mEntities.Count; i++)
            {
                T entity = mEntities[i] as T;
                if (entity != null && entity.isActive() && (entityType == null || entity.getEntityType() == entityType) && isNearer(position, entity, nearest))
                {
                    nearest = entity;
                }
            }
            return nearest;
        }

        /// <summary>
        /// The active human holding the nearest entity of that type, as T (null when it is not a T).
        /// </summary>
        public T findNearestInActiveHuman<T>(Vector3 position, PhysicalEntityType entityType) where T : PhysicalEntity
        {
            PhysicalEntity nearest = null;
            for (int i = 0; i < mEntities.Count; i++)
            {
                PhysicalEntity entity = mEntities[i] as PhysicalEntity;
                // Candidates are inactive entities of the type whose parent is an active Human;
                // distance is measured to the candidate, but the result is its parent cast to T.
                if (entity != null && !entity.isActive() && entity.getEntityType() == entityType && entity.getParent() is Human && entity.getParent().isActive() && isNearer(position, entity, nearest))
                {
                    nearest = entity;
                }
            }
            return nearest != null ? nearest.getParent() as T : null;
        }

        /// <summary>
        /// Whether entity is nearer to position than nearest (or there is no nearest yet).
        /// </summary>
        public static bool isNearer(Vector3 position, PhysicalEntity entity, PhysicalEntity nearest)
        {
            return nearest == null || Vector3.Distance(position, entity.getPosition()) < Vector3.Distance(position, nearest.getPosition());
        }

        /// <summary>
        /// The nearest resource with any of the flags that nobody targets and that is not locked,
        /// lying on the ground or stored in a structure.
        /// </summary>
        public Resource findNearestFreeResource(Vector3 position, EntityFlags flags)
        {
            Resource nearest = null;
            float nearestDistance = float.MaxValue;
            for (int i = 0; i < mEntities.Count; i++)
            {
                Resource resource = mEntities[i] as Resource;
                if (resource == null || !resource.hasAnyFlag(flags) || resource.getTargeterCount() > 0 || resource.isLocked())
                {
                    continue;
                }
                PhysicalEntity parent = resource.getParent();
                // Resources held by any parent other than a Structure are ruled out.
                if (parent != null && !(parent is Structure))
                {
                    continue;
                }
                // A stored resource is measured from its structure's position, a loose one from
                // its own.
                float distance = Vector3.Distance(position, parent != null ? parent.getPosition() : resource.getPosition());
                if (distance < nearestDistance)
                {
                    nearest = resource;
                    nearestDistance = distance;
                }
            }
            return nearest;
        }

        /// <summary>
        /// The nearest built structure of the team with room for the type.
        /// </summary>
        public Structure findNearestStore(Vector3 position, Team team, PhysicalEntityType entityType)
        {
            Structure nearest = null;
            for (int i = 0; i < mEntities.Count; i++)
            {
                Structure structure = mEntities[i] as Structure;
                if (structure != null && structure.isBuilt() && structure.getTeam() == team && structure.canStoreEntity(entityType) && isNearer(position, structure, nearest))
                {
                    nearest = structure;
                }
            }
            return nearest;
        }

        public Being findThunderTarget(Vector3 position, float radius)
        {
            Being nearest = null;
            for (int i = 0; i < mEntities.Count; i++)
            {
                Being being = mEntities[i] as Being;
                // Only living, active beings within the radius, inclusive, qualify; the nearest is
                // returned, or null when none is in range.
                if (being != null && being.isAlive() && being.isActive() && Vector3.Distance(position, being.getPosition()) <= radius && isNearer(position, being, nearest))
                {
                    nearest = being;
                }
            }
            return nearest;
        }

        public void offsetResidentMorale(Vector3 position, float radius, float amount)
        {
            for (int i = 0; i < mEntities.Count; i++)
            {
                Resident resident = mEntities[i] as Resident;
                // Every living resident within the radius, inclusive, gets the same amount;
                // inactive ones are included.
                if (resident != null && resident.isAlive() && Vector3.Distance(position, resident.getPosition()) <= radius)
                {
                    resident.getMorale().offset(amount);
                }
            }
        }

        public void setResidentVictorious(Vector3 position, float radius)
        {
            for (int i = 0; i < mEntities.Count; i++)
            {
                Resident resident = mEntities[i] as Resident;
                if (resident != null && resident.isAlive() && Vector3.Distance(position, resident.getPosition()) <= radius)
                {
                    resident.setVictorious();
                }
            }
        }

        /// <summary>
        /// Writes the class name of each entity, then each entity's own state (id and type id
        /// included).
        /// </summary>
        public void serialize(Serializer serializer, SerializerState serializerState)
        {
            // Classes is rebuilt on each save so that index i matches mEntities[i] and thus
            // Body.Entities.
            mState.Classes = new string[mEntities.Count];
            for (int i = 0; i < mEntities.Count; i++)
            {
                mState.Classes[i] = mEntities[i].GetType().Name;
            }
            // Header goes first: deserialize reads it before it can create the entity objects for
            // Body.
            serializer.serialize(mState, serializerState);
            Body body = new Body();
            body.Entities = mEntities;
            serializer.serialize(body, serializerState);
        }

        /// <summary>
        /// Creates each saved entity by its class name, then fills it; init() initializes them.
        /// </summary>
        public void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            // NextId, YearTime and the unlocked techs come back here along with Classes.
            deserializer.deserialize(mState, deserializerState);
            Body body = new Body();
            body.Entities = new List<Entity>();
            foreach (string className in mState.Classes)
            {
                // Each name is qualified with GameConstants.NamespaceName; a saved class name that
                // matches no type makes Type.GetType return null, and Activator.CreateInstance
                // then throws.
                body.Entities.Add((Entity)Activator.CreateInstance(Type.GetType(GameConstants.NamespaceName + "." + className)));
            }
            // The body is read into these pre-created objects, so their order must match Classes.
            deserializer.deserialize(body, deserializerState);
            foreach (Entity entity in body.Entities)
            {
                // Registered at once so findEntity and EntityRef can resolve them, while their
                // initialization waits for init().
                add(entity);
                mLoadedEntities.Add(entity);
            }
        }
    }
}

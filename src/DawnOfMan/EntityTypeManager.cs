/*
 * load reads one data file whose per-kind arrays are merged into a single list, in the order
 * humans, animals, resources, techs, structures, transports, recipes, and indexed by id. findById
 * looks types up by that id, getTypeEntities filters the list by class and caches the result per
 * class, and getFlaggedEntityTypes builds a new filtered list on each call. load must run before
 * the lookups, since a class list cached earlier stays empty.
 */
using System.Collections.Generic;
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// Holds the entity types shipped in Main/EntityTypes/entity_types, one list per kind.
    /// </summary>
    public class EntityTypeManager : TransientSingleton<EntityTypeManager>
    {
        /// <summary>
        /// A kind absent from the data leaves its array null, which load skips.
        /// </summary>
        private class State
        {
            public HumanType[] Humans;
            public AnimalType[] Animals;
            public ResourceType[] Resources;
            public TechType[] Techs;
            public StructureType[] Structures;
            public TransportType[] Transports;
            public Recipe[] Recipes;
        }

        private List<EntityType> mEntityTypes = new List<EntityType>();
        private Dictionary<string, EntityType> mEntityTypesById = new Dictionary<string, EntityType>();
        private Dictionary<System.Type, List<EntityType>> mTypeEntities = new Dictionary<System.Type, List<EntityType>>();

        public void load()
        {
            State state = new State();
            Deserializer.deserializePath("Main/EntityTypes/entity_types", state);
            foreach (EntityType[] entityTypes in new EntityType[][] { state.Humans, state.Animals, state.Resources, state.Techs, state.Structures, state.Transports, state.Recipes })
            {
                if (entityTypes != null)
                {
                    foreach (EntityType entityType in entityTypes)
                    {
                        mEntityTypes.Add(entityType);
                        // Ids must be unique across all kinds: Dictionary.Add throws on a repeat,
                        // so calling load twice throws too.
                        mEntityTypesById.Add(entityType.getId(), entityType);
                    }
                }
            }
        }

        /// <summary>
        /// Null when no type has that id.
        /// </summary>
        public EntityType findById(string id)
        {
            EntityType entityType;
            mEntityTypesById.TryGetValue(id, out entityType);
            return entityType;
        }

        /// <summary>
        /// Every type that is a T (EntityType gives all), in data order. The list is shared: don't
        /// change it.
        /// </summary>
        public List<EntityType> getTypeEntities<T>()
        {
            List<EntityType> entityTypes;
            // Built on the first request for each T and kept for the life of the manager.
            if (!mTypeEntities.TryGetValue(typeof(T), out entityTypes))
            {
                entityTypes = new List<EntityType>();
                for (int i = 0; i < mEntityTypes.Count; i++)
                {
                    if (mEntityTypes[i] is T)
                    {
                        entityTypes.Add(mEntityTypes[i]);
                    }
                }
                mTypeEntities[typeof(T)] = entityTypes;
            }
            return entityTypes;
        }

        public List<EntityType> getFlaggedEntityTypes(EntityFlags flags)
        {
            // Unlike getTypeEntities this is not cached and is new on each call; a type matches if
            // it shares any flag.
            List<EntityType> entityTypes = new List<EntityType>();
            for (int i = 0; i < mEntityTypes.Count; i++)
            {
                if (mEntityTypes[i].hasAnyFlag(flags))
                {
                    entityTypes.Add(mEntityTypes[i]);
                }
            }
            return entityTypes;
        }
    }
}

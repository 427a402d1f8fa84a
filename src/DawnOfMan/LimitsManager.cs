/*
 * Builds the list of stock limits from the loaded entity types and answers whether the player
 * already holds as many entities as a type's limit allows. Food and tool sub categories are
 * grouped: every resource type in one of them shares a single limit keyed by sub category. Other
 * qualifying resources, domestic types and transport types get one limit each. findLimit resolves
 * a type through that grouping, and isLimitReached counts the player's entities that resolve to
 * the same Limit object. initState appends to the list without clearing it, and the list is saved
 * and loaded whole with the state.
 */
using System;
using System.Collections.Generic;
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// The stock limits: one per food or tool sub category, per other resource type, per domestic
    /// animal type and per transport type.
    /// </summary>
    public class LimitsManager : TransientSingleton<LimitsManager>, SelfSerializable
    {
        private class State
        {
            public List<Limit> Limits = new List<Limit>();
        }

        private State mState = new State();

        public void initState()
        {
            EntityTypeManager entityTypeManager = EntityTypeManager.CurrentInstance;
            foreach (EntityType entityType in entityTypeManager.getTypeEntities<ResourceType>())
            {
                SubCategory subCategory = ((ResourceType)entityType).getSubCategory();
                // The first resource type met in a grouped sub category creates the shared limit;
                // findGroupLimit keeps later types of that sub category from adding another.
                if (isGrouped(subCategory))
                {
                    if (findGroupLimit(subCategory) == null)
                    {
                        mState.Limits.Add(new Limit(subCategory));
                    }
                }
                else if (entityType.hasAnyFlag(EntityFlags.Food | EntityFlags.Drink | EntityFlags.Clothing | EntityFlags.Material | EntityFlags.Tool))
                {
                    // Ungrouped resources get their own limit only with one of these flags; the
                    // rest get none, so findLimit returns null and isLimitReached is false for
                    // them.
                    mState.Limits.Add(new Limit(entityType));
                }
            }
            // Domestic and transport types each get their own limit, with no flag test.
            foreach (EntityType entityType in entityTypeManager.getFlaggedEntityTypes(EntityFlags.Domestic))
            {
                mState.Limits.Add(new Limit(entityType));
            }
            foreach (EntityType entityType in entityTypeManager.getTypeEntities<TransportType>())
            {
                mState.Limits.Add(new Limit(entityType));
            }
        }

        private static bool isGrouped(SubCategory subCategory)
        {
            // Grouped means listed in ResourceType.FoodSubCategories or in
            // ResourceType.ToolSubCategories.
            return Array.IndexOf(ResourceType.FoodSubCategories, subCategory) >= 0 || Array.IndexOf(ResourceType.ToolSubCategories, subCategory) >= 0;
        }

        public List<Limit> getLimits()
        {
            // Returns the stored list itself, so a change to a Limit's index through it changes
            // the saved state.
            return mState.Limits;
        }

        /// <summary>
        /// A resource of a grouped sub category has its sub category's limit; null when there is none.
        /// </summary>
        public Limit findLimit(EntityType entityType)
        {
            ResourceType resourceType = entityType as ResourceType;
            if (resourceType != null && isGrouped(resourceType.getSubCategory()))
            {
                return findGroupLimit(resourceType.getSubCategory());
            }
            // Linear search comparing entity types by reference; group limits have a null type, so
            // they only match here when entityType is null.
            for (int i = 0; i < mState.Limits.Count; i++)
            {
                if (mState.Limits[i].getEntityType() == entityType)
                {
                    return mState.Limits[i];
                }
            }
            return null;
        }

        private Limit findGroupLimit(SubCategory subCategory)
        {
            for (int i = 0; i < mState.Limits.Count; i++)
            {
                // The null type check tells group limits apart from per-type ones, whose
                // SubCategory stays at SubCategory.Count.
                if (mState.Limits[i].getEntityType() == null && mState.Limits[i].getSubCategory() == subCategory)
                {
                    return mState.Limits[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Whether the player has as many entities under the type's limit (its sub category's, for a
        /// grouped resource) as the limit allows; residents produce no more of it then.
        /// </summary>
        public bool isLimitReached(EntityType entityType)
        {
            Limit limit = findLimit(entityType);
            if (limit == null)
            {
                return false;
            }
            // Counts every player entity whose type resolves to this very Limit object, so all
            // types of a grouped sub category add up against one value; e.g. a limit of 25 with 10
            // of one food type and 15 of another in the same sub category gives a count of 25, and
            // the limit is reached.
            int count = 0;
            foreach (Entity entity in EntityManager.CurrentInstance.getEntities())
            {
                if (entity.getTeam() == Team.Player && findLimit(entity.getEntityType()) == limit)
                {
                    count++;
                }
            }
            // At the default int.MaxValue the count never gets there; at 0 the limit is reached
            // even with no entities.
            return count >= limit.getValue();
        }

        public void serialize(Serializer serializer, SerializerState serializerState)
        {
            serializer.serialize(mState, serializerState);
        }

        public void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }
}

/*
 * Serves as the abstract base for game entities, keeping everything persistent in one SaveState
 * object that serialize and deserialize write and read as a whole. Subclasses override the empty
 * lifecycle hooks (preInit, init, update, slicedUpdate, tick, yearTick, end) and the display
 * queries. initState fills id, type and team. destroy marks the entity and clears its type, so
 * type-based queries such as hasAnyFlag need a live entity. Tick and sliced-update slots come from
 * the low bits of the id.
 */
using MeldeMex;
using System.Collections.Generic;

namespace DawnOfMan
{
    public abstract class Entity : SelfSerializable
    {
        /// <summary>
        /// The whole object goes to the serializer, so any field added here is saved and restored
        /// with the entity.
        /// </summary>
        public class SaveState
        {
            public int Id;
            public EntityTypeRef<EntityType> EntityType;
            /// <summary>
            /// Slot for a subclass's own state object, so that state is carried inside the same
            /// serialized object.
            /// </summary>
            public object DerivedState;
            public bool Destroyed;
            public Team Team;
        }

        protected SaveState mSaveState = new SaveState();
        
        protected Entity()
        {
        }

        /// <summary>
        /// Team.Count acts as "no team given": when parameters is null or carries Count, Team keeps
        /// its current value, which is the default for a new SaveState.
        /// </summary>
        public virtual void initState(int entityId, EntityType entityType, EntityParameters parameters)
        {
            mSaveState.EntityType = new EntityTypeRef<EntityType>(entityType);
            mSaveState.Id = entityId;
            if (parameters != null && parameters.getTeam() != Team.Count)
            {
                mSaveState.Team = parameters.getTeam();
            }
        }

        public virtual void preInit()
        {
        }

        public virtual void init()
        {
        }

        public virtual void update(float timeStep)
        {
        }

        public virtual void slicedUpdate(float timeStep)
        {
        }

        public virtual void tick(float timeStep)
        {
        }

        public virtual void yearTick()
        {
        }

        public virtual void onSeasonStart(SeasonDefinition season, SeasonDefinition previousSeason)
        {
        }

        public virtual void end()
        {
        }
        
        /// <summary>
        /// Clearing Value releases the type, so after this getEntityType returns null and getName
        /// and getIcon, which dereference it, need a live entity.
        /// </summary>
        public virtual void destroy()
        {
            mSaveState.Destroyed = true;
            mSaveState.EntityType.Value = null;
        }

        public int getId()
        {
            return mSaveState.Id;
        }

        public virtual string getName()
        {
            return mSaveState.EntityType.Value.getName();
        }

        public virtual string getSubtitle()
        {
            return string.Empty;
        }

        public virtual UnityEngine.Texture2D getIcon()
        {
            return mSaveState.EntityType.Value.getIcon();
        }

        public virtual string getDescription()
        {
            return string.Empty;
        }

        public virtual void serialize(Serializer serializer, SerializerState serialzerState)
        {
            serializer.serialize(mSaveState, serialzerState);
        }

        public virtual void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mSaveState, deserializerState);
        }

        public virtual void onTimeScaleChanged(float timeScale)
        {
        }

        public virtual bool isTemporary()
        {
            return false;
        }

        public virtual List<ContextAction> getContextActions()
        {
            return null;
        }

        public EntityType getEntityType()
        {
            return mSaveState.EntityType.Value;
        }

        /// <summary>
        /// A new reference object replaces the old one instead of changing Value in place.
        /// </summary>
        protected void setEntityType(EntityType entityType)
        {
            mSaveState.EntityType = new EntityTypeRef<EntityType>(entityType);
        }

        public virtual GuiLayout getTooltipLayout()
        {
            return null;
        }

        public override string ToString()
        {
            string stringRepresentation = getEntityType().getId();
            if (isDestroyed())
            {
                stringRepresentation += " (Destroyed)";
            }
            return stringRepresentation;
        }

        /// <summary>
        /// Checks Destroyed first because destroy nulls the type that the flag lookup reads.
        /// </summary>
        public bool hasAnyFlag(EntityFlags flags)
        {
            if (isDestroyed())
            {
                throw new GameException("Trying to query flag from destroyed entity: " + GetType().Name);
            }
            return mSaveState.EntityType.Value.hasAnyFlag(flags);
        }

        public bool isDestroyed()
        {
            return mSaveState.Destroyed;
        }

        public Team getTeam()
        {
            return mSaveState.Team;
        }

        public virtual bool hasColorIcon()
        {
            return false;
        }

        public virtual bool hasToUpdate()
        {
            return true;
        }

        public virtual bool hasToUpdateSliced()
        {
            return true;
        }

        public void setTeam(Team team)
        {
            mSaveState.Team = team;
        }

        /// <summary>
        /// A bitwise AND with the mask, so entities whose ids share the same masked bits get the
        /// same tick slot.
        /// </summary>
        public int getTickId()
        {
            return mSaveState.Id & GameConstants.TickTimeSlicingMask;
        }

        /// <summary>
        /// Same masking as getTickId, but with the mask for sliced updates.
        /// </summary>
        public int getSlicedUpdateId()
        {
            return mSaveState.Id & GameConstants.UpateTimeSlicingMask;
        }
    }
}

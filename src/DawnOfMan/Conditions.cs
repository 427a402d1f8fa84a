/*
 * Logical conditions that data combines and tests. Each evaluate answers for an EventReason:
 * Update during play, and other reasons when a game starts. Classes with settings fill a private
 * State from data through deserialize. Not, Or and And nest other conditions. The rest read game
 * values, entity counts, markers, eras, techs, the profile, the GUI and the camera.
 * getRelevantPhysicalEntities reports which entity types a condition watches, and Or and And merge
 * these upward.
 */
using MeldeMex;
using System.Collections.Generic;
using UnityEngine;

namespace DawnOfMan
{
    public class ConditionNot : LogicalCondition
    {
        /// <summary>
        /// Filled by deserialize; evaluate needs Condition to be set first.
        /// </summary>
        private class State
        {
            public LogicalCondition Condition;
        }

        private State mState = new State();

        public override bool evaluate(EventReason eventReason = EventReason.Update)
        {
            // Passes the same reason down, so a Not around ConditionNewGame holds for every reason
            // except NewGame.
            return !mState.Condition.evaluate(eventReason);
        }

        public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }

    public class ConditionOr : LogicalCondition
    {
        private class State
        {
            public List<LogicalCondition> Conditions = new List<LogicalCondition>();
        }

        private State mState = new State();

        public override bool evaluate(EventReason eventReason = EventReason.Update)
        {
            // Stops at the first condition that holds, so later ones are not evaluated. An empty
            // list gives false.
            for (int i = 0; i < mState.Conditions.Count; i++)
            {
                if (mState.Conditions[i].evaluate(eventReason))
                {
                    return true;
                }
            }
            return false;
        }

        public override List<PhysicalEntityType> getRelevantPhysicalEntities()
        {
            // Uses And's static merge, so the watched types come out the same whether the children
            // are joined by Or or by And.
            return ConditionAnd.getRelevantPhysicalEntities(mState.Conditions);
        }

        public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }

    public class ConditionAnd : LogicalCondition
    {
        private class State
        {
            public List<LogicalCondition> Conditions = new List<LogicalCondition>();
        }

        private State mState = new State();

        public override bool evaluate(EventReason eventReason = EventReason.Update)
        {
            // Stops at the first condition that fails. An empty list gives true.
            for (int i = 0; i < mState.Conditions.Count; i++)
            {
                if (!mState.Conditions[i].evaluate(eventReason))
                {
                    return false;
                }
            }
            return true;
        }

        public override List<PhysicalEntityType> getRelevantPhysicalEntities()
        {
            return getRelevantPhysicalEntities(mState.Conditions);
        }

        /// <summary>
        /// The relevant types of all the conditions in order; null when none has any.
        /// </summary>
        public static List<PhysicalEntityType> getRelevantPhysicalEntities(List<LogicalCondition> conditions)
        {
            // Stays null until some condition reports a list, so reporting nothing gives null
            // rather than an empty list. Types repeated across conditions are kept twice.
            List<PhysicalEntityType> result = null;
            foreach (LogicalCondition condition in conditions)
            {
                List<PhysicalEntityType> types = condition.getRelevantPhysicalEntities();
                if (types != null)
                {
                    result = result ?? new List<PhysicalEntityType>();
                    result.AddRange(types);
                }
            }
            return result;
        }

        public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }

    public class ConditionAnyTasksActive : LogicalCondition
    {
        public override bool evaluate(EventReason eventReason = EventReason.Update)
        {
            return TaskManager.CurrentInstance.anyTasksActive();
        }
    }

    public class ConditionAnyWorkAreasActive : LogicalCondition
    {
        public override bool evaluate(EventReason eventReason = EventReason.Update)
        {
            return TaskManager.CurrentInstance.anyWorkAreasActive();
        }
    }

    /// <summary>
    /// Holds when a game starts, new or loaded.
    /// </summary>
    public class ConditionInitGame : LogicalCondition
    {
        public override bool evaluate(EventReason eventReason = EventReason.Update)
        {
            // Any reason other than Update, such as NewGame, counts as a game start.
            return eventReason != EventReason.Update;
        }
    }

    public class ConditionNewGame : LogicalCondition
    {
        public override bool evaluate(EventReason eventReason = EventReason.Update)
        {
            return eventReason == EventReason.NewGame;
        }
    }

    public class ConditionValueEquals : LogicalCondition
    {
        private class State
        {
            public StringGameValue Value;
            public string Reference;
        }

        private State mState = new State();

        public override bool evaluate(EventReason eventReason = EventReason.Update)
        {
            // The string == compares by value and is case-sensitive; two nulls match.
            return GameValue.getStringGameValue(mState.Value) == mState.Reference;
        }

        public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }

    /// <summary>
    /// Holds when the int value, else the float value, is at least Value.
    /// </summary>
    public class ConditionValueReached : LogicalCondition
    {
        private class State
        {
            public IntGameValue? IntValue;
            public FloatGameValue? FloatValue;
            public float Value;
        }

        private State mState = new State();

        public override bool evaluate(EventReason eventReason = EventReason.Update)
        {
            // IntValue is used whenever it is set, and its int is widened to float for the
            // comparison.
            float value = mState.IntValue != null ? GameValue.getIntGameValue(mState.IntValue.Value) : GameValue.getFloatGameValue(mState.FloatValue.Value);
            // The test is inclusive: a threshold of 10 holds once the value reaches 10.
            return value >= mState.Value;
        }

        public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }

    public class ConditionTimeElapsed : LogicalCondition
    {
        private class State
        {
            public TimeGameValue Value;
            /// <summary>
            /// With the default of zero, the condition holds as soon as the time value is not
            /// negative.
            /// </summary>
            public TimeValue Time = new TimeValue(0f, TimeUnit.Seconds);
        }

        private State mState = new State();

        public override bool evaluate(EventReason eventReason = EventReason.Update)
        {
            return GameValue.getTimeGameValue(mState.Value) >= mState.Time.Value;
        }

        public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }

    public class ConditionEntityCountReached : LogicalCondition
    {
        private class State
        {
            public EntityCountGameValue Value;
            public EntityTypeRef<EntityType> EntityType = new EntityTypeRef<EntityType>();
            /// <summary>
            /// The default of 1 makes the test "at least one exists".
            /// </summary>
            public int Count = 1;
        }

        private State mState = new State();

        public override bool evaluate(EventReason eventReason = EventReason.Update)
        {
            return GameValue.getEntityCountGameValue(mState.Value, mState.EntityType.Value) >= mState.Count;
        }

        public override List<PhysicalEntityType> getRelevantPhysicalEntities()
        {
            PhysicalEntityType type = mState.EntityType.Value as PhysicalEntityType;
            // A type that is not a PhysicalEntityType reports nothing, which gives null.
            return type != null ? new List<PhysicalEntityType> { type } : null;
        }

        public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }

    /// <summary>
    /// Holds when the first count is at least the other.
    /// </summary>
    public class ConditionEntityCountComparison : LogicalCondition
    {
        private class State
        {
            public EntityCountGameValue Value;
            public EntityTypeRef<EntityType> EntityType = new EntityTypeRef<EntityType>();
            public EntityCountGameValue OtherValue;
            public EntityTypeRef<EntityType> OtherEntityType = new EntityTypeRef<EntityType>();
        }

        private State mState = new State();

        public override bool evaluate(EventReason eventReason = EventReason.Update)
        {
            // Ties hold: a count of 3 against 3 is true.
            return GameValue.getEntityCountGameValue(mState.Value, mState.EntityType.Value) >= GameValue.getEntityCountGameValue(mState.OtherValue, mState.OtherEntityType.Value);
        }

        public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }

    /// <summary>
    /// Holds when an active entity of the type is within Distance of the last location marker.
    /// </summary>
    public class ConditionEntityNearMarker : LogicalCondition
    {
        private class State
        {
            public EntityTypeRef<PhysicalEntityType> EntityType = new EntityTypeRef<PhysicalEntityType>();
            /// <summary>
            /// The default radius. The test in evaluate includes the boundary.
            /// </summary>
            public float Distance = 10f;
        }

        private State mState = new State();

        public override bool evaluate(EventReason eventReason = EventReason.Update)
        {
            Vector3 position = MarkerManager.CurrentInstance.getLastLocationMarkerPosition();
            // Only the nearest active entity is checked. If even it is farther than Distance, no
            // other entity can be closer, so the result is false.
            PhysicalEntity entity = EntityManager.CurrentInstance.findNearestActive<PhysicalEntity>(position, mState.EntityType.Value);
            return entity != null && Vector3.Distance(entity.getPosition(), position) <= mState.Distance;
        }

        public override List<PhysicalEntityType> getRelevantPhysicalEntities()
        {
            return new List<PhysicalEntityType> { mState.EntityType.Value };
        }

        public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }

    public class ConditionEraUnlocked : LogicalCondition
    {
        private class State
        {
            public Era Era;
        }

        private State mState = new State();

        public override bool evaluate(EventReason eventReason = EventReason.Update)
        {
            // Compares by enum order (Paleolithic < Neolithic < BronzeAge), so a later era also
            // satisfies the condition.
            return KnowledgeManager.CurrentInstance.getEra() >= mState.Era;
        }

        public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }

    public class ConditionTechUnlocked : LogicalCondition
    {
        private class State
        {
            public EntityTypeRef<TechType> Tech = new EntityTypeRef<TechType>();
        }

        private State mState = new State();

        public override bool evaluate(EventReason eventReason = EventReason.Update)
        {
            return EntityManager.CurrentInstance.isTechUnlocked(mState.Tech.Value);
        }

        public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }

    /// <summary>
    /// Reads the profile, so it holds outside a game too.
    /// </summary>
    public class ConditionScenarioCompleted : LogicalCondition
    {
        private class State
        {
            public string ScenarioId;
            public GameModeType GameModeType;
        }

        private State mState = new State();

        public override bool evaluate(EventReason eventReason = EventReason.Update)
        {
            return Profile.Instance.isScenarioCompleted(mState.ScenarioId, mState.GameModeType);
        }

        public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }

    /// <summary>
    /// Holds while a modal panel is open or the camera is not the player's (a milestone is shown).
    /// </summary>
    public class ConditionIsGameInteractionPending : LogicalCondition
    {
        public override bool evaluate(EventReason eventReason = EventReason.Update)
        {
            return GuiManager.Instance.anyModalPanels() || !GameCamera.CurrentInstance.getMode().isInteractive();
        }
    }

    /// <summary>
    /// Holds while the named being nearest the camera is alive.
    /// </summary>
    public class ConditionIsAlive : LogicalCondition
    {
        private class State
        {
            public string EntityName;
        }

        private State mState = new State();

        public override bool evaluate(EventReason eventReason = EventReason.Update)
        {
            // Only the named entity nearest the camera is tested. If that entity is not a Being,
            // the result is false even when a farther Being of that name is alive.
            Being being = EntityManager.CurrentInstance.findNearestNamed(GameCamera.CurrentInstance.getPosition(), mState.EntityName) as Being;
            return being != null && being.isAlive();
        }

        public override void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }
}

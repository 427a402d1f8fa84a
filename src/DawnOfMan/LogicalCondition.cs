/*
 * Base for serializable conditions, tested by evaluate with the Update reason by default.
 * addAllToDeserializer registers each listed condition type under its class name with "Condition"
 * removed, so ConditionValueEquals becomes "ValueEquals". The deserializer can then create the
 * conditions by those names.
 */
using MeldeMex;
using System.Collections.Generic;
using UnityEngine;

namespace DawnOfMan
{
	public abstract class LogicalCondition : SelfSerializable
	{
        public abstract bool evaluate(EventReason eventReason = EventReason.Update);

        #region Serialization

        /// <summary>
        /// This method is empty and not virtual, so conditions write nothing through it, and only
        /// deserialize can be overridden.
        /// </summary>
        public void serialize(Serializer serializer, SerializerState serializerState)
        {
        }

        public virtual void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
        }

        public virtual List<PhysicalEntityType> getRelevantPhysicalEntities()
        {
            // The result is null unless a subclass overrides the method.
            return null;
        }

        private static void add<T>(Deserializer deserializer)
            where T : LogicalCondition
        {
            deserializer.registerType<T>(typeof(T).Name.Replace("Condition", System.String.Empty));
        }

        /// <summary>
        /// Call this before deserializing data that names conditions, because a type left out of
        /// the list can't be created by name.
        /// </summary>
        public static void addAllToDeserializer(Deserializer deserializer)
        {
            add<ConditionNot>(deserializer);
            add<ConditionOr>(deserializer);
            add<ConditionAnd>(deserializer);
            add<ConditionAnyTasksActive>(deserializer);
            add<ConditionAnyWorkAreasActive>(deserializer);
            add<ConditionInitGame>(deserializer);
            add<ConditionNewGame>(deserializer);
            add<ConditionValueEquals>(deserializer);
            add<ConditionValueReached>(deserializer);
            add<ConditionTimeElapsed>(deserializer);
            add<ConditionEntityCountReached>(deserializer);
            add<ConditionEntityCountComparison>(deserializer);
            add<ConditionEntityNearMarker>(deserializer);
            add<ConditionEraUnlocked>(deserializer);
            add<ConditionTechUnlocked>(deserializer);
            add<ConditionScenarioCompleted>(deserializer);
            add<ConditionIsGameInteractionPending>(deserializer);
            add<ConditionIsAlive>(deserializer);
        }

        #endregion
    } // end class LogicalCondition
} // end namespace DawnOfMan

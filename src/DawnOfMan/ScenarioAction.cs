/*
 * Scenario actions are classes that scenario data lists by short name. addAllToDeserializer
 * registers every concrete action with a Deserializer so it can build them from that data. Each
 * action reads its own fields through deserialize and does its work in run, which ScenarioEvent
 * calls in list order. A new action class is found only once it is added to the registration list.
 */
using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// Base of the actions a scenario event runs; data names them by class name without "Action"
    /// (ActionSetGoal is "SetGoal").
    /// </summary>
    public abstract class ScenarioAction : SelfSerializable
    {
        /// <summary>
        /// Does the action's work for the scenario that owns the event.
        /// </summary>
        public abstract void run(Scenario scenario);

        /// <summary>
        /// Actions are read from scenario data only; saves write nothing of them.
        /// </summary>
        public void serialize(Serializer serializer, SerializerState serializerState)
        {
        }

        /// <summary>
        /// Subclasses override this to read their own fields; the base reads nothing.
        /// </summary>
        public virtual void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
        }

        private static void add<T>(Deserializer deserializer)
            where T : ScenarioAction
        {
            // Replace removes every "Action" in the type name, not only the prefix; e.g.
            // ActionSetTraderPeriod registers as "SetTraderPeriod".
            deserializer.registerType<T>(typeof(T).Name.Replace("Action", System.String.Empty));
        }

        public static void addAllToDeserializer(Deserializer deserializer)
        {
            add<ActionClearGoals>(deserializer);
            add<ActionClearLocationMarkers>(deserializer);
            add<ActionClearTrees>(deserializer);
            add<ActionClearUiMarkers>(deserializer);
            add<ActionFocusCamera>(deserializer);
            add<ActionHideUi>(deserializer);
            add<ActionModifyLocation>(deserializer);
            add<ActionQuitGame>(deserializer);
            add<ActionSetAnimalPopulation>(deserializer);
            add<ActionSetBirthParameters>(deserializer);
            add<ActionSetDiseaseParameters>(deserializer);
            add<ActionSetFeatureEnabled>(deserializer);
            add<ActionSetGameplayFlags>(deserializer);
            add<ActionSetGoal>(deserializer);
            add<ActionSetGoalsHint>(deserializer);
            add<ActionSetKnowledgeParameters>(deserializer);
            add<ActionSetLocationMarker>(deserializer);
            add<ActionSetMigrationParameters>(deserializer);
            add<ActionSetRaider>(deserializer);
            add<ActionSetTimeOfYear>(deserializer);
            add<ActionSetTimeScale>(deserializer);
            add<ActionSetTraderPeriod>(deserializer);
            add<ActionSetUiLocked>(deserializer);
        }
    }
}

using MeldeMex;
using System.Collections.Generic;

namespace DawnOfMan
{
    /// <summary>
    /// Runs the scenario's events when their conditions hold, and keeps the elapsed times that
    /// conditions ask for (seconds; game time runs with the game speed, the others in real time).
    /// </summary>
    public class EventManager : TransientSingleton<EventManager>, SelfSerializable
    {
        private class State
        {
            /// <summary>
            /// Indexes in the scenario's event list of the events that ran.
            /// </summary>
            public List<int> TriggeredEvents = new List<int>();
            public double GameTime;
            public double RealTime;
            public double EraRealTime;
            public double GoalsCompletedTime;
            public double EventTriggeredTime;
            public double PrimalVisionTime;
            public double MessageTime;
            public Era Era;
        }

        private State mState = new State();
        private List<ScenarioEvent> mEvents;

        public void initState()
        {
            mState = new State();
        }

        public void init()
        {
            mEvents = Scenario.CurrentInstance.getEvents();
        }

        public void onNewGame()
        {
            runEvents(EventReason.NewGame);
        }

        public void onLoadGame()
        {
            runEvents(EventReason.LoadGame);
        }

        public void onGoalSet()
        {
            mState.GoalsCompletedTime = 0;
        }

        public void onMessage()
        {
            mState.MessageTime = 0;
        }

        public void update(float timeStep, float gameDelta)
        {
            mState.GameTime += gameDelta;
            mState.RealTime += timeStep;
            mState.EventTriggeredTime += timeStep;
            mState.MessageTime += timeStep;
            Era era = KnowledgeManager.CurrentInstance.getEra();
            mState.EraRealTime = era == mState.Era ? mState.EraRealTime + timeStep : 0;
            mState.Era = era;
            mState.GoalsCompletedTime = GoalManager.CurrentInstance.areGoalsCompleted() ? mState.GoalsCompletedTime + timeStep : 0;
            mState.PrimalVisionTime = PrimalVisionManager.CurrentInstance.isEnabled() ? mState.PrimalVisionTime + timeStep : 0;
            runEvents(EventReason.Update);
        }

        /// <summary>
        /// Events run in list order; one that ran is skipped afterwards unless it repeats.
        /// </summary>
        private void runEvents(EventReason eventReason)
        {
            for (int i = 0; i < mEvents.Count; i++)
            {
                ScenarioEvent scenarioEvent = mEvents[i];
                if ((scenarioEvent.Repeat || !mState.TriggeredEvents.Contains(i)) && scenarioEvent.evaluate(eventReason))
                {
                    if (!mState.TriggeredEvents.Contains(i))
                    {
                        mState.TriggeredEvents.Add(i);
                    }
                    mState.EventTriggeredTime = 0;
                    scenarioEvent.run(Scenario.CurrentInstance);
                }
            }
        }

        public double getGameTimeElapsed()
        {
            return mState.GameTime;
        }

        public double getRealTimeElapsed()
        {
            return mState.RealTime;
        }

        /// <summary>
        /// Since the current era began.
        /// </summary>
        public double getEraRealTimeElapsed()
        {
            return mState.EraRealTime;
        }

        /// <summary>
        /// Since all current goals are completed (0 while any is pending).
        /// </summary>
        public double getGoalsCompletedTimeElapsed()
        {
            return mState.GoalsCompletedTime;
        }

        /// <summary>
        /// Since an event last ran.
        /// </summary>
        public double getEventTriggeredTimeElapsed()
        {
            return mState.EventTriggeredTime;
        }

        /// <summary>
        /// Since primal vision was switched on (0 while it is off).
        /// </summary>
        public double getPrimalVisionTimeElapsed()
        {
            return mState.PrimalVisionTime;
        }

        /// <summary>
        /// Since the last message was logged.
        /// </summary>
        public double getMessageTimeElapsed()
        {
            return mState.MessageTime;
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

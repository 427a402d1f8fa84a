/*
 * Schedules and runs disasters. init builds one instance of each disaster type and matches each
 * one to the scenario's disaster settings by name. While no disaster is active, tick counts down a
 * timer per disaster and triggers one that is due in an allowed season. update advances the active
 * disaster's clock and ends it once its randomised total time has passed. Only State is saved, so
 * init must run after loading to rebuild the instances and restart a disaster that was active, and
 * at most one disaster runs at a time.
 */
using MeldeMex;
using System.Collections.Generic;
using UnityEngine;

namespace DawnOfMan
{
    public class DisasterManager : TransientSingleton<DisasterManager>, SelfSerializable
    {
        /// <summary>
        /// Saved progress: the time since the active disaster started, its TotalTime, the active
        /// index (InvalidDisasterIndex when there is none) and one NextDisasters countdown per
        /// disaster, which is built lazily.
        /// </summary>
        private class State
        {
            public float[] NextDisasters;
            public float Time;
            public float TotalTime = 10;
            public int DisasterIndex = InvalidDisasterIndex;

            public State()
            {
            }
        }

        private State mState = new State();
        /// <summary>
        /// initDisasters builds this array, and its order defines the indexes stored in State, so
        /// reordering the list changes what a saved DisasterIndex points to.
        /// </summary>
        private Disaster[] mDisasters;
        /// <summary>
        /// This runs parallel to mDisasters, and an entry is null when the scenario has no matching
        /// disaster, so that disaster is never scheduled.
        /// </summary>
        private ScenarioDisaster[] mScenarioDisasters;

        public const int InvalidDisasterIndex = -1;

        public DisasterManager()
        {
        }

        public void initState()
        {
        }

        public void init()
        {
            initDisasters();
            mScenarioDisasters = new ScenarioDisaster[mDisasters.Length];
            for (var i = 0; i < mDisasters.Length; i++)
            {
                // The lookup strips "Disaster" from the type name, so DisasterBlizzard is looked
                // up as "Blizzard".
                mScenarioDisasters[i] = TransientSingleton<Scenario>.CurrentInstance.findDisaster(mDisasters[i].GetType().Name.Replace("Disaster", string.Empty));
            }

            // A disaster that was active in a loaded save is initialised again so its weather and
            // effects return.
            if (mState.DisasterIndex != InvalidDisasterIndex)
            {
                mDisasters[mState.DisasterIndex].init();
            }
        }

        public void destory()
        {
            if (mState.DisasterIndex != InvalidDisasterIndex)
            {
                mDisasters[mState.DisasterIndex].destroy();
            }
        }

        private void initDisasters()
        {
            var disasters = new List<Disaster>
            {
                new DisasterBlizzard(),
                new DisasterStorm()
            };

            mDisasters = disasters.ToArray();
        }

        public int getDisasterIndex(string name)
        {
            string lowercaseName = name.ToLower();
            for (var i = 0; i < mDisasters.Length; i++)
            {
                // The match ignores case, so "STORM" and "storm" both give 1, and an unknown name
                // returns InvalidDisasterIndex.
                if (mDisasters[i].GetType().Name.Replace("Disaster", string.Empty).ToLower() == lowercaseName)
                {
                    return i;
                }
            }

            return InvalidDisasterIndex;
        }

        public void update(float timeStep)
        {
            if (mState.DisasterIndex != InvalidDisasterIndex)
            {
                var disaster = mDisasters[mState.DisasterIndex];
                // Time advances before the disaster updates, so the intensity it reads already
                // includes this step.
                mState.Time += timeStep;
                disaster.update(timeStep);
                // The test is strictly greater, so with TotalTime 240 the disaster ends on the
                // first update past 240. Resetting the index lets tick start the countdowns again.
                if (mState.Time > mState.TotalTime)
                {
                    disaster.destroy();
                    mState.Time = 0;
                    mState.DisasterIndex = InvalidDisasterIndex;
                }
            }
        }

        public void tick(float timeStep)
        {
            if (isDisasterActive())
            {
                var disaster = mDisasters[mState.DisasterIndex];
                disaster.tick(timeStep);
            }
            else
            {
                // Countdowns run only while no disaster is active, so an ongoing disaster delays
                // all the others.
                updateNextDisasters(timeStep);
            }
        }

        public bool isDisasterActive()
        {
            return mState.DisasterIndex != InvalidDisasterIndex;
        }

        private void updateNextDisasters(float timeStep)
        {
            // The array is created on the first tick with no active disaster, and entries for
            // disasters the scenario lacks stay 0 and are skipped below.
            if (mState.NextDisasters == null)
            {
                mState.NextDisasters = new float[mDisasters.Length];
                for (var i = 0; i < mState.NextDisasters.Length; i++)
                {
                    if (mScenarioDisasters[i] != null)
                    {
                        mState.NextDisasters[i] = calculateNextDisasterTime(i);
                    }
                }
            }

            for (var i = 0; i < mState.NextDisasters.Length; i++)
            {
                var scenarioDisaster = mScenarioDisasters[i];
                if (scenarioDisaster != null)
                {
                    mState.NextDisasters[i] -= timeStep;
                    // If the time-of-year check fails, the timer stays at or below zero, so the
                    // disaster starts on the first tick that allows it.
                    if (mState.NextDisasters[i] <= 0f && isValidTimeOfyear(mDisasters[i]))
                    {
                        // trigger does nothing while another disaster is active, so a second
                        // disaster due in the same pass is only rescheduled.
                        trigger(i);
                        mState.NextDisasters[i] = calculateNextDisasterTime(i);
                    }
                }
            }
        }

        private float calculateNextDisasterTime(int index)
        {
            var scenarioDisaster = mScenarioDisasters[index];
            // The period gets a random offset within ±Variance and is floored at 1. Period 600
            // with Variance 120 gives 480 to 720, while Period 10 with Variance 30 can draw -20,
            // which becomes 1.
            return Mathf.Max(1, scenarioDisaster.Period.Value + Singleton<RandomGenerator>.Instance.range(-scenarioDisaster.Variance.Value, scenarioDisaster.Variance.Value));
        }

        private bool isValidTimeOfyear(Disaster disaster)
        {
            // Start is refused during terrain transitions and in the last quarter of a season
            // (progress above 0.75).
            if (TransientSingleton<TerrainManager>.CurrentInstance.anyTransitions())
            {
                return false;
            }

            if (TransientSingleton<SeasonManager>.CurrentInstance.getSeasonProgress() > 0.75f)
            {
                return false;
            }

            string allowedSeason = disaster.getAllowedSeason();
            // A null season allows any season, and the blizzard's "Winter" must equal the current
            // season id exactly.
            if (allowedSeason != null && allowedSeason != TransientSingleton<SeasonManager>.CurrentInstance.getSeasonId())
            {
                return false;
            }

            return true;
        }

        public float getIntensity()
        {
            // This reads the active disaster's fade time, so it assumes DisasterIndex is set, as
            // it is when the disasters call it from their update.
            return getIntensty(mState.Time, mState.TotalTime, mDisasters[mState.DisasterIndex].getFadeTime());
        }

        public void debugTrigger(int index)
        {
            // Setting the countdown to zero lets the next tick start the disaster through the
            // normal time-of-year checks.
            mState.NextDisasters[index] = 0f;
        }

        public void trigger(int index)
        {
            if (mState.DisasterIndex == InvalidDisasterIndex)
            {
                TransientSingleton<TimeManager>.CurrentInstance.setNormalSpeed();
                var disaster = mDisasters[index];
                disaster.init();
                mState.DisasterIndex = index;
                mState.Time = 0f;
                // For example, the blizzard's 300 ± 60 gives 240 to 360, and the storm's inherited
                // 180 ± 20 gives 160 to 200.
                mState.TotalTime = disaster.getTotalTime() + Singleton<RandomGenerator>.Instance.range(-disaster.getTotalTimeVariance(), disaster.getTotalTimeVariance());
                TransientSingleton<MessageLog>.CurrentInstance.add(StringList.get(Util.camelCaseToLowerCase(disaster.GetType().Name)), disaster.getIcon(), null);
                // When trigger is called from updateNextDisasters, that caller replaces this 0
                // with a fresh period right after trigger returns.
                mState.NextDisasters[index] = 0f;
            }
        }

        private float getIntensty(float time, float totalTime, float fadeTime)
        {
            // Linear ramp: with total 300 and fade 20, time 10 gives 0.5, time 150 gives 1, time
            // 290 gives 1 - 10/20 = 0.5 and time 300 gives 0.
            if (time < fadeTime)
            {
                return time / fadeTime;
            }

            float finishTime = totalTime - fadeTime;
            if (time > finishTime)
            {
                return 1 - (time - finishTime) / fadeTime;
            }

            return 1f;
        }

        public void serialize(Serializer serializer, SerializerState serializerState)
        {
            // Only mState is written, because init rebuilds the disaster instances.
            serializer.serialize(mState, serializerState);
        }

        public void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }

        public SfxDefinitionAmbient getAmbientSound()
        {
            if (mState.DisasterIndex != InvalidDisasterIndex)
            {
                return mDisasters[mState.DisasterIndex].getAmbientSound();
            }

            return null;
        }

        public Disaster getCurrentDisaster()
        {
            if (mState.DisasterIndex != InvalidDisasterIndex)
            {
                return mDisasters[mState.DisasterIndex];
            }

            return null;
        }
    } // end class DisasterManager
} // end namespace DawnOfMan

using System.Collections.Generic;
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// Time of year (0..1 over GameplayConstants.YearTime seconds of game time), the season it falls
    /// in and the temperature, which is the season's unless setTemperature overrides it between two
    /// ticks (a blizzard sets it each tick).
    /// </summary>
    public class SeasonManager : TransientSingleton<SeasonManager>, SelfSerializable
    {
        private class State
        {
            public float TimeOfYear;
            public int SeasonIndex = -1;
            public float Temperature;
        }

        private class SeasonData
        {
            public List<SeasonDefinition> Seasons = new List<SeasonDefinition>();
        }

        private State mState = new State();
        private SeasonData mData = new SeasonData();
        private bool mTemperatureOverridden;

        public void initState(StartingConditions startingConditions)
        {
            setTimeOfYear(startingConditions.TimeOfYear);
        }

        /// <summary>
        /// Loads the seasons; a new game starts in the season of its time of year without a season start.
        /// </summary>
        public void init()
        {
            Deserializer.deserializePath("Main/Seasons/seasons", mData);
            if (mState.SeasonIndex == -1)
            {
                mState.SeasonIndex = findSeasonIndex(mState.TimeOfYear);
                mState.Temperature = getSeason().Temperature;
            }
        }

        private int findSeasonIndex(float timeOfYear)
        {
            float end = 0f;
            for (int i = 0; i < mData.Seasons.Count - 1; i++)
            {
                end += mData.Seasons[i].Duration;
                if (timeOfYear < end)
                {
                    return i;
                }
            }
            return mData.Seasons.Count - 1;
        }

        private float getSeasonStart(int index)
        {
            float start = 0f;
            for (int i = 0; i < index; i++)
            {
                start += mData.Seasons[i].Duration;
            }
            return start;
        }

        public SeasonDefinition getSeason()
        {
            return mData.Seasons[mState.SeasonIndex];
        }

        public string getSeasonId()
        {
            return getSeason().Id;
        }

        /// <summary>
        /// How far into its season the year is, 0..1.
        /// </summary>
        public float getSeasonProgress()
        {
            return (mState.TimeOfYear - getSeasonStart(mState.SeasonIndex)) / getSeason().Duration;
        }

        public float getTemperature()
        {
            return mState.Temperature;
        }

        public void setTemperature(float temperature)
        {
            mState.Temperature = temperature;
            mTemperatureOverridden = true;
        }

        public float getTimeOfYear()
        {
            return mState.TimeOfYear;
        }

        /// <summary>
        /// The season changes (with its start) on the next fixedUpdate.
        /// </summary>
        public void setTimeOfYear(float timeOfYear)
        {
            mState.TimeOfYear = Mathf.Repeat(timeOfYear, 1f);
        }

        public void fixedUpdate(float gameDelta, float timeStep, int frameIndex)
        {
            setTimeOfYear(mState.TimeOfYear + gameDelta / GameplayConstants.YearTime);
            int seasonIndex = findSeasonIndex(mState.TimeOfYear);
            if (seasonIndex != mState.SeasonIndex)
            {
                SeasonDefinition previousSeason = getSeason();
                mState.SeasonIndex = seasonIndex;
                mState.Temperature = getSeason().Temperature;
                onSeasonStart(getSeason(), previousSeason);
            }
        }

        private void onSeasonStart(SeasonDefinition season, SeasonDefinition previousSeason)
        {
            Debug.Log("Season start: " + season.Id);
            EntityManager.CurrentInstance.onSeasonStart(season, previousSeason);
        }

        /// <summary>
        /// Back to the season's temperature unless it was set since the last tick.
        /// </summary>
        public void tick(float timeStep)
        {
            if (!mTemperatureOverridden)
            {
                mState.Temperature = getSeason().Temperature;
            }
            mTemperatureOverridden = false;
        }

        public void update(float timeStep)
        {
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

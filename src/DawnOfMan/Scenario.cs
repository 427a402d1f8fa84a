using System.Collections.Generic;
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// The scenario being played, read from a `.scn` text asset (Main/Scenarios/&lt;id&gt;.scn):
    /// its locations, starting conditions, milestones, disasters and events.
    /// </summary>
    public class Scenario : TransientSingleton<Scenario>
    {
        public const string DefaultLoadingScreen = "loading_screen_default";

        private class State
        {
            public string Id;
            public ScenarioLocation[] Locations;
            public StartingConditions StartingConditions = new StartingConditions();
            public List<Milestone> Milestones = new List<Milestone>();
            public List<ScenarioDisaster> Disasters = new List<ScenarioDisaster>();
            public List<ScenarioEvent> Events = new List<ScenarioEvent>();
        }

        private State mState = new State();
        private int mLocationIndex;

        /// <summary>
        /// Conditions and actions are read by their registered names.
        /// </summary>
        public void load(string path, int locationIndex)
        {
            mLocationIndex = locationIndex;
            Deserializer deserializer = new Deserializer(path, null);
            LogicalCondition.addAllToDeserializer(deserializer);
            ScenarioAction.addAllToDeserializer(deserializer);
            deserializer.deserialize(mState);
            deserializer.close();
        }

        public string getId()
        {
            return mState.Id;
        }

        public ScenarioLocation getLocation()
        {
            return mState.Locations[mLocationIndex];
        }

        public int getLocationIndex()
        {
            return mLocationIndex;
        }

        public string getLocationName()
        {
            return getLocation().Name;
        }

        public StartingConditions getStartingConditions()
        {
            return mState.StartingConditions;
        }

        public int getMilestoneCount()
        {
            return mState.Milestones.Count;
        }

        public Milestone getMilestone(int index)
        {
            return mState.Milestones[index];
        }

        public List<ScenarioEvent> getEvents()
        {
            return mState.Events;
        }

        /// <summary>
        /// Null when the scenario does not define that disaster.
        /// </summary>
        public ScenarioDisaster findDisaster(string name)
        {
            for (int i = 0; i < mState.Disasters.Count; i++)
            {
                if (mState.Disasters[i].Name == name)
                {
                    return mState.Disasters[i];
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A place the scenario may be played on: its terrain is shaped from the seed, and the terrain
    /// below the water level (0: none) lies under water.
    /// </summary>
    public class ScenarioLocation
    {
        public string Name;
        public int Seed;
        public float TerrainSize = 1024f;
        public int HeightMapSize = 65;
        public float WaterLevel;
    }

    /// <summary>
    /// How the game starts: the time of year (as SeasonManager.setTimeOfYear takes it), the start
    /// position on the terrain (x, z) and the entities placed there, EntityCounts[i] of
    /// EntityTypes[i].
    /// </summary>
    public class StartingConditions
    {
        public float TimeOfYear;
        public Vector2 StartPosition;
        public EntityTypeRef<PhysicalEntityType>[] EntityTypes;
        public int[] EntityCounts;
    }

    /// <summary>
    /// A disaster the scenario allows, named as its class without "Disaster" ("Storm").
    /// </summary>
    public class ScenarioDisaster
    {
        public string Name;
        public TimeValue Period = new TimeValue(1f, TimeUnit.GameYear);
        public TimeValue Variance = new TimeValue(0f, TimeUnit.Seconds);
    }
}

/*
 * Builds and runs the location's ground. init sizes a Unity Terrain from the scenario location and
 * draws a seeded set of four hills; updateLoad must then be called until isLoaded, writing the
 * heightmap eight rows at a time. initNavigation needs the finished size to disable steep
 * navigation nodes. Weather and wind live in a small State object, the only part that is saved;
 * changing either starts a shared four-second timer that fixedUpdate counts down and
 * anyTransitions reports. update follows the disaster manager's ambient sound, and destroy removes
 * the created game objects.
 */
using System;
using System.Collections.Generic;
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// The location's terrain: a heightmap shaped from the location's seed on a Unity Terrain (layer
    /// Terrain), built a few rows per loading update, and a flat water plane (layer Water) at the
    /// location's water level; weather and wind. Rendering and vegetation are plain stand-ins:
    /// there are no trees, details or minables.
    /// </summary>
    public class TerrainManager : TransientSingleton<TerrainManager>, SelfSerializable
    {
        /// <summary>
        /// Only this is serialized; the heightmap is not, since init rebuilds it from the
        /// location's seed.
        /// </summary>
        private class State
        {
            public Weather Weather;
            public Wind Wind;
        }

        /// <summary>
        /// At 8 rows per call, a 513-sample heightmap takes 64 full calls and a last one of 1 row.
        /// </summary>
        private const int RowsPerUpdate = 8;
        /// <summary>
        /// Vertical size of the terrain in world units; heights are divided by it to fit Unity's
        /// 0..1 heightmap range.
        /// </summary>
        private const float HeightRange = 64f;
        /// <summary>
        /// Nodes whose calculateSlope exceeds this are deactivated by initNavigation.
        /// </summary>
        private const float MaxSlope = 0.7f;
        /// <summary>
        /// Real seconds a change of weather or wind takes.
        /// </summary>
        private const float TransitionTime = 4f;

        private State mState = new State();
        private GameTerrain mTerrain = new GameTerrain();
        private GameObject mGameObject;
        private GameObject mWater;
        private TerrainData mTerrainData;
        private int mHeightMapSize;
        /// <summary>
        /// Heightmap rows written so far, which is also the z index of the next row updateLoad
        /// writes.
        /// </summary>
        private int mLoadedRows;
        /// <summary>
        /// Seconds left of the current weather or wind change; shared by both, and allowed to go
        /// below zero.
        /// </summary>
        private float mTransitionTime;
        /// <summary>
        /// Ambient sound last started, compared by reference to detect a change.
        /// </summary>
        private SfxDefinitionAmbient mAmbientSound;
        // Hills: direction x, direction z, wavelength, amplitude, phase of each.
        private float[,] mHills;

        public void initState(StartingConditions startingConditions)
        {
            // Every game starts sunny and calm; startingConditions is not read.
            mState.Weather = Weather.Sunny;
            mState.Wind = Wind.Calm;
        }

        public void init(float detailDistance, float detailDensity)
        {
            // Requires a current scenario; everything below depends on its location.
            ScenarioLocation location = Scenario.CurrentInstance.getLocation();
            mHeightMapSize = location.HeightMapSize;
            mTerrainData = new TerrainData();
            mTerrainData.heightmapResolution = mHeightMapSize;
            mTerrainData.size = new Vector3(location.TerrainSize, HeightRange, location.TerrainSize);

            mGameObject = new GameObject("Terrain");
            mGameObject.layer = TerrainConstants.TerrainLayerIndex;
            mGameObject.AddComponent<Terrain>().terrainData = mTerrainData;
            // The water plane exists only above zero water level, so mWater stays null for dry
            // locations.
            if (location.WaterLevel > 0f)
            {
                mWater = new GameObject("Water");
                mWater.layer = TerrainConstants.WaterPlaneLayerIndex;
                mWater.transform.position = new Vector3(0f, location.WaterLevel, 0f);
                TerrainData waterData = new TerrainData();
                waterData.size = mTerrainData.size;
                // The water terrain has the same footprint, and its heights are never set, so it
                // lies flat at the height of its transform.
                mWater.AddComponent<Terrain>().terrainData = waterData;
            }

            // Seeding with the location's seed gives the same location the same hills on every
            // load, so the heights need not be saved.
            System.Random random = new System.Random(location.Seed);
            mHills = new float[4, 5];
            for (int i = 0; i < 4; i++)
            {
                double angle = random.NextDouble() * Math.PI * 2;
                mHills[i, 0] = (float)Math.Cos(angle);
                mHills[i, 1] = (float)Math.Sin(angle);
                // Wavelengths fall in 150..400 world units and amplitudes in 2..5, each from one
                // NextDouble draw.
                mHills[i, 2] = 150f + (float)random.NextDouble() * 250f;
                mHills[i, 3] = 2f + (float)random.NextDouble() * 3f;
                mHills[i, 4] = (float)(random.NextDouble() * Math.PI * 2);
            }
            // Restarts the incremental load; updateLoad depends on init having set mHeightMapSize
            // and mTerrainData.
            mLoadedRows = 0;
        }

        public void updateLoad()
        {
            // The last call may write fewer rows; once every row is written this gives zero rows.
            int rows = Math.Min(RowsPerUpdate, mHeightMapSize - mLoadedRows);
            // Samples are spread so index 0 and index mHeightMapSize-1 land on the two edges: with
            // 1000 units and 513 samples, spacing is 1000/512 ≈ 1.95.
            float spacing = mTerrainData.size.x / (mHeightMapSize - 1);
            float[,] heights = new float[rows, mHeightMapSize];
            for (int z = 0; z < rows; z++)
            {
                for (int x = 0; x < mHeightMapSize; x++)
                {
                    // The array is indexed [row z, column x] as SetHeights expects, and the world
                    // z uses the absolute row mLoadedRows + z.
                    heights[z, x] = getHillHeight(x * spacing, (mLoadedRows + z) * spacing) / HeightRange;
                }
            }
            // Writes the block at column 0, row mLoadedRows, so successive calls fill the
            // heightmap from front to back.
            mTerrainData.SetHeights(0, mLoadedRows, heights);
            mLoadedRows += rows;
        }

        private float getHillHeight(float x, float z)
        {
            // Base of 24 (0.375 × 64) plus four sines whose amplitudes total at most 20, so
            // heights stay within 4..44 and the normalized value within 0.0625..0.6875.
            float height = HeightRange * 0.375f;
            for (int i = 0; i < 4; i++)
            {
                // Each hill is a plane wave along its direction (x, z), with its own wavelength,
                // amplitude and phase.
                height += mHills[i, 3] * Mathf.Sin((mHills[i, 0] * x + mHills[i, 1] * z) * 2f * Mathf.PI / mHills[i, 2] + mHills[i, 4]);
            }
            return height;
        }

        public bool isLoaded()
        {
            // Also true before init, when both counts are zero.
            return mLoadedRows >= mHeightMapSize;
        }

        public float getLoadProgress()
        {
            // Avoids dividing by zero before init; 256 of 513 rows gives about 0.5.
            return mHeightMapSize > 0 ? (float)mLoadedRows / mHeightMapSize : 0f;
        }

        /// <summary>
        /// Deactivates the navigation nodes on slopes too steep to walk.
        /// </summary>
        public void initNavigation()
        {
            // Needs the loaded heightmap size, and makes mHeightMapSize² nearest-node searches.
            NavigationGraph graph = EntityManager.CurrentInstance.getNavigationGraph();
            float spacing = mTerrainData.size.x / (mHeightMapSize - 1);
            for (int z = 0; z < mHeightMapSize; z++)
            {
                for (int x = 0; x < mHeightMapSize; x++)
                {
                    // Probes at height 0 at each sample position; a node nearest to several
                    // samples is tested each time.
                    NavigationNode node = graph.findNearestAnyNode(new Vector3(x * spacing, 0f, z * spacing));
                    if (node.calculateSlope() > MaxSlope)
                    {
                        node.setActive(false);
                    }
                }
            }
        }

        public GameTerrain getTerrain()
        {
            return mTerrain;
        }

        public Vector3 getTerrainSize()
        {
            return mTerrainData.size;
        }

        public int getHeightMapSize()
        {
            return mHeightMapSize;
        }

        public void setWeather(Weather weather)
        {
            // Setting the current value again leaves any running transition alone.
            if (weather != mState.Weather)
            {
                mState.Weather = weather;
                // Weather and wind restart the one shared timer, so a wind change three seconds
                // into a weather change keeps anyTransitions true for four more seconds.
                mTransitionTime = TransitionTime;
            }
        }

        public void setWind(Wind wind)
        {
            if (wind != mState.Wind)
            {
                mState.Wind = wind;
                mTransitionTime = TransitionTime;
            }
        }

        /// <summary>
        /// True while the weather or wind is changing.
        /// </summary>
        public bool anyTransitions()
        {
            return mTransitionTime > 0f;
        }

        public void removeTrees(Vector3 position, float radius)
        {
        }

        public Vector3? findNearestDetail(Vector3 position, float radius, int detailIndex)
        {
            return null;
        }

        public List<MinableRef> findMinables(Vector3 position, float radius, string resourceTypeId)
        {
            return new List<MinableRef>();
        }

        /// <summary>
        /// Runs only while game time passes; timeOfYear (0..1) would drive the seasonal look.
        /// </summary>
        public void fixedUpdate(float timeStep, float timeOfYear)
        {
            // Not clamped: the timer keeps falling below zero, and only its sign is read.
            mTransitionTime -= timeStep;
        }

        /// <summary>
        /// Plays the current disaster's ambience, looping while it lasts.
        /// </summary>
        public void update(float timeStep)
        {
            SfxDefinitionAmbient sound = DisasterManager.CurrentInstance.getAmbientSound();
            // Acts only when the disaster's sound changes, so a looping sound is started once, at
            // the camera's position at that moment.
            if (sound != mAmbientSound)
            {
                // The old ambience is stopped also when the new one is null, so the sound ends
                // with the disaster.
                SfxPlayer.Instance.stop(mAmbientSound);
                if (sound != null)
                {
                    SfxPlayer.Instance.play3D(sound, GameCamera.CurrentInstance.getPosition(), AudioFlags.None, 1f);
                }
                mAmbientSound = sound;
            }
        }

        public void tick()
        {
        }

        public void onGui()
        {
        }

        public override void destroy()
        {
            // Removes both created game objects before the singleton's own teardown.
            UnityEngine.Object.Destroy(mGameObject);
            UnityEngine.Object.Destroy(mWater);
            base.destroy();
        }

        public void serialize(Serializer serializer, SerializerState serializerState)
        {
            // The transition timer and the heightmap are not written.
            serializer.serialize(mState, serializerState);
        }

        public void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            deserializer.deserialize(mState, deserializerState);
        }
    }
}

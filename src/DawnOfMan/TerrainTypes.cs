using UnityEngine;

namespace DawnOfMan
{
    public static class TerrainConstants
    {
        public static readonly int TerrainLayerIndex = LayerMask.NameToLayer("Terrain");
        public static readonly int TerrainLayerMask = 1 << TerrainLayerIndex;
        public static readonly int WaterPlaneLayerIndex = LayerMask.NameToLayer("Water");
    }

    /// <summary>
    /// Plain stand-in for the terrain's vegetation: the location has no detail (grass, bushes)
    /// prototypes and nothing edible grows on it.
    /// </summary>
    public class GameTerrain
    {
        private TerrainParameters mParameters = new TerrainParameters();

        public TerrainParameters getParameters()
        {
            return mParameters;
        }

        public bool hasEdibleDetail(Vector3 position)
        {
            return false;
        }
    }

    public class TerrainParameters
    {
        public TerrainDetailParameters Details = new TerrainDetailParameters();
    }

    public class TerrainDetailParameters
    {
        public DetailPrototypeParameters[] DetailPrototypes = new DetailPrototypeParameters[0];
    }

    public class DetailPrototypeParameters
    {
        /// <summary>
        /// Id of the resource type gathered from the detail.
        /// </summary>
        public string ProducedResources;
    }

    /// <summary>
    /// A minable spot (rock, ore) on the terrain.
    /// </summary>
    public class MinableRef
    {
        private Vector3 mPosition;

        public MinableRef(Vector3 position)
        {
            mPosition = position;
        }

        public Vector3 getPosition()
        {
            return mPosition;
        }
    }
}

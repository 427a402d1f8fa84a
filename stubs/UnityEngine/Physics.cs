// Plain stand-in for the Unity engine API: Physics.Raycast against the terrain heightmaps (Terrain, TerrainData), nothing else.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Answers ray queries by clipping the ray to each active terrain's height box and marching it
    /// over the heightmap. It keeps the nearest hit on a terrain whose layer is in the mask.
    /// </summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        private const float DefaultMaxDistance = 100000f;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, DefaultMaxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
        }

        /// <summary>
        /// The nearest hit on an active terrain whose object's layer is in the mask.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            direction = direction.normalized;
            if (direction.sqrMagnitude == 0f)
            {
                return false;
            }
            bool found = false;
            foreach (Terrain terrain in Terrain.activeTerrains)
            {
                if ((layerMask & (1 << terrain.gameObject.layer)) == 0)
                {
                    continue;
                }
                // Any larger maxDistance is cut to 100000 here, unlike Unity, which has no such
                // cap and defaults to infinity.
                if (terrain.raycast(origin, direction, Math.Min(maxDistance, DefaultMaxDistance), out float distance))
                {
                    if (!found || distance < hitInfo.distance)
                    {
                        Vector3 point = origin + direction * distance;
                        point.y = terrain.SampleHeight(point);
                        hitInfo = new RaycastHit { point = point, normal = terrain.normalAt(point), distance = distance };
                        found = true;
                    }
                }
            }
            return found;
        }
    }

    public class TerrainData : Object
    {
        private int mResolution;
        private float[,] mHeights;
        private float mMinHeight;
        private float mMaxHeight;

        public TerrainData() { heightmapResolution = 33; }

        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);

        /// <summary>
        /// Setting it starts a new flat heightmap of that many samples a side.
        /// </summary>
        public int heightmapResolution
        {
            get { return mResolution; }
            set
            {
                // Any value of at least 2 is kept as given, unlike Unity, which clamps the
                // resolution and rounds it to a power of two plus one.
                mResolution = Math.Max(2, value);
                mHeights = new float[mResolution, mResolution];
                mMinHeight = 0f;
                mMaxHeight = 0f;
            }
        }

        internal float minHeight { get { return mMinHeight * size.y; } }
        internal float maxHeight { get { return mMaxHeight * size.y; } }

        public void SetHeights(int xBase, int yBase, float[,] heights)
        {
            for (int y = 0; y < heights.GetLength(0); ++y)
            {
                for (int x = 0; x < heights.GetLength(1); ++x)
                {
                    mHeights[yBase + y, xBase + x] = Mathf.Clamp01(heights[y, x]);
                }
            }
            mMinHeight = float.MaxValue;
            mMaxHeight = float.MinValue;
            foreach (float h in mHeights)
            {
                mMinHeight = Math.Min(mMinHeight, h);
                mMaxHeight = Math.Max(mMaxHeight, h);
            }
        }

        /// <summary>
        /// Bilinear height in world units at normalized coordinates (0..1 across the terrain).
        /// </summary>
        public float GetInterpolatedHeight(float x, float y)
        {
            float fx = Mathf.Clamp01(x) * (mResolution - 1);
            float fy = Mathf.Clamp01(y) * (mResolution - 1);
            int x0 = Math.Min((int)fx, mResolution - 2);
            int y0 = Math.Min((int)fy, mResolution - 2);
            float tx = fx - x0;
            float ty = fy - y0;
            float bottom = mHeights[y0, x0] + (mHeights[y0, x0 + 1] - mHeights[y0, x0]) * tx;
            float top = mHeights[y0 + 1, x0] + (mHeights[y0 + 1, x0 + 1] - mHeights[y0 + 1, x0]) * tx;
            return (bottom + (top - bottom) * ty) * size.y;
        }
    }

    public class Terrain : Behaviour
    {
        private static readonly List<Terrain> sTerrains = new List<Terrain>();

        public TerrainData terrainData { get; set; }

        internal static List<Terrain> activeTerrains
        {
            get { return sTerrains.FindAll(t => t.isActiveAndEnabled && t.terrainData != null && t.terrainData.size.x > 0f && t.terrainData.size.z > 0f); }
        }

        internal override void onAddedToScene() { sTerrains.Add(this); }

        internal override void markDestroyed()
        {
            base.markDestroyed();
            sTerrains.Remove(this);
        }

        internal static void clearRegistry() { sTerrains.Clear(); }

        public Vector3 GetPosition() { return transform.position; }

        /// <summary>
        /// The surface height in world units at a world position (clamped to the terrain's edges).
        /// </summary>
        public float SampleHeight(Vector3 worldPosition)
        {
            Vector3 position = GetPosition();
            Vector3 size = terrainData.size;
            // The terrain's own height is added here, unlike Unity, whose SampleHeight returns the
            // height relative to the terrain's position.
            return terrainData.GetInterpolatedHeight((worldPosition.x - position.x) / size.x, (worldPosition.z - position.z) / size.z)
                + position.y;
        }

        internal Vector3 normalAt(Vector3 point)
        {
            float step = terrainData.size.x / (terrainData.heightmapResolution - 1);
            float dx = SampleHeight(point + new Vector3(step, 0f, 0f)) - SampleHeight(point - new Vector3(step, 0f, 0f));
            float dz = SampleHeight(point + new Vector3(0f, 0f, step)) - SampleHeight(point - new Vector3(0f, 0f, step));
            return new Vector3(-dx, 2f * step, -dz).normalized;
        }

        private bool isAbove(Vector3 point) { return point.y > SampleHeight(point); }

        /// <summary>
        /// Marches along the ray inside the terrain's box in quarter-cell steps and refines the first
        /// crossing from above to below the surface by bisection.
        /// </summary>
        internal bool raycast(Vector3 origin, Vector3 direction, float maxDistance, out float distance)
        {
            distance = 0f;
            Vector3 position = GetPosition();
            Vector3 size = terrainData.size;
            Vector3 boxMin = new Vector3(position.x, position.y + terrainData.minHeight - 0.01f, position.z);
            Vector3 boxMax = new Vector3(position.x + size.x, position.y + terrainData.maxHeight + 0.01f, position.z + size.z);
            float tMin = 0f;
            float tMax = maxDistance;
            for (int axis = 0; axis < 3; ++axis)
            {
                float o = axis == 0 ? origin.x : axis == 1 ? origin.y : origin.z;
                float d = axis == 0 ? direction.x : axis == 1 ? direction.y : direction.z;
                float lo = axis == 0 ? boxMin.x : axis == 1 ? boxMin.y : boxMin.z;
                float hi = axis == 0 ? boxMax.x : axis == 1 ? boxMax.y : boxMax.z;
                if (Math.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t0 = (lo - o) / d;
                float t1 = (hi - o) / d;
                tMin = Math.Max(tMin, Math.Min(t0, t1));
                tMax = Math.Min(tMax, Math.Max(t0, t1));
            }
            if (tMin > tMax)
            {
                return false;
            }
            float cell = Math.Min(size.x, size.z) / (terrainData.heightmapResolution - 1);
            float step = cell * 0.25f;
            float previous = tMin;
            if (!isAbove(origin + direction * previous))
            {
                return false;
            }
            while (previous < tMax)
            {
                float current = Math.Min(previous + step, tMax);
                if (!isAbove(origin + direction * current))
                {
                    float above = previous;
                    float below = current;
                    for (int i = 0; i < 24; ++i)
                    {
                        float middle = (above + below) * 0.5f;
                        if (isAbove(origin + direction * middle))
                        {
                            above = middle;
                        }
                        else
                        {
                            below = middle;
                        }
                    }
                    distance = below;
                    return true;
                }
                previous = current;
            }
            return false;
        }
    }
}

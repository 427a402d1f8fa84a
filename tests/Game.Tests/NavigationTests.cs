using MeldeMex;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class NavigationTests
    {
        /// <summary>
        /// 41x41 nodes, 2 apart, over an 80x80 terrain 2 high on the Terrain layer, with a water
        /// plane at height 1 on the Water layer over a lake (x 0..48, z 60..68, height 0), and a
        /// wall of inactive nodes at x = 60 cutting off the right side.
        /// </summary>
        private static NavigationGraph buildGraph()
        {
            EngineHost.reset();
            float[,] heights = new float[41, 41];
            for (int z = 0; z < 41; z++)
            {
                for (int x = 0; x < 41; x++)
                {
                    heights[z, x] = z >= 30 && z <= 34 && x <= 24 ? 0f : 0.2f;
                }
            }
            var land = new GameObject("Land") { layer = LayerMask.NameToLayer("Terrain") };
            var terrainData = new TerrainData { heightmapResolution = 41, size = new Vector3(80f, 10f, 80f) };
            terrainData.SetHeights(0, 0, heights);
            land.AddComponent<Terrain>().terrainData = terrainData;
            var water = new GameObject("Water") { layer = LayerMask.NameToLayer("Water") };
            water.transform.position = new Vector3(0f, 1f, 0f);
            water.AddComponent<Terrain>().terrainData = new TerrainData();

            var graph = new NavigationGraph();
            graph.init(Vector2.zero, new Vector2(80f, 80f), 2f, land.layer, water.layer, null);
            while (!graph.isLoaded())
            {
                graph.updateLoad();
            }
            for (int z = 0; z <= 80; z += 2)
            {
                graph.findNearestAnyNode(new Vector3(60f, 0f, z)).setActive(false);
            }
            return graph;
        }

        // One search object for all paths, as its execution ids tell its own stale node marks apart.
        private readonly AStar mAStar = new AStar();

        private NavigationPath findPath(NavigationGraph graph, float startX, float startZ, float endX, float endZ, PathingFlags flags)
        {
            // NoSwimming needs a start node (on dry land); without an end node the nearest active one is used.
            Vector3 start = new Vector3(startX, 0f, startZ);
            NavigationPath path = mAStar.calculatePath("test", graph, start, graph.findNearestAnyNode(start), new Vector3(endX, 0f, endZ), null, flags);
            while (mAStar.isBusy())
            {
                mAStar.update();
            }
            return path;
        }

        [Fact]
        public void AStarFindsFullPartialAndBlockedPaths()
        {
            NavigationGraph graph = buildGraph();
            NavigationPath full = findPath(graph, 10f, 20f, 40f, 20f, PathingFlags.None);
            Assert.Equal(NavigationPath.Status.Full, full.getStatus());
            // Smoothing drops the target node; the path stops on its neighbour.
            Assert.DoesNotContain(full.getTargetNode(), full.getNodes());
            Assert.Contains(full.getNodes()[full.getNodeCount() - 1].getLinks(), l => l.Node == full.getTargetNode());

            // Behind the wall: accurate mode exhausts the 1230 reachable nodes within its cap,
            // fast mode runs out of iterations first and returns the best partial path.
            Assert.Equal(NavigationPath.Status.Blocked, findPath(graph, 50f, 40f, 70f, 40f, PathingFlags.None).getStatus());
            NavigationPath partial = findPath(graph, 50f, 40f, 70f, 40f, PathingFlags.FastMode);
            Assert.True(partial.isPartial());
            Assert.True(partial.anyNodes());

            // With no active node left, neither end has a node and the path is Blocked.
            for (int z = 0; z <= 80; z += 2)
            {
                for (int x = 0; x <= 80; x += 2)
                {
                    graph.findNearestAnyNode(new Vector3(x, 0f, z)).setActive(false);
                }
            }
            Assert.Equal(NavigationPath.Status.Blocked, findPath(graph, 10f, 20f, 40f, 20f, PathingFlags.None).getStatus());
        }

        [Fact]
        public void AStarAvoidsWaterWithNoSwimmingAndWalksOutInUnblockMode()
        {
            NavigationGraph graph = buildGraph();
            Assert.Contains(findPath(graph, 20f, 50f, 20f, 80f, PathingFlags.None).getNodes(), n => n.hasAnyFlag(NodeFlags.Water));
            NavigationPath dry = findPath(graph, 20f, 50f, 20f, 80f, PathingFlags.NoSwimming);
            Assert.Equal(NavigationPath.Status.Full, dry.getStatus());
            Assert.DoesNotContain(dry.getNodes(), n => n.hasAnyFlag(NodeFlags.Water));

            // The wall lies within the unblock radius of the start, so it may be crossed.
            NavigationPath unblocked = findPath(graph, 50f, 40f, 70f, 40f, PathingFlags.UnblockMode);
            Assert.Equal(NavigationPath.Status.Full, unblocked.getStatus());
            Assert.Contains(unblocked.getNodes(), n => !n.isActive());
        }

        [Fact]
        public void DeleteInnaccesibleKeepsTheStartRegionOnly()
        {
            NavigationGraph graph = buildGraph();
            graph.deleteInnaccesible(new Vector3(20f, 0f, 20f));
            Assert.True(graph.findNearestAnyNode(new Vector3(58f, 0f, 80f)).isActive());
            Assert.False(graph.findNearestAnyNode(new Vector3(62f, 0f, 0f)).isActive());
            // The right side is gone, so the nearest active node lies left of the wall.
            Vector3 nearest = graph.findNearestActiveNode(new Vector3(70f, 0f, 42f)).getPosition();
            Assert.Equal(new Vector2(58f, 42f), new Vector2(nearest.x, nearest.z));
        }
    }
}

/*
 * Finds, once per location, the dry and active navigation nodes that touch a water node and keeps
 * their positions as Bank objects. findNearest then answers which bank lies nearest a point. init
 * samples the terrain's height-map grid, so the navigation graph and the terrain must exist before
 * it runs.
 */
using System.Collections.Generic;
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// The banks of the location's water: the dry, active navigation nodes next to a water node,
    /// found once at init.
    /// </summary>
    public class BankManager : TransientSingleton<BankManager>
    {
        private List<Bank> mBanks = new List<Bank>();

        public Bank findNearest(Vector3 position)
        {
            Bank nearest = null;
            // When there are no banks the loop does nothing and null is returned.
            float nearestDistance = float.MaxValue;
            for (int i = 0; i < mBanks.Count; i++)
            {
                float distance = Vector3.Distance(position, mBanks[i].getPosition().Value);
                if (distance < nearestDistance)
                {
                    nearest = mBanks[i];
                    nearestDistance = distance;
                }
            }
            return nearest;
        }

        public void init()
        {
            NavigationGraph graph = EntityManager.CurrentInstance.getNavigationGraph();
            TerrainManager terrain = TerrainManager.CurrentInstance;
            // The grid step puts index size-1 on the far edge: a 1024-wide terrain with a
            // 513-sample height map gives a step of 2 units.
            float spacing = terrain.getTerrainSize().x / (terrain.getHeightMapSize() - 1);
            List<NavigationNode> banks = new List<NavigationNode>();
            for (int z = 0; z < terrain.getHeightMapSize(); z++)
            {
                for (int x = 0; x < terrain.getHeightMapSize(); x++)
                {
                    NavigationNode node = graph.findNearestAnyNode(new Vector3(x * spacing, 0f, z * spacing));
                    // Neighbouring samples often snap to the same node, and the Contains check
                    // keeps each node only once. Water nodes and inactive nodes are never banks.
                    if (!node.isActive() || node.hasAnyFlag(NodeFlags.Water) || banks.Contains(node))
                    {
                        continue;
                    }
                    List<NavigationLink> links = node.getLinks();
                    for (int i = 0; i < links.Count; i++)
                    {
                        if (links[i].Node.hasAnyFlag(NodeFlags.Water))
                        {
                            banks.Add(node);
                            // The node position is copied into the Bank at this point. init
                            // appends to mBanks without clearing it.
                            mBanks.Add(new Bank(node.getPosition()));
                            break;
                        }
                    }
                }
            }
        }

        public void tick(float timeStep)
        {
        }
    }

    public class Bank
    {
        private Vector3 mPosition;

        public Bank(Vector3 position)
        {
            mPosition = position;
        }

        public Vector3? getPosition()
        {
            return mPosition;
        }
    }
}

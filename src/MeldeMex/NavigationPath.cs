/*
 * Holds a route as two parallel lists: graph nodes in order, and a world position for each that
 * starts as the node's position and may later be offset. Nodes are added at the front and consumed
 * from the front with popNode, both of which keep the lists aligned. init reshapes interior
 * positions once the route is complete, pulling corners toward a shared neighbour and adding small
 * random jitter, and then drops the final node.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MeldeMex
{
    public class NavigationPath
    {
        public enum Status
        {
            Processing,
            Full,
            Partial,
            Blocked
        }

        private Vector3 mTargetPosition;
        private NavigationNode mTargetNode;

        private PathingFlags mPathingFlags;

        /// <summary>
        /// Defaults to Full, so a new path counts as computed until setStatus(Processing) is
        /// called.
        /// </summary>
        private Status mStatus = Status.Full;

        private List<NavigationNode> mNodes = new List<NavigationNode>();

        private List<Vector3> mPositions = new List<Vector3>();

        public NavigationPath(Vector3 targetPosition, NavigationNode targetNode, PathingFlags flags)
        {
            mTargetPosition = targetPosition;
            mTargetNode = targetNode;
            mPathingFlags = flags;
        }

        public void setStatus(Status status)
        {
            mStatus = status;
        }

        public void addNodeFront(NavigationNode node)
        {
            mNodes.Insert(0, node);
            mPositions.Insert(0, node.getPosition());
        }

        public List<NavigationNode> getNodes()
        {
            return mNodes;
        }

        public List<Vector3> getPositions()
        {
            return mPositions;
        }

        public bool contains(NavigationNode node)
        {
            return mNodes.Contains(node);
        }

        public bool anyNodes()
        {
            return mNodes.Count > 0;
        }

        public int getNodeCount()
        {
            return mNodes.Count;
        }

        public NavigationNode getFirstNode()
        {
            // Requires anyNodes() to be true, as does getFirstPosition; on an empty path the list
            // indexer throws.
            return mNodes[0];
        }

        public Vector3 getFirstPosition()
        {
            return mPositions[0];
        }

        public Vector3 getTargetPosition()
        {
            return mTargetPosition;
        }

        public NavigationNode getTargetNode()
        {
            return mTargetNode;
        }

        public void popNode()
        {
            mNodes.RemoveAt(0);
            mPositions.RemoveAt(0);
        }

        public Status getStatus()
        {
            return mStatus;
        }

        public bool isPartial()
        {
            return mStatus == Status.Partial;
        }

        public bool isComputed()
        {
            return mStatus != Status.Processing;
        }

        public void init()
        {
            // Don't mess with the first and last node
            for (int i = 1; i < mNodes.Count - 1; ++i) {
                // Only interior indices are visited, so paths of fewer than three nodes skip both
                // passes.
                var link = findCommonLink(mNodes[i - 1], mNodes[i], mNodes[i + 1]);
                // The node counts as lying on the straight line when it is within sqrt(0.5), about
                // 0.71, of its neighbours' midpoint. Example: neighbours at (0,0,0) and (2,0,2)
                // with the node at (2,0,0) give midpoint (1,0,1) and squared distance 2, so this
                // corner is pulled 0.75 toward the common node.
                bool sameEdges = ((mNodes[i - 1].getPosition() + mNodes[i + 1].getPosition()) * 0.5f - mNodes[i].getPosition()).sqrMagnitude < 0.5f;
                if (!sameEdges && link != null && link.isActive()) {
                    // Move the node towards the common link
                    Vector3 direction = (link.getPosition() - mNodes[i].getPosition()).normalized;
                    mPositions[i] += direction * 0.75f;
                }
            }
            for (int i = 1; i < mNodes.Count - 1; ++i) {
                var node = mNodes[i];
                var links = node.getLinks();
                if (links != null && links.Count > 0) {
                    // One of the node's links, chosen at random, supplies the direction for a
                    // jitter of up to 0.25.
                    var link = links[Singleton<RandomGenerator>.Instance.range(0, links.Count)].Node;
                    Vector3 direction = (link.getPosition() - node.getPosition()).normalized;
                    // Don't move across the path
                    Vector3 across = Vector3.Cross(mNodes[i + 1].getPosition() - mNodes[i - 1].getPosition(), Constants.Vector3Up).normalized;
                    if (Vector3.Dot(direction, across) > 0f) {
                        direction = -direction;
                    }
                    mPositions[i] += direction * Singleton<RandomGenerator>.Instance.range(0f, 0.25f);
                }
            }
            // Don't need the last node
            if (mNodes.Count > 0) {
                mNodes.RemoveAt(mNodes.Count - 1);
                mPositions.RemoveAt(mPositions.Count - 1);
            }
        }

        /// <summary>
        /// Returns the first node, in previousNode's link order, that both neighbours link to,
        /// other than node itself, or null if there is none; both neighbours need non-null link
        /// lists.
        /// </summary>
        private NavigationNode findCommonLink(NavigationNode previousNode, NavigationNode node, NavigationNode nextNode)
        {
            var linksPrev = previousNode.getLinks();
            for (int i = 0; i < linksPrev.Count; ++i) {
                var linksNext = nextNode.getLinks();
                for (int j = 0; j < linksNext.Count; ++j) {
                    if (linksPrev[i].Node == linksNext[j].Node) {
                        // Check for self
                        if (linksPrev[i].Node != node) {
                            return linksPrev[i].Node;
                        }
                    }
                }
            }
            return null;
        }

        public override string ToString()
        {
            return "NavPath(" + mStatus + ", nodes: " + mNodes.Count + ", target: " + mTargetPosition + ")";
        }

        public bool hasAnyFlag(PathingFlags flags)
        {
            return (mPathingFlags & flags) != PathingFlags.None;
        }
    }
}

/*
 * Represents one point of a navigation graph: a position, outgoing links with costs, terrain
 * flags, per-type colour assignments and an active flag. Links are one-way, so a two-way
 * connection needs addLink on both nodes. A* bookkeeping lives on the node and is tagged with an
 * execution id, so each search starts fresh without clearing earlier searches' data from every
 * node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MeldeMex
{
    public class NavigationNode
    {
        /// <summary>
        /// Null until the first addLink and set back to null by destroy; getLinks returns it as is,
        /// so callers see null for a node without links.
        /// </summary>
        private List<NavigationLink> mLinks;

        private Vector3 mPosition;

        private AStarData mAStarData;

        private NodeFlags mFlags;

        /// <summary>
        /// One slot per NavigationColorType, indexed by its integer value; an unset slot reads as
        /// NavigationColor.InvalidIndex.
        /// </summary>
        private NavigationColor[] mNavigationColors = new NavigationColor[2];

        private bool mActive = true;

        public NavigationNode(Vector3 position, NodeFlags flags)
        {
            mPosition = position;
            mFlags = flags;
        }

        public void addLink(NavigationNode link, float cost)
        {
            if (mLinks == null)
            {
                mLinks = new List<NavigationLink>(8);
            }

            mLinks.Add(new NavigationLink(link, cost));
        }

        public void removeLink(NavigationNode link)
        {
            // Removes only the first link to that node, so a node linked twice keeps the other
            // link; throws when no link matches.
            int count = mLinks.Count;
            for (int i = 0; i < count; ++i)
            {
                if (mLinks[i].Node == link)
                {
                    mLinks.RemoveAt(i);
                    return;
                }
            }
            throw new Exception("Could not find link to remove");
        }

        public Vector3 getPosition()
        {
            return mPosition;
        }

        public void setPosition(Vector3 position)
        {
            mPosition = position;
        }

        public List<NavigationLink> getLinks()
        {
            return mLinks;
        }

        public bool isActive()
        {
            return mActive;
        }

        public void setActive(bool active)
        {
            mActive = active;
        }

        public AStarData getAStarData()
        {
            return mAStarData;
        }

        public bool isOpen(int executionId)
        {
            // Data left by an earlier execution id counts as neither open nor closed, so a new
            // search treats the node as unvisited.
            return mAStarData != null && mAStarData.isOpen() && mAStarData.getExecutionId() == executionId;
        }

        public bool isClosed(int executionId)
        {
            return mAStarData != null && !mAStarData.isOpen() && mAStarData.getExecutionId() == executionId;
        }

        public void open(int executionId)
        {
            if (mAStarData == null) {
                mAStarData = new AStarData();
            }
            mAStarData.init(executionId);
        }

        public void close()
        {
            // Requires open to have been called at least once, since that is where mAStarData is
            // created.
            mAStarData.close();
        }

        public bool hasAnyFlag(NodeFlags flags)
        {
            // True when any bit of the mask is set on the node; passing None always gives false.
            return (mFlags & flags) != NodeFlags.None;
        }

        public void clearFlags()
        {
            mFlags = NodeFlags.None;
        }

        public void addFlags(NodeFlags flags)
        {
            mFlags |= flags;
        }

        public void removeFlags(NodeFlags flags)
        {
            mFlags &= ~flags;
        }

        public bool isInWater()
        {
            return hasAnyFlag(NodeFlags.Water | NodeFlags.ShallowWater);
        }

        public float calculateSlope()
        {
            float slope = 0f;
            if (mLinks == null) {
                throw new GameException("Node at: " + mPosition + " with flags " + mFlags + " has no links");
            }
            int count = mLinks.Count;
            for (int i = 0; i < count; ++i) {
                // Each term is the vertical change over the full 3D distance, the sine of the
                // link's incline. Example: a neighbour 3 higher and 4 away horizontally is 5 away,
                // giving 0.6; the result is the largest such value, and an empty link list gives
                // 0.
                slope = Mathf.Max(slope, Mathf.Abs(mLinks[i].Node.getPosition().y - mPosition.y) / (mLinks[i].Node.getPosition() - mPosition).magnitude);
            }
            return slope;
        }

        public override string ToString()
        {
            return mPosition + ", " + mFlags;
        }

        public int getColorIndex(NavigationColorType navigationColorType = NavigationColorType.Regular)
        {
            var color = mNavigationColors[(int) navigationColorType];
            return color != null ? color.getIndex() : NavigationColor.InvalidIndex;
        }

        public void setNavigationColor(NavigationColorType navigationColorType, NavigationColor navigationColor)
        {
            mNavigationColors[(int) navigationColorType] = navigationColor;
        }

        public void setY(float y)
        {
            mPosition.y = y;
        }

        public void destroy()
        {
            // Afterwards getLinks returns null and calculateSlope throws for this node.
            mLinks = null;
            mActive = false;
        }
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

namespace MeldeMex
{
	/// <summary>
	/// Grid of nodes over the terrain, one every spacing units from min to max (x and z), each
	/// linked to its 8 neighbours at the cost of their distance. Built some rows per updateLoad.
	/// </summary>
	public class NavigationGraph
	{
		private const int RowsPerUpdate = 16;
		private const float RayHeight = 10000.0f;

		private NavigationNode[] mNodes;
		private Vector2 mMin;
		private float mSpacing;
		private int mSizeX;
		private int mSizeZ;
		private int mLoadedRows;
		private int mTerrainLayerMask;
		private int mWaterLayerMask;
		private NavigationColorList mNavigationColorList = new NavigationColorList();

		//--------------------------------------------------------------------------
		public NavigationGraph()
		{}

		//--------------------------------------------------------------------------
		public void init(Vector2 min, Vector2 max, float spacing, int terrainLayer, int waterLayer, Func<Vector3, bool> hasEdibleDetail)
		{
			mMin = min;
			mSpacing = spacing;
			mSizeX = Mathf.RoundToInt((max.x - min.x) / spacing) + 1;
			mSizeZ = Mathf.RoundToInt((max.y - min.y) / spacing) + 1;
			mNodes = new NavigationNode[mSizeX * mSizeZ];
			mLoadedRows = 0;
			mTerrainLayerMask = 1 << terrainLayer;
			mWaterLayerMask = 1 << waterLayer;
		}

		//--------------------------------------------------------------------------
		public void updateLoad()
		{
			int endRow = Math.Min(mLoadedRows + RowsPerUpdate, mSizeZ);
			for(int z = mLoadedRows; z < endRow; z++)
			{
				for(int x = 0; x < mSizeX; x++)
				{
					Ray ray = new Ray(new Vector3(mMin.x + x * mSpacing, RayHeight, mMin.y + z * mSpacing), Constants.Vector3Down);
					RaycastHit hit;
					Physics.Raycast(ray, out hit, 2.0f * RayHeight, mTerrainLayerMask);
					Vector3 position = hit.point;
					// Water where the ray down hits the water plane above the terrain.
					bool water = Physics.Raycast(ray, out hit, 2.0f * RayHeight, mWaterLayerMask) && hit.point.y > position.y;
					NavigationNode node = new NavigationNode(position, water ? NodeFlags.Water : NodeFlags.None);
					mNodes[z * mSizeX + x] = node;
					// Links to the neighbours built before: left and the three in the previous row.
					addLinks(node, x - 1, z);
					addLinks(node, x - 1, z - 1);
					addLinks(node, x, z - 1);
					addLinks(node, x + 1, z - 1);
				}
			}
			mLoadedRows = endRow;
		}

		//--------------------------------------------------------------------------
		private void addLinks(NavigationNode node, int x, int z)
		{
			NavigationNode other = getNode(x, z);
			if(other != null)
			{
				float cost = Vector3.Distance(node.getPosition(), other.getPosition());
				node.addLink(other, cost);
				other.addLink(node, cost);
			}
		}

		//--------------------------------------------------------------------------
		private NavigationNode getNode(int x, int z)
		{
			return x < 0 || z < 0 || x >= mSizeX || z >= mSizeZ ? null : mNodes[z * mSizeX + x];
		}

		//--------------------------------------------------------------------------
		private int toGrid(float value, float min, int size)
		{
			return Math.Clamp(Mathf.RoundToInt((value - min) / mSpacing), 0, size - 1);
		}

		//--------------------------------------------------------------------------
		public bool isLoaded()
		{
			return mLoadedRows >= mSizeZ;
		}

		//--------------------------------------------------------------------------
		public float getLoadProgress()
		{
			return mNodes == null ? 0.0f : (float)mLoadedRows / mSizeZ;
		}

		//--------------------------------------------------------------------------
		public void update()
		{}

		//--------------------------------------------------------------------------
		/// <summary>
		/// The node of the grid cell nearest to position (x and z, clamped to the grid).
		/// </summary>
		public NavigationNode findNearestAnyNode(Vector3 position)
		{
			return getNode(toGrid(position.x, mMin.x, mSizeX), toGrid(position.z, mMin.y, mSizeZ));
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// Searches rings of cells outward from position's cell and returns the active node nearest
		/// to position (x and z) in the first ring holding one, or null if none is active.
		/// </summary>
		public NavigationNode findNearestActiveNode(Vector3 position)
		{
			int cx = toGrid(position.x, mMin.x, mSizeX);
			int cz = toGrid(position.z, mMin.y, mSizeZ);
			int maxRadius = Math.Max(mSizeX, mSizeZ);
			for(int r = 0; r < maxRadius; r++)
			{
				NavigationNode bestNode = null;
				float bestSqrDist = float.MaxValue;
				for(int z = cz - r; z <= cz + r; z++)
				{
					// The rows between the first and last hold only the ring's two end cells.
					int step = z == cz - r || z == cz + r ? 1 : 2 * r;
					for(int x = cx - r; x <= cx + r; x += step)
					{
						NavigationNode node = getNode(x, z);
						if(node != null && node.isActive())
						{
							Vector3 diff = node.getPosition() - position;
							float sqrDist = diff.x * diff.x + diff.z * diff.z;
							if(sqrDist < bestSqrDist)
							{
								bestSqrDist = sqrDist;
								bestNode = node;
							}
						}
					}
				}
				if(bestNode != null)
				{
					return bestNode;
				}
			}
			return null;
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// Colours each region of linked active nodes, then deactivates the active nodes outside
		/// the region of the active node nearest to startPosition.
		/// </summary>
		public void deleteInnaccesible(Vector3 startPosition)
		{
			// Old colours read as invalid (-1), like those of nodes never coloured.
			mNavigationColorList.invalidateAll();
			Stack<NavigationNode> open = new Stack<NavigationNode>();
			foreach(NavigationNode regionNode in mNodes)
			{
				if(!regionNode.isActive() || regionNode.getColorIndex() != NavigationColor.InvalidIndex)
				{
					continue;
				}
				NavigationColor color = mNavigationColorList.addColor();
				open.Push(regionNode);
				while(open.Count > 0)
				{
					NavigationNode node = open.Pop();
					if(node.getColorIndex() == NavigationColor.InvalidIndex)
					{
						node.setNavigationColor(NavigationColorType.Regular, color);
						foreach(NavigationLink link in node.getLinks())
						{
							if(link.Node.isActive())
							{
								open.Push(link.Node);
							}
						}
					}
				}
			}

			int startIndex = findNearestActiveNode(startPosition).getColorIndex();
			foreach(NavigationNode node in mNodes)
			{
				if(node.getColorIndex() != startIndex)
				{
					node.setActive(false);
				}
			}
		}

		//--------------------------------------------------------------------------
		public void destroy()
		{
			mNodes = null;
		}
	}
}

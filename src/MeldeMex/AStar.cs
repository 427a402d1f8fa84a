/*
 * Finds a route across a NavigationGraph with A*, spreading the search over several calls, each
 * capped by an iteration budget. calculatePath snaps the start and end positions to graph nodes,
 * picks a node filter from the pathing flags, seeds the open list and runs a first update. While
 * isBusy stays true, the caller keeps calling update, which resumes from the shared open list and
 * per-node AStarData. Each update raises the cumulative iteration ceiling and the heuristic weight
 * from parallel tables, so later calls search more greedily. The NavigationPath returned at once
 * gets its nodes and final status from the last update.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MeldeMex
{
	/// <summary>
	/// Path finding algorithm implementation.
	/// This implementation can output paths from three possible sources:
	/// Complete: the complete path to its destination
	/// Partial: The best partial path found. the destination may be unreachable.
	/// Blocked: The path is blocked and no path could be found.
	/// </summary>
	public class AStar
	{
		/// <summary>
		/// Default radius for unblock mode; it is squared once per request (20 gives 400) and
		/// compared against squared distances.
		/// </summary>
		public const float UnblockRadius = 20.0f;
		private const int WarningThresholdMicros = 500;

		/// <summary>
		/// Parallel tables indexed by update call number. In accurate mode, the first update may
		/// run to 300 total iterations with weight 1, the second to 1300 with weight 1, the third
		/// to 2300 with weight 3, and so on. The last iteration entry is the hard cap for the whole
		/// search. Each iteration table must be as long as its weight table.
		/// </summary>
		public static readonly int[] UpdateIterationsAccurate = { 300, 1300, 2300, 2800, 3300, 3800 };
		public static readonly float[] HeuristicWeightsAccurate = { 1.0f, 1.0f, 3.0f, 6.0f, 8.0f, 10.0f };
		/// <summary>
		/// Fast mode has two slices: up to 250 iterations with weight 2, then up to 800 with weight
		/// 5.
		/// </summary>
		public static readonly int[] UpdateIterationsFast = { 250, 800 };
		public static readonly float[] HeuristicWeightsFast = { 2.0f, 5.0f };

		private PerformanceTimer mAStarTimer = new PerformanceTimer("A*", 0);
		private string mRequestId;
		/// <summary>
		/// Incremented once per request and passed to the nodes' open, isOpen and isClosed calls to
		/// identify the current request.
		/// </summary>
		private int mExecutionId;
		private NavigationPath mPath;
		private NavigationNode mStartNode;
		private NavigationNode mEndNode;
		/// <summary>
		/// Which entry of the budget and weight tables the next update uses.
		/// </summary>
		private int mUpdateIndex;
		/// <summary>
		/// Total iterations across all update calls of one request; it is not reset between slices.
		/// </summary>
		private int mIterationCount;
		private bool mBusy;
		/// <summary>
		/// Unsorted open list; the best node is found by a linear scan.
		/// </summary>
		private List<NavigationNode> mOpenNodes = new List<NavigationNode>();
		private int[] mUpdateIterations;
		private float[] mHeuristicWeights;
		private int mMaxIterations;
		private PathingFlags mFlags;
		private float mSqrUnblockRadius;
		/// <summary>
		/// Chosen per request in calculatePath and applied to each neighbour before it is opened or
		/// relaxed.
		/// </summary>
		private NodeValidationPredicate mNodeValidationPredicate;

		//--------------------------------------------------------------------------
		public AStar()
		{}

		//--------------------------------------------------------------------------
		public NavigationPath calculatePath(string requestId, NavigationGraph graph, Vector3 startPosition, NavigationNode startNode, Vector3 endPosition, NavigationNode endNode, PathingFlags flags, float unblockRadius = UnblockRadius)
		{
			// Returns null while an earlier search is still running; one instance serves one
			// request at a time.
			if(mBusy)
			{
				return null;
			}

			mRequestId = requestId;
			mFlags = flags;
			mExecutionId++;
			mSqrUnblockRadius = unblockRadius * unblockRadius;

			// Unblock mode takes precedence over NoSwimming. NoSwimming applies only when the
			// start node is known and not water, so an agent that begins in water gets the plain
			// active-node filter and can still leave the water.
			if(hasAnyFlag(PathingFlags.UnblockMode))
			{
				mNodeValidationPredicate = isValidNodeUnblock;
			}
			else if(hasAnyFlag(PathingFlags.NoSwimming) && startNode != null && !startNode.hasAnyFlag(NodeFlags.Water))
			{
				mNodeValidationPredicate = isValidNodeNoSwimming;
			}
			else
			{
				mNodeValidationPredicate = isValidNode;
			}

			// When the endpoints are more than 1 unit apart, the start search point moves 2 units
			// toward the end and the end search point 0.5 units back toward the start. For
			// example, start (0,0,0) and end (10,0,0) search from (2,0,0) and (9.5,0,0).
			Vector3 diff = endPosition - startPosition;

			Vector3 startLinkSearchPosition = startPosition;
			Vector3 endLinkSearchPosition = endPosition;
			
			if(diff.sqrMagnitude > 1.0f)
			{
				Vector3 dir = diff.normalized;
				startLinkSearchPosition += dir * 2.0f;
				endLinkSearchPosition -= dir * 0.5f;
			}

			// A given active node is refined to itself or its nearest active neighbour. Otherwise
			// the graph is searched for the nearest active node, which may give null.
			if(startNode != null && startNode.isActive())
			{
				mStartNode = findBestLinkNode(startLinkSearchPosition, startNode);
			}
			else
			{
				mStartNode = graph.findNearestActiveNode(startLinkSearchPosition);
			}

			if(endNode != null && endNode.isActive())
			{
				mEndNode = findBestLinkNode(endLinkSearchPosition, endNode);
			}
			else
			{
				mEndNode = graph.findNearestActiveNode(endLinkSearchPosition);
			}

			mOpenNodes.Clear();
			// Without a start or end node nothing is opened, so the path comes out Blocked.
			if(mStartNode != null && mEndNode != null)
			{
				openNode(mStartNode);
			}

			if((flags & PathingFlags.FastMode) != 0)
			{
				mUpdateIterations = UpdateIterationsFast;
				mHeuristicWeights = HeuristicWeightsFast;
			}
			else
			{
				mUpdateIterations = UpdateIterationsAccurate;
				mHeuristicWeights = HeuristicWeightsAccurate;
			}
			
			// The last cumulative budget entry is the hard cap for the whole request.
			mMaxIterations = mUpdateIterations[mUpdateIterations.Length-1];
			if(mStartNode != null && mEndNode != null)
			{
				// Seeds the start node's H score with the first slice's weight.
				mStartNode.getAStarData().setHScore(heuristic(mStartNode, mEndNode, mHeuristicWeights[0]));
			}
			mUpdateIndex = 0;
			mIterationCount = 0;
			// Created even when blocked, so every accepted request returns a path object.
			mPath = new NavigationPath(endPosition, mEndNode, mFlags);

			if(mStartNode == null || mEndNode == null)
			{
				mPath.setStatus(NavigationPath.Status.Blocked);
				mBusy = false;
			}
			else
			{
				mPath.setStatus(NavigationPath.Status.Processing);
				mBusy = true;
			}

			// Runs the first slice at once. A blocked setup has no open nodes, so update only
			// confirms Blocked and clears the busy flag.
			update();

			return mPath;
		}

		//--------------------------------------------------------------------------
		private NavigationNode findBestLinkNode(Vector3 position, NavigationNode node)
		{
			// Returns whichever of node and its active neighbours lies closest to position,
			// comparing squared distances. Node wins ties. A node whose link list is null throws
			// instead.
			NavigationNode bestLink = node;
			float bestSqrMag = (node.getPosition()-position).sqrMagnitude;
			List<NavigationLink> links = node.getLinks();

			if(links == null)
			{
				throw new System.Exception("Node with no links at position: " + node.getPosition());
			}

			int n = links.Count;
			for(int i = 0; i < n; i++)
			{
				NavigationNode linkedNode = links[i].Node;
				if(!linkedNode.isActive())
				{
					continue;
				}

				float sqrMag = (linkedNode.getPosition()-position).sqrMagnitude;
				if(sqrMag < bestSqrMag)
				{
					bestSqrMag = sqrMag;
					bestLink = linkedNode;
				}
			}

			return bestLink;
		}

		//--------------------------------------------------------------------------
		private void openNode(NavigationNode node)
		{
			// Marks the node open for this execution and adds it to the open list; closeNode must
			// undo both.
			node.open(mExecutionId);
			mOpenNodes.Add(node);
		}

		//--------------------------------------------------------------------------
		private void closeNode(int i)
		{
			// Closes by index. RemoveAt shifts later entries, so an index from findBestOpenNode is
			// valid only until the list changes.
			mOpenNodes[i].close();
			mOpenNodes.RemoveAt(i);
		}

		//--------------------------------------------------------------------------
		public bool isBusy()
		{
			return mBusy;
		}

		//--------------------------------------------------------------------------
		public void update()
		{
			// Runs one slice of the search. For example, the third call in accurate mode uses
			// weight 3 and may run until 2300 total iterations. An early return leaves mBusy true
			// so the caller calls again. Finishing (reaching the end node, hitting the cap or
			// emptying the open list) writes the path status and clears mBusy.
			mAStarTimer.startSample();
			float heuristicWeight = mHeuristicWeights[mUpdateIndex];
			int iterationUpdateAmount = mUpdateIterations[mUpdateIndex];
			mUpdateIndex++;

			NavigationNode currentNode = null;

			// Recalculate heuristic scores
			int n = mOpenNodes.Count;
			// Every open node's H score is redone because the weight may have changed since the
			// last slice; mixed weights would skew the F comparisons.
			for(int i = 0; i < n; i++)
			{
				mOpenNodes[i].getAStarData().setHScore(heuristic(mOpenNodes[i], mEndNode, heuristicWeight));
			}

			while(mOpenNodes.Count > 0 && mIterationCount < mMaxIterations)
			{
				mIterationCount++;
				// This slice's budget is used up. Stop without touching the path, keeping the open
				// list and mBusy for the next call.
				if(mIterationCount > iterationUpdateAmount)
				{
					mAStarTimer.stopSample();
					return;
				}

				// Get the current best open node
				int index;
				currentNode = findBestOpenNode(out index);
				// The end node is accepted only when it is popped as the best open node, not when
				// first reached. It therefore stays in the open list, and the branch below sees a
				// non-empty list.
				if(currentNode == mEndNode)
				{
					break;
				}
				closeNode(index);

				List<NavigationLink> links = currentNode.getLinks();
				if(links != null)
				{
					n = links.Count;
					for(int i = 0; i < n; i++)
					{
						// Check this node's neighbors
						NavigationNode linkNode = links[i].Node;
						// Neighbours rejected by the request's filter, or already closed in this
						// execution, are skipped.
						if(!mNodeValidationPredicate(linkNode) || linkNode.isClosed(mExecutionId))
						{
							continue;
						}

						// Cost of reaching the neighbour through the current node; for example, G
						// 4 plus link cost 1.5 gives 5.5.
						float distGscore = currentNode.getAStarData().getGScore()+links[i].Cost;
						if(linkNode.isOpen(mExecutionId))
						{
							// Update the neighbor if the new score is lower than the current score.
							// Similar to relaxation of edges in Dijkstra
							AStarData linkNodeData = linkNode.getAStarData();
							// Only a strictly cheaper route repoints the neighbour; its H score is
							// kept.
							if(distGscore < linkNodeData.getGScore())
							{
								linkNodeData.setPreviousNode(currentNode);
								linkNodeData.setGScore(distGscore);
							}
						}
						else
						{
							openNode(linkNode);
							AStarData linkNodeData = linkNode.getAStarData();
							linkNodeData.setPreviousNode(currentNode);
							linkNodeData.setGScore(distGscore);
							// A newly opened node gets its H score with the current slice's
							// weight.
							linkNodeData.setHScore(heuristic(linkNode, mEndNode, heuristicWeight));
						}
					}
				}
			}

			// A non-empty list here means the loop stopped on the end node or at the iteration
			// cap; the cap decides between Full and Partial.
			if(mOpenNodes.Count > 0)
			{
				NavigationPath.Status status = mIterationCount < mMaxIterations?NavigationPath.Status.Full:NavigationPath.Status.Partial;

				// Construct the final path in reverse ordering
				mPath.setStatus(status);
				NavigationNode tempNode = currentNode;
				// For Partial, the path leads to the open node with the smallest H, the one
				// estimated nearest the end node, rather than to the last node popped.
				if(status == NavigationPath.Status.Partial)
				{
					// If it hasn't found a path out in this fashion (exausted all iterations)
					// That is fairly damning evidence that it will not find something in the next iteration,
					// and is better off trying to find something that overlaps with where it's trying to go to.
					tempNode = findBestHeuristicOpenNode();
				}
				// Follows previous-node links back until a node has none, adding each at the front
				// so the path runs from start toward the end.
				for(; tempNode != null; tempNode = tempNode.getAStarData().getPreviousNode())
				{
					mPath.addNodeFront(tempNode);
				}
				mPath.init();
			}
			else
			{
				// If there are no open nodes left, there is no path left to explore.
				mPath.setStatus(NavigationPath.Status.Blocked);
			}

			// Reset empty variables
			mBusy = false;
			// An empty id lets getDebugInfo show an idle search.
			mRequestId = string.Empty;
			mAStarTimer.stopSample();
		}

		//--------------------------------------------------------------------------
		private NavigationNode findBestOpenNode(out int index)
		{
			// Linear scan for the lowest F score (G plus H); the strict comparison keeps the
			// earliest node on ties. On an empty list it returns null with index 0, so it is
			// called only while the list has entries.
			NavigationNode bestNode = null;
			float score = float.MaxValue;
			int bestIndex = 0;

			int n = mOpenNodes.Count;
			for(int i = 0; i < n; i++)
			{
				NavigationNode node = mOpenNodes[i];
				// Rather than checking if it is open, we're implying it, and removing
				// extra logic from the loop, as we don't actually care if they are open.
				float nodeFScore = node.getAStarData().getFScore();
				if(nodeFScore < score)
				{
					bestNode = node;
					score = nodeFScore;
					bestIndex = i;
				}
			}

			index = bestIndex;
			return bestNode;
		}

		//--------------------------------------------------------------------------
		private NavigationNode findBestHeuristicOpenNode()
		{
			// Same scan on H alone. All open H values share the current slice's weight, so the
			// weight does not change which node wins.
			NavigationNode bestNode = null;
			float score = float.MaxValue;

			int n = mOpenNodes.Count;
			for(int i = 0; i < n; i++)
			{
				NavigationNode node = mOpenNodes[i];
				float nodeHScore = node.getAStarData().getHScore();
				if(nodeHScore < score)
				{
					bestNode = node;
					score = nodeHScore;
				}
			}

			return bestNode;
		}

		//--------------------------------------------------------------------------
		private bool isValidNode(NavigationNode node)
		{
			return node.isActive();
		}

		//--------------------------------------------------------------------------
		private bool isValidNodeUnblock(NavigationNode node)
		{
			// Inactive nodes are allowed within the unblock radius of the start node; with radius
			// 20, an inactive node under 20 units away (squared distance below 400) passes.
			return node.isActive() || (node.getPosition()-mStartNode.getPosition()).sqrMagnitude < mSqrUnblockRadius;
		}

		//--------------------------------------------------------------------------
		private bool isValidNodeConstruction(NavigationNode node)
		{
			return node.isActive() || node.hasAnyFlag(NodeFlags.Structure);
		}

		//--------------------------------------------------------------------------
		private bool isValidNodeNoSwimming(NavigationNode node)
		{
			// Water nodes are refused even when active.
			return node.isActive() && !node.hasAnyFlag(NodeFlags.Water);
		}

		//--------------------------------------------------------------------------
		public int getExecutionId()
		{
			return mExecutionId;
		}

		//--------------------------------------------------------------------------
		public static float heuristic(NavigationNode nodeA, NavigationNode nodeB, float weight)
		{
			// Straight-line distance scaled by weight. Weights above 1 overestimate the distance
			// and make the search greedier, trading shortest paths for fewer iterations.
			return weight * Vector3.Distance(nodeA.getPosition(), nodeB.getPosition());
		}

		//--------------------------------------------------------------------------
		private bool hasAnyFlag(PathingFlags flags)
		{
			// True when any bit of the given flags is set in the request's flags.
			return (mFlags & flags) != 0;
		}

		//--------------------------------------------------------------------------
		public string getDebugInfo()
		{
			return "ID: " + mRequestId + ", Busy: " + mBusy;
		}
	}
}

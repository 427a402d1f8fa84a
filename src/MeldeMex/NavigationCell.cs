/*
 * Keeps a plain list of the navigation nodes that belong to one cell of the graph.
 */
using System.Collections.Generic;

namespace MeldeMex {

	/// <summary>
	/// Represents a section of the navigation graph.
	/// </summary>
	public class NavigationCell
	{
		private List<NavigationNode> mNodes = new List<NavigationNode>();

		//--------------------------------------------------------------------------
		public NavigationCell()
		{}

		//--------------------------------------------------------------------------
		public void addNode(NavigationNode node)
		{
			mNodes.Add(node);
		}

		//--------------------------------------------------------------------------
		public List<NavigationNode> getNodes()
		{
			// Returns the live list, so changes made by the caller show up in the cell.
			return mNodes;
		}

		//--------------------------------------------------------------------------
		public void remove(NavigationNode node)
		{
			// Removes only the first matching entry and does nothing if the node is absent.
			mNodes.Remove(node);
		}

		//--------------------------------------------------------------------------
		public void clear()
		{
			mNodes.Clear();
		}
	}
}

/*
 * Pairs a target node with a cost; both are public mutable fields.
 */
namespace MeldeMex
{
	public class NavigationLink
	{
		public NavigationNode Node;
		public float Cost;

		//--------------------------------------------------------------------------
		public NavigationLink(NavigationNode node, float cost)
		{
			Node = node;
			Cost = cost;
		}
	}
}

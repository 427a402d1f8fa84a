namespace MeldeMex {
	/// <summary>
	/// Since the pathfinding graph is shared among all components, a lot of state
	/// needs to be kept local.
	/// There are multiple strategies to do this, one could store the required data
	/// in a std::Map<NavigationNode*, AStarData>, but this comes at a performance cost
	/// for deep dives into this data.
	/// Another option would be to copy the graph for every request. This consumes
	/// more memory, but rather than allocating more memory over and over again,
	/// this is instead saved between requests.
	/// Instances of this class are stored in the NavigationNode class.
	///
	/// By storing reamining state inside AStarData, NavigationNode can be shared
	/// globally, which in turn reduces memory requirements on NavigationPath.
	/// </summary>
	public class AStarData
	{
		/// <summary>
		/// Per-node search state, valid only for the search whose execution id it holds.
		/// </summary>
		private bool mOpen = true;
		private int mExecutionId;
		private float mGScore;
		private float mHScore;
		private NavigationNode mPreviousNode;

		//--------------------------------------------------------------------------
		public AStarData()
		{}

		//--------------------------------------------------------------------------
		public void init(int executionId)
		{
			mExecutionId = executionId;
			mOpen = true;
			mGScore = 0.0f; // Distance from start to here
			mHScore = 0.0f; // Distance from here to goal
			mPreviousNode = null;
		}

		//--------------------------------------------------------------------------
		public void setPreviousNode(NavigationNode previousNode)
		{
			mPreviousNode = previousNode;
		}

		//--------------------------------------------------------------------------
		public NavigationNode getPreviousNode()
		{
			return mPreviousNode;
		}

		//--------------------------------------------------------------------------
		public void setHScore(float hscore)
		{
			mHScore = hscore;
		}

		//--------------------------------------------------------------------------
		public void setGScore(float gscore)
		{
			mGScore = gscore;
		}

		//--------------------------------------------------------------------------
		public float getGScore()
		{
			return mGScore;
		}

		//--------------------------------------------------------------------------
		public float getHScore()
		{
			return mHScore;
		}

		//--------------------------------------------------------------------------
		public float getFScore()
		{
			return mGScore + mHScore;
		}

		//--------------------------------------------------------------------------
		public bool isOpen()
		{
			return mOpen;
		}

		//--------------------------------------------------------------------------
		public void close()
		{
			mOpen = false;
		}

		//--------------------------------------------------------------------------
		public int getExecutionId()
		{
			return mExecutionId;
		}
	}
}

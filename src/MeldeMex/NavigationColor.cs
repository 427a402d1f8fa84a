/*
 * Tags a region with an integer index that can be reset to -1 and flagged as enclosed;
 * NavigationColorList creates these and invalidates them in bulk.
 */
namespace MeldeMex
{
	public class NavigationColor
	{
		public const int InvalidIndex = -1;

		private int mIndex = InvalidIndex;
		private bool mEnclosed;

		//--------------------------------------------------------------------------
		public NavigationColor(int index)
		{
			mIndex = index;
		}

		//--------------------------------------------------------------------------
		public int getIndex()
		{
			return mIndex;
		}

		//--------------------------------------------------------------------------
		public bool isValid()
		{
			return mIndex != InvalidIndex;
		}

		//--------------------------------------------------------------------------
		public void invalidate()
		{
			// Invalidating also clears the enclosed flag, so a colour that is given a new index
			// starts out not enclosed.
			mIndex = InvalidIndex;
			mEnclosed = false;
		}

		//--------------------------------------------------------------------------
		public void setIndex(int index)
		{
			mIndex = index;
		}

		//--------------------------------------------------------------------------
		public void setEnclosed()
		{
			mEnclosed = true;
		}

		//--------------------------------------------------------------------------
		public bool isEnclosed()
		{
			return mEnclosed;
		}

		//--------------------------------------------------------------------------
		public override string ToString()
		{
			// Prints, for example, "3 Enclosed" or "-1 Not Enclosed".
			return mIndex + (mEnclosed?" Enclosed":" Not Enclosed");
		}
	}
}

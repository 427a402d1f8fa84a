/*
 * Owns the colours handed out by addColor and can invalidate them in bulk or count how many
 * distinct indices they still carry. Several colours can share an index through setIndex.
 */
using System.Collections.Generic;

namespace MeldeMex
{
	public class NavigationColorList
	{
		private List<NavigationColor> mNavigationColors = new List<NavigationColor>();

		//--------------------------------------------------------------------------
		public NavigationColorList()
		{}

		//--------------------------------------------------------------------------
		public void invalidateAll()
		{
			int n = mNavigationColors.Count;
			for(int i = 0; i < n; i++)
			{
				mNavigationColors[i].invalidate();
			}
			// After clearing, addColor numbers from 0 again.
			mNavigationColors.Clear();
		}

		//--------------------------------------------------------------------------
		public void invalidateNotEnclosed()
		{
			int n = mNavigationColors.Count;
			for(int i = 0; i < n; i++)
			{
				// A colour that is not enclosed invalidates every colour with the same index,
				// enclosed ones included; invalidated colours stay in the list.
				if(!mNavigationColors[i].isEnclosed())
				{
					int index = mNavigationColors[i].getIndex();

					for(int j = 0; j < n; j++)
					{
						if(mNavigationColors[j].getIndex() == index)
						{
							mNavigationColors[j].invalidate();
						}
					}
				}
			}
		}

		//--------------------------------------------------------------------------
		public NavigationColor addColor()
		{
			// The new index is the current count; for example, the fourth colour gets 3.
			NavigationColor newColor = new NavigationColor(mNavigationColors.Count);
			mNavigationColors.Add(newColor);
			return newColor;
		}

		//--------------------------------------------------------------------------
		public int calculateUniqueIndices()
		{
			// Counts distinct indices, counting -1 once if any colour is invalid; for example,
			// indices 0, 0, 2 and -1 give 3.
			List<int> indices = new List<int>(16);

			int n = mNavigationColors.Count;
			for(int i = 0; i < n; i++)
			{
				int index = mNavigationColors[i].getIndex();

				if(!indices.Contains(index))
				{
					indices.Add(index);
				}
			}

			return indices.Count;
		}
	}
}

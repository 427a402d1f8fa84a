/*
 * Pairs a model with an integer amount that is read as a percentage, so getRatio turns 50 into
 * 0.5.
 */
using UnityEngine;

namespace DawnOfMan
{
	public class PartialModel
	{
		private int mAmount;
		private GameObject mModel;
	
		public PartialModel (GameObject model, int amount)
		{
			mModel = model;
			mAmount = amount;
		}
		
		public float getRatio ()
		{
			return mAmount * 0.01f;
		}
		
		public int getAmount ()
		{
			return mAmount;
		}
		
		public GameObject getModel ()
		{
			return mModel;
		}
	}
}

using UnityEngine;
using MeldeMex;
using System;

namespace DawnOfMan
{
	/// <summary>
	/// Holds a task along with its id so it can be saved as text and looked up again after loading.
	/// </summary>
	public struct TaskRef : StringSerializable
	{
		private Task mTask;
		private int mId;

		public TaskRef(Task task)
		{
			if(task != null)
			{
				mId = task.getId();
				mTask = task;
			}
			else
			{
				mId = 0;
				mTask = null;
			}
		}

		public Task Value
		{
			get
			{
				// Lazily fetch from id
				if(mTask == null)
				{
					// Id 0 means no task; a positive id is resolved through the task manager on
					// first access.
					if(mId > 0)
					{
						mTask = TransientSingleton<TaskManager>.CurrentInstance.findById(mId);
						// An id was saved, but the task no longer exist
						if(mTask == null)
							mId = 0;
					}
				}
				else
					checkValid();
				return mTask;
			}
			set
			{
				mTask = value;
				if(value != null)
					mId = mTask.getId();
				else
					mId = 0;
			}
		}
			
		// Serialization methods
		public string toString()
		{
			return mId.ToString();
		}

		public void fromString(string str)
		{
			// Only the id is restored; the task is fetched lazily by the Value getter.
			if(!int.TryParse(str, out mId))
				throw new Exception("String '" + str + "' is not a valid int, trying to deserialize task");
			mTask = null; // Clear cached value
		}
		// End serialization methods

		// Performs runtime verification on the task reference
		private void checkValid()
		{
			if(mTask.isDestroyed())
			{
				mTask = null;
				mId = 0;
			}
		}
	}
}

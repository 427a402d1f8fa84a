using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// A marker on the ground, shown while its required goal (if any) is current and its excluded
    /// goal (if any) is not.
    /// </summary>
    public class LocationMarker
    {
        public Vector3 Position;
        public float Scale;
        public GoalRef RequiredGoal = new GoalRef();
        public GoalRef ExcludedGoal = new GoalRef();

        private GameObject mGameObject;

        private LocationMarker()
        {
        }

        public LocationMarker(Vector3 position, float scale)
        {
            Position = position;
            Scale = scale;
        }

        public void setRequiredGoal(Goal goal)
        {
            RequiredGoal = new GoalRef(goal != null ? goal.getId() : null);
        }

        public void setExcludedGoal(Goal goal)
        {
            ExcludedGoal = new GoalRef(goal != null ? goal.getId() : null);
        }

        public Vector3 getPosition()
        {
            return Position;
        }

        public bool isVisible()
        {
            Goal required = RequiredGoal.Value;
            Goal excluded = ExcludedGoal.Value;
            return (required == null || GoalManager.CurrentInstance.isGoalCurrent(required)) && (excluded == null || !GoalManager.CurrentInstance.isGoalCurrent(excluded));
        }

        /// <summary>
        /// Makes the marker's object on first use and shows or hides it.
        /// </summary>
        public void tick()
        {
            if (mGameObject == null)
            {
                mGameObject = new GameObject("LocationMarker");
                mGameObject.layer = GameConstants.BillboardMarkersLayerIndex;
                mGameObject.transform.position = Position;
                mGameObject.transform.localScale = Vector3.one * Scale;
            }
            mGameObject.SetActive(isVisible());
        }

        public void destroy()
        {
            if (mGameObject != null)
            {
                Object.Destroy(mGameObject);
                mGameObject = null;
            }
        }
    }
}

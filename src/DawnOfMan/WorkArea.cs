using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// Plain stand-in: work areas (fields, mines marked by the player) are not part of the shipped
    /// game, so the task manager holds none and nothing creates one.
    /// </summary>
    public class WorkArea
    {
        public Vector3? getPosition()
        {
            return null;
        }
    }
}

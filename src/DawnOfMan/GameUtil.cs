using UnityEngine;

namespace DawnOfMan
{
    public static class GameUtil
    {
        /// <summary>
        /// Default key of each GameAction, indexed by the action.
        /// </summary>
        private static readonly KeyCode[] Keys = new KeyCode[]
        {
            KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D,         // CameraMoveForward, Back, Left, Right
            KeyCode.Q, KeyCode.E, KeyCode.R, KeyCode.F,         // CameraRotateLeft, Right, CameraPitchUp, Down
            KeyCode.Z, KeyCode.X,                               // CameraZoomIn, Out
            KeyCode.F1, KeyCode.F2, KeyCode.F3, KeyCode.F4, KeyCode.F5, KeyCode.F6, // OpenPanel*
            KeyCode.Delete                                      // Remove
        };

        public const KeyCode PauseKey = KeyCode.Space;

        /// <summary>
        /// Keys of the time scales 1, 2, 4 and 8.
        /// </summary>
        public static readonly KeyCode[] SpeedKeys = new KeyCode[] { KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4 };

        /// <summary>
        /// Follows the selected entity with the camera.
        /// </summary>
        public const KeyCode FollowKey = KeyCode.C;

        public static KeyCode getKey(GameAction action)
        {
            return Keys[(int)action];
        }

        /// <summary>
        /// 1 while the positive action's key is held, -1 for the negative one, 0 for both or none.
        /// </summary>
        public static float getInputAxis(GameAction negative, GameAction positive)
        {
            return (Input.GetKey(getKey(positive)) ? 1f : 0f) - (Input.GetKey(getKey(negative)) ? 1f : 0f);
        }

        /// <summary>
        /// The point on the terrain under (or above) position; position itself off the terrain.
        /// </summary>
        public static Vector3 floorPosition(Vector3 position)
        {
            RaycastHit hit;
            if (Physics.Raycast(new Ray(new Vector3(position.x, 10000f, position.z), Vector3.down), out hit, 20000f, TerrainConstants.TerrainLayerMask))
            {
                return hit.point;
            }
            return position;
        }
    }
}

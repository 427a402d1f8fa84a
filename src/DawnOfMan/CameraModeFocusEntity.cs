/*
 * Orbits the camera around a single PhysicalEntity while the game UI is hidden. init clears the
 * selection, hides the UI, aims the camera at the entity and sets the starting distance from the
 * entity's size. Each update, updateCamera first places the camera from the stored yaw, pitch and
 * distance, and then keyboard, mouse and zoom input change those values. fixedUpdate clears the
 * latched zoom input so update reads it again. Escape, or the entity becoming inactive, makes
 * update call setInteractive on the camera, and end shows the UI again.
 */
using UnityEngine;
using MeldeMex;

namespace DawnOfMan
{
    /**
    <summary>Camera mode that always focuses on a particular Entity, while also giving the user control over movement, rotation, and scaling.</summary>
    **/
    public class CameraModeFocusEntity : CameraMode
    {
        /// <summary>
        /// Entity being orbited; its position, height and max half size set the focus point and the
        /// zoom limits.
        /// </summary>
        private PhysicalEntity mEntity;

        /// <summary>
        /// Pitch in degrees, passed as the x angle to Quaternion.Euler. Negative values put the
        /// camera above the focus point looking down, and update keeps it within -80..10.
        /// </summary>
        private float mVerticalRotation = -15;

        /// <summary>
        /// Yaw in degrees, with no bounds; rotation input keeps adding to it.
        /// </summary>
        private float mHorizontalRotation;

        /// <summary>
        /// Distance from the focus point along the view line. init replaces the default 15 when the
        /// entity is active.
        /// </summary>
        private float mDistance = 15;

        /// <summary>
        /// Zoom input latched for one fixed step: update reads it only while it is zero, and
        /// fixedUpdate resets it.
        /// </summary>
        private float mZoomAxis;

        private const float MaxDistance = 40;

        /// <summary>
        /// Least clearance that updateCamera keeps between the camera and the terrain under it.
        /// </summary>
        private const float FloorHeight = 1;

        public CameraModeFocusEntity(GameCamera camera, PhysicalEntity entity)
        : base(camera)
        {
            mEntity = entity;
        }

        public override void init()
        {
            TransientSingleton<Selection>.CurrentInstance.clear(false);
            TransientSingleton<GameGuiManager>.CurrentInstance.setUiVisible(false);

            Transform cameraTransform = mCamera.getTransform();
            // Temporary pose 10 units along x, facing the entity; while the entity is active, the
            // first updateCamera call replaces it.
            cameraTransform.position = mEntity.getPosition() + new Vector3(10, 0, 0);
            cameraTransform.forward = (mEntity.getPosition() - cameraTransform.position).normalized;
            if(mEntity.isActive())
            {
                // Twice the half size plus 5 keeps the whole entity in view; a half size of 3
                // gives 11.
                mDistance = mEntity.getMaxHalfSize() * 2 + 5;
            }
        }

        public override bool areSpeedControlsAvailable()
        {
            return true;
        }

        public override void end()
        {
            TransientSingleton<GameGuiManager>.CurrentInstance.setUiVisible(true);
        }

        public override void update(float timeStep)
        {
            if(mEntity.isActive())
            {
                // Placement runs before this frame's input, so new angles and distance show on the
                // next frame.
                updateCamera();

                if(mZoomAxis == 0)
                {
                    mZoomAxis = Input.GetAxis("Zoom") * 10;
                }

                // A positive zoom axis shortens the distance. With half size 3, distance 20,
                // timeStep 0.02 and mZoomAxis 10, the result is 19.8, clamped to the range 4..40.
                mDistance = Mathf.Clamp(mDistance - timeStep * mZoomAxis, mEntity.getMaxHalfSize() + 1, MaxDistance);

                // Orbit/rotate camera around the entity
                float rotationRatio = 80;
                // Rotation speed is 80 degrees per second at full input, and holding either Shift
                // halves it to 40.
                if(Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    rotationRatio *= 0.5f;
                }

                float horizontalRotation = GameUtil.getInputAxis(GameAction.CameraRotateLeft,
                                                     GameAction.CameraRotateRight);
                // The move keys also orbit, since this mode has no free movement.
                horizontalRotation += GameUtil.getInputAxis(GameAction.CameraMoveLeft,
                                                    GameAction.CameraMoveRight);
                // Mouse X turns the camera only while any mouse button is held.
                if(Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2))
                {
                    horizontalRotation += Input.GetAxis("MouseX");
                }
                mHorizontalRotation += horizontalRotation * timeStep * rotationRatio;


                float verticalRotation = GameUtil.getInputAxis(GameAction.CameraPitchUp,
                                                     GameAction.CameraPitchDown);
                verticalRotation += GameUtil.getInputAxis(GameAction.CameraMoveForward,
                                                     GameAction.CameraMoveBack);
                if(Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2))
                {
                    // Mouse Y counts at half weight for pitch.
                    verticalRotation += Input.GetAxis("MouseY") * 0.5f;
                }
                mVerticalRotation += verticalRotation * timeStep * rotationRatio;
                mVerticalRotation = Mathf.Clamp(mVerticalRotation, -80, 10);
            }

            // An inactive entity skips all the input handling above and leads straight here.
            if(Input.GetKeyDown(KeyCode.Escape) || !mEntity.isActive())
            {
                mCamera.setInteractive();
            }
        }

        public override void fixedUpdate(float timeStep)
        {
            // Clearing lets the next update sample the zoom axis again.
            mZoomAxis = 0;
        }

        public void updateCamera()
        {
            Transform cameraTransform = mCamera.getTransform();
            // The rotated forward vector points from the focus point toward the camera; the camera
            // faces the opposite way.
            Quaternion rotation = Quaternion.Euler(mVerticalRotation, mHorizontalRotation, 0);
            cameraTransform.forward = -(rotation * Constants.Vector3Forward);
            // Focus point is at 75% of the entity's height above its position. With yaw 0 and
            // pitch 0, forward is (0,0,-1) and the camera sits mDistance units along +z from that
            // point.
            cameraTransform.position = mEntity.getPosition() + mEntity.getHeight() * Constants.Vector3Up * 0.75f - cameraTransform.forward * mDistance;

            //Make sure we haven't passed underground
            RaycastHit hit;
            // Casts from 200 units above the camera straight down for 400 units against the
            // terrain layer only, so ground within 200 units above or below is found.
            if(Physics.Raycast(new Ray(cameraTransform.position + Constants.Vector3Up * 200, Constants.Vector3Down), out hit, 400, TerrainConstants.TerrainLayerMask))
            {
                Vector3 groundPosition = hit.point;
                // Only the height is raised; forward is unchanged, so the view direction stays the
                // same after a lift.
                if(groundPosition.y + FloorHeight > cameraTransform.position.y)
                {
                    cameraTransform.position = groundPosition + Constants.Vector3Up * FloorHeight;
                }
            }
        }
    }
}

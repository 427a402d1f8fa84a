/*
 * Moves a free strategy-style camera from player input. fixedUpdate turns keys, zoom, middle-mouse
 * drag and screen-edge hover into damped, clamped velocity values. update applies them each frame:
 * it pans along the flattened view axes, zooms by changing height with a matching forward move,
 * yaws or orbits, pitches, clamps to the map bounds, then re-floors the camera and refreshes
 * terrain occlusion. focus sets a target pose, and while that target is set, update only flies the
 * camera toward it through updateFocus. mZoomAxis is shared: update latches the zoom axis and
 * fixedUpdate consumes and clears it.
 */
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    /**
    <summary>Camera mode where the camera is free and the user has control over it, moving around, zooming, and rotating it.</summary>
    **/
    public class CameraModeInteractive : CameraMode
    {
        /// <summary>
        /// Velocity-like values: x strafes, z moves along the view, y changes height. fixedUpdate
        /// keeps each one within plus or minus the current limit.
        /// </summary>
        private Vector3 mAcceleration = Constants.Vector3Zero;

        /// <summary>
        /// Yaw-in-place velocity, fed only in Regular rotation mode.
        /// </summary>
        private float mRotationAcceleration;

        /// <summary>
        /// Orbit velocity, fed when the rotation mode is not Regular; its limit is 1.5 times the
        /// others.
        /// </summary>
        private float mOrbitAcceleration;

        private float mPitchAcceleration;

        /// <summary>
        /// Rotation that updateFocus turns toward during a focus flight.
        /// </summary>
        private Quaternion mRotationTarget;

        /// <summary>
        /// Destination of a focus flight. The zero vector means no flight is pending, and
        /// updateFocus resets it to zero on arrival.
        /// </summary>
        private Vector3 mFocusTarget = Constants.Vector3Zero;

        private float mZoomAxis;

        public const float DefaultHeight = 18.5f;

        /// <summary>
        /// World units per second at full pan velocity.
        /// </summary>
        private const float TranslationStep = 80;

        private const float ZoomStep = 60;

        /// <summary>
        /// Base downward tilt in degrees. getVerticalAngle adds the current pitch, so the tilt
        /// ranges from 15 to 35.
        /// </summary>
        private const float VerticalAngle = 25;

        private const float MinPitch = -10;

        private const float MaxPitch = 10;

        public const float MinHeight = 8;

        public const float MaxHeight = 30;

        /// <summary>
        /// Values with smaller magnitude count as no motion, so damped values that never reach
        /// exactly zero stop moving the camera.
        /// </summary>
        private const float MinDisplacement = 0.001f;

        /// <summary>
        /// Degrees per second at full rotation velocity; also the most updateFocus turns per
        /// second.
        /// </summary>
        private const float RotationStep = 120;

        private const float PitchStep = 60;

        public CameraModeInteractive(GameCamera camera)
        :base(camera)
        {

        }

        public override bool isInteractive()
        {
            return true;
        }

        public override bool areSpeedControlsAvailable()
        {
            return true;
        }

        public override void init()
        {
            // Tilt is applied before placeOnFloor so the camera starts with the configured angle.
            refreshVerticalRotation();
            mCamera.placeOnFloor();
        }

        public override void end()
        {

        }

        private void refreshVerticalRotation()
        {
            Vector3 eulerAngles = mCamera.getTransform().rotation.eulerAngles;
            // Keeps the current yaw and roll and replaces only the x angle with the base tilt plus
            // pitch.
            eulerAngles.x = getVerticalAngle();
            mCamera.getTransform().rotation = Quaternion.Euler(eulerAngles);
        }

        public override void fixedUpdate(float timeStep)
        {
            // Per-step gains scale with timeStep: at 0.02 the pan gain is 0.12 and the other gains
            // are 0.2.
            float accelerationRatio = timeStep * 6;
            float zoomAccelerationRatio = timeStep * 10;
            float rotationAccelerationRatio = timeStep * 10;
            float pitchAccelerationRatio = timeStep * 10;

            // The rotation setting decides which velocity gets rotation input and whether mouse
            // drag is inverted.
            CameraRotationMode rotationMode = Singleton<Settings>.Instance.getCameraRotationMode();

            mAcceleration.x += GameUtil.getInputAxis(GameAction.CameraMoveLeft, GameAction.CameraMoveRight) * accelerationRatio;
            mAcceleration.z += GameUtil.getInputAxis(GameAction.CameraMoveBack, GameAction.CameraMoveForward) * accelerationRatio;
            //Zoom gesture
            mAcceleration.y -= mZoomAxis * zoomAccelerationRatio;
            //Zoom buttons
            mAcceleration.y -= GameUtil.getInputAxis(GameAction.CameraZoomOut, GameAction.CameraZoomIn) * zoomAccelerationRatio;

            float rotation = GameUtil.getInputAxis(GameAction.CameraRotateLeft, GameAction.CameraRotateRight);

            if(Input.GetMouseButton(2))
            {
                float mouseRotation = Input.GetAxis("MouseX");
                if(rotationMode == CameraRotationMode.Orbit)
                {
                    // In Orbit mode the mouse X sign is flipped, and update negates orbit velocity
                    // again when it applies it.
                    mouseRotation = -mouseRotation;
                }
                rotation += mouseRotation;
            }

            if(rotationMode == CameraRotationMode.Regular)
            {
                mRotationAcceleration += rotation * rotationAccelerationRatio;
            }
            else
            {
                mOrbitAcceleration += rotation * rotationAccelerationRatio;
            }

            float pitchDelta = GameUtil.getInputAxis(GameAction.CameraPitchDown, GameAction.CameraPitchUp);

            // PitchDown maps to the negative end of the axis; update negates this value when it
            // applies it.
            mPitchAcceleration += pitchDelta * pitchAccelerationRatio;

            //Movement triggered by hitting the screen edges
            if(!Application.isEditor)
            {
                // Edge band is 1% of screen height on every side, so 10.8 pixels at 1080. It
                // applies only outside the editor, with the cursor inside the window and the
                // middle button released.
                float posCheck = Screen.height * 0.01f;
                Vector3 mousePos = Input.mousePosition;
                if(mousePos.x >= 0 && mousePos.y >= 0 && mousePos.y <= Screen.height && mousePos.x <= Screen.width)
                {
                    if(!Input.GetMouseButton(2))
                    {
                        if(mousePos.x < posCheck)
                        {
                            mAcceleration.x -= accelerationRatio;
                        }
                        else if(mousePos.x > Screen.width - posCheck)
                        {
                            mAcceleration.x += accelerationRatio;
                        }

                        if(mousePos.y < posCheck)
                        {
                            mAcceleration.z -= accelerationRatio;
                        }
                        else if(mousePos.y > Screen.height - posCheck)
                        {
                            mAcceleration.z += accelerationRatio;
                        }
                    }
                }
            }

            // Holding Left Shift lowers every limit to 0.25 (orbit 0.375).
            float accelerationLimit = Input.GetKey(KeyCode.LeftShift) ? 0.25f : 1.0f;
            float orbitLimit = accelerationLimit * 1.5f;

            // Damping removes a fraction of the value each step before clamping. With gain 0.12
            // and a held key, the value settles where (v+0.12)*0.88 equals v, so about 0.88; with
            // no input it decays by 12% a step.
            mAcceleration.x = Mathf.Clamp(mAcceleration.x - mAcceleration.x * accelerationRatio,
                                          -accelerationLimit,
                                          accelerationLimit);
            mAcceleration.z = Mathf.Clamp(mAcceleration.z - mAcceleration.z * accelerationRatio,
                                          -accelerationLimit,
                                          accelerationLimit);
            mAcceleration.y = Mathf.Clamp(mAcceleration.y - mAcceleration.y * zoomAccelerationRatio,
                                          -accelerationLimit,
                                          accelerationLimit);
            mRotationAcceleration = Mathf.Clamp(mRotationAcceleration - mRotationAcceleration * rotationAccelerationRatio,
                                                -accelerationLimit,
                                                accelerationLimit);
            mOrbitAcceleration = Mathf.Clamp(mOrbitAcceleration - mOrbitAcceleration * rotationAccelerationRatio,
                                             -orbitLimit,
                                             orbitLimit);
            mPitchAcceleration = Mathf.Clamp(mPitchAcceleration - mPitchAcceleration * pitchAccelerationRatio,
                                     -accelerationLimit,
                                     accelerationLimit);

            // Consumed here, so update picks up a fresh zoom value next frame.
            mZoomAxis = 0;
        }

        public override void update(float timeStep)
        {
            bool refreshTerrainOclusion = false;

            // Returns before focus handling as well, so a pending flight also waits.
            if(GuiManager.Instance.anyModalPanels())
            {
                //Camera on modal panels like load/save, shouldn't update
                return;
            }
            // While a flight is pending, manual input is not applied; the velocities keep building
            // and decaying in fixedUpdate.
            if(mFocusTarget != Constants.Vector3Zero)
            {
                updateFocus(timeStep);
            }
            else
            {
                if(mZoomAxis == 0)
                {
                    mZoomAxis = Input.GetAxis("Zoom");
                }

                float movementX = mAcceleration.x;
                float movementZ = mAcceleration.z;
                float currentHeight = mCamera.getCurrentHeight();
                if(Mathf.Abs(mAcceleration.y) > MinDisplacement)
                {
                    // Clamping dt to at least 0.01 keeps the division below from blowing up at
                    // tiny time steps.
                    float dt = Mathf.Clamp(ZoomStep * timeStep, 0.01f, 100);
                    float postZoomHeight = Mathf.Clamp(currentHeight + mAcceleration.y * dt, MinHeight, MaxHeight);
                    // Lowering the height also pushes forward. At height 18.5, y velocity -0.5 and
                    // timeStep 0.02: dt 1.2, new height 17.9, and movementZ gains 0.5, which is
                    // 0.8 units forward below.
                    movementZ += (currentHeight - postZoomHeight) / dt;
                    mCamera.setCurrentHeight(postZoomHeight);

                    refreshVerticalRotation();

                    refreshTerrainOclusion = true;
                }

                Transform trans = mCamera.getTransform();

                if(Mathf.Abs(movementZ) > MinDisplacement)
                {
                    // The flattened forward vector is not normalized, so pan speed scales with the
                    // cosine of the tilt: about 0.91 of full speed at 25 degrees.
                    trans.position += new Vector3(trans.forward.x, 0, trans.forward.z) * movementZ * timeStep * TranslationStep;
                    refreshTerrainOclusion = true;
                }

                if(Mathf.Abs(movementX) > MinDisplacement)
                {
                    trans.position += new Vector3(trans.right.x, 0, trans.right.z) * movementX * timeStep * TranslationStep;
                    refreshTerrainOclusion = true;
                }

                if(Mathf.Abs(mRotationAcceleration) > 0.01f)
                {
                    // Yaw about the camera's own position, so only the view direction changes.
                    trans.RotateAround(trans.position, new Vector3(0, 1, 0), mRotationAcceleration * timeStep * RotationStep);
                    refreshTerrainOclusion = true;
                }

                if(Mathf.Abs(mOrbitAcceleration) > 0.01f)
                {
                    // Orbit pivot is a point ahead along the view at 1.5 times the current height
                    // (27.75 units at 18.5). The sign is negated to match the inverted mouse
                    // input.
                    trans.RotateAround(trans.position + trans.forward * mCamera.getCurrentHeight() * 1.5f, new Vector3(0, 1, 0), -mOrbitAcceleration * timeStep * RotationStep);
                    refreshTerrainOclusion = true;
                }

                if(Mathf.Abs(mPitchAcceleration) > MinDisplacement)
                {
                    // Positive pitch velocity lowers the stored pitch; the result stays within
                    // MinPitch..MaxPitch.
                    float pitchDelta = -mPitchAcceleration * timeStep * PitchStep;

                    float postPitch = Mathf.Clamp(mCamera.getCurrentPitch() + pitchDelta, MinPitch, MaxPitch);

                    mCamera.setCurrentPitch(postPitch);
                    refreshVerticalRotation();

                    refreshTerrainOclusion = true;
                }

                Vector3 mapBoundsMin = mCamera.getBoundsMin();
                Vector3 mapBoundsMax = mCamera.getBoundsMax();

                // Only x and z are clamped to the map bounds; height is left to placeOnFloor.
                trans.position = new Vector3(Mathf.Clamp(trans.position.x, mapBoundsMin.x, mapBoundsMax.x),
                                              trans.position.y,
                                              Mathf.Clamp(trans.position.z, mapBoundsMin.z, mapBoundsMax.z));

                // Pure in-place yaw and pitch do not count as movement, so they do not re-floor
                // the camera.
                bool cameraHasMoved = Mathf.Abs(movementZ) > MinDisplacement ||
                                      Mathf.Abs(movementX) > MinDisplacement ||
                                      Mathf.Abs(mOrbitAcceleration) > 0.01f;

                // Holding Left Control skips re-flooring and keeps the current altitude.
                if(cameraHasMoved && !Input.GetKey(KeyCode.LeftControl))
                {
                    //Since a frame had movement, shift the terrain on top of it if it's not flying
                    mCamera.placeOnFloor();
                }

                if(refreshTerrainOclusion)
                {
                    //refresh the occlusion
                    mCamera.updateTerrainOcclusion();
                }
            }
        }

        public override void focus(Vector3 position, float distance, float rotation)
        {
            // The rotation parameter is a yaw in degrees; the tilt comes from the current pitch.
            mRotationTarget = Quaternion.Euler(getVerticalAngle(), rotation, 0);
            // Places the destination distance units back from position along the flattened view
            // direction, so the target ends up straight ahead.
            mFocusTarget = position - MathUtil.flatten(mRotationTarget * Constants.Vector3Forward).normalized * distance;
            mFocusTarget.y = mCamera.getPosition().y;

            RaycastHit hit;
            // The ray has no layer mask or length limit, so the first collider hit below 1000
            // units above the target sets the height.
            if(Physics.Raycast(new Ray(mFocusTarget + Constants.Vector3Up * 1000, Constants.Vector3Down), out hit))
            {
                //If the terrain is in the way, put the camera on top of it
                mFocusTarget.y = hit.point.y + mCamera.getCurrentHeight();
            }
        }

        private void updateFocus(float timeStep)
        {
            // Distance is measured before this frame's move, and both the height cap and the
            // arrival snap use it.
            Vector3 posDelta = mFocusTarget - mCamera.getPosition();
            float distance = posDelta.magnitude;
			if(distance > 0.1f)
            {
                // Mapping from distance to zoom speed, note the formula for this is
                // zoom = minSpeed + clamp01(distance/bump distance) * (maxSpeed - minSpeed)
                // where the speeds are in world units per second and distance is in world units
                float letItFlySpeed = Mathf.Lerp(5,
                                                 1000,
                                                 Mathf.Clamp01(distance / 200));

                // Capping the step at the remaining distance prevents overshooting the target.
                mCamera.getTransform().position += posDelta.normalized * Mathf.Min(letItFlySpeed * timeStep, distance);

    			RaycastHit hit;
    			if(Physics.Raycast(new Ray(mCamera.getPosition() + Constants.Vector3Up * 1000, Constants.Vector3Down),
                                   out hit))
                {
    				Vector3 camPos = mCamera.getPosition();
                    float targetHeight = hit.point.y + mCamera.getCurrentHeight();
                    // Altitude cap during flight is the target height plus 10% of the remaining
                    // distance, so 50 units out allows 5 extra units; the camera descends as it
                    // arrives.
                    float bumpHeight = targetHeight + distance * 0.1f;
					if(camPos.y < targetHeight)
                    {
						camPos.y = targetHeight;
						mCamera.setPosition(camPos);
					}
                    else if(camPos.y > bumpHeight)
                    {
						camPos.y = bumpHeight;
						mCamera.setPosition(camPos);
					}
				}
			}
            float angularDelta = Quaternion.Angle(mRotationTarget, mCamera.getRotation());
			if(angularDelta > 0.1f)
            {
                // Turns toward the target at up to RotationStep degrees per second.
                mCamera.setRotation(Quaternion.RotateTowards(mCamera.getRotation(), mRotationTarget, timeStep * RotationStep));
			}


            //Apply snap on the position/angle of the camera to avoid some minor shaking issues
			if(distance < 0.1f && angularDelta < 0.1f)
            {
                // Setting the exact pose and then clearing the target ends the flight; update
                // returns to manual control on the next frame.
                mCamera.setPosition(mFocusTarget);
                mCamera.setRotation(mRotationTarget);
				mFocusTarget = Constants.Vector3Zero;
			}
    		// Occlusion is refreshed on every flight frame, including the last one.
    		mCamera.updateTerrainOcclusion();
		}

		private float getVerticalAngle()
        {
			// Pitch -10 gives a 15 degree tilt and +10 gives 35.
			return VerticalAngle + mCamera.getCurrentPitch();
		}
	}
}

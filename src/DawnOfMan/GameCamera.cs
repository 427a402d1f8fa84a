/*
 * Owns the game's Unity camera object and passes update, fixed update and focus calls to whichever
 * CameraMode is current. Its State holds the saved pose, height over the floor and pitch.
 * initState sets a new game's pose, and init applies the stored pose to the object, starts the
 * interactive mode and records that pose as the reference. serialize copies the live transform
 * back into State before writing it. The mode-forwarding methods need init first, since mMode is
 * null until then.
 */
using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// The game's camera object and its current CameraMode. The pose, height over the floor and
    /// pitch are saved; the pose at init is the reference the camera goals measure from.
    /// </summary>
    public class GameCamera : TransientSingleton<GameCamera>, SelfSerializable
    {
        private class State
        {
            public Vector3 Position;
            public Quaternion Rotation = Quaternion.identity;
            public float Height = CameraModeInteractive.DefaultHeight;
            public float Pitch;
        }

        /// <summary>
        /// How far behind the start location a new game's camera starts, so the settlement is in view.
        /// </summary>
        private const float StartDistance = 40f;

        private State mState = new State();
        private GameObject mGameObject;
        private Camera mCamera;
        private CameraMode mMode;
        private CameraModeInteractive mInteractiveMode;
        private Vector3 mBoundsMin;
        private Vector3 mBoundsMax;
        /// <summary>
        /// Captured once at init; the displacement and angle getters measure from it.
        /// </summary>
        private Vector3 mReferencePosition;
        private Quaternion mReferenceRotation;

        /// <summary>
        /// The camera object exists from the start, as the scene's camera does: a disaster rebuilt
        /// on load reads it before init.
        /// </summary>
        public GameCamera()
        {
            mGameObject = new GameObject("GameCamera");
            mCamera = mGameObject.AddComponent<Camera>();
        }

        public void initState(Vector3 startPosition)
        {
            // With a start position at z 100 the camera starts at z 60, and the identity rotation
            // looks along +z toward it.
            mState.Position = startPosition - Vector3.forward * StartDistance;
            mState.Rotation = Quaternion.identity;
        }

        public void init(Vector3 boundsMin, Vector3 boundsMax)
        {
            mBoundsMin = boundsMin;
            mBoundsMax = boundsMax;
            // A new GameObject sits at the origin; here the pose from initState or a load takes
            // effect.
            mGameObject.transform.position = mState.Position;
            mGameObject.transform.rotation = mState.Rotation;
            mInteractiveMode = new CameraModeInteractive(this);
            setMode(mInteractiveMode);
            // Read after setMode, so any move made by the mode's init becomes part of the
            // reference pose.
            mReferencePosition = getPosition();
            mReferenceRotation = getRotation();
        }

        public void setMode(CameraMode mode)
        {
            // The first call has no previous mode to end; later calls end the old mode before the
            // new one starts, so the two never run together.
            if (mMode != null)
            {
                mMode.end();
            }
            mMode = mode;
            mMode.init();
        }

        public void setInteractive()
        {
            setMode(mInteractiveMode);
        }

        public CameraMode getMode()
        {
            return mMode;
        }

        public void fixedUpdate(float timeStep)
        {
            mMode.fixedUpdate(timeStep);
        }

        public void update(float timeStep)
        {
            mMode.update(timeStep);
        }

        public void focus(Vector3 position, float distance, float rotation)
        {
            mMode.focus(position, distance, rotation);
        }

        public Transform getTransform()
        {
            return mGameObject.transform;
        }

        public Vector3 getPosition()
        {
            return mGameObject.transform.position;
        }

        public void setPosition(Vector3 position)
        {
            mGameObject.transform.position = position;
        }

        public Quaternion getRotation()
        {
            return mGameObject.transform.rotation;
        }

        public void setRotation(Quaternion rotation)
        {
            mGameObject.transform.rotation = rotation;
        }

        public Vector3 getDirection()
        {
            return mGameObject.transform.forward;
        }

        public Camera getCameraComponent()
        {
            return mCamera;
        }

        public Vector3 getBoundsMin()
        {
            return mBoundsMin;
        }

        public Vector3 getBoundsMax()
        {
            return mBoundsMax;
        }

        /// <summary>
        /// Height over the floor.
        /// </summary>
        public float getCurrentHeight()
        {
            return mState.Height;
        }

        public void setCurrentHeight(float height)
        {
            mState.Height = height;
        }

        public float getCurrentPitch()
        {
            return mState.Pitch;
        }

        public void setCurrentPitch(float pitch)
        {
            mState.Pitch = pitch;
        }

        /// <summary>
        /// Puts the camera at its current height over the terrain under it.
        /// </summary>
        public void placeOnFloor()
        {
            Vector3 position = getPosition();
            // The height is kept relative to the terrain: over ground at y 12 with height 20, the
            // camera goes to y 32.
            position.y = GameUtil.floorPosition(position).y + mState.Height;
            setPosition(position);
        }

        /// <summary>
        /// Plain stand-in: terrain occlusion is rendering.
        /// </summary>
        public void updateTerrainOcclusion()
        {
        }

        public void setLayerEnabled(int layerMask, bool enabled)
        {
            // Or adds the mask's layers to the culling mask, and and with the complement removes
            // them; other layers keep their state.
            mCamera.cullingMask = enabled ? mCamera.cullingMask | layerMask : mCamera.cullingMask & ~layerMask;
        }

        public float getDisplacementFromReferencePosition()
        {
            return Vector3.Distance(mReferencePosition, getPosition());
        }

        public float getAngleFromReferenceRotation()
        {
            return Quaternion.Angle(mReferenceRotation, getRotation());
        }

        public bool isHdr()
        {
            return mCamera.allowHDR;
        }

        public override void destroy()
        {
            Object.Destroy(mGameObject);
            base.destroy();
        }

        public void serialize(Serializer serializer, SerializerState serializerState)
        {
            // The transform holds the live pose and mState only the stored one, so it is copied
            // back first; without this a save would keep the pose from the last initState or load.
            mState.Position = getPosition();
            mState.Rotation = getRotation();
            serializer.serialize(mState, serializerState);
        }

        public void deserialize(Deserializer deserializer, DeserializerState deserializerState)
        {
            // Only mState is restored; the transform takes the loaded pose when init runs next.
            deserializer.deserialize(mState, deserializerState);
        }
    }
}

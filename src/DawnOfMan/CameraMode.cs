using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// What drives the game camera; GameCamera runs one mode at a time (init on start, end on leave).
    /// </summary>
    public class CameraMode
    {
        protected GameCamera mCamera;

        public CameraMode(GameCamera camera)
        {
            mCamera = camera;
        }

        public virtual void init()
        {
        }

        public virtual void end()
        {
        }

        public virtual void update(float timeStep)
        {
        }

        public virtual void fixedUpdate(float timeStep)
        {
        }

        public virtual void focus(Vector3 position, float distance, float rotation)
        {
        }

        public virtual bool isInteractive()
        {
            return false;
        }

        public virtual bool areSpeedControlsAvailable()
        {
            return false;
        }
    }
}

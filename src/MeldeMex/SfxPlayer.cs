using System.Collections.Generic;
using UnityEngine;

namespace MeldeMex
{
    /// <summary>
    /// Plain stand-in (no sound is mixed or played here): keeps the listening camera, the game
    /// speed, the last sound asked for and the looping sounds still going.
    /// </summary>
    public class SfxPlayer : Singleton<SfxPlayer>
    {
        private Camera mCamera;
        private float mTimeScale = 1f;
        private object mLastSound;
        private List<object> mLoopingSounds = new List<object>();

        public void setCamera(Camera camera)
        {
            mCamera = camera;
        }

        public void onTimeScaleChanged(float timeScale)
        {
            mTimeScale = timeScale;
        }

        public void play2D(SfxDefinition2D definition, AudioFlags flags = AudioFlags.None, float volume = 1f, float delay = 0f)
        {
            play(definition, definition != null && definition.Loop);
        }

        public void play3D(SfxDefinitionAmbient definition, Vector3 position, AudioFlags flags, float volume)
        {
            play(definition, definition != null && definition.Loop);
        }

        private void play(object sound, bool loop)
        {
            mLastSound = sound;
            if (loop)
            {
                mLoopingSounds.Add(sound);
            }
        }

        public void stop(object sound)
        {
            mLoopingSounds.Remove(sound);
        }

        public void stopAllLoopingSounds()
        {
            mLoopingSounds.Clear();
        }

        public object getLastSound()
        {
            return mLastSound;
        }

        public int getLoopingSoundCount()
        {
            return mLoopingSounds.Count;
        }
    }
}

using UnityEngine;

namespace MeldeMex
{
    /// <summary>
    /// Plain stand-in: no sound is mixed or played here, so its calls do nothing.
    /// </summary>
    public class SfxPlayer : Singleton<SfxPlayer>
    {
        public void setCamera(Camera camera)
        {
        }

        public void onTimeScaleChanged(float timeScale)
        {
        }

        public void play2D(SfxDefinition2D definition, AudioFlags flags = AudioFlags.None, float volume = 1f, float delay = 0f)
        {
        }

        public void play3D(SfxDefinitionAmbient definition, Vector3 position, AudioFlags flags, float volume)
        {
        }

        public void stop(object sound)
        {
        }

        public void stopAllLoopingSounds()
        {
        }
    }
}

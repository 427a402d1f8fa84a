using MeldeMex;

namespace DawnOfMan
{
    /// <summary>
    /// Quality values Unity's own quality settings lack: how far and how dense terrain details are drawn.
    /// </summary>
    public class ExtraQualitySettings
    {
        public float DetailDistance = 80f;
        public float DetailDensity = 1f;
    }

    /// <summary>
    /// Plain stand-in: one quality preset, always current.
    /// </summary>
    public class ExtraQualitySettingsBehaviour : Singleton<ExtraQualitySettingsBehaviour>
    {
        private ExtraQualitySettings mCurrent = new ExtraQualitySettings();

        public ExtraQualitySettings getCurrent()
        {
            return mCurrent;
        }
    }
}

using MeldeMex;
using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// Game speed: a time scale of 0 (paused), 1, 2, 4 or 8 chosen by the player, and a real pause
    /// (milestone shows) that stops game time whatever the chosen scale.
    /// </summary>
    public class TimeManager : TransientSingleton<TimeManager>
    {
        private static readonly float[] SpeedScales = new float[] { 1f, 2f, 4f, 8f };

        private float mTimeScale = 1f;
        // Scale restored when the player unpauses.
        private float mLastTimeScale = 1f;
        private bool mRealPaused;

        public void init(EntityManager entityManager)
        {
            mTimeScale = 1f;
            mLastTimeScale = 1f;
            mRealPaused = false;
        }

        /// <summary>
        /// Reads the speed keys (GameUtil.PauseKey toggles the pause, GameUtil.SpeedKeys set 1, 2, 4
        /// and 8); to be called each frame while speed controls are available.
        /// </summary>
        public void update()
        {
            if (Input.GetKeyDown(GameUtil.PauseKey))
            {
                if (mTimeScale == 0f)
                {
                    setTimeScale(mLastTimeScale);
                }
                else
                {
                    pause();
                }
            }
            for (int i = 0; i < SpeedScales.Length; i++)
            {
                if (Input.GetKeyDown(GameUtil.SpeedKeys[i]))
                {
                    setTimeScale(SpeedScales[i]);
                }
            }
        }

        /// <summary>
        /// The factor from real to game time: 0 while paused or really paused.
        /// </summary>
        public float getTimeScale()
        {
            return mRealPaused ? 0f : mTimeScale;
        }

        public void setTimeScale(float timeScale)
        {
            if (timeScale == 0f && mTimeScale > 0f)
            {
                mLastTimeScale = mTimeScale;
            }
            mTimeScale = timeScale;
            onTimeScaleChanged();
        }

        public void setNormalSpeed()
        {
            setTimeScale(1f);
        }

        public void pause()
        {
            setTimeScale(0f);
        }

        public void realPause()
        {
            mRealPaused = true;
            onTimeScaleChanged();
        }

        /// <summary>
        /// Ends a real pause; the chosen scale (maybe 0) applies again.
        /// </summary>
        public void unpause()
        {
            mRealPaused = false;
            onTimeScaleChanged();
        }

        /// <summary>
        /// True while game time stands still, by the player's pause or a real pause.
        /// </summary>
        public bool isRealPaused()
        {
            return getTimeScale() == 0f;
        }

        private void onTimeScaleChanged()
        {
            Singleton<SfxPlayer>.Instance.onTimeScaleChanged(getTimeScale());
            ParticleManager.CurrentInstance.onTimeScaleChanged(getTimeScale());
        }
    }
}

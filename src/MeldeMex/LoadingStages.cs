/*
 * Runs a list of loading callbacks one after another across repeated updateLoad calls. It moves to
 * the next stage when the current one returns true and logs how long each stage took.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;  

namespace MeldeMex
{
    public class LoadingStages
    {
        private List<BoolCallback> mStages = new List<BoolCallback>();
        private Stopwatch mTimer;
        private int mCurrent;

        public void add(BoolCallback stage)
        {
            mStages.Add(stage);
        }

        public void updateLoad()
        {
            if (mTimer == null)
            {
                mTimer = new Stopwatch();
                mTimer.Start();
            }

            // Must not be called once isLoaded is true, including when there are no stages,
            // because mStages[mCurrent] is then out of range.
            bool done = mStages[mCurrent]();
            if (done)
            {
                // Ticks are scaled to microseconds. The stopwatch keeps running between calls, so
                // the time covers every frame the stage spanned.
                long newTime = 1000000L * mTimer.ElapsedTicks / Stopwatch.Frequency;
                UnityEngine.Debug.Log("Stage: " + mStages[mCurrent].Method.Name + ": " + PerformanceTimer.formatTime(newTime));
                mCurrent++;
                if (!isLoaded())
                {
                    mTimer.Reset();
                    mTimer.Start();
                } 
            }
        }

        public bool isLoaded()
        {
            return mCurrent >= mStages.Count;
        }

        public float getProgress()
        {
            if (mStages.Count == 0)
            {
                return 0.0f;
            }
            // Fraction of stages finished; for example, 1 of 3 done gives 0.333.
            return (float)mCurrent / (float)mStages.Count;
        }
    }
}

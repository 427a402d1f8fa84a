using System.Diagnostics;
using System.Globalization;

namespace MeldeMex
{
    /// <summary>
    /// Stopwatch timing. start and log time one step; startSample and stopSample add up samples,
    /// and with a log interval above 0 their average is logged every that many samples.
    /// </summary>
    public class PerformanceTimer
    {
        private readonly string mName;
        private readonly int mLogInterval;
        private readonly Stopwatch mStopwatch = new Stopwatch();
        private long mSampleTicks;
        private int mSampleCount;

        public PerformanceTimer() : this(string.Empty, 0)
        {
        }

        public PerformanceTimer(string name, int logInterval)
        {
            mName = name;
            mLogInterval = logInterval;
        }

        public void start()
        {
            mStopwatch.Restart();
        }

        public void log(string label)
        {
            UnityEngine.Debug.Log(label + ": " + formatTime(toMicroseconds(mStopwatch.ElapsedTicks)));
        }

        public void startSample()
        {
            mStopwatch.Restart();
        }

        public void stopSample()
        {
            mStopwatch.Stop();
            mSampleTicks += mStopwatch.ElapsedTicks;
            mSampleCount++;
            if (mLogInterval > 0 && mSampleCount >= mLogInterval)
            {
                UnityEngine.Debug.Log(mName + ": " + formatTime(toMicroseconds(mSampleTicks) / mSampleCount) + " (average of " + mSampleCount + ")");
                mSampleTicks = 0;
                mSampleCount = 0;
            }
        }

        /// <summary>
        /// Microseconds shown as milliseconds: 1500 gives "1.500 ms".
        /// </summary>
        public static string formatTime(long microseconds)
        {
            return (microseconds / 1000.0).ToString("0.000", CultureInfo.InvariantCulture) + " ms";
        }

        private static long toMicroseconds(long ticks)
        {
            return 1000000L * ticks / Stopwatch.Frequency;
        }
    }
}

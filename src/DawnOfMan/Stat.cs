using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// A being's or buildable's stat, from 0 (empty) to 1 (full).
    /// </summary>
    public class Stat
    {
        /// <summary>
        /// A value this near 0 or 1 counts as reaching it: five offsets of 0.2 from 1 leave 3e-08.
        /// </summary>
        private const float Tolerance = 1e-5f;

        public float Value = 1f;

        public float getValue()
        {
            return Value;
        }

        public void set(float value)
        {
            Value = Mathf.Clamp01(value);
        }

        public void offset(float amount)
        {
            set(Value + amount);
        }

        public bool isMin()
        {
            return Value <= Tolerance;
        }

        public bool isMax()
        {
            return Value >= 1f - Tolerance;
        }

        /// <summary>
        /// decayTime is the time in seconds to go from full to empty (GameplayConstants).
        /// </summary>
        public void decay(float timeStep, float decayTime)
        {
            offset(-timeStep / decayTime);
        }

        public void recover(float timeStep, float recoveryTime)
        {
            offset(timeStep / recoveryTime);
        }
    }
}

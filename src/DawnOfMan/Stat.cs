using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// A being's or buildable's stat, from 0 (empty) to 1 (full).
    /// </summary>
    public class Stat
    {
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
            return Value <= 0f;
        }

        public bool isMax()
        {
            return Value >= 1f;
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

/*
 * Serializable value type holding a Min and Max pair; the constructor doesn't check that Min is at
 * most Max.
 */
using System;

namespace MeldeMex
{
    [Serializable]
    public struct FloatRange
    {
        public float Min;
        public float Max;

        public FloatRange(float min, float max)
        {
            this.Min = min;
            this.Max = max;
        }
    }
}

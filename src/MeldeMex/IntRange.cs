/*
 * Serializable class with Min and Max; because it is a reference type, assigning it shares one
 * instance.
 */
using System;

namespace MeldeMex
{
    [Serializable]
    public class IntRange
    {
        public int Min;
        public int Max;

        public IntRange(int min, int max)
        {
            this.Min = min;
            this.Max = max;
        }
    }
}

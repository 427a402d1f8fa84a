/*
 * Navigation enums: a colour type with a Count entry, plus bitwise flag sets for node properties
 * and pathing options.
 */
using System;

namespace MeldeMex
{
    public enum NavigationColorType
    {
        Regular,
        Count
    }

    [Flags]
    public enum NodeFlags
    {
        None = 0,
        Water = 1,
        ShallowWater = 2,
        Structure = 4
    }

    [Flags]
    public enum PathingFlags
    {
        None = 0,
        FastMode = 1,
        NoSwimming = 2,
        UnblockMode = 4
    }
}

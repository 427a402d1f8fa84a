using UnityEngine;

namespace DawnOfMan
{
    /// <summary>
    /// Colours applied to a human's outfit model (data).
    /// </summary>
    public class OutfitColors
    {
        public Color[] Colors;
    }

    /// <summary>
    /// One colour choice per kind of human (data).
    /// </summary>
    public class OutfitColorSet
    {
        public OutfitColors Migrant;
        public OutfitColors Resident;
        public OutfitColors Raider;
        public OutfitColors Trader;
    }
}

/*
 * Shared constants: time-slicing counts with their bit masks, the zoom input axis, layer names and
 * resource folder paths. It also holds layer indices and single-bit layer masks, which are
 * resolved from those names when the class is first used.
 */
using UnityEngine;

namespace DawnOfMan
{
    public static class GameConstants
    {
        public const int UpdateTimeSlicing = 8;
        /// <summary>
        /// The slicing counts are powers of two so that value &amp; mask equals value % count. With
        /// 8, a counter of 13 gives 13 &amp; 7 = 5, and a count that is not a power of two would
        /// break this.
        /// </summary>
        public const int UpateTimeSlicingMask = UpdateTimeSlicing - 1;
        public const int TickTimeSlicing = 64;
        public const int TickTimeSlicingMask = TickTimeSlicing - 1;

        public const string AxisZoom = "Zoom";
        public const string NamespaceName = "DawnOfMan";
        public const string HumansLayerName = "Humans";
        public const string AnimalsLayerName = "Animals";
        public const string FlyingAnimalsLayerName = "FlyingAnimals";
        public const string StructuresLayerName = "Structures";
        public const string StructurePropsLayerName = "StructureProps";
        public const string MarkersLayerName = "Markers";
        public const string BillboardMarkersLayerName = "BillboardMarkers";
        public const string BridgesLayerName = "Bridges";

        public const string IconsFolder = "Main/Icons/";
        public const string TaskMarkersFolder = "Main/TaskMarkers/";

        /// <summary>
        /// LayerMask.NameToLayer resolves these by name, so each name must match a layer defined in
        /// the Unity project settings.
        /// </summary>
        public static readonly int HumansLayerIndex = LayerMask.NameToLayer(HumansLayerName);
        public static readonly int AnimalsLayerIndex = LayerMask.NameToLayer(AnimalsLayerName);
        public static readonly int FlyingAnimalsLayerIndex = LayerMask.NameToLayer(FlyingAnimalsLayerName);
        public static readonly int StructuresLayerIndex = LayerMask.NameToLayer(StructuresLayerName);
        public static readonly int StructurePropsLayerIndex = LayerMask.NameToLayer(StructurePropsLayerName);
        public static readonly int MarkersLayerIndex = LayerMask.NameToLayer(MarkersLayerName);
        public static readonly int BillboardMarkersLayerIndex = LayerMask.NameToLayer(BillboardMarkersLayerName);
        public static readonly int BridgesLayerIndex = LayerMask.NameToLayer(BridgesLayerName);

        /// <summary>
        /// Each mask sets only its own layer's bit, so layer 9 gives 1 &lt;&lt; 9 = 512, and masks
        /// can be combined with | to query several layers at once.
        /// </summary>
        public static readonly int HumansLayerMask = 1 << HumansLayerIndex;
        public static readonly int AnimalsLayerMask = 1 << AnimalsLayerIndex;
        public static readonly int FlyingAnimalsLayerMask = 1 << FlyingAnimalsLayerIndex;
        public static readonly int StructuresLayerMask = 1 << StructuresLayerIndex;
        public static readonly int StructurePropsLayerMask = 1 << StructurePropsLayerIndex;
        public static readonly int MarkersLayerMask = 1 << MarkersLayerIndex;
        public static readonly int BillboardMarkersLayerMask = 1 << BillboardMarkersLayerIndex;
        public static readonly int BridgesLayerMask = 1 << BridgesLayerIndex;
    } // end class GameConstants
} // end namespace DawnOfMan
